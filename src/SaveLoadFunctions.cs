/*
 * Public parameterless MonoBehaviour methods, each forwarding one settings, session, player or
 * connection action to the SaveLoadManager or Manager singletons, plus one that quits the
 * application. They add no logic of their own, so their behaviour and any failure come entirely
 * from the singleton that handles the call.
 */
using UnityEngine;

public class SaveLoadFunctions : MonoBehaviour
{
    #region Application Settings

    public void LoadApplicationSettings()
    {
        // Each forwarding method dereferences the singleton instance when it is called, so it
        // throws if that instance is not set.
        SaveLoadManager.Instance.LoadApplicationSettings();
    }

    public void SaveApplicationSettings()
    {
        SaveLoadManager.Instance.SaveApplicationSettings();
    }

    #endregion Application Settings

    #region Network Settings

    public void LoadNetworkSettings()
    {
        SaveLoadManager.Instance.LoadNetworkSettings();
    }

    public void SaveNetworkSettings()
    {
        SaveLoadManager.Instance.SaveNetworkSettings();
    }

    #endregion Network Settings

    #region Sessions

    public void CreateNewSession()
    {
        SaveLoadManager.Instance.CreateNewSession();
    }

    public void SaveSession()
    {
        SaveLoadManager.Instance.SaveSession();
    }

    public void LoadLastSession()
    {
        SaveLoadManager.Instance.LoadLastSession();
    }

    #endregion Sessions

    #region Connect to RGait

    public void ConnectToRGait()
    {
        // This one forwards to Manager instead of SaveLoadManager.
        Manager.Instance.Connect();
    }

    #endregion Connect to RGait

    #region Players

    public void DiscardPlayerChanges()
    {
        SaveLoadManager.Instance.DiscardPlayerChanges();
    }

    public void CreateNewPlayer()
    {
        SaveLoadManager.Instance.CreateNewPlayer();
    }

    public void SavePlayer()
    {
        SaveLoadManager.Instance.SavePlayer();
    }

    public void GetAllCurrentPlayerSessions()
    {
        SaveLoadManager.Instance.GetAllCurrentPlayerSessions();
    }

    #endregion Players

    #region ExitApplication

    public void ExitGame()
    {
        // Application.Quit has no effect inside the Unity Editor.
        Application.Quit();
    }

    #endregion ExitApplication
}
