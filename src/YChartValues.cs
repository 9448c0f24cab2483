using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One y-axis label of a chart; the session argument is not used.
/// </summary>
public class YChartValues : MonoBehaviour
{

    public Text YValue;

    private void OnEnable()
    {
        if (!YValue)
        {
            Debug.LogWarning("YChartValues has no YValue Text attached, please fix", gameObject);
        }

    }
    public void SetAllDataOnTab(Session session, string yValue)
    {
        //set the text in the text field
        YValue.text = yValue;

        //recalculate the rect
        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }
    public void CloseMainPopupMenu()
    {
        //calling this script that checks which popupmenu needs to be disabled
        UtilityScripts.FindAndCloseParentPopupMenuFromChildObject(gameObject);
    }
}
