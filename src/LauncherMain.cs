/*
 * Launcher entry screen built on GUIMainBase's staged hooks: awake wiring of the home and top
 * windows, an .exe file dialog, data loading, and an async start-up step. That step shows
 * progress, waits, and checks for updates on non-mobile platforms. OpenWinform records the program
 * the user picks so the installed-software list can find and launch it later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LauncherMain : GUIMainBase
{
    public UITabButtonGroup mainTab;
    public LauncherHomeWindow homeWindow;

    public TopFrameWindow topWindow;

    public static bool IsTutorialMode = true;

    protected override void OnAwakeData()
    {
        base.OnAwakeData();

        homeWindow.OnFindSubWindow();
    }

    protected override void OnAwakeEvent()
    {
        homeWindow.OnRegisterEvent();
        topWindow.OnRegisterEvent();
        // One key pair offering only the exe extension; OpenWinform uses its "Open" key.
        _InitializeDialogThread(new[]
        {
            new WinformThread.KeyExtensionPair
            {
                openKey = "Open",
                saveKey = "Save",
                extensions = new[] {"exe"},
                openTitle = SingletonBase<Localization>.Instance.Get("msg_choose_exe")
            }
        });
    }

    protected override void OnLoadUI()
    {
        homeWindow.OnLoadData();
        topWindow.OnLoadData();
    }

    protected override IEnumerator OnLoadUIAsync()
    {
        string recentlyProduct = Configuration.GetValue("recentProduct");
        Debug.LogWarning("recentProduct : " + recentlyProduct);
        homeWindow.SelectRecentlyProduct(recentlyProduct);
        
        progressWindow.SetText("Loading UI...", string.Empty);
        progressWindow.Open();
        
        string notFirst = Configuration.GetValue("NotFirst");
        // Waits 1 s once NotFirst has been stored as "True" and 2.5 s otherwise; the flag is
        // written right after, so only the first start waits longer.
        yield return new WaitForSeconds(notFirst == bool.TrueString ? 1.0f : 2.5f);
        Configuration.SetValue("NotFirst", bool.TrueString);

        if(!PlatformPluginsManager.IsMobile)
            AutoCheckForUpdates();
        
        progressWindow.Close();
    }
    
    
    protected override void OnQuitUI()
    {
        base.OnQuitUI();
        if (PlatformPluginsManager.bluetooth != null)
        {
            StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
        }
    }

    protected override void OnClickQuit()
    {
        base.OnClickQuit();
    }

    public void OpenWinform(string swName)
    {
        // On a chosen file, stores its full path in PlayerPrefs under the program's name.
        // SWInstalledWindow checks that path and launches it.
        _OpenWinform("Open", () =>
        {
            PlayerPrefs.SetString(swName, _fileFullPath);
            PlayerPrefs.Save();

            // Takes the last path segment and drops ".exe", so C:\Apps\Tool.exe gives the name
            // Tool; the replace is case-sensitive.
            string[] nameSplit = _fileFullPath.Split('\\', '/');
            string shortcutName = nameSplit[nameSplit.Length - 1].Replace(".exe", string.Empty);
            System.Shortcut.Shortcut.Create(shortcutName, _fileFullPath);

            dimWindow.Close();
        }, null);
    }
}
