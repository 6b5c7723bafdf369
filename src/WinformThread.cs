using System;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Shows the Windows Forms file dialogs on a thread of their own, so that the frame loop goes on.
/// </summary>
public class WinformThread
{
    public class KeyExtensionPair
    {
        public string openKey;
        public string saveKey;
        public string[] extensions;
        public string openTitle;
    }

    private readonly KeyExtensionPair[] _pairs;

    public WinformThread(KeyExtensionPair[] pairs)
    {
        _pairs = pairs;
    }

    /// <summary>
    /// Shows the open dialog registered under key, filtered by its extensions; onPick gets the
    /// chosen path, onCancel runs when none is chosen. Both are called on the dialog's thread.
    /// </summary>
    public void Open(string key, Action<string> onPick, Action onCancel)
    {
        var pair = Array.Find(_pairs, p => p.openKey == key);

        var thread = new Thread(() =>
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = pair.openTitle;
                dialog.Filter = string.Join("|", Array.ConvertAll(pair.extensions, e => e + " (*." + e + ")|*." + e));

                if (dialog.ShowDialog() == DialogResult.OK)
                    onPick(dialog.FileName);
                else
                    onCancel();
            }
        });

        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
    }
}
