/*
 * Home window that saves its last-clicked tab (0, 1 or 2) in PlayerPrefs under "MenuTab" and makes
 * it the default tab when the window opens.
 */
using UnityEngine;

public class LauncherHomeWindow : MainWindowBase
{

    public UITabButtonGroup tabGroup;

    public UITabButton2 swSupportedButton;
    public UITabButton2 swInstalledButton;
    public UITabButton2 ProductSupportedButton;

    public SWSupportedWindow swSupportedWindow;
    
    protected override void Awake()
    {
        base.Awake();
        swSupportedButton.onClick = () =>
        {
            PlayerPrefs.SetInt("MenuTab", 0);
        };
        swInstalledButton.onClick = () =>
        {
            PlayerPrefs.SetInt("MenuTab", 1);
        };
        ProductSupportedButton.onClick = () =>
        {
            PlayerPrefs.SetInt("MenuTab", 2);
        };
    }

    public override void Open()
    {
        // Assigned before base.Open runs; with no stored value, index 0 is used.
        tabGroup.defaultTabIndex = PlayerPrefs.GetInt("MenuTab", 0);
        base.Open();
    }

    public void OpenFirmwareInformation()
    {

    }

    public void SelectRecentlyProduct(string recentlyProduct)
    {
        if (!string.IsNullOrEmpty(recentlyProduct))
        {
        }
    }
}
