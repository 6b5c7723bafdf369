using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// The launcher's main object: it starts the windows, holds the shared progress, message, confirm
/// and dim windows, and the file dialog thread.
/// </summary>
public abstract class GUIMainBase : MonoBehaviour
{
    public enum LogType
    {
        Notice
    }

    public static GUIMainBase Instance;

    public ProgressWindow progressWindow;
    public MessageWindow messageWindow;
    public MessageWindow confirmWindow;
    public R301.Standard.Window dimWindow;

    protected string _fileFullPath;
    private WinformThread _winformThread;

    private void Awake()
    {
        Instance = this;
        OnAwakeData();
        OnAwakeEvent();
    }

    private void Start()
    {
        OnLoadUI();
        StartCoroutine(OnLoadUIAsync());
    }

    private void OnApplicationQuit()
    {
        OnQuitUI();
    }

    protected virtual void OnAwakeData()
    {
    }

    protected virtual void OnAwakeEvent()
    {
    }

    protected virtual void OnLoadUI()
    {
    }

    protected virtual IEnumerator OnLoadUIAsync()
    {
        yield break;
    }

    protected virtual void OnQuitUI()
    {
    }

    protected virtual void OnClickQuit()
    {
        Application.Quit();
    }

    protected void _InitializeDialogThread(WinformThread.KeyExtensionPair[] pairs)
    {
        _winformThread = new WinformThread(pairs);
    }

    /// <summary>
    /// Dims the launcher and shows the open dialog registered under key. A picked file is kept in
    /// _fileFullPath for onOk; a cancel closes the dim. Both run on the main thread.
    /// </summary>
    protected void _OpenWinform(string key, Action onOk, Action onCancel)
    {
        dimWindow.Open();

        _winformThread.Open(key, path =>
        {
            Perform.OnMainThread(() =>
            {
                _fileFullPath = path;
                onOk();
            });
        }, () =>
        {
            Perform.OnMainThread(() =>
            {
                dimWindow.Close();
                if (onCancel != null)
                    onCancel();
            });
        });
    }

    /// <summary>
    /// Runs the updater beside the program, when it is there, in its check mode.
    /// </summary>
    protected void AutoCheckForUpdates()
    {
        var updater = Path.GetFullPath(Path.Combine(Application.dataPath, "../wyUpdate.exe"));

        if (!File.Exists(updater))
            return;

        Debug.Log("Checking for updates: " + updater);

        try
        {
            Process.Start(updater, "/quickcheck /justcheck /noerr");
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString());
        }
    }

    /// <summary>
    /// Shows a notice in the message window, localized when asked, and logs it.
    /// </summary>
    public static void Log(LogType type, string key, bool localize)
    {
        var text = localize ? Localization.Instance.Get(key) : key;

        Debug.Log(type + ": " + text);
        Instance.messageWindow.textViewer.Text = text;
        Instance.messageWindow.Open();
    }
}

public class ProgressWindow : R301.Standard.Window
{
    public string title;
    public string detail;

    public void SetText(string title, string detail)
    {
        this.title = title;
        this.detail = detail;
    }
}

/// <summary>
/// A message with OK, or with OK and Cancel when it asks.
/// </summary>
public class MessageWindow : R301.Standard.Window
{
    public UITextViewer textViewer;
}
