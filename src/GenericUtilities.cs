using UnityEngine;
using System.IO;
using Newtonsoft.Json;

public static class GenericUtilities
{
    /// <summary>
    /// Writes Obj as indented JSON to SaveData/FileName.asset in the persistent data path; the
    /// folder has to exist, otherwise the writer throws.
    /// </summary>
    public static bool Save(string FileName, object Obj)
    {
        //creating the JSON file
        using (StreamWriter outputFile = new StreamWriter(Application.persistentDataPath + "/SaveData/" + FileName + ".asset"))
        {
            outputFile.Write(JsonConvert.SerializeObject(Obj, Formatting.Indented));
            outputFile.Close();
        }

        //checking if the file exists after its successfully saved, if so return true, if not return false
        if (File.Exists(Application.persistentDataPath + "/SaveData/" + FileName + ".asset"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns default(T) when the file is missing, which is null for reference types, so callers
    /// have to check.
    /// </summary>
    public static T Load<T>(string FileName)
    {
        if (File.Exists(Application.persistentDataPath + "/SaveData/" + FileName + ".asset"))
        {
            using (StreamReader inputFile = new StreamReader(Application.persistentDataPath + "/SaveData/" + FileName + ".asset"))
            {
                return JsonConvert.DeserializeObject<T>(inputFile.ReadToEnd());
            }
        }
        return default(T);
    }

    //Used to set the Main Canvases under their Canvases Parent Panels, so they are streched over the whole screen size (can also be used for other RectsTransforms)
    public static void SetAndStretchToParentSize(RectTransform _mRect, RectTransform _parent)
    {
        _mRect.transform.SetParent(_parent);
        // Overwritten by the localPosition and offset lines below, which fix the final position.
        _mRect.anchoredPosition = _parent.position;
        _mRect.localPosition = Vector3.zero;
        _mRect.anchorMin = Vector2.zero;
        _mRect.anchorMax = Vector2.one;
        _mRect.pivot = new Vector2(0.5f, 0.5f);
        // Replaced by the offsets below, which make the stretched rect match its parent exactly.
        _mRect.sizeDelta = _parent.rect.size;
        _mRect.offsetMin = Vector2.zero;
        _mRect.offsetMax = Vector2.zero;
        _mRect.localScale = Vector3.one;
    }

    //Returns the RectTransform of a gameobject
    public static RectTransform GetRectTransFromGObject(GameObject gObj)
    {
        return gObj.GetComponent<RectTransform>();
    }
}
