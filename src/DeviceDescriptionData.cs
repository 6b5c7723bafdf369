/*
 * Holds one device's description: its name, model number, type, register addresses, control items
 * grouped by category, and release notes, restoration and calibration data, all serializable. The
 * type flags and model-number checks answer fixed questions about the device. Three getters find
 * specific control items by walking the categories through FindItem. Each ControlItem exposes one
 * control-table row through abstract getters. ControlItemCommon stores those values and localizes
 * its name on read, and Signning turns a raw register value into a signed one when the item has a
 * sign threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DeviceDescriptionData
{
    #region Required keywords in xml.

    /// <summary>
    /// These keys are compared against each item's localized Name, so a lookup matches only when
    /// Localization returns exactly this text for the current language.
    /// </summary>
    const string TableKeyBaudRateBus = "Baud Rate (Bus)";
    const string TableKeyBaudRateUART = "Baud Rate (UART)";
    const string TableKeyDynamixelChannel = "Dynamixel Channel";

    #endregion

    public string name;
    public string bootloaderName;

    public int modelNumber;

    public float angleRange;
    public int idAddress;
    public int baudrateAddress;
    public int dynamixelChannelAddress;
    public int ramLockAddress;
    public int movingStatusAddress;

    public DeviceType type;

    /// <summary>
    /// FindItem searches this list in order, so when two categories hold items with the same name,
    /// the earlier category's item wins.
    /// </summary>
    public List<ControlItemCategory> controlItemDescriptionList = new List<ControlItemCategory>();
    public ReleaseNotes releaseNotes;
    public Restoration restoration;
    public Calibration calibration;

    public DeviceDescriptionData()
    {
    }

    public bool IsController
    {
        get { return type == DeviceType.Controller1 || type == DeviceType.Controller2; }
    }

    public bool IsDynamixel
    {
        get { return type == DeviceType.Dynamixel1 || type == DeviceType.Dynamixel2; }
    }

    public bool IsUnknown
    {
        get { return type == DeviceType.Unknown; }
    }

    public bool CanNotDirectTest
    {
        // True for three specific model numbers. The one listed in CanNotUpdate is among them, so
        // a model that cannot update also cannot be tested directly.
        get { return modelNumber == 380 || modelNumber == 370 || modelNumber == 410; }
    }

    public bool CanNotUpdate
    {
        get
        {
            return modelNumber == 380;
        }
    }

    public ControlItem GetUARTBaudrateItem()
    {
        return FindItem(TableKeyBaudRateUART);
    }

    public ControlItem GetDXLBaudrateItem()
    {
        return FindItem(TableKeyBaudRateBus);
    }

    public ControlItem GetDxlChannelItem()
    {
        return FindItem(TableKeyDynamixelChannel);
    }

    /// <summary>
    /// The first item of any category with this name, or null.
    /// </summary>
    private ControlItem FindItem(string itemName)
    {
        // Returns from the first category that yields a match. The result is null when the list is
        // empty or nothing matches, so callers of the three getters must check for null.
        foreach (var category in controlItemDescriptionList)
        {
            // For ControlItemCommon, each Name read goes through Localization, so the comparison
            // is against translated text.
            var item = category.items.Find(i => i.Name == itemName);
            if (item != null)
                return item;
        }

        return null;
    }

    public override string ToString()
    {
        return string.Format("{0}({1})", name, modelNumber);
    }

    [Serializable]
    public abstract class ControlItem
    {
        public abstract string Name { get; }
        public abstract int Address { get; }
        public abstract int Length { get; }
        public abstract MemoryType Memory { get; }
        public abstract RwType RW { get; }
        public abstract string MinStr { get; }
        public abstract string MaxStr { get; }
        public abstract long InitValue { get; }
        public abstract BroadCastType Broadcastable { get; }
        public abstract UiType UiType { get; }
        public abstract string LabelStr { get; }
        public abstract string DirectionStr { get; }
        public abstract string SignStr { get; }
        public abstract string SignConditionStr { get; }

        /// <summary>
        /// SignStr holds half the value range, and a raw value above it wraps by subtracting the
        /// full range. With SignStr "32768", 40000 becomes 40000 - 65536 = -25536, while 32768 and
        /// below stay unchanged. A null or empty SignStr returns the value as is.
        /// </summary>
        public long Signning(long value)
        {
            if (string.IsNullOrEmpty(SignStr))
                return value;
            try
            {
                // Parsed on every call. A non-numeric SignStr is rethrown below as a plain
                // Exception whose message is that string, while an out-of-range number surfaces as
                // OverflowException.
                var halfValue = long.Parse(SignStr);
                var fullValue = halfValue * 2;
                if (value > halfValue)
                    value = value - fullValue;
                return value;
            }
            catch (FormatException)
            {
                throw new Exception(SignStr);
            }
        }
    }

    /// <summary>
    /// Concrete control item whose values are fixed at construction and kept in private serialized
    /// fields; the getters return them unchanged, apart from Name.
    /// </summary>
    [Serializable]
    public class ControlItemCommon : ControlItem
    {
        [SerializeField] private int address;
        [SerializeField] private string name;
        [SerializeField] private int length;
        [SerializeField] private MemoryType memory;
        [SerializeField] private RwType rw;
        [SerializeField] private string minStr;
        [SerializeField] private string maxStr;
        [SerializeField] private int init;
        /// <summary>
        /// Never set by the constructor nor read by any member; it keeps its default of 1.
        /// </summary>
        [SerializeField] private int value = 1;
        [SerializeField] private BroadCastType broadcastable;
        [SerializeField] private UiType uiType;
        [SerializeField] private string labelStr;
        [SerializeField] private string directionStr;
        [SerializeField] private string signStr;
        [SerializeField] private string signConditionStr;

        public ControlItemCommon(int address, string name, RwType rw, MemoryType memory, string minValue,
            string maxValue, int initValue, int length, BroadCastType broadcastable, UiType uiType, string label,
            string direction, string sign, string signCondition)
        {
            this.address = address;
            this.name = name;
            this.rw = rw;
            this.memory = memory;
            minStr = minValue;
            maxStr = maxValue;
            init = initValue;
            this.length = length;
            this.broadcastable = broadcastable;
            this.uiType = uiType;
            labelStr = label;
            directionStr = direction;
            signStr = sign;
            signConditionStr = signCondition;
        }

        public override string Name
        {
            // Looks up the stored key in the Localization singleton on each read, so the text
            // follows the current language.
            get { return SingletonBase<Localization>.Instance.Get(name); }
        }

        public override int Address
        {
            get { return address; }
        }

        public override int Length
        {
            get { return length; }
        }

        public override MemoryType Memory
        {
            get { return memory; }
        }

        public override RwType RW
        {
            get { return rw; }
        }

        public override string MinStr
        {
            get { return minStr; }
        }

        public override string MaxStr
        {
            get { return maxStr; }
        }

        public override long InitValue
        {
            // Widens the int passed as initValue to long, so values beyond int range cannot be
            // stored here.
            get { return init; }
        }

        public override BroadCastType Broadcastable
        {
            get { return broadcastable; }
        }

        public override UiType UiType
        {
            get { return uiType; }
        }

        public override string LabelStr
        {
            get { return labelStr; }
        }

        public override string DirectionStr
        {
            get { return directionStr; }
        }

        public override string SignStr
        {
            get { return signStr; }
        }

        public override string SignConditionStr
        {
            get { return signConditionStr; }
        }
    }

    /// <summary>
    /// Items shown together under one name; its address is its first item's.
    /// </summary>
    [Serializable]
    public class ControlItemCategory
    {
        public string Name { get; private set; }
        public List<ControlItem> items;

        public ControlItemCategory(string name, ControlItem[] items)
        {
            Name = name;
            // Copies the array into a new list, so later edits to the passed array do not change
            // the category; a null array throws.
            this.items = new List<ControlItem>(items);
        }

        public int Address
        {
            // Throws ArgumentOutOfRangeException when the category has no items.
            get { return items[0].Address; }
        }
    }

    /// <summary>
    /// Shared by Restoration and Calibration, each of which creates its own empty instance.
    /// </summary>
    [Serializable]
    public class Caution
    {
        public string title;
        public string notice;
        public List<string> contents = new List<string>();
    }

    [Serializable]
    public class ReleaseNotes
    {
        public string name;
        public int minimumVersion;
        public List<Release> releaseList = new List<Release>();

        public ReleaseNotes(string name, int minimumVersion)
        {
            this.name = name;
            this.minimumVersion = minimumVersion;
        }

        [Serializable]
        public class Release
        {
            public string date;
            public int version;
            public string fileName;
            public string note;
        }
    }

    [Serializable]
    public class Restoration
    {
        public string name;
        public Caution caution = new Caution();

        public Restoration(string name)
        {
            this.name = name;
        }
    }

    [Serializable]
    public class Calibration
    {
        public string name;
        public string fileName;
        public Caution caution = new Caution();

        public Calibration(string name)
        {
            this.name = name;
        }
    }
}
