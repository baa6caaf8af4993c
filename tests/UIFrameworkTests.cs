using System.Collections.Generic;
using JalreFen;
using Rewired;
using Rewired.ControllerExtensions;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 37: input and UI framework. The scene holds the interaction stack with its mouse and
/// Rewired event generators, a UI camera registered for raycasts, and menus whose filters sit on
/// the stack; input is given through the Input and Rewired stand-ins and runs through the frame loop.
[Collection("engine")]
public class UIFrameworkTests : System.IDisposable
{
    // Rewired action ids RewiredEventGenerator polls.
    private const int Confirm = 1, StickX = 3, StickY = 4;

    // An orthographic UI camera at z -10 (5 units half-height on a 1920x1080 screen: 108 px a unit).
    private static readonly Vector2 ScreenCentre = new Vector2(960, 540);

    private static void NewScene()
    {
        Host.Reset("MainMenu");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
    }

    // Input and Rewired state outlive a scene: leave them clear for the next test.
    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    /// The system objects and the UI camera, as the boot scene's system prefab and a menu scene hold them.
    private static void AddInputSystems()
    {
        GameObject system = new GameObject("SystemPrefab");
        system.AddComponent<UIInteractionStack>();
        system.AddComponent<WingroveRoot>();
        system.AddComponent<MouseEventGenerator>();
        system.AddComponent<RewiredEventGenerator>();
        system.AddComponent<UIPopupManager>();

        GameObject cameraObject = new GameObject("UICamera");
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        cameraObject.AddComponent<UIInteractionCamera>().Set("m_camera", camera).Set("m_raycastLayers", (LayerMask)~0);
    }

    /// A menu: its selectables are those under it; a mouse and a gamepad filter put it on the stacks while enabled.
    private static GameObject Menu(string name, Transform parent = null)
    {
        GameObject menu = new GameObject(name);
        if (parent != null) menu.transform.SetParent(parent, false);
        AddFilters(menu);
        return menu;
    }

    private static void AddFilters(GameObject menu)
    {
        UIInteractionFilterMaskUnderHierarchy mask = menu.AddComponent<UIInteractionFilterMaskUnderHierarchy>().Set("m_hierarchy", menu);
        menu.AddComponent<UIInteractionFilterStandardMouse>().Set("m_filterMask", mask).Set("m_autoAddRemoveMouse", true);
        menu.AddComponent<UIInteractionFilterStandardController>().Set("m_filterMask", mask).Set("m_autoAddRemoveController", true);
    }

