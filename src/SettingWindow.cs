/*
 * Binds the hotkeys toggle to shortcut-label visibility and to the stored "hotkeys" setting, and
 * returns to the supported-products tab on cancel.
 */
using UnityEngine;
using R301;

public class SettingWindow : SubWindowBase
{
    public UIToggleButton hotkeys;

	public override void OnRegisterEvent()
	{
		if (hotkeys != null)
		{
			// The setting is written as false before it is read back below, so the toggle starts
			// unchecked on each registration.
			Configuration.SetValue("hotkeys", "false");
			hotkeys.onCheck = UIShortcutLabel.SetActive;
			
			hotkeys.onCheck += (isChecked) =>
			{
				Configuration.SetValue("hotkeys", isChecked.ToString());
			};
		
			hotkeys.IsChecked = Configuration.GetBool("hotkeys");
		}
		
		this.onCancel += () => { GUIMain.homeWindow.ProductSupportedButton.tabGroup.Tab(GUIMain.homeWindow.ProductSupportedButton); };
	}
	
	public override void OnLoadData()
	{}
}
