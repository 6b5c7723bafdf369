/*
 * Shows the supported software for the selected product, and launches, installs or points to each
 * entry. ChangeSwList rebuilds the rows from the data for the current language, packing each entry
 * into a 16-slot DataListItem. Slots 1, 9, 10, 11 and 15 carry the name, description, manual link,
 * run file and registry path. Picking a row recolors the rows by whether their software is found
 * on Windows. Double-picking runs the cached launch path or, after confirmation, writes bundled
 * installer files and calls RunWyUpdate, which runs them and records the launch path. PlayerPrefs
 * stores that path under each software name, and stores the product filter under "currentProduct".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using System.Diagnostics;

using Microsoft.Win32;
using System.Shortcut;

using Debug = UnityEngine.Debug;

/******************************************************************************/
/*! @ingroup UI
	@file SWSupportedWindow.cs
	@brief software window class
	@date 2014.08.25
*******************************************************************************/

/******************************************************************************/
/*! @class SWSupportedWindow
	@brief software window class
*******************************************************************************/
public class SWSupportedWindow : ListWindow
{
	/// <summary>
	/// When an entry's run file is "*.*", the double-pick handler calls OpenWinform with the
	/// software name.
	/// </summary>
	public LauncherMain launcherMain;
    /// <summary>
    /// Open restores its popup selection from PlayerPrefs; clicking it sets
    /// ItemsRootFocuser.focuserStop, which onPick clears again.
    /// </summary>
    public UICommonButton productButton;

    public Action<string> onChangeProduct;
	
	//==========================================================================
	// full-property
	public List<SwDetailData> Data
	{
		// Returns the detail list of the first swBasicData entry whose language equals the current
		// language code, and falls back to entry 0 when none matches. The search runs again on
		// every access, and ChangeSwList reads Data several times per row.
		get
		{
			for (int i = 0; i < SingletonBase<LauncherDataBase>.Instance.swBasicData.Count; ++i)
			{
				if (SingletonBase<LauncherDataBase>.Instance.swBasicData[i].language.Equals(SingletonBase<Localization>.Instance.currentLanguageCode))
				{
					return SingletonBase<LauncherDataBase>.Instance.swBasicData[i].swDetailData;
				}
			}
			return SingletonBase<LauncherDataBase>.Instance.swBasicData[0].swDetailData;
		}
	}

    /// <summary>
    /// Product filter: "ALL" or null lets every entry through, and any other value must equal a
    /// supportProduct name exactly.
    /// </summary>
    private string currentProduct = "ALL";
	
