/*
 * On each main-thread game controller update, shows an overlay blocking the game options and
 * resets the game type selection to 0 when Gaming2SocketPolling is false; otherwise it removes the
 * overlay.
 */
using UnityEngine;

public class ShowHideGamingOptions : MonoBehaviour
{
    public GameObject BlockGameOptions;
    public CustomToggleGroup GameTypeToggleGroup;

    void Start()
    {
        ServerMessageHandler.Instance.OnGameControllerUpdateMainThread += GameControllerUpdatedHandler;
    }

    private void GameControllerUpdatedHandler(RGaitController gameCtrl)
    {
        if(gameCtrl.SystemPP.Gaming2SocketPolling == false)
        {
            BlockGameOptions.SetActive(true);
            GameTypeToggleGroup.Value = 0;
        }
        else
        {
            BlockGameOptions.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