    /// A StandardButton as a prefab lays it out: collider, background sprite, text, hover highlight.
    private static StandardButton Button(string name, Transform parent, Vector3 position, bool isDefault = false)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.2f);
        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        GameObject text = new GameObject("Text");
        text.transform.SetParent(go.transform, false);
        tk2dTextMesh textMesh = text.AddComponent<tk2dTextMesh>();
        GameObject hover = new GameObject("Hover");
        hover.transform.SetParent(go.transform, false);
        hover.SetActive(false);
        return go.AddComponent<StandardButton>()
            .Set("m_backgroundSprite", sprite).Set("m_textSetter", textMesh).Set("m_textSetterBumpNode", text.transform)
            .Set("m_hoverHierarchy", hover).Set("m_isDefault", isDefault)
            .Set("m_spriteStandard", "button").Set("m_spriteDown", "button_down").Set("m_spriteDisabled", "button_off")
            .Set("m_textDownOffset", new Vector3(0, -0.1f, 0))
            .Set("m_audioEventOnDownPress", "UI_BUTTON_DOWN").Set("m_audioEventOnSuccessfulClick", "UI_BUTTON_CLICK");
    }

    private static void GamepadPress(int action)
    {
        ReInput.players.GetPlayer(0).SetButton(action, true);
        EngineLoop.Frame();
        ReInput.players.GetPlayer(0).SetButton(action, false);
        EngineLoop.Frame();
    }

    private static bool IsHovered(StandardButton button)
    {
        return button.transform.Find("Hover").gameObject.activeSelf;
    }

    [Fact]
    public void MouseClickOnAButtonRaisesItsClickThroughTheMouseFilter()
    {
        NewScene();
        StandardButton ok = null, cancel = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            GameObject menu = Menu("Menu");
            ok = Button("OK", menu.transform, new Vector3(-3, 0, 0));
            cancel = Button("Cancel", menu.transform, new Vector3(3, 0, 0));
        });
        List<string> clicked = new List<string>();
        ok.OnClick += () => clicked.Add("OK");
        cancel.OnClick += () => clicked.Add("Cancel");

        Input.SetMousePosition(ScreenCentre + new Vector2(-3 * 108, 10));
        EngineLoop.Frame();
        Assert.True(IsHovered(ok));
        Assert.False(IsHovered(cancel));

        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Assert.Equal("button_down", ok.GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.Empty(clicked);

        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Assert.Equal(new[] { "OK" }, clicked);
        Assert.Equal("button", ok.GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.Equal(new[] { "UI_BUTTON_DOWN", "UI_BUTTON_CLICK" }, WingroveRoot.PostedEventNames.ToArray());
        Assert.True(Cursor.visible);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void GamepadHighlightsTheDefaultButtonMovesWithTheStickAndConfirmClicks()
    {
        NewScene();
        StandardButton ok = null, cancel = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            GameObject menu = Menu("Menu");
            ok = Button("OK", menu.transform, new Vector3(-3, 0, 0), isDefault: true);
            cancel = Button("Cancel", menu.transform, new Vector3(3, 0, 0));
        });
        List<string> clicked = new List<string>();
        ok.OnClick += () => clicked.Add("OK");
        cancel.OnClick += () => clicked.Add("Cancel");

        UIInteractionStack.Instance.ChangeStack(false); // what SwitchControlMethod's gamepad button does
        EngineLoop.Frame();
        Assert.True(IsHovered(ok));
        Assert.False(Cursor.visible);

        ReInput.players.GetPlayer(0).SetAxis2D(StickX, StickY, new Vector2(1, 0));
        EngineLoop.Frame();
        ReInput.players.GetPlayer(0).SetAxis2D(StickX, StickY, Vector2.zero);
        EngineLoop.Frame();
        Assert.False(IsHovered(ok));
        Assert.True(IsHovered(cancel));

        GamepadPress(Confirm);
        Assert.Equal(new[] { "Cancel" }, clicked);
        Assert.True(IsHovered(cancel));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// The standard message pop-up prefab: header, body, confirm and cancel buttons, and filters
    /// that put it above the menus while it is showing (the mouse filter blocks what lies beneath).
    private static GameObject StandardPopupPrefab()
    {
        return EngineLoop.BuildPrefab("StandardPopup", root =>
        {
            new GameObject("Header").AddComponent<tk2dTextMesh>().transform.SetParent(root.transform, false);
            new GameObject("Body").AddComponent<tk2dTextMesh>().transform.SetParent(root.transform, false);
            Button("ConfirmButton", root.transform, new Vector3(-3, 0, -1), isDefault: true);
            Button("CancelButton", root.transform, new Vector3(3, 0, -1));
            AddFilters(root);
            root.GetComponent<UIInteractionFilterStandardMouse>().Set("m_blockMouseActionsAlways", true);
        });
    }

    private static ProcessedLanguageData.ProcessedString Text(string s)
    {
        return new ProcessedLanguageData.ProcessedString(s, 0);
    }

    private static UIPopUp ShownPopup()
    {
        return Object.FindObjectOfType<UIPopUp>();
    }

    [Fact]
    public void PopupShownFromAMenuTakesTheGamepadAndItsConfirmRunsTheActionAndClosesIt()
    {
        NewScene();
        GameObject prefab = StandardPopupPrefab();
        StandardButton delete = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            Host.Add<StandardPopupHelper>("PopupHelper").Set("m_standardPopupPrefab", prefab);
            delete = Button("DeleteSave", Menu("SlotMenu").transform, new Vector3(-3, 0, 0), isDefault: true);
        });
        int confirmed = 0;
        // As SaveSlotDisplay asks before deleting a save.
        delete.OnClick += () => StandardPopupHelper.Instance.ShowStandardPopup(Text("Delete?"), Text("Gone for good."), Text("Yes"), Text("No"), () => confirmed++);
        UIInteractionStack.Instance.ChangeStack(false);
        EngineLoop.Frame();
        Assert.True(IsHovered(delete));

        GamepadPress(Confirm);
        EngineLoop.Frame(); // the next frame's highlight pass reaches the pop-up first
        UIPopUp popup = ShownPopup();
        Assert.NotNull(popup);
        Assert.Same(UIPopupManager.Instance.transform, popup.transform.parent);
        Assert.False(IsHovered(delete));
        Assert.True(IsHovered(popup.transform.Find("ConfirmButton").GetComponent<StandardButton>()));
        Assert.Equal(0, confirmed);

        GamepadPress(Confirm);
        Assert.Equal(1, confirmed);
        Assert.Null(ShownPopup());
        EngineLoop.Frame();
        Assert.True(IsHovered(delete));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PopupCancelOnlyClosesOkOnlyHidesCancelAndDismissingClosesTheNewestFirst()
    {
        NewScene();
        GameObject prefab = StandardPopupPrefab();
        StandardButton menuButton = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            Host.Add<StandardPopupHelper>("PopupHelper").Set("m_standardPopupPrefab", prefab);
            menuButton = Button("MenuButton", Menu("Menu").transform, new Vector3(3, 0, 0));
        });
        int confirmed = 0, menuClicks = 0;
        menuButton.OnClick += () => menuClicks++;
        EngineLoop.Frame();

        // A mouse click on Cancel, which lies over a menu button: the pop-up takes it, the menu doesn't.
        StandardPopupHelper.Instance.ShowStandardPopup(Text("Quit?"), Text(""), Text("Yes"), Text("No"), () => confirmed++);
        Input.SetMousePosition(ScreenCentre + new Vector2(3 * 108, 0));
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Assert.Null(ShownPopup());
        Assert.Equal(0, confirmed);
        Assert.Equal(0, menuClicks);

        // OK-only: no cancel button.
        StandardPopupHelper.Instance.ShowStandardPopupOKOnly(Text("Saved"), Text(""), Text("OK"), null);
        Assert.False(ShownPopup().transform.Find("CancelButton").gameObject.activeSelf);

        // Two pop-ups: closing the current one (as PauseMenuPopup's close does) closes the newest only,
        // and its dismissed callback runs.
        UIPopUp first = ShownPopup();
        List<string> dismissed = new List<string>();
        UIPopupData data = new UIPopupData { PopupDismissedCallback = p => dismissed.Add(p.name) };
        UIPopUp second = UIPopupManager.Instance.DisplayPopup(prefab, data);
        second.name = "Second";
        UIPopupManager.Instance.DismissCurrentPopup();
        EngineLoop.Frame();
        Assert.Equal(new[] { "Second" }, dismissed);
        Assert.True(first != null);
        Assert.True(second == null);
        UIPopupManager.Instance.DismissCurrentPopup();
        UIPopupManager.Instance.DismissCurrentPopup(); // none left: nothing happens
        EngineLoop.Frame();
        Assert.True(first == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ScreenManagerShowsOneScreenAtATimeAndInputFollowsTheShownScreen()
    {
        NewScene();
        UIScreen main = null, options = null;
        StandardButton optionsButton = null, backButton = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            GameObject ui = new GameObject("UI");
            ui.AddComponent<UIScreenManager>();
            main = Menu("MainScreen", ui.transform).AddComponent<UIScreen>();
            optionsButton = Button("Options", main.transform, Vector3.zero);
            options = Menu("OptionsScreen", ui.transform).AddComponent<UIScreen>();
            backButton = Button("Back", options.transform, Vector3.zero);
            options.gameObject.SetActive(false);
        });
        // As MainMenuMainScreen and SlotSelectScreen wire their buttons.
        optionsButton.OnClick += () => UIScreenManager.Instance.ShowScreen(options);
        backButton.OnClick += () => UIScreenManager.Instance.ShowScreen(main);

        Input.SetMousePosition(ScreenCentre);
        MouseClick();
        Assert.False(main.gameObject.activeSelf);
        Assert.True(options.gameObject.activeSelf);

        // The same spot now holds Back: only the shown screen's filter is on the stack.
        MouseClick();
        Assert.True(main.gameObject.activeSelf);
        Assert.False(options.gameObject.activeSelf);

        // By name (as CutsceneInstructionStart asks), then none; an unknown name also hides all.
        UIScreenManager.Instance.ShowScreen("OptionsScreen");
        Assert.True(options.gameObject.activeSelf);
        Assert.False(main.gameObject.activeSelf);
        UIScreenManager.Instance.ShowNoScreen();
        Assert.False(options.gameObject.activeSelf);
        UIScreenManager.Instance.ShowScreen(main);
        UIScreenManager.Instance.ShowScreen("NoSuchScreen");
        Assert.False(main.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static void MouseClick()
    {
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    [Fact]
    public void ControlPromptsFollowTheLastControllerUsed()
    {
        NewScene();
        Texture2D keyboard = new Texture2D(1, 1), ps4 = new Texture2D(1, 1), steam = new Texture2D(1, 1);
        HowToPlayImageRefSet images = ScriptableObject.CreateInstance<HowToPlayImageRefSet>()
            .Set("m_defaultOrMouseKeyboardTexture", keyboard).Set("m_ps4ControllerTexture", ps4).Set("m_steamControllerTexture", steam);
        EngineLoop.LoadObjects(AddInputSystems);

        Joystick dualShock = new Joystick(1, "Sony DualShock 4");
        dualShock.AddExtension(new DualShock4Extension());
        ReInput.players.GetPlayer(0).controllers.SetLastActiveController(dualShock);
        EngineLoop.Frame();
        Assert.Equal(ControlPromptDisplayHelpers.ControllerMapSpriteType.PS4, ControlPromptDisplayHelpers.GetMapSpriteType());
        Assert.Same(ps4, images.GetTexture());

        // Any other pad shows the Steam prompts, but only while the gamepad controls the menus.
        ReInput.players.GetPlayer(0).controllers.SetLastActiveController(new Joystick(2, "XInput Gamepad"));
        EngineLoop.Frame();
        Assert.Equal(ControlPromptDisplayHelpers.ControllerMapSpriteType.STEAM, ControlPromptDisplayHelpers.GetMapSpriteType());
        Assert.Same(keyboard, images.GetTexture());
        UIInteractionStack.Instance.ChangeStack(false);
        Assert.Same(steam, images.GetTexture());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RumbleKickAndPositionalRumbleDriveThePadMotorsAndDieAway()
    {
        NewScene();
        Rumbler hit = null;
        GameObject explosion = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            GameObject rumble = new GameObject("Rumble");
            rumble.AddComponent<RumbleMixer>();
            hit = new GameObject("Hit").AddComponent<Rumbler>().Set("m_kickIntensity", 1f).Set("m_kickDuration", 0.5f);
            hit.transform.SetParent(rumble.transform, false);
            rumble.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", hit).Set("m_intensityScale", 0.5f);
            explosion = new GameObject("Reactor");
        });
        Joystick pad = new Joystick(1, "Gamepad");
        ReInput.players.GetPlayer(0).controllers.AddController(pad);
        EngineLoop.Frame();
        Assert.Equal(0f, pad.GetVibration(0));

        // As ShipSystemHealth does when a system is hit.
        ControllerRumble.Instance.GetRumbleMixerHit().Kick();
        EngineLoop.Frames(2);
        Assert.InRange(pad.GetVibration(0), 0.2f, 0.5f);
        Assert.Equal(pad.GetVibration(0), pad.GetVibration(1));
        EngineLoop.RunUntil(() => pad.GetVibration(0) == 0f, 120);
        Assert.Equal(0f, pad.GetVibration(0));

        // A positional rumble (an exploding reactor, as the camera sees it) is mixed in; while
        // the mixer is stopped (a hyperspace jump) the pad is still.
        RumbleMixer.Instance.RegisterAutoRemove(explosion.transform, 100f, 10f, 3f);
        EngineLoop.Frames(2);
        Assert.Equal(1f, pad.GetVibration(0)); // 3 x 0.5, limited to full
        RumbleMixer.Instance.SetRunning(false);
        EngineLoop.Frames(2);
        Assert.Equal(0f, pad.GetVibration(0));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// Test spy: a filter at the bottom of a stack that logs the presses, repeats and releases the
    /// stack hands it, and counts the times it is told it entered a stack.
    private class ButtonEventLog : UIInteractionFilter
    {
        public readonly List<string> Events = new List<string>();
        public int Enters;

        public override void OnEnterInputStack()
        {
            Enters++;
        }

        public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent e)
        {
            if (e.m_actionType != UIInteractionStack.ButtonPressType.Held || e.m_repeat)
            {
                Events.Add(e.m_buttonPressed + " " + e.m_actionType + (e.m_repeat ? " repeat" : ""));
            }
            return UIInteractionStack.EventResponse.PassEventThrough;
        }
    }

    // A filter on the mouse stack hears it enter once, and only once the mouse is in use.
    [Fact]
    public void AFilterEntersTheMouseStackOnceAndOnlyWhileTheMouseIsInUse()
    {
        NewScene();
        ButtonEventLog first = null, second = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            first = Host.Add<ButtonEventLog>("First").Set("m_autoAddRemoveMouse", true);
        });
        Assert.Equal(1, first.Enters);

        UIInteractionStack.Instance.ChangeStack(false);
        EngineLoop.LoadObjects(() => second = Host.Add<ButtonEventLog>("Second").Set("m_autoAddRemoveMouse", true));
        Assert.Equal(0, second.Enters);
        UIInteractionStack.Instance.ChangeStack(true);
        Assert.Equal(new[] { 2, 1 }, new[] { first.Enters, second.Enters });
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void HeldKeysSendOnePressRepeatsAfterTheInitialDelayAndOneRelease()
    {
        NewScene();
        ButtonEventLog log = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            log = Host.Add<ButtonEventLog>("Log").Set("m_autoAddRemoveController", true);
        });
        UIInteractionStack.Instance.ChangeStack(false);

        // W then S (zoom in and out), each held 0.45 s: the first repeat comes after 0.3 s.
        foreach (int key in new[] { 9, 10 })
        {
            ReInput.players.GetPlayer(0).SetButton(key, true);
            EngineLoop.Frames(27);
            ReInput.players.GetPlayer(0).SetButton(key, false);
            EngineLoop.Frame();
        }
        Assert.Equal(new[]
        {
            "KeyboardUpOrW PressDown repeat", "KeyboardUpOrW Held repeat", "KeyboardUpOrW Release",
            "KeyboardDownOrS PressDown repeat", "KeyboardDownOrS Held repeat", "KeyboardDownOrS Release",
        }, log.Events.ToArray());

        // A paused stack hands nothing on.
        log.Events.Clear();
        UIInteractionStack.Instance.SetPaused(true);
        GamepadPress(Confirm);
        Assert.Empty(log.Events);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MousePressEndsWithoutAClickWhenReleasedOffTheButtonAndDisabledButtonsIgnoreClicks()
    {
        NewScene();
        StandardButton ok = null, cancel = null;
        EngineLoop.LoadObjects(() =>
        {
            AddInputSystems();
            GameObject menu = Menu("Menu");
            ok = Button("OK", menu.transform, new Vector3(-3, 0, 0));
            cancel = Button("Cancel", menu.transform, new Vector3(3, 0, 0));
        });
        List<string> clicked = new List<string>();
        ok.OnClick += () => clicked.Add("OK");
        cancel.OnClick += () => clicked.Add("Cancel");

        // Pressed on OK, dragged onto Cancel, released there.
        Input.SetMousePosition(ScreenCentre + new Vector2(-3 * 108, 0));
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMousePosition(ScreenCentre + new Vector2(3 * 108, 0));
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Assert.Empty(clicked);
        Assert.Equal("button", ok.GetComponent<tk2dSprite>().CurrentSpriteName);
        EngineLoop.Frame();
        Assert.True(IsHovered(cancel));

        // Disabled (as PilotStationPanel does while hyperspace can't be cancelled): its look
        // changes, its hover goes, and a click on it does nothing.
        cancel.SetInteractionEnabled(false);
        Assert.Equal("button_off", cancel.GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.False(IsHovered(cancel));
        MouseClick();
        Assert.Empty(clicked);

        cancel.SetInteractionEnabled(true);
        Assert.Equal("button", cancel.GetComponent<tk2dSprite>().CurrentSpriteName);
        MouseClick();
        Assert.Equal(new[] { "Cancel" }, clicked);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
