/*
 * Builds the launcher's software catalogue at startup by parsing each XML TextAsset in
 * Resources/LauncherData into one SwBasicData per file. Each file's root carries a language code,
 * and each SW element becomes an SwDetailData. The SW element's Run and Link children become the
 * platform and product entries that the list windows read back by language.
 */
using UnityEngine;
using Google2u;
using System;
using System.Collections.Generic;
using System.Xml;

 public class LauncherDataBase : DataBase<LauncherDataBase>
{
    const string xmlAllSoftware = "AllSoftware";
    const string xmlSW = "SW";
    const string xmlName = "Name";
    const string xmlDesc = "Desc";
    const string xmlLink = "Link";
    const string xmlValue = "Value";
    const string xmlRun = "Run";
    const string xmlReg = "Reg";

    public List<SwBasicData> swBasicData = new List<SwBasicData>();

    protected override void OnAwake()
    {
        base.OnAwake();

        // One file per language under Resources/LauncherData.
        foreach (var asset in Resources.LoadAll<TextAsset>("LauncherData"))
        {
            // Malformed XML, a missing root or any missing attribute throws here. The exception
            // leaves OnAwake, so files already parsed stay in swBasicData and the rest are
            // skipped.
            var xml = new XmlDocument();
            xml.LoadXml(asset.text);

            // The indexer returns the first child element named AllSoftware, or null if there is
            // none.
            var root = xml[xmlAllSoftware];
            var basic = new SwBasicData { language = root.Attributes[xmlValue].Value };

            foreach (XmlNode sw in root.SelectNodes(xmlSW))
            {
                var detail = new SwDetailData
                {
                    swName = sw.Attributes[xmlName].Value,
                    swDesc = sw.Attributes[xmlDesc].Value,
                    swLink = sw.Attributes[xmlLink].Value
                };

                // Each Run child gives a platform name, what to run and a registry key;
                // SWInstalledWindow matches the platform name "Windows" exactly.
                foreach (XmlNode run in sw.SelectNodes(xmlRun))
                {
                    detail.supportPlatform.Add(new PlatformSupportedData
                    {
                        name = run.Attributes[xmlName].Value,
                        run = run.Attributes[xmlValue].Value,
                        reg = run.Attributes[xmlReg].Value
                    });
                }

                // The same Link name serves as an attribute of SW and as child elements; only the
                // children become product entries.
                foreach (XmlNode link in sw.SelectNodes(xmlLink))
                {
                    detail.supportProduct.Add(new ProductSupportedData
                    {
                        name = link.Attributes[xmlName].Value,
                        link = link.Attributes[xmlValue].Value
                    });
                }

                basic.swDetailData.Add(detail);
            }

            swBasicData.Add(basic);
        }
    }
}

[Serializable]
public class SwBasicData
{
    public string language;
    public List<SwDetailData> swDetailData = new List<SwDetailData>();
}

[Serializable]
public class SwDetailData
{
    public string swName;
    public string swDesc;
    public string swLink;
    public List<PlatformSupportedData> supportPlatform = new List<PlatformSupportedData>();
    public List<ProductSupportedData> supportProduct = new List<ProductSupportedData>();
}

[Serializable]
public class PlatformSupportedData
{
    public string name;
    public string run;
    public string reg;
}

[Serializable]
public class ProductSupportedData
{
    public string name;
    public string link;
}
