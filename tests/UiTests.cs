/*
 * Exercises the scene's user-interface pieces: tab strips, panels and their handlers, pop-ups,
 * canvas-group helpers, the advanced-settings lock, click-counting and dead-zone buttons, and the
 * therapy-session screen. That screen follows the session state and writes its settings to the
 * player and the outgoing client message. Each test starts the core and builds objects inactive
 * where components need wiring first. It then drives them with pointer events and frame steps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest
{
    /// <summary>
    /// One pointer event is shared by every simulated click, since no test reads anything back from
    /// it.
    /// </summary>
    private static readonly PointerEventData Pointer = new PointerEventData();

    private static CanvasGroup Group(string name) => Add<CanvasGroup>(name);

    [Fact]
    public void TabsPanelsAndPopUpsShowAndHideWhatTheyHold()
    {
        StartCore();
        TabStrip strip = Add<TabStrip>("Tabs");
        strip.TabColorPicked = new ColorBlock { normalColor = Color.white };
        strip.TabCollection = new[] { new TabPair { TabButton = Add<Button>("Tab0"), TabContent = Group("Page0") }, new TabPair { TabButton = Add<Button>("Tab1"), TabContent = Group("Page1") } };
        Frames(1);
        strip.TabCollection[1].TabButton.OnPointerClick(Pointer);
        // Picking the second tab makes it current and shows its page at full alpha. The first page
        // is hidden at alpha 0 with interaction off.
        Assert.Equal((1, 0f, 1f, false), (strip.CurrentTabIndex, strip.TabCollection[0].TabContent.alpha, strip.TabCollection[1].TabContent.alpha, strip.TabCollection[0].TabContent.interactable));
        Assert.Equal(Color.white, strip.TabCollection[1].TabButton.colors.normalColor);

        Panel panel = Add<Panel>("Panel");
        GameObject hidden = null;
        panel.OnPanelActiveChanged.AddListener(go => hidden = go);
        PanelHandler handler = Add<PanelHandler>("Opener");
        // This first call comes before PanelToHandle is assigned, so it runs with no panel to act
        // on.
        handler.SetPanelActive(true);
        handler.PanelToHandle = panel;
        handler.SetPanelActive(false);
        // Hiding through the handler raises OnPanelActiveChanged with the panel's own GameObject
        // and deactivates it.
        Assert.Same(panel.gameObject, hidden);
        Assert.False(panel.gameObject.activeSelf);
        // Asking to activate the parent panel from a child of the hidden panel is expected to
        // leave the panel hidden.
        UtilityScripts.FindAndSetActiveParentPanelFromChildObject(Add<Text>("Child", panel.transform).gameObject, true);
        Assert.False(panel.gameObject.activeSelf);
        handler.SetPanelActive(true);
        UtilityScripts.FindAndSetActiveParentPanelFromChildObject(panel.GetComponentInChildren<Text>().gameObject, false);
        Assert.False(panel.gameObject.activeSelf);

        GameObject popUpObject = Inactive("ErrorPopUp");
        var popUp = Wire(popUpObject.AddComponent<ErrorPopUp>());
        popUpObject.SetActive(true);
        Frames(1);
        popUp.OpenPopUp();
        // An open error pop-up is fully visible, while the rest of the UI is dimmed to half alpha
        // and stops blocking raycasts.
        Assert.Equal((1f, 0.5f, false), (popUp.PopUpCanvasGroup.alpha, popUp.UICanvasGroup.alpha, popUp.UICanvasGroup.blocksRaycasts));
        popUp.CloseButton.OnPointerClick(Pointer);
        // The close button hides the pop-up and restores the UI to full alpha and interaction.
        Assert.Equal((0f, 1f, true), (popUp.PopUpCanvasGroup.alpha, popUp.UICanvasGroup.alpha, popUp.UICanvasGroup.interactable));

        var showOrHide = Add<ShowOrHideCanvasGroup>("ShowOrHide");
        showOrHide.HideCanvasGroup(popUp.UICanvasGroup);
        Assert.Equal((0f, false), (popUp.UICanvasGroup.alpha, popUp.UICanvasGroup.blocksRaycasts));
        showOrHide.ShowCanvasGroup(popUp.UICanvasGroup);
        Assert.Equal(1f, popUp.UICanvasGroup.alpha);

        // The window starts inactive. Opening it through PopupOpener activates it at unit scale,
        // and closing from any child row hides it again.
        GameObject window = Inactive("ProfileWindow");
        window.AddComponent<Popup>();
        Add<Text>("Row", window.transform);
        var opener = Add<PopupOpener>("OpenProfile");
        opener.popupPrefab = window;
        opener.OpenPopup();
        Assert.True(window.activeSelf);
        Assert.Equal(Vector3.one, window.transform.localScale);
        UtilityScripts.FindAndCloseParentPopupMenuFromChildObject(window.GetComponentInChildren<Text>().gameObject);
        Assert.False(window.activeSelf);
    }

    [Fact]
    public void AdvancedSettingsLockTheirGroupWhileTheEnableToggleIsOff()
    {
        StartCore();
        // Built inactive so both toggle sliders can receive their Image components before the
        // settings object first enables.
        GameObject go = Inactive("AdvancedSettings");
        var advanced = Wire(go.AddComponent<AdvancedSettingsPopUp>());
        advanced.EnableToggleSlider.gameObject.AddComponent<Image>();
        advanced.RootEnableToggleSlider.gameObject.AddComponent<Image>();
        var root = new System.Collections.Generic.List<bool>();
        advanced.RootEnableToggleSlider.OnToggle.AddListener(root.Add);
        go.SetActive(true);
        Frames(1);
        // With the enable toggle off, the settings group starts half transparent and
        // non-interactive, and the root toggle has raised no event yet.
        Assert.Equal((0.5f, false), (advanced.SettingsCanvasGroup.alpha, advanced.SettingsCanvasGroup.interactable));
        Assert.Empty(root);

        advanced.EnableToggleSlider.OnPointerClick(Pointer);

        Assert.True(advanced.EnableToggleSlider.state);
        Assert.Equal((1f, true), (advanced.SettingsCanvasGroup.alpha, advanced.SettingsCanvasGroup.blocksRaycasts));
        advanced.EnableToggleSlider.OnPointerClick(Pointer);
        // Turning the enable toggle on and then off again passes through to the root toggle. The
        // root reports true, then false, and ends off.
        Assert.Equal(new[] { true, false }, root);
        Assert.False(advanced.RootEnableToggleSlider.state);
    }

    [Fact]
    public void ButtonsCountTheirClicksAndIgnorePressesInTheDeadZone()
    {
        StartCore();
        GameObject go = Inactive("Reset");
        go.AddComponent<Button>();
        var clicks = go.AddComponent<RunAfterNumberOfClicks>();
        clicks.numberOfClicks = 3;
        int runs = 0;
        clicks.MethodToRun.AddListener(() => runs++);
        go.SetActive(true);
        Frames(1);
        // Four clicks with a threshold of three: the third runs the method once, and the fourth is
        // expected to leave the click count at 1.
        for (int i = 0; i < 4; i++)
            go.GetComponent<Button>().OnPointerClick(Pointer);
        Assert.Equal((1, 1), (runs, clicks.clickCount));

        GameObject buttonObject = Inactive("Dial");
        buttonObject.transform.localPosition = new Vector3(100, 100, 0);
        var button = buttonObject.AddComponent<CustomButton>();
        // The dead zone is a child at the button's own position (100, 100). A press at (110, 90)
        // falls near it and is ignored, while one at (200, 100), 100 units away, presses the
        // button.
        Set(button, "deadZone", Inactive("DeadZone", buttonObject.transform).transform);
        buttonObject.SetActive(true);
        Input.mousePosition = new Vector3(110, 90, 0);
        button.OnPointerDown(Pointer);
        Assert.False(button.isPressed);
        Input.mousePosition = new Vector3(200, 100, 0);
        button.OnPointerDown(Pointer);
        Assert.True(button.isPressed);
        button.OnPointerUp(Pointer);
        Assert.False(button.isPressed);
    }

    [Fact]
    public void TherapySessionScreenFollowsTheSessionAndStoresItsSettings()
    {
        Manager manager = StartCore();
        GameObject go = Inactive("TherapySessions");
        var screen = Wire(go.AddComponent<TherapySessionsUI>());
        var gameTypes = (CustomToggleGroup)Get(screen, "gameTypeToggleGroup");
        // The game-type group gets three toggles, indexed 0 to 2, so the later value 2 selects the
        // third.
        for (int i = 0; i < 3; i++)
            gameTypes.Toggles.Add(Add<Toggle>("Game" + i, gameTypes.transform));
        var weightSupport = new[] { Add<ToggleSlider>("WeightSupport0", go.transform), Add<ToggleSlider>("WeightSupport1", go.transform) };
        // The gait-symmetry, feet-load and both weight-support sliders each get an Image and a
        // toggled colour before the screen is activated. A later check reads the colour back from
        // the Image.
        foreach (var toggle in new[] { (ToggleSlider)Get(screen, "showGaitSymmetryToggle"), (ToggleSlider)Get(screen, "showFeetLoadToggle"), weightSupport[0], weightSupport[1] })
        {
            toggle.gameObject.AddComponent<Image>();
            toggle.toggledColor = Color.white;
        }
        Set(screen, "showWeightSupportToggles", weightSupport);
        GameObject blockObject = Inactive("GameOptions");
        var gaming = Wire(blockObject.AddComponent<ShowHideGamingOptions>());
        gaming.GameTypeToggleGroup = gameTypes;
        go.SetActive(true);
        blockObject.SetActive(true);
        Frames(2);
        var created = (CanvasGroup)Get(screen, "CreateNewSessionPanel");
        var paused = (CanvasGroup)Get(screen, "SessionPausedPanel");
        // With no session, the create-session panel shows and the paused panel is hidden.
        Assert.Equal((1f, 0f), (created.alpha, paused.alpha));

        manager.TherapySessionReady();
        manager.TherapySessionOngoing();
        // Once the session is ongoing the paused panel takes over and blocks raycasts. Finishing
        // the session brings up the finished panel.
        Assert.Equal((0f, 1f, true), (created.alpha, paused.alpha, paused.blocksRaycasts));
        manager.TherapySessionFinish();
        Assert.Equal(1f, ((CanvasGroup)Get(screen, "SessionFinishedPanel")).alpha);

        manager.CurrentPlayer.TherapyGameType = GameTypes.Game2;
        manager.CurrentPlayer.ShowFeetLoad = false;
        // Discarding changes ends the session and refreshes the screen from the current player:
        // game type 2 and feet load off.
        SaveLoadManager.Instance.DiscardPlayerChanges();
        Assert.Equal(TherapySessionState.NoSession, manager.TherapySessionState);
        Assert.Equal(2, gameTypes.Value);
        Assert.False(((ToggleSlider)Get(screen, "showFeetLoadToggle")).state);

        // Clicking the second weight-support slider switches the first off and resets its Image to
        // the normal colour.
        weightSupport[1].OnPointerClick(Pointer);
        Assert.False(weightSupport[0].state);
        Assert.Equal(weightSupport[0].normalColor, weightSupport[0].GetComponent<Image>().color);
        // Saving writes both to the client message's Lnk fields and to the temporary player,
        // including weight support left off.
        screen.SaveTherapySessionSettings();
        Assert.Equal(new[] { 1, 0, 0 }, manager.clientMessage.Lnk.Gts);
        Assert.Equal(2, manager.clientMessage.Lnk.Lvl);
        Assert.Equal((GameTypes.Game2, false, false), (manager.TempPlayer.TherapyGameType, manager.TempPlayer.ShowFeetLoad, manager.TempPlayer.ShowWeightSupport));

        // The device's game socket is not polled: the game options are covered and the gait tutor picked.
        Feed(manager, 0);
        Frames(1);
        Assert.True(gaming.BlockGameOptions.activeSelf);
        Assert.Equal((int)GameTypes.GaitTutor, gameTypes.Value);
    }
}
