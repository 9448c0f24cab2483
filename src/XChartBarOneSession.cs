/*
 * One bar in the chart of a single session. SetAllDataOnTab writes the labels and the height, and
 * Update shows the CorrectAmount label only while the bar's own CustomButton is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class XChartBarOneSession : MonoBehaviour
{

    public Text CorrectAmount;
    public Text XValue;

    private List<Session.SessionTickData> collection;
    private CustomButton barButton;

    private void OnEnable()
    {
        if (!CorrectAmount)
        {
            Debug.LogWarning("XChartBarOneSession has no CorrectAmount Text attached, please fix", gameObject);
        }
        if (!XValue)
        {
            Debug.LogWarning("XChartBarOneSession has no XValue Text attached, please fix", gameObject);
        }
        // Update reads this every frame, so the bar needs a CustomButton on the same GameObject.
        barButton = GetComponent<CustomButton>();
    }
    /// <summary>
    /// Sets sizeDelta to (0, height). With a width offset of 0, the width comes only from the
    /// anchors and any layout group.
    /// </summary>
    public void SetAllDataOnTab(Session session, string correctAmount, string xValue, float height)
    {
        CorrectAmount.text = correctAmount;
        XValue.text = xValue;

        //give the gameobject the height to shown in the graph
        GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);

        // this recalculates the rect Height as well
        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }
    public void Update()
    {
        if (barButton.isPressed)
        {
            CorrectAmount.gameObject.SetActive(true);
        }
        else
        {
            CorrectAmount.gameObject.SetActive(false);
        }
    }
    public void CloseMainPopupMenu()
    {
        //calling this script that checks which popupmenu needs to be disabled
        UtilityScripts.FindAndCloseParentPopupMenuFromChildObject(gameObject);
    }
}