	//==========================================================================
	/// member-function
	public override void OnRegisterEvent()
	{
		//----------------------------------------------------------------------
		// event-handler
		this.swList.onPick += (UIItemBase item) =>
        {
            ItemsRootFocuser.focuserStop = false;

			if (this.swList.IsPicked == false) return;

			// Recolors every row, not only the picked one: grey when the software is not found,
			// dark blue when it is. Off Windows, isExist stays false, so every row turns grey.
			for(int i=0; i<this.swList.ItemCount; i++)
			{
				UIListItem3 _item = (UIListItem3)this.swList.items[i];
				UILabel _swName = (UILabel)_item.GetRowWidget (1);

                bool isExist = false;
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
                {
					//for windows
                    string swName = _swName.text;

                    DataListItem data = _item.GetData ();
                    // Slot 15 holds a registry subkey path under HKEY_LOCAL_MACHINE. If that key
                    // opens, the software counts as installed, and its DisplayIcon value is cached
                    // in PlayerPrefs under the software name as its launch path.
                    string reg = data.attributes [15] as string;
                    if (reg != null && reg.Length > 0)
                    {
                        RegistryKey regkey = Registry.LocalMachine.OpenSubKey (reg);
                        if (regkey != null)
                        {
                            isExist = true;
                            object regkeyvalue = regkey.GetValue ("DisplayIcon");
                            if (regkeyvalue != null)
                                PlayerPrefs.SetString (swName, regkeyvalue.ToString());
                            regkey.Close ();
                        }
                    }

                    // Failing that, the software still counts as present if the path cached under
                    // its name exists. Double quotes are stripped first, since RunWyUpdate stores
                    // a quoted path.
                    if (!isExist &&
					    File.Exists (PlayerPrefs.GetString (data.attributes [1] as string).Replace("\"", string.Empty)))
                        isExist = true;
                }	

				if (isExist == false)
					_swName.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				else
					_swName.color = new Color(0f, 0.082352941f, 0.223529412f, 1.0f);
			}
			
			UIListItem3 item0 = (UIListItem3)this.swList.PickedFirst;
            if (!"Pressed".Equals(item0.EventState.ToString())) return;
		};
		this.swList.onDoublePick += (UIItemBase item) =>
		{
			if (this.swList.IsPicked == false) return;
			// Reads the name, description and run file from slots 1, 9 and 11. The install folder
			// is the application-data folder plus a fixed subfolder and the software name, with
			// slashes turned into backslashes.
			DataListItem data = this.swList.PickedFirst.GetData ();
			string swName = data.attributes[1] as string;
			string desc = data.attributes[9] as string;
			string runfile = data.attributes[11] as string;
			string path = 
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) 
					+ "/NORSALIO/R+Launcher2/" + swName;
			path = path.Replace("/", "\\");
			// Bundled installer and updater assets are looked up by software name. Any of them may
			// be null, and which ones exist decides the branch taken below.
			TextAsset installFile = 
				Resources.Load<TextAsset>("Config/install Files/" + swName);
			TextAsset clientFile = 
				Resources.Load<TextAsset>("Config/Init Files/" + swName);
			TextAsset wyUpdate = 
				Resources.Load<TextAsset>("Config/Init Files/wyUpdate");
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				//for windows
				if ((File.Exists (path + "\\wyUpdate.exe") && File.Exists (path + "\\client.wyc")) || File.Exists (path+"\\setup.exe"))
				{
                    Debug.Log("# " + PlayerPrefs.GetString(swName).Replace("\"", string.Empty));
					if ( File.Exists ( PlayerPrefs.GetString (swName).Replace("\"", string.Empty) ) )
					{
						RunSW(PlayerPrefs.GetString (swName).Replace("\"", string.Empty) );
					}
					else
					{
						GUIMain.confirmWindow.textViewer.Text = string.Format(SingletonBase<Localization>.Instance.Get("install_SW"), swName, desc);
						GUIMain.confirmWindow.onCancel = null;
						GUIMain.confirmWindow.onOK = () =>
						{
                            // With no bundled setup, the client config and updater are written
                            // instead. RunWyUpdate still prefers a setup.exe that is already in
                            // the folder.
                            if (installFile == null)
							{
								File.WriteAllBytes (path+ "/client.wyc", clientFile.bytes);
								File.WriteAllBytes (path+"/wyUpdate.exe", wyUpdate.bytes);
							}
							else
							{
								File.WriteAllBytes (path+"/setup.exe", installFile.bytes);
							}

							RunWyUpdate(path, data);
						};
						GUIMain.confirmWindow.Open ();
					}
				}
                else if (clientFile != null && wyUpdate != null)
				{
					// Reached when the folder holds no installer files but the client config and
					// updater assets are bundled. The flow matches the branch above, except that
					// the folder is created on OK.
					if ( File.Exists ( PlayerPrefs.GetString (swName).Replace("\"", string.Empty) ) )
					{
						RunSW(PlayerPrefs.GetString (swName).Replace("\"", string.Empty) );
					}
					else
					{
						GUIMain.confirmWindow.textViewer.Text = string.Format(SingletonBase<Localization>.Instance.Get("install_SW"), swName, desc);
						GUIMain.confirmWindow.onCancel = null;
						GUIMain.confirmWindow.onOK = () =>
						{
							if ( !Directory.Exists (path) )
							{
								Directory.CreateDirectory (path);
							}

							if (installFile == null)
							{
								File.WriteAllBytes (path+ "/client.wyc", clientFile.bytes);
								File.WriteAllBytes (path+"/wyUpdate.exe", wyUpdate.bytes);
							}
							else
							{
								File.WriteAllBytes (path+"/setup.exe", installFile.bytes);
							}

							RunWyUpdate(path, data);
						};
						GUIMain.confirmWindow.Open ();
					}
				}
				else if ( File.Exists ( PlayerPrefs.GetString (swName).Replace("\"", string.Empty) ) )
				{
					// With no bundled updater files, a cached launch path is run directly, such as
					// a DisplayIcon value cached by onPick.
					RunSW(PlayerPrefs.GetString (swName).Replace("\"", string.Empty) );
				}
				else if ( "*.*".Equals (runfile) )
				{
					// A run file of "*.*" asks the user to locate the program; OK hands the
					// software name to launcherMain.OpenWinform.
					GUIMain.confirmWindow.textViewer.Text = string.Format(SingletonBase<Localization>.Instance.Get("set_path_SW"), swName, desc);
					GUIMain.confirmWindow.onCancel = null;
					GUIMain.confirmWindow.onOK = ()=>
					{
						launcherMain.OpenWinform(swName);
					};
					GUIMain.confirmWindow.Open ();
				}
				else
				{
					// Any other entry only shows its name and description, and OK does nothing
					// more.
					GUIMain.messageWindow.textViewer.Text = string.Format(SingletonBase<Localization>.Instance.Get("show_info_SW"), swName, desc);
					GUIMain.messageWindow.onCancel = null;
					GUIMain.messageWindow.onOK = ()=>
					{
					};
					GUIMain.messageWindow.Open ();
				}
			}
		};
		this.onOK += () =>
		{
			if (this.swList.IsPicked == false) return;
		};
		this.productButton.onClick += () =>
		{
            ItemsRootFocuser.focuserStop = true;
		};
	}

	/// <summary>
	/// Start failures are logged, not thrown.
	/// </summary>
	public void RunSW(string filename)
	{
		try
		{
            // With shell execution, the file name is opened as Windows would open it. The process
            // is not waited for, and its handle is disposed right after start.
            Process process = new Process ();
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.CreateNoWindow = true;				
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = filename;
            process.Start ();
            Debug.Log("# " + process.StartInfo.FileName);
            process.Dispose ();
		}
		catch ( Exception e )
		{
			Debug.Log ( e.ToString() );
		}
	}

	/// <summary>
	/// Runs setup.exe if it is in path, otherwise the updater, and blocks the caller until it
	/// exits. On exit code 0 it records the launch path under the software name, as described at
	/// each branch below. Exceptions are caught and only logged, and any other exit code leaves
	/// PlayerPrefs unchanged.
	/// </summary>
	public void RunWyUpdate(string path, DataListItem data)
	{
		try
		{
			Process process = new Process ();
			process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			process.StartInfo.CreateNoWindow = true;				
			process.StartInfo.UseShellExecute = true;
			// setup.exe takes priority whenever both it and the updater are present.
			if (File.Exists (path + "\\setup.exe")) {
				process.StartInfo.FileName = path + "\\setup.exe";
			} else {
				process.StartInfo.FileName = path + "\\wyUpdate.exe";
			}
			process.EnableRaisingEvents = true;
			process.Start ();
			process.WaitForExit ();

			int exitCode = process.ExitCode;
			process.Dispose ();
			Debug.Log("ExitCode : " + exitCode);

			if (exitCode == 0) {
				// After a setup install, the launch path comes from the registry DisplayIcon
				// value, the same source onPick uses.
				if (File.Exists (path + "\\setup.exe")) {
					string reg = data.attributes [15] as string;
					if (reg != null && reg.Length > 0) {
						RegistryKey regkey = Registry.LocalMachine.OpenSubKey (reg);
						if (regkey != null) {
							object regkeyvalue = regkey.GetValue ("DisplayIcon");
							if (regkeyvalue != null)
								PlayerPrefs.SetString (data.attributes [1] as string, regkeyvalue.ToString ());
							regkey.Close ();
						}
					}
				} else {
					//for window shortcut (with "Shortcut.dll")
					string runfile = "\"" + path + "\\" + data.attributes[11] + "\"";
					// After an updater install, runfile above is the run file inside path, wrapped
					// in double quotes that callers strip before File.Exists and RunSW. The
					// shortcut is named after the run file without ".exe", so "Tool.exe" gives
					// "Tool".
					string name = data.attributes[11] as string;
					name = name.Replace(".exe", string.Empty);
					Shortcut.Create (name, runfile);
					PlayerPrefs.SetString (data.attributes [1] as string, runfile);
				}
			}
		}
		catch ( Exception e )
		{
			Debug.Log ( e.ToString() );
		}
	}

	public override void Open ()
	{
		base.Open ();
        
        // Restores the saved product, defaulting to "ALL", before the list is rebuilt.
        productButton.GetComponent<UIPopupList>().selection = PlayerPrefs.GetString ("currentProduct", "ALL");

        ChangeSwList();
	}

    public override void OnLoadData()
    {
        ChangeSwList();
    }

    /// <summary>
    /// The raw value, carriage returns included, is saved to PlayerPrefs and later fed back into
    /// the popup by Open. Only the stripped value drives the filter.
    /// </summary>
    public void ChangeProduct(string product)
    {
        PlayerPrefs.SetString("currentProduct", product);
        product = product.Replace("\r", string.Empty);
        currentProduct = product;
        ChangeSwList();
    }

    /// <summary>
    /// Clears the list and refills it with the entries that pass the currentProduct filter.
    /// currentIndex counts only the rows added, so Bind targets the row just added and not Data
    /// index i.
    /// </summary>
    private void ChangeSwList()
    {
        swList.Clear();
        int currentIndex = 0;
        for (int i = 0; i < Data.Count; ++i)
        {
            bool isExist = false;

            if (currentProduct == null || currentProduct.Equals("ALL"))
            {
                isExist = true;
            }
            else
            {
                for (int j = 0; j < Data[i].supportProduct.Count; ++j)
                {
                    if (Data[i].supportProduct[j].name.Equals(currentProduct))
                    {
                        isExist = true;
                        break;
                    }
                }
            }

            if (!isExist) continue;

            // Sixteen slots, so that index 15 fits; the slots that are not set keep their default
            // values.
            DataListItem data = new DataListItem(16);
            data.attributes[0] = null;
            data.attributes[1] = Data[i].swName;
            data.attributes[7] = true;
            data.attributes[9] = Data[i].swDesc;
            data.attributes[10] = Data[i].swLink;
            data.attributes[11] = GetRunFileName (i, "Windows");
            data.attributes[15] = GetRegInfo (i, "Windows");

            UIListItem3 newItem = this.swList.AddItem();
            this.swList.Bind(currentIndex, data);

            UILabel _swName = (UILabel)newItem.GetRowWidget(1);
            UISlicedSprite _winSystem = (UISlicedSprite)newItem.GetRowWidget(2);
            UISlicedSprite _macSystem = (UISlicedSprite)newItem.GetRowWidget(3);
            UISlicedSprite _androidSystem = (UISlicedSprite)newItem.GetRowWidget(4);
            UISlicedSprite _iOSSystem = (UISlicedSprite)newItem.GetRowWidget(5);
            UISlicedSprite _moreSystem = (UISlicedSprite)newItem.GetRowWidget(6);
            UIScrollableButton _runButton = (UIScrollableButton)newItem.GetRowWidget(7);

            // Each platform icon is shown only when the entry lists that platform name.
            SetActiveSupportPlatform(i, _winSystem, "Windows");
            SetActiveSupportPlatform(i, _macSystem, "Mac");
            SetActiveSupportPlatform(i, _androidSystem, "Android");
            SetActiveSupportPlatform(i, _iOSSystem, "iOS");
            SetActiveSupportPlatform(i, _moreSystem, "More");

            // Pressing the row's button picks its row first, so that PickedFirst in onClick is
            // this row.
            _runButton.onPressDown = () =>
            {
                swList.Pick(newItem, SelectedState.Selected1);
            };
            _runButton.onClick = () =>
            {
                DataListItem pickedData = this.swList.PickedFirst.GetData();
                // Slot 10 holds the manual link; when it is null or empty, a notice is logged and
                // no URL is opened.
                string key = pickedData.attributes[10] as string;

                if ( key == null || string.Empty.Equals(key) )
                {
                    GUIMainBase.Log (GUIMainBase.LogType.Notice, "msg_no_related_manual", true);
                    return;
                }
                Application.OpenURL (key);
            };

            currentIndex++;
        }
        swList.UpdateItems (0, UIItemsRootControl.AutoFocus.PickAndFocused);
    }

	/// <summary>
	/// Shows the sprite only when the entry's supportPlatform list holds a name equal to platform,
	/// compared case-sensitively.
	/// </summary>
	private void SetActiveSupportPlatform( int ix, UISlicedSprite item, string platform )
	{	
		bool isSuppotPlatform = false;
		for (int j = 0; j < Data[ix].supportPlatform.Count; ++j)
		{
			if (platform.Equals(Data[ix].supportPlatform[j].name))
			{
				isSuppotPlatform = true;
				break;
			}
		}
		if (isSuppotPlatform)
			item.SetActive(true);
		else
			item.SetActive(false);
	}

	/// <summary>
	/// Returns the run field of the first supportPlatform entry named platform, or null when there
	/// is none.
	/// </summary>
	private string GetRunFileName( int ix, string platform )
	{
		int found = -1;
		for (int j = 0; j < Data [ix].supportPlatform.Count; ++j)
		{
			if (platform.Equals(Data [ix].supportPlatform [j].name))
			{
				found = j;
				break;
			}
		}
		if (found >= 0) 
		{
			return Data [ix].supportPlatform [found].run;
		}
		return null;
	}

	/// <summary>
	/// Returns the registry subkey path for the platform, or null when it is not listed. onPick and
	/// RunWyUpdate skip the registry lookup when the path is null or empty.
	/// </summary>
	private string GetRegInfo( int ix, string platform )
	{
		int found = -1;
		for (int j = 0; j < Data [ix].supportPlatform.Count; ++j)
		{
			if (platform.Equals(Data [ix].supportPlatform [j].name))
			{
				found = j;
				break;
			}
		}
		if (found >= 0) 
		{
			return Data [ix].supportPlatform [found].reg;
		}
		return null;
	}
}
