/*
 * Shows a screensaver canvas after a set number of minutes without input. The countdown restarts
 * on any key or mouse input. It also restarts while the screensaver is already shown, while a
 * non-zero error code is active, or while the Drv1En move flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization;
using System;

public class ScreensaverLogic : MonoBehaviour
{
    public GameObject ScreensaverCanvas;
    [SerializeField]
    [Range(0f,10f)]
    private float MinutesTillScreensaver;
    [SerializeField]
    private float timer;

    [SerializeField]
    private bool errorMessageDisplayed;

    private Manager manager;
    
    void Start()
    {
        errorMessageDisplayed = false;
        timer = MinutesTillScreensaver;
        manager = Manager.Instance;
        manager.OnErrorCodeChanged.AddListener(ErrorCodeChanged);
    }

    /// <summary>
    /// A non-zero error code hides the screensaver and keeps it away until a zero code arrives.
    /// </summary>
    private void ErrorCodeChanged(int errorCode)
    {
        if(errorCode != 0)
        {
            timer = MinutesTillScreensaver;
            ScreensaverCanvas.SetActive(false);
            errorMessageDisplayed = true;
        }
        else
        {
            errorMessageDisplayed = false;
        }
        
    }

    void Update()
    {
        if (Input.anyKey)
        {
            timer = MinutesTillScreensaver;
        }
        if (!ScreensaverCanvas.activeSelf && !errorMessageDisplayed && !manager.rgController.MoveStatus.Drv1En)
        {
            if (timer > 0)
            {
                // deltaTime is in seconds, so dividing by 60 counts down in minutes; with
                // MinutesTillScreensaver at 2, the screensaver appears after about 120 idle
                // seconds.
                timer -= Time.deltaTime / 60f;
            }
            else
            {
                ScreensaverCanvas.SetActive(true);
                timer = MinutesTillScreensaver;
            }
        }
        else
        {
            timer = MinutesTillScreensaver;
        }
    }
}
