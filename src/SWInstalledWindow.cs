/*
 * Lists the software whose launch path still exists on disk, optionally filtered by a supported
 * product. That path is chosen through LauncherMain.OpenWinform and kept in PlayerPrefs under the
 * software name. Each row gets run and delete buttons whose behaviour depends on whether the
 * software's registry key exists under HKEY_LOCAL_MACHINE. Double-clicking a row launches the
 * stored path. If that path is gone, it writes bundled installer files into a per-program
 * application-data folder and starts them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWInstalledWindow : ListWindow
{
    public LauncherMain launcherMain;
    
    public List<SwDetailData> Data
    {
        // Same language lookup as ProductSupportedWindow: the matching code first, else the first
        // catalogue file.
        get
        {
            for (int i = 0; i < LauncherDataBase.Instance.swBasicData.Count; i++)
            {
                if (LauncherDataBase.Instance.swBasicData[i].language.Equals(Localization.Instance.currentLanguageCode))
                {
                    return LauncherDataBase.Instance.swBasicData[i].swDetailData;
                }
            }
            return LauncherDataBase.Instance.swBasicData[0].swDetailData;
        }
    }
    
    public override void OnRegisterEvent()
    {
        swList.onPick += item =>
        {
            if (!swList.IsPicked)
                return;

            UIListItem3 item3 = (UIListItem3) swList.PickedFirst;
            if (!"Pressed".Equals(item3.EventState.ToString()))
                return;
        };

        swList.onDoublePick += item =>
        {
            if (!swList.IsPicked)
                return;

            DataListItem data = swList.PickedFirst.GetData();
            // Attribute 1 is the software name set by ChangeSwList; it serves as the PlayerPrefs
            // key and as the folder and resource name.
            string name = (string) data.attributes[1];
            // Per-program folder under the user's application data, where the supported tab
            // installs; forward slashes become backslashes so the later "\\" checks match.
            string winPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/NORSALIO/R+Launcher2/" + name;
            winPath = winPath.Replace("/", "\\");
            // Resources.Load returns null for a missing asset; with neither an install file nor an
            // init file, the write of client.wyc below throws.
            TextAsset installFile   = Resources.Load<TextAsset>("Config/install Files/" + name);
            TextAsset initFile      = Resources.Load<TextAsset>("Config/Init Files/" + name);
            // Loaded from the same folder that InitFilesDatabase scans by default.
            TextAsset updater = Resources.Load<TextAsset>("Config/Init Files/wyUpdate");

            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WindowsEditor:
                    // Both branches launch the stored path if it still exists, and otherwise write
                    // the installer files and run them. Only the else branch creates the folder
                    // first, because here the folder already holds the updater files.
                    if (System.IO.File.Exists(winPath + "\\wyUpdate.exe") &&
                        System.IO.File.Exists(winPath + "\\client.wyc"))
                    {
                        // GetString gives an empty string for a missing key, which File.Exists
                        // reports as absent; quotes are stripped before both the check and the
                        // launch.
                        if (System.IO.File.Exists(PlayerPrefs.GetString(name).Replace("\"", string.Empty)))
                        {
                            RunSW(PlayerPrefs.GetString(name).Replace("\"", string.Empty));
                        }
                        else
                        {
                            if (installFile == null)
                            {
                                // Windows accepts either separator, so these forward-slash paths
                                // name the same files as the backslash checks; write errors are
                                // not caught here.
                                System.IO.File.WriteAllBytes(winPath + "/client.wyc", initFile.bytes);
                                System.IO.File.WriteAllBytes(winPath + "/wyUpdate.exe", updater.bytes);
                            }
                            else
                            {
                                // Once setup.exe exists in the folder, RunWyUpdate keeps choosing
                                // it over wyUpdate.exe on later runs.
                                System.IO.File.WriteAllBytes(winPath + "/setup.exe", installFile.bytes);
                            }

                            RunWyUpdate(winPath);
                        }
                    }
                    else
                    {
                        if (System.IO.File.Exists(PlayerPrefs.GetString(name).Replace("\"", string.Empty)))
                        {
                            RunSW(PlayerPrefs.GetString(name).Replace("\"", string.Empty));
                        }
                        else
                        {
                            if (!System.IO.Directory.Exists(winPath))
                            {
                                System.IO.Directory.CreateDirectory(winPath);
                            }

                            if (installFile == null)
                            {
                                System.IO.File.WriteAllBytes(winPath + "/client.wyc", initFile.bytes);
                                System.IO.File.WriteAllBytes(winPath + "/wyUpdate.exe", updater.bytes);
                            }
                            else
                            {
                                System.IO.File.WriteAllBytes(winPath + "/setup.exe", installFile.bytes);
                            }

                            RunWyUpdate(winPath);
                        }
                    }

                    break;
            }
        };
        
        onOK += delegate
        {
            if (!swList.IsPicked)
                return;
        };
    }

    /// <summary>
    /// Starts the file through the shell, so any path the shell can open works; failures are only
    /// logged.
    /// </summary>
    public void RunSW(string filename)
    {
        try
        {
            System.Diagnostics.Process sw = new System.Diagnostics.Process();
            sw.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            sw.StartInfo.CreateNoWindow = true;
            sw.StartInfo.UseShellExecute = true;
            sw.StartInfo.FileName = filename;
            sw.Start();
            Debug.Log("# " + sw.StartInfo.FileName);
            // Disposing releases this Process object only; the started program keeps running.
            sw.Dispose();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public void RunWyUpdate(string path)
    {
        try
        {
            System.Diagnostics.Process wyUpdate = new System.Diagnostics.Process();
            wyUpdate.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            wyUpdate.StartInfo.CreateNoWindow = true;
            wyUpdate.StartInfo.UseShellExecute = true;
            // setup.exe takes precedence whenever it is present, even if the updater files were
            // written later.
            if (System.IO.File.Exists(path + "\\setup.exe"))
            {
                wyUpdate.StartInfo.FileName = path + "\\setup.exe";
            }
            else
            {
                wyUpdate.StartInfo.FileName = path + "\\wyUpdate.exe";
            }
            wyUpdate.EnableRaisingEvents = true;
            wyUpdate.Start();
            wyUpdate.Dispose();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
    
    public override void Open()
    {
        base.Open();

        ChangeSwList();
    }

    public override void OnLoadData()
    {
        ChangeSwList();
    }

    public void ChangeProduct(string product)
    {
        ChangeSwList(product);
    }
    
    /// <summary>
    /// Rebuilds the list. A null product or "ALL" lists every entry; otherwise only entries with a
    /// supported product of exactly that name are listed.
    /// </summary>
    void ChangeSwList(string product = null)
    {
        swList.Clear();
        
        // Counts only rows actually added, so Bind indexes match AddItem order; if entry 0 is
        // skipped, entry 1 binds to row 0.
        int ix = 0;
        
        for (int j = 0; j < Data.Count; j++)
        {
            bool matched = false;
            bool registered = false;
            if (product == null || product.Equals("ALL"))
            {
                matched = true;
            }
            else
            {
                for (int k = 0; k < Data[j].supportProduct.Count; k++)
                {
                    if (Data[j].supportProduct[k].name.Equals(product))
                    {
                        matched = true;
                        break;
                    }
                }
            }

            if (!matched)   
                continue;

            // Nine slots: 0 is null, 1 the name, 2 and 3 true, 4 the Windows run file and 8 the
            // Windows registry key; the rest stay unset.
            DataListItem data3 = new DataListItem(9);

            string name = Data[j].swName;

            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/NORSALIO/R+Launcher2/" + name;
            path = path.Replace("/", "\\");
            
            // An entry can count as registered only on Windows, so on other platforms the list
            // stays empty.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WindowsEditor:
                    if (System.IO.File.Exists(PlayerPrefs.GetString(name).Replace("\"", string.Empty)))
                        registered = true;
                    break;
            }

            if (!registered)
                continue;

            data3.attributes[0] = null;
            data3.attributes[1] = Data[j].swName;
            data3.attributes[2] = true;
            data3.attributes[3] = true;
            data3.attributes[4] = GetRunFileName(j, "Windows");
            data3.attributes[8] = GetRegInfo(j, "Windows");

            // newItem, name and path are declared inside the loop body, so every row's lambdas
            // below capture that row's own values.
            UIListItem3 newItem = swList.AddItem();
            swList.Bind(ix, data3);

            // Row widgets 2 and 3 are taken as the run and delete buttons.
            var runBtn =         (UIScrollableButton) newItem.GetRowWidget(2);
            var deleteBtn =      (UIScrollableButton) newItem.GetRowWidget(3);
            
            var isInstalled = false;
            var regKey = data3.attributes[8] as string;
            
            if (regKey != null && regKey.Length > 0)
            {
                // A key found under HKEY_LOCAL_MACHINE counts as installed. An empty or missing
                // reg value skips the check, and the row is treated as not installed.
                var myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey);
                if (myKey != null)
                {
                    isInstalled = true;
                    myKey.Close();
                }
            }

            if (isInstalled)
            {
                // Installed rows hide the run button, and their delete click only shows the
                // uninstall message; nothing is removed.
                runBtn.SetActive(false);
                // Pressing picks this row first, so the list's pick state refers to it by the time
                // a click handler runs.
                deleteBtn.onPressDown = () =>
                {
                    swList.Pick(newItem, SelectedState.Selected1);
                };
                deleteBtn.onClick = () =>
                {
                    GUIMain.messageWindow.textViewer.Text =
                        string.Format(SingletonBase<Localization>.Instance.Get("msg_uninstall_program"), name);
                    GUIMain.messageWindow.Open();
                };
            }
            else
            {
                runBtn.onPressDown = () => { swList.Pick(newItem, SelectedState.Selected1); };
                // Opens the .exe picker; the path chosen there replaces this entry's PlayerPrefs
                // value.
                runBtn.onClick = () => { launcherMain.OpenWinform(name); };

                deleteBtn.onPressDown = () => { swList.Pick(newItem, SelectedState.Selected1); };
                deleteBtn.onClick = () =>
                {
                    GUIMain.confirmWindow.textViewer.Text =
                        string.Format(SingletonBase<Localization>.Instance.Get("delete_SW"), name);
                    GUIMain.confirmWindow.onCancel = null;
                    // Confirming removes the stored path, the picked row and, if present, the
                    // whole per-program folder with its contents.
                    GUIMain.confirmWindow.onOK = () =>
                    {
                        PlayerPrefs.DeleteKey(name);
                        PlayerPrefs.Save();
                        swList.Delete();
                        if (System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.Delete(path, true);
                        }
                    };
                    GUIMain.confirmWindow.Open();
                };
            }
            ix++;
        }
        

        
        swList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndFocused);
    }

    protected void _Delete()
    {
        
    }
    
    void SetActiveSupportPlatform(int ix, UISlicedSprite item, string platform)
    {
        bool supported = false;
        for (int k = 0; k < Data[ix].supportPlatform.Count; k++)
        {
            if (platform.Equals(Data[ix].supportPlatform[k].name))
            {
                supported = true;
                break;
            }
        }

        if (supported)
        {
            item.SetActive(true);
        }
        else
        {
            item.SetActive(false);
        }
    }
    
    /// <summary>
    /// Returns the run value of the first platform entry whose name exactly equals platform, or
    /// null if none does; GetRegInfo does the same for the reg value.
    /// </summary>
    string GetRunFileName(int ix, string platform)
    {
        int index = -1;
        for (int k = 0; k < Data[ix].supportPlatform.Count; k++)
        {
            if (platform.Equals(Data[ix].supportPlatform[k].name))
            {
                index = k;
                break;
            }
        }

        if (index >= 0)
            return Data[ix].supportPlatform[index].run;

        return null;
    }
    string GetRegInfo(int ix, string platform)
    {
        int index = -1;
        for (int k = 0; k < Data[ix].supportPlatform.Count; k++)
        {
            if (platform.Equals(Data[ix].supportPlatform[k].name))
            {
                index = k;
                break;
            }
        }

        if (index >= 0)
            return Data[ix].supportPlatform[index].reg;

        return null;
    }
}
