/*
 * Pairs a tab's button with the canvas group holding its content.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TabPair
{
    public Button TabButton;
    public CanvasGroup TabContent;
}
