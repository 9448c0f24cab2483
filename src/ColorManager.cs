/*
 * Builds UI colours from one of several ColorScheme assets and paints them onto every
 * ColorThemeClient it can find. ApplyColorScheme stores the chosen scheme, derives a half-alpha
 * primary colour, rebuilds the shared ColorBlocks and then walks all clients. Each client's
 * ElementType picks the component to paint. Its ColorToConsume picks either a single scheme colour
 * or one of the prebuilt blocks. A mismatch between the kind requested and the kind the element
 * needs is logged and falls back to a clear colour or the default block.
 */
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;

public class ColorManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by ApplyDarkMode: entry 0 is used for dark mode and entry 1 for light mode, so the
    /// array needs at least two schemes.
    /// </summary>
    public ColorScheme[] ColorSchemes;
    public ColorScheme ActiveColorScheme;
    private ColorThemeClient[] colorthemeClients;
    /// <summary>
    /// ColorBlock is a struct, so each assignment to a component's colors copies the block;
    /// rebuilding these fields later does not change components already painted.
    /// </summary>
    private ColorBlock buttonColorBlock;
    private ColorBlock tabColorsPicked;
    private ColorBlock tabColorsNormal;
    private ColorBlock clickablePanelColorBlock;
    private ColorBlock buttonColorBlockFromMainColors;
    private UIManager uiManager;

    public void OnEnable()
    {
        // Applies the stored dark-mode setting each time the component is enabled; a later change
        // to the setting shows on the next enable or on a direct ApplyDarkMode call.
        ApplyDarkMode(Manager.Instance.ApplicationSettings.DarkMode);
    }

    public void ApplyDarkMode(bool darkMode)
    {
        if (darkMode)
        {
            ApplyColorScheme(0);
        }
        else
        {
            ApplyColorScheme(1);
        }
    }

    public void ApplyColorScheme(int index = 0)
    {
        // An index past the end logs an error; the previously active scheme then stays, and the
        // blocks and clients are still rebuilt from it.
        if (index < ColorSchemes.Length)
        {
           
            ActiveColorScheme = ColorSchemes[index];
            // Multiplying by (1,1,1,0.5) keeps the RGB channels and halves alpha, e.g. (0.2, 0.4,
            // 0.6, 1) becomes (0.2, 0.4, 0.6, 0.5).
            ActiveColorScheme.PrimaryColorHalfAlpha = (ActiveColorScheme.PrimaryColor * new Color(1, 1, 1, 0.5f));
        }
        else
        {
            Debug.LogError(string.Format("Invalid Color scheme index: {0}", index), gameObject);
        }

        // The blocks must be rebuilt before the clients are painted, because the painting step
        // copies them from the fields.
        SetupColorBlocks();

        GetClientsAndApplyColorTheme();
    }

    private void GetClientsAndApplyColorTheme()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so clients on hidden panels are
        // themed too; the list is fetched again on each apply, so clients added since the last
        // apply are included.
        colorthemeClients = Resources.FindObjectsOfTypeAll<ColorThemeClient>();

        foreach (ColorThemeClient client in colorthemeClients)
        {
            switch (client.ThisElementType)
            {
                case ColorScheme.ElementType.Button:
                    Button button = client.GetComponent<Button>();
                    if (button != null)
                    {
                        // A button needs a block kind in ColorToConsume; a plain colour kind gives
                        // the default block and a warning.
                        button.colors = FindAndApplyColorBlock(client);
                    }
                    else
                    {
                        Debug.Log("Button is null");
                    }
                    break;
                case ColorScheme.ElementType.Image:
                    Image image = client.GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = FindAndApplyColor(client);
                    }
                    break;
                case ColorScheme.ElementType.Text:
                    Text text = client.GetComponent<Text>();
                    text.color = FindAndApplyColor(client);
                    break;
                case ColorScheme.ElementType.TabStrip:
                    TabStrip tabStrip = client.GetComponent<TabStrip>();
                    // Both blocks are stored on the strip, then each tab is painted now: the tab
                    // at CurrentTabIndex gets the picked block and every other tab gets the normal
                    // one.
                    tabStrip.TabColorPicked = tabColorsPicked;
                    tabStrip.TabColorDefault = tabColorsNormal;
                    for (int i = 0; i < tabStrip.TabCollection.Length; i++)
                    {
                        if (i == tabStrip.CurrentTabIndex)
                        {
                            tabStrip.TabCollection[i].TabButton.colors = tabColorsPicked;
                        }
                        else
                        {
                            tabStrip.TabCollection[i].TabButton.colors = tabColorsNormal;
                        }
                    }
                    break;
                case ColorScheme.ElementType.TMP_Text:
                    TMPro.TMP_Text tmpText = client.GetComponent<TMPro.TMP_Text>();
                    tmpText.color = FindAndApplyColor(client);
                    break;
                case ColorScheme.ElementType.TMP_InputField:
                    // One element type serves both TMP input fields and TMP dropdowns; the input
                    // field is tried first, and an object with neither is skipped.
                    if (client.TryGetComponent(out TMPro.TMP_InputField tmpInputField))
                    {
                        tmpInputField.colors = FindAndApplyColorBlock(client);
                    }
                    else if (client.TryGetComponent(out TMPro.TMP_Dropdown tmpDropdown))
                    {
                        tmpDropdown.colors = FindAndApplyColorBlock(client);
                    }
                    break;
                case ColorScheme.ElementType.ToggleSlider:
                    ToggleSlider toggleSlider = client.GetComponent<ToggleSlider>();
                    toggleSlider.toggledColor = FindAndApplyColor(client);
                    // The toggled colour comes from the client and the untoggled colour is always
                    // the scheme's tertiary colour; UpdateGraphics then redraws the current state
                    // straight away.
                    toggleSlider.normalColor = ActiveColorScheme.TertiaryColor;
                    toggleSlider.UpdateGraphics(toggleSlider.state);
                    break;
                case ColorScheme.ElementType.CustomToggleGroup:
                    CustomToggleGroup customToggleGroup = client.GetComponent<CustomToggleGroup>();
                    foreach (var toggle in customToggleGroup.Toggles)
                    {
                        // Each toggle gets the block, its first child Text gets the scheme text
                        // colour, and the second Image found under it gets the block's normal
                        // colour (the toggle's own Image, if it has one, is counted first).
                        toggle.colors = FindAndApplyColorBlock(client);
                        toggle.GetComponentInChildren<Text>().color = ActiveColorScheme.TextColor;
                        toggle.GetComponentsInChildren<Image>()[1].color = FindAndApplyColorBlock(client).normalColor;
                    }
                    break;
                case ColorScheme.ElementType.Toggle:
                    Toggle toggle2 = client.GetComponent<Toggle>();
                    if (toggle2 != null)
                    {
                        toggle2.colors = FindAndApplyColorBlock(client);
                    }
                    else
                    {
                        Debug.Log("Toggle is null");
                    }
                    break;
                case ColorScheme.ElementType.Slider:
                    Slider slider = client.GetComponent<Slider>();
                    slider.colors = FindAndApplyColorBlock(client);
                    break;
                case ColorScheme.ElementType.Scrollbar:
                    Scrollbar scrollbar = client.GetComponent<Scrollbar>();
                    scrollbar.colors = FindAndApplyColorBlock(client);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Maps the client's ColorToConsume to one scheme colour. Block kinds reach the default branch,
    /// whose exception is caught right here, logged and turned into Color.clear, so the element
    /// becomes fully transparent instead of the loop stopping.
    /// </summary>
    private Color FindAndApplyColor(ColorThemeClient client)
    {
        try
        {
            switch (client.ColorToConsume)
            {
                case ColorScheme.ConsumingColor.PrimaryColor:
                    return ActiveColorScheme.PrimaryColor;
                case ColorScheme.ConsumingColor.SecondaryColor:
                    return ActiveColorScheme.SecondaryColor;
                case ColorScheme.ConsumingColor.TertiaryColor:
                    return ActiveColorScheme.TertiaryColor;
                case ColorScheme.ConsumingColor.TextColor:
                    return ActiveColorScheme.TextColor;
                case ColorScheme.ConsumingColor.OutlineColor:
                    return ActiveColorScheme.OutlineColor;
                case ColorScheme.ConsumingColor.PrimaryButtonColor:
                    return ActiveColorScheme.PrimaryButtonColor;
                case ColorScheme.ConsumingColor.SecondaryButtonColor:
                    return ActiveColorScheme.SecondaryButtonColor;
                case ColorScheme.ConsumingColor.TextPlaceholderColor:
                    return ActiveColorScheme.TextPlaceholderColor;
                case ColorScheme.ConsumingColor.PrimaryColorHalfAlpha:
                    return ActiveColorScheme.PrimaryColorHalfAlpha;
                default:
                    throw new InvalidEnumArgumentException("Invalid Color to consume");
            }
        }
        catch (InvalidEnumArgumentException)
        {
            Debug.Log("Error trying to apply a Color to " + client.gameObject.name + ", \n " +
                string.Format("Element Type Assigned: {0}, \n", client.ThisElementType) +
                string.Format("Color to Consume assigned: {0}. \n", client.ColorToConsume) +
                "Color to Consume must be a Color, not a ColorBlock!");
            return Color.clear;
        }
    }



    /// <summary>
    /// Counterpart for ColorBlocks: only the three block kinds map to a prebuilt field, and
    /// anything else logs a warning and returns ColorBlock.defaultColorBlock.
    /// </summary>
    private ColorBlock FindAndApplyColorBlock(ColorThemeClient client)
    {
        try
        {
            switch (client.ColorToConsume)
            {
                case ColorScheme.ConsumingColor.ButtonColorBlock:
                    return buttonColorBlock;
                case ColorScheme.ConsumingColor.ButtonColorBlockFromMainColors:
                    return buttonColorBlockFromMainColors;
                case ColorScheme.ConsumingColor.ClickablePanelColor:
                    return clickablePanelColorBlock;
                default:
                    throw new InvalidEnumArgumentException("Invalid Colorblock to consume");
            }
        }
        catch (InvalidEnumArgumentException)
        {
            Debug.LogWarning("Error trying to apply ColorBlock to " + client.gameObject.name + ", \n " +
                string.Format("Element Type Assigned: {0}, \n", client.ThisElementType) +
                string.Format("Color to Consume assigned: {0}. \n", client.ColorToConsume) +
                "Color to Consume must be a color block!", gameObject);
            return ColorBlock.defaultColorBlock;
        }
    }

    /// <summary>
    /// A new ColorBlock starts with every field zero. colorMultiplier is therefore set to 1 on each
    /// block, because with 0 every tint would come out black and transparent. fadeDuration stays 0,
    /// so colour transitions are instant.
    /// </summary>
    private void SetupColorBlocks()
    {
        buttonColorBlock = new ColorBlock(); //Normal Button
        buttonColorBlock.colorMultiplier = 1;
        // Normal, highlighted and selected share one colour, so hovering or selecting gives no
        // visible change; only pressing and disabling do.
        buttonColorBlock.normalColor = buttonColorBlock.highlightedColor = buttonColorBlock.selectedColor = ActiveColorScheme.PrimaryButtonColor;
        buttonColorBlock.pressedColor = ActiveColorScheme.ButtonPressedColor;
        buttonColorBlock.disabledColor = ActiveColorScheme.DisabledColor;
    
        tabColorsPicked = new ColorBlock();
        tabColorsPicked.colorMultiplier = 1;
        // A picked tab shows the secondary colour and other tabs show the primary colour; both
        // turn tertiary while pressed.
        tabColorsPicked.normalColor = tabColorsPicked.highlightedColor = tabColorsPicked.selectedColor = ActiveColorScheme.SecondaryColor;
        tabColorsPicked.pressedColor = ActiveColorScheme.TertiaryColor;
        tabColorsPicked.disabledColor = ActiveColorScheme.PrimaryColor;

        tabColorsNormal = new ColorBlock();
        tabColorsNormal.colorMultiplier = 1;
        tabColorsNormal.normalColor = tabColorsNormal.highlightedColor = tabColorsNormal.selectedColor = ActiveColorScheme.PrimaryColor;
        tabColorsNormal.pressedColor = ActiveColorScheme.TertiaryColor;
        tabColorsNormal.disabledColor = ActiveColorScheme.PrimaryColor;

        buttonColorBlockFromMainColors = new ColorBlock(); //Normal Button
        buttonColorBlockFromMainColors.colorMultiplier = 1;
        // Same layout as the button block but built from the main scheme colours: secondary at
        // rest, tertiary when pressed, primary when disabled.
        buttonColorBlockFromMainColors.highlightedColor = buttonColorBlockFromMainColors.selectedColor = ActiveColorScheme.SecondaryColor;
        buttonColorBlockFromMainColors.normalColor = ActiveColorScheme.SecondaryColor;
        buttonColorBlockFromMainColors.pressedColor = ActiveColorScheme.TertiaryColor;
        buttonColorBlockFromMainColors.disabledColor = ActiveColorScheme.PrimaryColor;

        clickablePanelColorBlock = new ColorBlock(); //ClickablePanel
        clickablePanelColorBlock.colorMultiplier = 1;
        // A clickable panel matches the primary colour until it is pressed, when it shows the
        // secondary colour.
        clickablePanelColorBlock.highlightedColor = clickablePanelColorBlock.selectedColor = ActiveColorScheme.PrimaryColor;
        clickablePanelColorBlock.normalColor = ActiveColorScheme.PrimaryColor;        
        clickablePanelColorBlock.pressedColor = ActiveColorScheme.SecondaryColor;
        clickablePanelColorBlock.disabledColor = ActiveColorScheme.PrimaryColor;
    }
}
