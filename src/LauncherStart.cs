/*
 * Builds the launcher's scene in code and runs it. Main calls Build, which passes BuildScene to
 * Engine.LoadScene, so no object's Awake runs until the whole scene exists. Engine.Run then steps
 * frames until the launcher quits. BuildScene makes the support objects, the home window with five
 * tab windows, the top frame and the shared message windows. It wires buttons and popups to window
 * methods and adds LauncherMain last, handing it every reference.
 */
using System;
using UnityEngine;
using R301;
using Window = R301.Standard.Window;

/// <summary>
/// The start: does the engine's part. It builds the launcher's objects as its scene would, hands
/// them to the engine and runs the frame loop.
/// </summary>
public static class LauncherStart
{
    public static void Main()
    {
        Build();
        Engine.Run();
    }

    /// <summary>
    /// Builds the launcher's scene; Awake runs for every object once all of them are built.
    /// </summary>
    public static LauncherMain Build()
    {
        // LoadScene calls the builder before it returns, so main is set by the time it is
        // returned.
        LauncherMain main = null;
        Engine.LoadScene(() => main = BuildScene());
        return main;
    }

    /// <summary>
    /// With a null parent the object stays at the root. Adding the component registers it with the
    /// engine, and during a load its Awake waits until the scene is built.
    /// </summary>
    private static T Make<T>(string name, Component parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent == null ? null : parent.transform;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Windows start inactive, so only Open shows them. A dimmed window gets a child sprite as its
    /// dim.
    /// </summary>
    private static T MakeWindow<T>(string name, Component parent = null, bool dimmed = false) where T : Window
    {
        var window = Make<T>(name, parent);
        if (dimmed)
            window.dim = Make<UISprite>("Dim", window);
        window.gameObject.SetActive(false);
        return window;
    }

    private static MessageWindow MakeMessageWindow(string name)
    {
        var window = MakeWindow<MessageWindow>(name, null, true);
        window.textViewer = Make<UITextViewer>("Text", window);
        return window;
    }

    /// <summary>
    /// The button joins the group's list so that Tab can close the other windows. Its name comes
    /// from the window's name, for example "About Tab".
    /// </summary>
    private static UITabButton2 MakeTab(UITabButtonGroup group, Window window)
    {
        var button = Make<UITabButton2>(window.name + " Tab", group);
        button.tabGroup = group;
        button.window = window;
        group.buttons.Add(button);
        Make<UIShortcutLabel>("Shortcut", button);
        return button;
    }

    /// <summary>
    /// Each entry is the widget type of one column; a null entry leaves that column with no widget.
    /// </summary>
    private static UIList3 MakeList(Component window, params Type[] rowLayout)
    {
        var list = Make<UIList3>("List", window);
        list.rowLayout = rowLayout;
        return list;
    }

    private static UICommonButton MakePopupButton(Component window, Action<string> onSelectionChange)
    {
        var button = Make<UICommonButton>("Popup", window);
        // The popup sits on the button's own object, so GetComponent on the button finds it later.
        button.gameObject.AddComponent<UIPopupList>().onSelectionChange = onSelectionChange;
        return button;
    }

    private static LauncherMain BuildScene()
    {
        Make<UIRoot>("UI Root");
        Make<Perform>("Perform");
        Make<LauncherDataBase>("LauncherDataBase");
        Make<ManagerDataBase>("ManagerDataBase");

        var mainObject = new GameObject("Launcher");

        // The home window and the windows of its five tabs.
        var home = Make<LauncherHomeWindow>("Home");
        home.openOnStart = true;
        home.tutorialWindow = Make<TutorialWindow>("Tutorial", home);
        home.tutorialWindow.Hide();
        // The group is on the home window itself, so Window.Open on home also opens its default
        // tab.
        var tabs = home.gameObject.AddComponent<UITabButtonGroup>();
        home.tabGroup = tabs;

        var supported = MakeWindow<SWSupportedWindow>("Supported Programs", home);
        var installed = MakeWindow<SWInstalledWindow>("Installed Programs", home);
        var products = MakeWindow<ProductSupportedWindow>("Supported Products", home);
        var about = MakeWindow<AboutWindow>("About", home);
        var setting = MakeWindow<SettingWindow>("Setting", home);

        home.swSupportedWindow = supported;
        // The null first entry leaves column 0 empty. Rows get eight columns: a label in column 1,
        // sprites in columns 2 to 6, and a button in column 7.
        supported.swList = MakeList(supported, null, typeof(UILabel), typeof(UISlicedSprite), typeof(UISlicedSprite),
            typeof(UISlicedSprite), typeof(UISlicedSprite), typeof(UISlicedSprite), typeof(UIScrollableButton));
        supported.productButton = MakePopupButton(supported, supported.ChangeProduct);
        // One popup drives both lists: a selection reaches supported.ChangeProduct first and then
        // installed.ChangeProduct.
        supported.productButton.GetComponent<UIPopupList>().onSelectionChange += installed.ChangeProduct;
        installed.swList = MakeList(installed, null, typeof(UILabel), typeof(UIScrollableButton), typeof(UIScrollableButton));
        products.swList = MakeList(products, null, typeof(UITexture));
        products.productButton = MakePopupButton(products, products.ChangeSW);
        about.homepageButton = Make<UICommonButton>("Homepage", about);
        about.supportButton = Make<UICommonButton>("Support", about);
        setting.hotkeys = Make<UIToggleButton>("Hotkeys", setting);

        // The order of these calls sets the tab indexes that defaultTabIndex and onTab refer to.
        home.swSupportedButton = MakeTab(tabs, supported);
        home.swInstalledButton = MakeTab(tabs, installed);
        home.ProductSupportedButton = MakeTab(tabs, products);
        MakeTab(tabs, about);
        MakeTab(tabs, setting);

        // The top frame: its panel buttons and dim open and close it.
        var top = Make<TopFrameWindow>("Top Frame");
        top.openOnStart = true;
        top.closePosition = new Vector3(0, -640, 0);
        top.logo = Make<UITexture>("Logo", top);
        top.openPanelButton = Make<UICommonButton>("Open Panel", top);
        top.openPanelButton.onClick += top.Open;
        top.closePanelButton = Make<UICommonButton>("Close Panel", top);
        top.closePanelButton.onClick += top.Close;
        top.dimButton = Make<UICommonButton>("Dim", top);
        top.dimButton.onClick += top.Close;
        var quit = Make<UICommonButton>("Quit", top);

        var progress = MakeWindow<ProgressWindow>("Progress");
        var message = MakeMessageWindow("Message");
        var confirm = MakeMessageWindow("Confirm");
        var dim = MakeWindow<Window>("Dim Window", null, true);

        // The main object comes last, so that every widget has woken when it starts the windows.
        var main = mainObject.AddComponent<LauncherMain>();
        main.homeWindow = home;
        main.mainTab = tabs;
        main.topWindow = top;
        main.progressWindow = progress;
        main.messageWindow = message;
        main.confirmWindow = confirm;
        main.dimWindow = dim;
        supported.launcherMain = main;
        installed.launcherMain = main;
        products.launcherMain = main;
        // OnClickQuit is protected, so it is reached by name through SendMessage. A subclass
        // override is found first because the search starts at the runtime type.
        quit.onClick += () => main.gameObject.SendMessage("OnClickQuit");

        return main;
    }
}
