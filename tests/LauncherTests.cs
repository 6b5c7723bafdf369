/*
 * Covers launcher start-up and its frame windows: the progress window, remembering the tab across
 * restarts, the about and settings tabs, the top panel on a computer and on a phone, the tutorial
 * overlay and quitting. FramesFor advances the engine in real time because several checks depend
 * on time passing. A fresh start needs Engine.Reset before StartLauncher is called again.
 */
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class LauncherTests : EngineTest
{
    /// <summary>
    /// Steps the engine until the wall-clock deadline passes, sleeping 10 ms between steps. The
    /// number of steps therefore depends on machine speed, not on the seconds given.
    /// </summary>
    static void FramesFor(double seconds)
    {
        var end = System.DateTime.Now.AddSeconds(seconds);
        while (System.DateTime.Now < end)
        {
            Engine.Step();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void StartingShowsProgressThenOpensTheSavedTab()
    {
        var updater = Path.Combine(Application.dataPath, "../wyUpdate.exe");
        File.Copy(Path.Combine(Application.dataPath, "Resources/Config/Init Files/wyUpdate.exe"), updater, true);
        try
        {
            var main = StartLauncher();
            Assert.True(main.progressWindow.IsOpened);
            Assert.Equal("Loading UI...", main.progressWindow.title);
            Assert.True(Tab(main, 0).IsOpened);
            // The window is still open at 2.2 s and closed by 2.7 s, which brackets how long the
            // first start keeps it up.
            FramesFor(2.2);
            Assert.True(main.progressWindow.IsOpened);
            FramesFor(0.5);
            Assert.False(main.progressWindow.IsOpened);
            Assert.Contains("Checking for updates", Log);
            Assert.Equal("True", Configuration.GetValue("NotFirst"));

            // Each home button stores its tab index under MenuTab: the installed button stores 1
            // and the supported-products button stores 2.
            main.homeWindow.swInstalledButton.OnClick();
            Assert.Equal(1, PlayerPrefs.GetInt("MenuTab", 0));
            main.homeWindow.ProductSupportedButton.OnClick();
            Assert.Equal(2, PlayerPrefs.GetInt("MenuTab", 0));
            Assert.True(Tab(main, 2).IsOpened);
            Assert.False(Tab(main, 1).IsOpened);
        }
        finally
        {
            File.Delete(updater);
        }

        // After a reset the saved tab 2 reopens. Without the updater file the progress window is
        // gone within 1.2 s, while the first start still showed it at 2.2 s.
        Engine.Reset();
        var again = StartLauncher();
        Assert.True(Tab(again, 2).IsOpened);
        FramesFor(1.2);
        Assert.False(again.progressWindow.IsOpened);
    }

    [Fact]
    public void AboutOpensTheVendorPages()
    {
        var main = StartLauncher();
        var about = (AboutWindow) Tab(main, 3);
        main.homeWindow.tabGroup.buttons[3].OnClick();

        // The four OpenURL lines must appear in this order. The last two show that the support
        // link changes with both the language and the platform.
        about.homepageButton.OnClick();
        about.supportButton.OnClick();
        Localization.Instance.currentLanguageCode = "ko";
        about.supportButton.OnClick();
        Application.platform = RuntimePlatform.Android;
        about.supportButton.OnClick();

        // Keeps only the log lines that begin with the 9-character prefix OpenURL: and cuts that
        // prefix off.
        var urls = Log.Split('\n').Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9).Trim());
        Assert.Equal(new[] { "http://www.vendor.example", "http://support.vendor.example",
            "http://support.vendor.example/ko/software/roboplus2.htm", "http://support.vendor.example/ko/software/roboplus_mobile.htm" }, urls);

        about.ClickCancel();
        Assert.True(Tab(main, 2).IsOpened);
        Assert.False(about.IsOpened);
    }

    [Fact]
    public void SettingTogglesTheShortcutLabels()
    {
        var main = StartLauncher();
        var setting = (SettingWindow) Tab(main, 4);
        var labels = main.homeWindow.transform.GetComponentsInChildren<UIShortcutLabel>();

        Assert.Equal(5, labels.Length);
        Assert.False(setting.hotkeys.IsChecked);
        Assert.All(labels, l => Assert.False(l.gameObject.activeSelf));

        setting.hotkeys.OnClick();
        Assert.All(labels, l => Assert.True(l.gameObject.activeSelf));
        Assert.True(Configuration.GetBool("hotkeys"));

        setting.ClickCancel();
        Assert.True(Tab(main, 2).IsOpened);
    }

    [Fact]
    public void TopFrameOpensAsAWindowOnAComputerAndSlidesOnAPhone()
    {
        var main = StartLauncher();
        var top = main.topWindow;
        Assert.True(top.IsOpened);
        top.dimButton.OnClick();
        Assert.False(top.IsOpened);
        Assert.False(top.gameObject.activeSelf);
        top.openPanelButton.OnClick();
        Assert.True(top.gameObject.activeSelf);

        Application.platform = RuntimePlatform.Android;
        // On a phone with a root height of 1024, closing slides the panel down; after 0.8 s it
        // rests at y = -640 - 256 = -896.
        UIRoot.list[0].manualHeight = 1024;
        top.closePanelButton.OnClick();
        FramesFor(0.8);
        Assert.False(top.IsOpened);
        Assert.Equal(-640 - 256, top.CachedTransform.localPosition.y);

        // On a phone the installed tab shows the open-panel and dim buttons and hides the logo.
        // The supported tab reverses this and slides the panel back to y = 0.
        main.homeWindow.swInstalledButton.OnClick();
        Assert.True(top.openPanelButton.gameObject.activeSelf && top.dimButton.gameObject.activeSelf);
        Assert.False(top.logo.enabled);

        main.homeWindow.swSupportedButton.OnClick();
        Assert.False(top.openPanelButton.gameObject.activeSelf);
        Assert.True(top.logo.enabled);
        FramesFor(0.8);
        Assert.True(top.IsOpened);
        Assert.Equal(0, top.CachedTransform.localPosition.y);
    }

    [Fact]
    public void TutorialShowsWhileItsWindowIsOpenAndUndimmed()
    {
        var main = StartLauncher();
        var home = main.homeWindow;
        // The tutorial is active only while home is open and undimmed. Once TutorialHide is set it
        // stays hidden, even after home is opened again.
        Assert.True(home.tutorialWindow.gameObject.activeSelf);

        home.Close();
        Assert.False(home.tutorialWindow.gameObject.activeSelf);

        main.dimWindow.Open();
        home.Open();
        Assert.False(home.tutorialWindow.gameObject.activeSelf);
        main.dimWindow.Close();

        home.Open();
        Assert.True(home.tutorialWindow.gameObject.activeSelf);
        home.TutorialHide = true;
        Assert.False(home.tutorialWindow.gameObject.activeSelf);
        home.Open();
        Assert.False(home.tutorialWindow.gameObject.activeSelf);
    }

    [Fact]
    public void QuitEndsTheLoopAndDisconnectsBluetooth()
    {
        var main = StartLauncher();
        // Installed for this test only and cleared in finally, so later tests start without a
        // plugin.
        PlatformPluginsManager.bluetooth = new BluetoothPlugin();
        try
        {
            main.topWindow.transform.GetComponentsInChildren<UICommonButton>().Single(b => b.name == "Quit").OnClick();
            // Returns only because the Quit click ends the loop; the log then shows the
            // disconnect.
            Engine.Run();
        }
        finally
        {
            PlatformPluginsManager.bluetooth = null;
        }

        Assert.Contains("Bluetooth: disconnected", Log);
    }
}
