/*
 * Drives the installed-programs tab of the launcher. Each test first seeds PlayerPrefs with quoted
 * exe paths, and sometimes a registry key, then calls Open and works the list rows through Button.
 * The assertions read the row names, PlayerPrefs, the dialogs and the shared log.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using UnityEngine;
using Xunit;

public class InstalledProgramsTests : EngineTest
{
    LauncherMain main;
    SWInstalledWindow window;

    /// <summary>
    /// Copies the bundled updater executable to home/file, overwriting any leftover, so the stored
    /// path really exists. The path is stored wrapped in double quotes, the form the later
    /// assertions compare against, and the unquoted path is returned.
    /// </summary>
    string Exe(string program, string file)
    {
        var path = Path.Combine(home, file);
        File.Copy(Path.Combine(Application.dataPath, "Resources/Config/Init Files/wyUpdate.exe"), path, true);
        PlayerPrefs.SetString(program, "\"" + path + "\"");
        return path;
    }

    void Open()
    {
        main = StartLauncher();
        main.homeWindow.swInstalledButton.OnClick();
        window = (SWInstalledWindow) Tab(main, 1);
    }

    /// <summary>
    /// The widget is pressed before it is returned, so every later OnClick follows a press. In
    /// these tests widget 2 opens the executable chooser and widget 3 deletes the program.
    /// </summary>
    UIScrollableButton Button(string program, int widget)
    {
        var button = (UIScrollableButton) Row(window.swList, program).GetRowWidget(widget);
        button.OnPress(true);
        return button;
    }

    [Fact]
    public void TheListShowsProgramsWithAnExistingStoredPath()
    {
        Exe("Task Studio", "task.exe");
        Exe("Servo Wizard", "servo.exe");
        // This path is unquoted and its file is never created, so the program must be left out of
        // the list.
        PlayerPrefs.SetString("Motion Maker", Path.Combine(home, "gone.exe"));
        Open();

        Assert.Equal(new[] { "Task Studio", "Servo Wizard" }, Names(window.swList));
        var popup = main.homeWindow.swSupportedWindow.productButton.GetComponent<UIPopupList>();
        // The product popup of the supported tab also filters this list, and ALL restores both
        // rows.
        popup.selection = "Servo X";
        Assert.Equal(new[] { "Servo Wizard" }, Names(window.swList));
        popup.selection = "ALL";
        Assert.Equal(2, Names(window.swList).Length);
    }

    [Fact]
    public void AProgramInstalledBySetupIsOnlyUninstalledByTheSystem()
    {
        var exe = Exe("Servo Wizard", "servo.exe");
        // DisplayIcon pointing at the exe marks the program as set up by its own installer.
        using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Vendor\\Servo Wizard"))
            key.SetValue("DisplayIcon", exe);
        try
        {
            Open();
        }
        finally
        {
            // The key is removed right after Open and before the assertions, so the row state must
            // already be settled when the tab opens.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Vendor\\Servo Wizard");
        }

        Assert.False(Button("Servo Wizard", 2).gameObject.activeSelf);
        Button("Servo Wizard", 3).OnClick();
        Assert.True(main.messageWindow.IsOpened);
        Assert.StartsWith("Servo Wizard was installed by its own setup", main.messageWindow.textViewer.Text);
    }

    [Fact]
    public void RunChoosesTheExeAndDeleteForgetsTheProgram()
    {
        var task = Exe("Task Studio", "task.exe");
        var chosen = Exe("Motion Maker", "Motion.exe");
        PlayerPrefs.DeleteKey("Motion Maker");
        Open();

        Button("Task Studio", 2).OnClick();
        Assert.True(main.dimWindow.IsOpened);
        Choose(main, "key Escape");
        Assert.False(main.dimWindow.IsOpened);
        Assert.Equal("\"" + task + "\"", PlayerPrefs.GetString("Task Studio"));

        // A typed path accepted with Return is stored without quotes, and a desktop entry named
        // after the exe gets an Exec line with that path.
        main.OpenWinform("Motion Maker");
        Choose(main, "type --delay 30 \"" + chosen + "\"", "key Return");
        Assert.False(main.dimWindow.IsOpened);
        Assert.Equal(chosen, PlayerPrefs.GetString("Motion Maker"));
        Assert.Contains("Exec=" + chosen, File.ReadAllText(Path.Combine(home, "Desktop/Motion.desktop")));

        // The config folder exists only so the test can check that confirming the deletion removes
        // it together with the row and the stored key.
        var folder = Path.Combine(home, ".config/NORSALIO/R+Launcher2/Task Studio");
        Directory.CreateDirectory(folder);
        Button("Task Studio", 3).OnClick();
        Assert.Equal("Delete Task Studio from the launcher?", main.confirmWindow.textViewer.Text);
        main.confirmWindow.ClickOK();
        Assert.Empty(Names(window.swList));
        Assert.Equal("", PlayerPrefs.GetString("Task Studio"));
        Assert.False(Directory.Exists(folder));
    }

    [Fact]
    public void ADoublePickRunsTheProgramOrItsUpdater()
    {
        var exe = Exe("Task Studio", "task.exe");
        Open();
        var row = (UIListItem3) window.swList.items[0];

        row.OnDoubleClick();
        Assert.Contains("# " + exe, Log);

        // With the exe gone, a double click instead puts client.wyc and the updater into the
        // program's config folder.
        File.Delete(exe);
        row.OnDoubleClick();
        var folder = Path.Combine(home, ".config/NORSALIO/R+Launcher2/Task Studio");
        Assert.True(File.Exists(Path.Combine(folder, "client.wyc")) && File.Exists(Path.Combine(folder, "wyUpdate.exe")));
        Assert.Contains("# " + exe, Log);
    }
}
