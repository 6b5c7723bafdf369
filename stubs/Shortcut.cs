// Stand-in for the Windows shortcut DLL (System.Shortcut): writes a desktop entry that starts the
// target, in the user's desktop folder.
using System;
using System.IO;

namespace System.Shortcut
{
    public static class Shortcut
    {
        public static void Create(string name, string target)
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Directory.CreateDirectory(desktop);
            File.WriteAllText(Path.Combine(desktop, name + ".desktop"),
                "[Desktop Entry]\nType=Application\nName=" + name + "\nExec=" + target + "\n");
        }
    }
}
