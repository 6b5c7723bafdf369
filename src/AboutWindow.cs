/*
 * Wires the about panel's buttons to open web pages in the system browser and, on cancel, switches
 * the home window back to its supported-products tab.
 */
using UnityEngine;
using R301;

// Deprecated Class
#pragma warning disable 0612

public class AboutWindow : SubWindowBase
{
    public UICommonButton homepageButton;
    public UICommonButton supportButton;

	public override void OnRegisterEvent()
	{
		homepageButton.onClick += () => { Application.OpenURL("http://www.vendor.example"); };
		supportButton.onClick += () =>
		{
			string url;

			// Only the Korean language code gets a platform-specific support page; every other
			// language gets the general support root.
			if (Localization.Instance.currentLanguageCode == "ko")
			{
				if (PlatformPluginsManager.IsMobile)
					url = string.Format("http://support.vendor.example/{0}/software/roboplus_mobile.htm", "ko");
				else
					url = string.Format("http://support.vendor.example/{0}/software/roboplus2.htm", "ko");
			}
			else
			{
				url = "http://support.vendor.example";
			}

			Application.OpenURL(url);
		};
		
		onCancel += () => { GUIMain.homeWindow.ProductSupportedButton.tabGroup.Tab(GUIMain.homeWindow.ProductSupportedButton); };
	}

	public override void OnLoadData()
	{}
}
