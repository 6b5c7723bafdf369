/*
 * Shows the products tied to one software entry as a list of logos, and opens a product's link
 * when it is pressed on Windows. The catalogue comes from LauncherDataBase for the current
 * language. The chosen software name is kept in PlayerPrefs under "currentSW", and every change
 * rebuilds the list through ChangeProductList.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductSupportedWindow : ListWindow
{
    public LauncherMain launcherMain;
    public UICommonButton productButton;
    string currentSW = "ALL";
    
    public System.Action<string> onChangeSW;

    public List<SwDetailData> Data
    {
        // Picks the catalogue file whose language code matches, falling back to the first; an
        // empty catalogue throws. Recomputed on every access.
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
            // Undoes the focuserStop set by productButton's click below.
            ItemsRootFocuser.focuserStop = false;

            if (!swList.IsPicked)
                return;

            UIListItem3 item3 = (UIListItem3) swList.PickedFirst;
            // Acts only when the picked row's event state is Pressed. Attribute 2 holds the
            // product link that ChangeProductList stored, and it is opened only on Windows players
            // and the editor.
            if (!"Pressed".Equals(item3.EventState.ToString()))
                return;

            DataListItem data = swList.PickedFirst.GetData();
            string link = (string) data.attributes[2];

            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WindowsEditor:
                    Application.OpenURL(link);
                    break;
            }
        };
        
        onOK += delegate
        {
            if (!swList.IsPicked)
                return;
        };

        productButton.onClick += () =>
        {
            ItemsRootFocuser.focuserStop = true;
        };
    }

    public override void Open()
    {
        base.Open();
        productButton.GetComponent<UIPopupList>().selection = PlayerPrefs.GetString("currentSW", "ALL");
        ChangeProductList();
    }

    public override void OnLoadData()
    {
        ChangeProductList();
    }

    public void ChangeSW(string sw)
    {
        PlayerPrefs.SetString("currentSW", sw);
        // The raw value is what gets stored. The carriage return is then stripped and "ALL" maps
        // to "e-Manual", so after this call currentSW is never "ALL".
        sw = sw.Replace("\r", string.Empty);
        if (sw.Equals("ALL"))
            sw = "e-Manual";
        currentSW = sw;
        ChangeProductList();
    }

    void ChangeProductList()
    {
        swList.Clear();

        // Only the first matching entry contributes rows, because of the break after its products;
        // while currentSW is still the initial "ALL", that entry is Data[0].
        for (int j = 0; j < Data.Count; j++)
        {
            bool matched = false;
            if (currentSW == null || currentSW.Equals("ALL"))
            {
                matched = true;
            }
            else
            {
                if (Data[j].swName.Equals(currentSW)) matched = true;
            }

            if (!matched)
                continue;

            for (int n = 0; n < Data[j].supportProduct.Count; n++)
            {                
                DataListItem data3 = new DataListItem(3);
                data3.attributes[0] = null;
                // Looks up the logo by product name, first in EducationKit and then in
                // DynamixelPlatform; attribute 1 stays null if neither holds it.
                var texture = Resources.Load<Texture2D>("Logos/EducationKit/" + Data[j].supportProduct[n].name);
                if (texture == null)
                {
                    texture = Resources.Load<Texture2D>("Logos/DynamixelPlatform/" + Data[j].supportProduct[n].name);
                }
                
                data3.attributes[1] = texture;
                data3.attributes[2] = Data[j].supportProduct[n].link;

                swList.AddItem();
                // Binds with n, the index within this entry, which equals the row index because
                // only one entry is listed.
                swList.Bind(n, data3);
            }
            break;
        }

        swList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndFocused);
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
}
