using UnityEngine;

/// <summary>
/// Holds a set of general Colors for the Unity-UI elements
/// </summary>
[CreateAssetMenu(fileName = "Color Scheme", menuName = "ScriptableObjects/Color Scheme", order = 1)]
public class ColorScheme : ScriptableObject
{
    /// <summary>
    /// Name or Title 
    /// </summary>
    public string Name;

    /// <summary>
    /// Identifier or Consumer ID, used to dynamcially differentiate between Colorschemes, for changing object colors.
    /// </summary>
    public int Id;

    /// <summary>
    /// Header only adds an Inspector label above the next field; it has no effect at runtime.
    /// </summary>
    [Header("General Colors")]

    /// <summary>
    /// This is routinely your background color of a stage that contains UI elements
    /// </summary>
    public Color PrimaryColor;

    /// <summary>
    /// PrimaryColor with 50% Opacity
    /// </summary>
    public Color PrimaryColorHalfAlpha;

    /// <summary>
    /// This is a mostly uniform Color/Symbol that lets us differeniate Buttonrows or sections containing some amount of input fields/buttons
    /// </summary>
    public Color SecondaryColor;

    /// <summary>
    /// This is a mostly uniform Chrome-Color, can be seen bezel in particular. Uniform color for differentiating clickable vs non-clickable elements on the screen, such as buttons, or panels.
    /// </summary>
    public Color TertiaryColor;

    /// <summary>
    /// Default Text-Colors used everywhere where there's no Box-colors involved
    /// </summary>
    public Color TextColor;

     /// <summary>
     /// Color of text that displays when text box is empty
     /// </summary>
    public Color TextPlaceholderColor;

    /// <summary>
    /// Outline color for elements that react to events, such as highlighted, selected, pressed and disabled
    /// </summary>
    public Color OutlineColor;

    [Header("Button & Symbol Colors")]
    /// <summary>
    /// Default Color for utility buttons, Clear, Enter, Shift, Backspace etc 
    /// </summary>
    public Color PrimaryButtonColor;

    /// <summary>
    /// Default Color for normal buttons, Icons, Icons Symbols etc 
    /// </summary>
    public Color SecondaryButtonColor;

    /// <summary>
    /// Color for Button-Overlay when pressed
    /// </summary>
    public Color ButtonPressedColor;

    /// <summary>
    /// Unclickable Elements, Unimportant UI/Symbols
    /// </summary>
    public Color DisabledColor;

    /// <summary>
    /// Default Text Color, used in Buttons
    /// </summary>
    public Color ButtonTextColor;

    /// <summary>
    /// Enumerates a list of possible elements in the ColorScheme these Color-Types can be used on
    /// </summary>
    public enum ConsumingColor
    {
        /// <summary>
        /// Unity saves enum fields as their numeric value, which follows declaration order here.
        /// Add new entries at the end; inserting or reordering changes which color every saved
        /// reference points to.
        /// </summary>
        PrimaryColor,
        SecondaryColor,
        TertiaryColor,
        TextColor,
        OutlineColor,
        PrimaryButtonColor,
        SecondaryButtonColor,
        /// <summary>
        /// These three have no Color field of the same name in this asset.
        /// </summary>
        ButtonColorBlock,
        ButtonColorBlockFromMainColors,
        ClickablePanelColor,
        TextPlaceholderColor,
        PrimaryColorHalfAlpha
    }


    /// <summary>
    /// Enumerates a list of possible element-types that can change colors via Colorscheme.
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// Same ordering rule as ConsumingColor: saved references keep the number, not the name, so
        /// append new types instead of inserting them.
        /// </summary>
        Button,
        Image,
        Text,
        TabStrip,

        //TMP-Elements
        TMP_Text,
        TMP_InputField,

        //Ui-Element Subtypes
        ToggleSlider,
        CustomToggleGroup,
        Toggle,
        Slider,
        Scrollbar
    }
}
