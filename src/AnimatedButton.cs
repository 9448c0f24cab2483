using UnityEngine.UI;

/// <summary>
/// An animated button inside a scroll view; it keeps the scroll view above it.
/// </summary>
public class AnimatedButton : CustomButton
{
    public ScrollRect ScrollRect { get; private set; }

    public void FindCorrectScrollRect()
    {
        ScrollRect = GetComponentInParent<ScrollRect>();
    }
}
