using UnityEngine.UI;

/// <summary>
/// A button inside a scroll view; it keeps the scroll view above it.
/// </summary>
public class TintedButton : CustomButton
{
    public ScrollRect ScrollRect { get; private set; }

    public void FindCorrectScrollRect()
    {
        ScrollRect = GetComponentInParent<ScrollRect>();
    }
}
