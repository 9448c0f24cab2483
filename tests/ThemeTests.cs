using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Element = ColorScheme.ElementType;
using Consume = ColorScheme.ConsumingColor;

public class ThemeTests : SceneTest
{
    /// <summary>
    /// Each role gets its own colour whose nonzero channels equal v. An assertion then shows both
    /// which role and which scheme reached a client.
    /// </summary>
    private static ColorScheme Scheme(float v)
    {
        var scheme = ScriptableObject.CreateInstance<ColorScheme>();
        scheme.PrimaryColor = new Color(v, 0, 0);
        scheme.SecondaryColor = new Color(0, v, 0);
        scheme.TertiaryColor = new Color(0, 0, v);
        scheme.TextColor = new Color(v, v, 0);
        scheme.PrimaryButtonColor = new Color(v, 0, v);
        scheme.ButtonPressedColor = new Color(0, v, v);
        return scheme;
    }

    /// <summary>
    /// Components are added while the object is inactive, so Unity runs their Awake and OnEnable
    /// only after type and colour are set.
    /// </summary>
    private static T Client<T>(Element type, Consume color, bool active = true) where T : Component
    {
        GameObject go = Inactive(typeof(T).Name);
        T component = go.AddComponent<T>();
        var client = go.AddComponent<ColorThemeClient>();
        client.ThisElementType = type;
        client.ColorToConsume = color;
        go.SetActive(active);
        return component;
    }

    [Fact]
    public void DarkAndLightModeColourEveryClientByItsElementType()
    {
        StartCore();
        ColorScheme dark = Scheme(0.2f), light = Scheme(0.8f);
        // An inactive client is still coloured when the scheme is applied.
        Image hidden = Client<Image>(Element.Image, Consume.SecondaryColor, active: false);
        Button button = Client<Button>(Element.Button, Consume.ButtonColorBlock);
        // A client whose consumed colour does not fit its element type is left alone: this button
        // keeps the default block and the text below ends up Color.clear.
        Button wrongButton = Client<Button>(Element.Button, Consume.TextColor);
        Text text = Client<Text>(Element.Text, Consume.TextColor);
        Text wrongText = Client<Text>(Element.Text, Consume.ClickablePanelColor);
        // PrimaryColorHalfAlpha is the primary colour with alpha 0.5, here (0.2, 0, 0, 0.5).
        TMP_Text tmpText = Client<TMP_Text>(Element.TMP_Text, Consume.PrimaryColorHalfAlpha);
        // A dropdown is registered as a TMP_InputField element. It gets primary as normal and
        // secondary as pressed colour.
        TMP_Dropdown dropdown = Client<TMP_Dropdown>(Element.TMP_InputField, Consume.ClickablePanelColor);
        Slider slider = Client<Slider>(Element.Slider, Consume.ButtonColorBlock);
        TabStrip strip = Client<TabStrip>(Element.TabStrip, Consume.PrimaryColor);
        // The current tab, index 1, is coloured secondary and every other tab primary.
        strip.TabCollection = new[] { new TabPair { TabButton = Add<Button>("Tab0") }, new TabPair { TabButton = Add<Button>("Tab1") } };
        strip.CurrentTabIndex = 1;
        ToggleSlider toggleSlider = Client<ToggleSlider>(Element.ToggleSlider, Consume.SecondaryColor);
        toggleSlider.gameObject.AddComponent<Image>();
        CustomToggleGroup group = Client<CustomToggleGroup>(Element.CustomToggleGroup, Consume.ButtonColorBlockFromMainColors);
        Toggle toggle = Add<Toggle>("Toggle", group.transform);
        toggle.gameObject.AddComponent<Image>();
        Image check = Add<Image>("Checkmark", toggle.transform);
        Text label = Add<Text>("Label", toggle.transform);
        group.Toggles = new List<Toggle> { toggle };

        // Schemes are assigned before activation, so the first entry, dark, is applied to every
        // client when the manager starts.
        GameObject go = Inactive("ColorManager");
        var colors = go.AddComponent<ColorManager>();
        colors.ColorSchemes = new[] { dark, light };
        go.SetActive(true);

        Assert.Equal(dark.SecondaryColor, hidden.color);
        Assert.Equal((dark.PrimaryButtonColor, dark.ButtonPressedColor), (button.colors.normalColor, button.colors.pressedColor));
        Assert.Equal(ColorBlock.defaultColorBlock.normalColor, wrongButton.colors.normalColor);
        Assert.Equal(dark.TextColor, text.color);
        Assert.Equal(Color.clear, wrongText.color);
        Assert.Equal(new Color(0.2f, 0, 0, 0.5f), tmpText.color);
        Assert.Equal((dark.PrimaryColor, dark.SecondaryColor), (dropdown.colors.normalColor, dropdown.colors.pressedColor));
        Assert.Equal(dark.PrimaryButtonColor, slider.colors.normalColor);
        Assert.Equal(dark.SecondaryColor, strip.TabCollection[1].TabButton.colors.normalColor);
        Assert.Equal(dark.PrimaryColor, strip.TabCollection[0].TabButton.colors.normalColor);
        Assert.Equal((dark.SecondaryColor, dark.TertiaryColor), (toggleSlider.toggledColor, toggleSlider.GetComponent<Image>().color));
        Assert.Equal((dark.SecondaryColor, dark.SecondaryColor, dark.TextColor), (toggle.colors.normalColor, check.color, label.color));

        // Passing false switches every client to the second scheme.
        colors.ApplyDarkMode(false);

        Assert.Equal(light.SecondaryColor, hidden.color);
        Assert.Equal(light.TextColor, text.color);
        Assert.Equal(light.SecondaryColor, strip.TabColorPicked.normalColor);
        Assert.Equal(light.TertiaryColor, toggleSlider.GetComponent<Image>().color);
    }
}
