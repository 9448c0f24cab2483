/*
 * Counts clicks on the attached button and invokes a configurable event on every numberOfClicks-th
 * click, then counts again from zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization;
using System;

[RequireComponent(typeof(Button))]
public class RunAfterNumberOfClicks : MonoBehaviour
{
    [Range(1,10)]
    public int numberOfClicks;
    public int clickCount = 0;
    public UnityEvent MethodToRun;
    private Button btn;

    public void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(Click);
    }

    void OnApplicationQuit()
    {
        btn.onClick.RemoveListener(Click);
    }

    public void Click()
    {
        // With numberOfClicks 3, clicks one and two raise the count to 2 and click three fires the
        // event; a value of 1 fires on every click.
        if(clickCount < numberOfClicks-1){
            clickCount++;
        }
        else
        {
            MethodToRun.Invoke();
            clickCount = 0;
        }
    }

    void Update()
    {
    }
}
