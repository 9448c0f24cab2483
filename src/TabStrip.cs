using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of tab buttons, each with its content canvas group; picking a tab shows its content, hides
/// the others and gives the buttons the picked and default colour blocks.
/// </summary>
public class TabStrip : MonoBehaviour
{
    public TabPair[] TabCollection;
    public int CurrentTabIndex;
    public ColorBlock TabColorPicked;
    public ColorBlock TabColorDefault;

    private void Start()
    {
        for (int i = 0; i < TabCollection.Length; i++)
        {
            int index = i;
            TabCollection[i].TabButton.onClick.AddListener(() => PickTab(index));
        }
    }

    public void PickTab(int index)
    {
        CurrentTabIndex = index;
        for (int i = 0; i < TabCollection.Length; i++)
        {
            bool picked = i == index;
            TabCollection[i].TabButton.colors = picked ? TabColorPicked : TabColorDefault;
            TabCollection[i].TabContent.alpha = picked ? 1 : 0;
            TabCollection[i].TabContent.interactable = picked;
            TabCollection[i].TabContent.blocksRaycasts = picked;
        }
    }
}
