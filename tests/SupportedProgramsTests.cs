/*
 * Tests the supported-programs tab, whose list follows the current language and is filtered by the
 * product popup. In each row, widget 1 is the name label, widgets 2 to 6 are switched on or off
 * per program, and widget 7 is the manual button. A pick checks PlayerPrefs and the registry again
 * to decide which programs count as installed. A double pick then runs, installs, asks for a path
 * or explains, depending on that state.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using UnityEngine;
using Xunit;

public class SupportedProgramsTests : EngineTest
{
    /// <summary>
    /// Reads activeSelf, so an inactive parent does not make this false.
    /// </summary>
    static bool Shown(UIListItem3 row, int widget)
    {
        return row.GetRowWidget(widget).gameObject.activeSelf;
    }

    [Fact]
    public void TheListShowsTheLanguagesProgramsFilteredByProduct()
    {
        // Set before start so that the list is built for French.
        Localization.Instance.currentLanguageCode = "fr";
        var main = StartLauncher();
        var window = main.homeWindow.swSupportedWindow;
        var list = window.swList;

        Assert.Equal(new[] { "e-Manual", "Task Studio", "Motion Maker", "Servo Wizard", "Mobile Pad" }, Names(list));
        var pad = Row(list, "Mobile Pad");
        // For the phone-only row only widgets 4 and 5 are shown, and data attribute 9 holds the
        // description.
        Assert.Equal(new[] { false, false, true, true, false }, Enumerable.Range(2, 5).Select(i => Shown(pad, i)));
        Assert.Equal("Drives robots from a phone", pad.GetData().attributes[9]);

        // The filter keeps two programs and stays in place across close and reopen. ALL brings
        // back all five and is saved under currentProduct.
        window.productButton.GetComponent<UIPopupList>().selection = "Servo Y\r";
        Assert.Equal(new[] { "Motion Maker", "Servo Wizard" }, Names(list));

        window.Close();
        window.Open();
        Assert.Equal(2, list.ItemCount);
        window.productButton.GetComponent<UIPopupList>().selection = "ALL";
        Assert.Equal(5, list.ItemCount);
        Assert.Equal("ALL", PlayerPrefs.GetString("currentProduct"));
    }

    [Fact]
    public void TheRunButtonOpensTheManualOrTellsThereIsNone()
    {
        var list = StartLauncher().homeWindow.swSupportedWindow.swList;

        // With a manual the click logs its URL; without one, the message window says so. Each
        // click is preceded by a press.
        var button = (UIScrollableButton) Row(list, "Task Studio").GetRowWidget(7);
        button.OnPress(true);
        button.OnClick();
        Assert.Contains("OpenURL: http://manual.vendor.example/task-studio", Log);

        button = (UIScrollableButton) Row(list, "Motion Maker").GetRowWidget(7);
        button.OnPress(true);
        button.OnClick();
        var message = ((LauncherMain) GUIMainBase.Instance).messageWindow;
        Assert.True(message.IsOpened);
        Assert.Equal("This program has no manual.", message.textViewer.Text);
    }

    [Fact]
    public void APickGreysTheProgramsThatAreNotInstalled()
    {
        var list = StartLauncher().homeWindow.swSupportedWindow.swList;
        // An empty file is enough for a stored quoted path to count as installed, while the
        // registry key marks a second program through DisplayIcon.
        var exe = Path.Combine(home, "motion.exe");
        File.WriteAllText(exe, "");
        PlayerPrefs.SetString("Motion Maker", "\"" + exe + "\"");
        using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Vendor\\Servo Wizard"))
            key.SetValue("DisplayIcon", "C:\\Servo Wizard\\ServoWizard.exe");
        try
        {
            // A press checks installation again: installed labels get red 0 and the others 0.5.
            // The DisplayIcon value is copied, unquoted, into the stored path of that program.
            Row(list, "e-Manual").OnPress(true);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Vendor\\Servo Wizard");
        }

        var dark = list.items.Cast<UIListItem3>().Select(r => (UILabel) r.GetRowWidget(1)).Where(l => l.color.r == 0).Select(l => l.text);
        Assert.Equal(new[] { "Motion Maker", "Servo Wizard" }, dark);
        Assert.Equal(0.5f, ((UILabel) Row(list, "Task Studio").GetRowWidget(1)).color.r);
        Assert.Equal("C:\\Servo Wizard\\ServoWizard.exe", PlayerPrefs.GetString("Servo Wizard"));

        // A key without DisplayIcon still marks the program installed and keeps the stored path.
        Registry.LocalMachine.CreateSubKey("SOFTWARE\\Vendor\\Servo Wizard").Close();
        try
        {
            Row(list, "e-Manual").OnPress(true);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Vendor\\Servo Wizard");
        }
        Assert.Equal(0, ((UILabel) Row(list, "Servo Wizard").GetRowWidget(1)).color.r);
        Assert.Equal("C:\\Servo Wizard\\ServoWizard.exe", PlayerPrefs.GetString("Servo Wizard"));
    }

    [Fact]
    public void ADoublePickRunsInstallsAsksForThePathOrTells()
    {
        var main = StartLauncher();
        var list = main.homeWindow.swSupportedWindow.swList;
        var folder = Path.Combine(home, ".config/NORSALIO/R+Launcher2/Task Studio");

        // With nothing stored, the prompt includes the description. OK runs the installer, leaves
        // the update files in the config folder, and stores a quoted path ending in the program
        // folder and exe. It also writes a desktop entry whose Exec holds that quoted value.
        Row(list, "Task Studio").OnDoubleClick();
        Assert.Equal("Task Studio is not installed. Install it now? (Writes task programs for the controllers)", main.confirmWindow.textViewer.Text);
        main.confirmWindow.ClickOK();
        Assert.Contains("ExitCode : 0", Log);
        Assert.True(File.Exists(Path.Combine(folder, "client.wyc")) && File.Exists(Path.Combine(folder, "wyUpdate.exe")));
        var stored = PlayerPrefs.GetString("Task Studio");
        Assert.StartsWith("\"", stored);
        Assert.EndsWith("Task Studio\\TaskStudio.exe\"", stored);
        Assert.Contains("Exec=" + stored, File.ReadAllText(Path.Combine(home, "Desktop/TaskStudio.desktop")));

        // Once the program is where the stored path says, a double pick runs it.
        File.Copy(Path.Combine(folder, "wyUpdate.exe"), Path.Combine(folder, "TaskStudio.exe"));
        Row(list, "Task Studio").OnDoubleClick();
        Assert.Contains("# " + stored.Replace("\"", ""), Log);

        // This program, with nothing stored, asks for its location instead. OK opens the chooser
        // and Escape closes it.
        Row(list, "Motion Maker").OnDoubleClick();
        Assert.StartsWith("Where is Motion Maker installed?", main.confirmWindow.textViewer.Text);
        main.confirmWindow.ClickOK();
        Assert.True(main.dimWindow.IsOpened);
        Choose(main, "key Escape");
        Assert.False(main.dimWindow.IsOpened);

        // A phone-only program gets a message with its description in parentheses.
        Row(list, "Mobile Pad").OnDoubleClick();
        Assert.True(main.messageWindow.IsOpened);
        Assert.Equal("Mobile Pad does not run on this computer. (Drives robots from a phone)", main.messageWindow.textViewer.Text);
    }
}
