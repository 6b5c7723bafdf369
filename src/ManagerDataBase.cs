/*
 * Loads device descriptions from XML files in a folder beside the application's data folder and
 * keeps them, with product and kit lists, as lookup tables. In play mode, on awake, each file
 * becomes a DeviceDescriptionData with its control items, derived register addresses, release
 * notes, restoration text and optional calibration. Devices are merged by name and sorted by type
 * and name. The Find methods then search these lists linearly. A static helper appends a one-byte
 * sum to a binary buffer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using R301;

using ControlItemCategory = DeviceDescriptionData.ControlItemCategory;
using ReleaseNotes = DeviceDescriptionData.ReleaseNotes;
using Release = DeviceDescriptionData.ReleaseNotes.Release;
using Restoration = DeviceDescriptionData.Restoration;
using Calibration = DeviceDescriptionData.Calibration;
using ControlItem = DeviceDescriptionData.ControlItemCommon;

public class ManagerDataBase : DataBase<ManagerDataBase>
{
	private const string xmlDevice = "Device";
	private const string xmlName = "Name";
	private const string xmlBootloaderName = "BootLoaderName";
	private const string xmlModelNumber = "ModelNumber";
	private const string xmlAngleRange = "AngleRange";
	private const string xmlType = "Type";

	private const string xmlControlItems = "ControlItems";
	private const string xmlItem = "Item";
	private const string xmlCategory = "Category";
	private const string xmlAddress = "Address";
	private const string xmlRW = "RW";
	private const string xmlMemory = "Memory";
	private const string xmlMin = "Min";
	private const string xmlMax = "Max";
	private const string xmlInit = "Init";
	private const string xmlLength = "Length";
	private const string xmlMulti = "Multi";
	private const string xmlUI = "UI";
	private const string xmlLabel = "Label";
	private const string xmlContinue = "Continue";
	private const string xmlDirection = "Direction";
	private const string xmlSign = "Sign";
	private const string xmlSignCondition = "SignCondition";

	private const string xmlRestoration = "Restoration";
	private const string xmlCaution = "Caution";
	private const string xmlTitle = "Title";
	private const string xmlSub = "Sub";
	private const string xmlContent = "Content";
	private const string xmlNotice = "Notice";

	private const string xmlCalibration = "Calibration";
	private const string xmlFirmware = "Firmware";

	private const string xmlReleaseNotes = "ReleaseNotes";
	private const string xmlMinimumVersion = "MinimumVersion";
	private const string xmlRelease = "Release";
	private const string xmlDate = "Date";
	private const string xmlVersion = "Version";
	private const string xmlFileName = "FileName";
	private const string xmlNote = "Note";

	public List<KitData> educationKitData = new List<KitData>();
	public List<KitData> dynamixelPlatformData = new List<KitData>();
	public List<ProductData> allProductData = new List<ProductData>();

	public List<DeviceDescriptionData> deviceDescriptionListV2 = new List<DeviceDescriptionData>();

	protected override void OnAwake()
	{
		base.OnAwake();

		// Loading reads from disk, so it runs only in play mode and not when the component wakes
		// in the editor.
		if (Application.isPlaying)
		{
			LoadExternalData();
		}
	}

	static public string GetExternalXmlPath()
	{
		// Goes one level above Application.dataPath, so the folder sits next to the data folder
		// rather than inside it.
		return Application.dataPath + "/../ExternalXml";
	}
	
	static public string GetExternalBinPath()
	{
		return Application.dataPath + "/../ExternalBin";
	}
		
	/// <summary>
	/// Reads every file in the folder as XML, one device per file; a file whose name matches an
	/// earlier device replaces it. A file that is not XML is logged and skipped. Missing required
	/// attributes or nodes throw and stop the whole load.
	/// </summary>
	protected void LoadExternalData()
	{
		string externalPath = GetExternalXmlPath();
		
		if (!System.IO.Directory.Exists(externalPath))
		{
			Debug.LogWarning("@Not found ExternalXml folder! " + externalPath);
			return;
		}
		
		Debug.LogWarning("@Found ExternalXml folder! " + externalPath);
		
		// GetFiles is neither recursive nor filtered, so every top-level file is read whatever its
		// extension.
		var files = System.IO.Directory.GetFiles(externalPath);
		var strs = new string[files.Length];
		
		Debug.LogWarning("@ExternalXml count : " + files.Length);
		
		// All files are read before any parsing; a read error throws here, before any device is
		// built.
		for(int i = 0; i < files.Length; ++i)
		{
			strs[i] = System.IO.File.ReadAllText(files[i]);
		}
		
		for (int i = 0; i < strs.Length; i++)
		{
			var xml = new XmlDocument();
			
			// A parse failure is logged and the file skipped, so the other devices still load.
			try
			{
				xml.LoadXml(strs[i]);
			}
			catch (System.Exception e)
			{
				Debug.LogError(files[i] + ":" + e);
				continue;
			}
			
			var device = new DeviceDescriptionData();
			var devNode = xml[xmlDevice];
			
			device.name = devNode.Attributes[xmlName].Value;
			
			device.modelNumber = int.Parse(devNode.Attributes[xmlModelNumber].Value);
			// Invariant culture makes "300.0" parse as 300 even where the system uses a decimal
			// comma.
			device.angleRange = float.Parse(devNode.Attributes[xmlAngleRange].Value, System.Globalization.CultureInfo.InvariantCulture);

			// A type string not in this list maps to DeviceType.Unknown instead of failing.
			switch (devNode.Attributes[xmlType].Value)
			{
				case "Controller1": device.type = DeviceType.Controller1; break;
				case "Controller2": device.type = DeviceType.Controller2; break;
				case "Dynamixel1": device.type = DeviceType.Dynamixel1; break;
				case "Dynamixel2": device.type = DeviceType.Dynamixel2; break;
				default: device.type = DeviceType.Unknown; break;
			}
			
			device.bootloaderName = devNode.Attributes[xmlBootloaderName].Value;

			var node = devNode[xmlControlItems];

			// Only Item and Category elements contribute, and each can expand into several
			// categories; an Item with a Continue range becomes one single-item category per
			// index.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;

				if (child.Name == xmlItem || child.Name == xmlCategory)
				{
					device.controlItemDescriptionList.AddRange(CreateControlItemCategory(child));
				}
			}

			// Each device needs an item named exactly "ID". Otherwise Find returns null, reading
			// Address throws, and the load stops.
			device.idAddress = device.controlItemDescriptionList.Find(ci => ci.Name == "ID").Address;
			
			// IsController and IsDynamixel devices read different baudrate items; -1 marks an item
			// the device does not have.
			if (device.IsController)
			{
				var item = device.GetUARTBaudrateItem();
				device.baudrateAddress = (item != null) ? item.Address : -1;
			}
			else if (device.IsDynamixel)
			{
				var item = device.GetDXLBaudrateItem();
				device.baudrateAddress = (item != null) ? item.Address : -1;
			}

			// Only IsController devices get a channel address; every other type gets -1.
			if (device.IsController)
			{
				var item = device.GetDxlChannelItem();
				device.dynamixelChannelAddress = (item != null) ? item.Address : -1;
			}
			else
			{
				device.dynamixelChannelAddress = -1;
			}

			// These optional items are found by exact name, and -1 means the item is absent.
			var itemRamLock = device.controlItemDescriptionList.Find(ci => ci.Name == "Torque Enable");
			device.ramLockAddress = (itemRamLock != null) ? itemRamLock.Address : -1;

			var itemMovingStatus = device.controlItemDescriptionList.Find(ci => ci.Name == "Moving Status");
			device.movingStatusAddress = (itemMovingStatus != null) ? itemMovingStatus.Address : -1;

			// Release Notes
			var releaseNotesNode = devNode[xmlReleaseNotes];
			// MinimumVersion must be an integer string.
			device.releaseNotes = new ReleaseNotes(device.name, int.Parse(releaseNotesNode.Attributes[xmlMinimumVersion].Value));

			foreach (XmlNode child in releaseNotesNode.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;

				if (child.Name == xmlRelease)
				{
					// Each Release needs Date, Version, FileName and Note attributes, and Version
					// must parse as an integer.
					device.releaseNotes.releaseList.Add(new Release()
					{
						date = child.Attributes[xmlDate].Value,
						version = int.Parse(child.Attributes[xmlVersion].Value),
						fileName = child.Attributes[xmlFileName].Value,
						note = child.Attributes[xmlNote].Value
					});
				}
			}

			// Restoration
			var restorationNode = devNode[xmlRestoration];
			device.restoration = new Restoration(device.name);
			
			foreach (XmlNode child in restorationNode.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;
				
				if (child.Name == xmlCaution)
				{
					device.restoration.caution.title = child.Attributes[xmlTitle].Value;
					device.restoration.caution.notice = child.Attributes[xmlNotice].Value;
					
					// Sub children are filtered by name alone; comment and text nodes are named
					// "#comment" and "#text", so this check skips them too.
					foreach (XmlNode sub in child.ChildNodes)
					{
						if (sub.Name != xmlSub)
							continue;
						
						device.restoration.caution.contents.Add(sub.Attributes[xmlContent].Value);
					}
				}
			}
			
			var calibrationNode = devNode[xmlCalibration];
			
			// Calibration is optional; without the node, device.calibration is left unset here.
			if (calibrationNode != null)
			{
				device.calibration = new Calibration(device.name);
				
				foreach (XmlNode child in calibrationNode.ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Element)
						continue;
					
					if (child.Name == xmlFirmware)
					{
						device.calibration.fileName = child.Attributes[xmlFileName].Value;
					}
					else if (child.Name == xmlCaution)
					{
						device.calibration.caution.title = child.Attributes[xmlTitle].Value;
						
						foreach (XmlNode sub in child.ChildNodes)
						{
							if (sub.Name != xmlSub)
								continue;
							
							device.calibration.caution.contents.Add(sub.Attributes[xmlContent].Value);
						}
					}
				}
			}
			var id = deviceDescriptionListV2.FindIndex(x => x.name == device.name);
			if (id > -1)
				deviceDescriptionListV2[id] = device;
			else
				deviceDescriptionListV2.Add(device);
		}
		
		// Sorting by device type, then by name
		deviceDescriptionListV2.Sort((d1, d2) => 
		{
		    // Types compare by enum value, and ties compare names with culture-sensitive string
		    // comparison.
		    int r = d1.type.CompareTo(d2.type);
		    return r == 0 ? d1.name.CompareTo(d2.name) : r;
		});
	}

	/// <summary>
	/// Builds one control item from an Item element, or a run of items when a Continue attribute
	/// gives an index range. Address, Name, RW, Memory, Min, Max, Init, Length, Multi and UI are
	/// required. Enum names must match exactly, because Enum.Parse is case-sensitive here.
	/// </summary>
	private ControlItem[] CreateControlItems(XmlNode childNode)
	{
	    int addr = int.Parse(childNode.Attributes[xmlAddress].Value);
        string name = childNode.Attributes[xmlName].Value;
        RwType rw = (RwType)System.Enum.Parse(typeof(RwType), childNode.Attributes[xmlRW].Value);
        MemoryType memory = (MemoryType)System.Enum.Parse(typeof(MemoryType), childNode.Attributes[xmlMemory].Value);
        // Min and Max are kept as strings and passed to ControlItem unparsed.
        string min = childNode.Attributes[xmlMin].Value;
        string max = childNode.Attributes[xmlMax].Value;
        int init = int.Parse(childNode.Attributes[xmlInit].Value);
        int length = int.Parse(childNode.Attributes[xmlLength].Value);
        BroadCastType broadCast = (BroadCastType)System.Enum.Parse(typeof(BroadCastType), childNode.Attributes[xmlMulti].Value);
        UiType ui = (UiType)System.Enum.Parse(typeof(UiType), childNode.Attributes[xmlUI].Value);

        // Label is read only for the state and flag UI types, where it is required; all other UI
        // types get null.
        string label = null;
        if (ui == UiType.StateOperation || ui == UiType.StateView ||
            ui == UiType.FlagOperation || ui == UiType.FlagView)
        {
            label = childNode.Attributes[xmlLabel].Value;
        }

        // Direction, Sign and SignCondition are optional and become null when absent.
        string direction = (childNode.Attributes[xmlDirection] == null) ? null : childNode.Attributes[xmlDirection].Value;
        string sign = (childNode.Attributes[xmlSign] == null) ? null : childNode.Attributes[xmlSign].Value;
        string signCondition = (childNode.Attributes[xmlSignCondition] == null) ? null : childNode.Attributes[xmlSignCondition].Value;

        bool canContinue = childNode.Attributes[xmlContinue] != null;

        ControlItem[] controlItem;
        if (canContinue)
        {
            // Continue holds two integers separated by Tool.SplitDelim, used as the inclusive
            // first and last index.
            string[] range = Tool.SplitDelim(childNode.Attributes[xmlContinue].Value);
            int rangeMin = int.Parse(range[0]);
            int rangeMax = int.Parse(range[1]);

            // Items are packed back to back. Address 100, Length 2, range 1 to 3 and name "Goal
            // {0}" give "Goal 1" at 100, "Goal 2" at 102 and "Goal 3" at 104.
            controlItem = new ControlItem[rangeMax - rangeMin + 1];

            for (int i = 0; i < controlItem.Length; i++)
            {
                controlItem[i] = new ControlItem(
                    addr + (i * length), string.Format(name, rangeMin + i), rw, memory,
                    min, max, init, length, broadCast, ui, label, direction, sign, signCondition);
            }
        }
        else
        {
            // Without Continue the name is used as written, so any {0} in it stays in the text.
            controlItem = new ControlItem[1];

            for (int i = 0; i < controlItem.Length; i++)
            {
                controlItem[i] = new ControlItem(
                    addr, name, rw, memory,
                    min, max, init, length, broadCast, ui, label, direction, sign, signCondition);
            }
        }

        return controlItem;
	}

    /// <summary>
    /// A loose Item becomes one category per generated item, named after that item. A Category
    /// element gathers all its Item children under its Name attribute. Any other element returns
    /// null, but the loader passes only these two names.
    /// </summary>
    private List<ControlItemCategory> CreateControlItemCategory(XmlNode childNode)
	{
		var list = new List<ControlItemCategory>();
		
		if (childNode.Name == xmlItem)
		{
			var items = CreateControlItems(childNode);
			
			for (int i = 0; i < items.Length; i++)
			{
				list.Add(new ControlItemCategory(items[i].Name, new ControlItem[] { items[i] }));
			}
		}
		else if (childNode.Name == xmlCategory)
		{
			var name = childNode.Attributes[xmlName].Value;
			var itemList = new List<ControlItem>();
			
			foreach (XmlNode item in childNode.ChildNodes)
			{
				if (item.Name != xmlItem)
					continue;
				
				itemList.AddRange(CreateControlItems(item));
			}
			
			list.Add(new ControlItemCategory(name, itemList.ToArray()));
		}
		else
		{
			return null;
		}
		
		return list;
	}

	/// <summary>
	/// Results keep allProductData order, not productKeys order; keys with no match are ignored.
	/// </summary>
	public List<ProductData> FindProducts(List<string> productKeys)
	{
		var result = new List<ProductData>();
		
		for (int i = 0; i < allProductData.Count; i++)
		{
			if (productKeys.Contains(allProductData[i].name))
				result.Add(allProductData[i]);
		}
		
		return result;
	}

	/// <summary>
	/// Returns the first product with this exact name, or null.
	/// </summary>
	public ProductData FindProduct(string name)
	{
		for (int i = 0; i < allProductData.Count; i++)
		{
			if (allProductData[i].name == name)
				return allProductData[i];
		}

		return null;
	}
	
	/// <summary>
	/// Returns the first match or null. Model numbers are not checked for uniqueness, so a shared
	/// number resolves to the earlier device in sorted order.
	/// </summary>
	public DeviceDescriptionData FindDescription(int modelNumber)
	{
		return deviceDescriptionListV2.Find(d => { return d.modelNumber == modelNumber; });
	}
	
	public DeviceDescriptionData FindDescription(string name)
	{
		return deviceDescriptionListV2.Find(d => { return d.name == name; });
	}

    /// <summary>
    /// Localized names, kits first and then platforms, each in list order.
    /// </summary>
    public List<string> GetSupportProducts()
    {
        var list = new List<string>();

        foreach (var kit in educationKitData)
        {
            list.Add(Localization.Instance.Get(kit.name));
        }

        foreach (var platform in dynamixelPlatformData)
        {
            list.Add(Localization.Instance.Get(platform.name));
        }

        return list;
    }

	/// <summary>
	/// Appends one byte holding the sum of all bytes modulo 256. For example, {0x80, 0x90} sums to
	/// 0x110, stored as 0x10, giving {0x80, 0x90, 0x10}. Resize replaces the array, which is why it
	/// is passed by ref.
	/// </summary>
	static public void AppendBytesum(ref byte[] taskBinary)
	{
		{
			int sum = 0;
			for (int i = 0; i < taskBinary.Length; i++)
			{
				sum += taskBinary[i];
				sum &= 0xff;
			}
	
			System.Array.Resize(ref taskBinary, taskBinary.Length + 1);
			taskBinary[taskBinary.Length - 1] = (byte)(sum & 0xff);
		}
	}
}
