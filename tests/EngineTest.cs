/*
 * Base for every engine test. It gives each test a fresh engine, a temporary home folder with a
 * Desktop that HOME and the XDG variables point at, and console output and errors captured for
 * Log. Dispose restores the console, resets the engine and deletes the folder. The helpers start
 * the launcher, step frames, find list rows by their name label, and answer the native file dialog
 * through xdotool. Tests run one at a time because the environment, the console and the engine are
 * shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine, with its own user folder (preferences, program folders,
/// desktop) and the console captured.
/// </summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// A Guid name gives each test instance its own folder.
    /// </summary>
    protected readonly string home = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The real writers are read before the constructor redirects them, so Dispose can put them
    /// back.
    /// </summary>
    readonly TextWriter console = Console.Out, errors = Console.Error;

    protected EngineTest()
    {
        Directory.CreateDirectory(Path.Combine(home, "Desktop"));
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(home, "Desktop"));
        Engine.Reset();
        Console.SetOut(log);
        Console.SetError(log);
    }

    protected string Log { get { return log.ToString(); } }

    /// <summary>Builds the launcher through the start class and runs its first frame.</summary>
    protected static LauncherMain StartLauncher()
    {
        var main = LauncherStart.Build();
        // One frame lets the launcher's start-up work run before the test inspects it.
        Frames(1);
        return main;
    }

    protected static R301.Standard.Window Tab(LauncherMain main, int index)
    {
        return main.homeWindow.tabGroup.buttons[index].window;
    }

    static void XDoTool(string args)
    {
        // Each xdotool command is waited for, so commands reach the dialog in order.
        using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            p.WaitForExit();
    }

    /// <summary>Answers the file dialog as a user would.</summary>
    protected static void Choose(LauncherMain main, params string[] commands)
    {
        XDoTool("search --sync --name \"Choose the program's exe file\" windowfocus --sync");
        Thread.Sleep(1000);
        foreach (var command in commands)
            XDoTool(command);
        // The engine is stepped until the dim window closes or ten seconds pass, so a dialog that
        // never answers cannot hang the test.
        for (var end = DateTime.Now.AddSeconds(10); main.dimWindow.IsOpened && DateTime.Now < end; )
            Engine.Step();
    }

    /// <summary>The program names that a list's rows show.</summary>
    protected static string[] Names(UIList3 list)
    {
        // Column 1 of each row holds the label with the program name.
        return list.items.Select(r => ((UILabel) ((UIListItem3) r).GetRowWidget(1)).text).ToArray();
    }

    protected static UIListItem3 Row(UIList3 list, string name)
    {
        return list.items.Cast<UIListItem3>().Single(r => ((UILabel) r.GetRowWidget(1)).text == name);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Step();
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
        Console.SetError(errors);
        Engine.Reset();
        // The folder is deleted last and recursively, after the engine no longer uses it.
        Directory.Delete(home, true);
    }
}
