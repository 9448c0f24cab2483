/// <summary>
/// A button inside a scroll view; it keeps the scroll view above it.
/// </summary>
public class TintedButton : CustomButton
{
}
