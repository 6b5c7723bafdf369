/*
 * Keeps static state that screens share, grouped by task: the product chosen in the menu, the
 * current test target, the models chosen for update, and the bootloader details for recovery. The
 * nested classes hold no logic beyond lookups. Most Test properties read straight through
 * Description or Item, so those must be set before the properties are read. Models also needs All
 * to hold entries for the current Baudrate and the description's model number.
 */
using System;
using System.Collections.Generic;

using Kernel;
using UnityEngine;

public static class Context
{
	public static class Menu
	{
		public static ProductBase Product { get; set; }

		public static List<string> Products
		{
			get
			{
				return GetProducts(Product);
			}
		}

		/// <summary>
		/// Expands a product into the names it covers. The entry named "All" yields every product
		/// name in the data base except "All" itself. A kit yields its own products list. Any other
		/// product yields a one-item list of its own name, so a product named X gives ["X"].
		/// </summary>
		public static List<string> GetProducts(ProductBase product)
		{
			List<string> ret;

			if (product.name == "All")
			{
				ret = new List<string>();

				foreach (ProductData value in SingletonBase<ManagerDataBase>.Instance.allProductData)
				{
					if (value.name == "All")
					{
						continue;
					}

					ret.Add(value.name);
				}
			}
			else if (product is KitData)
			{
				// The kit's own list is returned, not a copy, so a caller that changes it changes
				// the kit's data.
				ret = ((KitData)product).products;
			}
			else
			{
				ret = new List<string>();
				ret.Add(product.name);
			}

			return ret;
		}
	}


	public static class Test
	{
		#region Variables

		public static Dictionary<BaudrateV2Type, Dictionary<int, List<FindedModel>>> All = new Dictionary<BaudrateV2Type, Dictionary<int, List<FindedModel>>>();

		#endregion


		#region Properties

		public static BaudrateV2Type Baudrate { get; set; }

		public static DeviceDescriptionData Description { get; set; }

		public static DeviceDescriptionData.ControlItem Item { get; set; }

		#endregion

		#region Extend-Properties

		public static List<FindedModel> Models
		{
			get
			{
				// Each dictionary index throws KeyNotFoundException when its key has no entry. The
				// stored list itself is returned, so SortByID reorders the list held in All.
				return All[Baudrate][Description.modelNumber];
			}
		}

		#endregion

		#region Member-Functions

		public static FindedModel FindModel(int id)
		{
			// Returns the first model whose id matches, or the type's default value when none
			// matches.
			return Models.Find(delegate(FindedModel fm){ return fm.id == id; });
		}

		public static void SortByID()
		{
			// Sorts in ascending id order; List.Sort is not stable, so models with equal ids may
			// swap places.
			Models.Sort(delegate(FindedModel fm1, FindedModel fm2){ return fm1.id.CompareTo(fm2.id); });
		}

		#endregion


		#region Extend-Properties

		public static bool IsUnknown
		{
			get
			{
				return Description.IsUnknown;
			}
		}

		public static bool IsController
		{
			get
			{
				return Description.IsController;
			}
		}

		public static bool IsDynamixel
		{
			get
			{
				return Description.IsDynamixel;
			}
		}

		public static int IdAddress
		{
			get
			{
				return Description.idAddress;
			}
		}

		public static int BaudrateAddress
		{
			get
			{
				return Description.baudrateAddress;
			}
		}

		public static int RamLockAddress
		{
			get
			{
				return Description.ramLockAddress;
			}
		}

		public static int MovingStatusAddress
		{
			get
			{
				return Description.movingStatusAddress;
			}
		}

		public static float AngleRange
		{
			get
			{
				return Description.angleRange;
			}
		}

		public static bool ItemIsEEPROM
		{
			get
			{
				return Item.Memory == MemoryType.EEPROM;
			}
		}

		public static bool ItemIsRW
		{
			get
			{
				return Item.RW == RwType.RW;
			}
		}

		public static string ItemName
		{
			get
			{
				return Item.Name;
			}
		}

		public static int ItemAddress
		{
			get
			{
				return Item.Address;
			}
		}

		public static int ItemLength
		{
			get
			{
				return Item.Length;
			}
		}

		public static long ItemInitValue
		{
			get
			{
				return Item.InitValue;
			}
		}

		public static UiType ItemUiType
		{
			get
			{
				return Item.UiType;
			}
		}

		public static string ItemLabel
		{
			get
			{
				return Item.LabelStr;
			}
		}

		public static string ItemDirection
		{
			get
			{
				return Item.DirectionStr;
			}
		}

		public static string ItemMax
		{
			get
			{
				return Item.MaxStr;
			}
		}

		public static string ItemMin
		{
			get
			{
				return Item.MinStr;
			}
		}

		public static string ItemSignCondition
		{
			get
			{
				return Item.SignConditionStr;
			}
		}

		#endregion
	}


	public static class Update
	{
		public static List<FindedModel> Targets = new List<FindedModel>();
	}


	public static class Recovery
	{
		public const string DynamixelBootloader = "Dynamixel Boot Loader";
		public const string DynamixelBootloaderVersion = "Unknown";

		public static string Bootloader { get; set; }
		public static string BootloaderVersion { get; set; }

		public static DeviceDescriptionData Target { get; set; }
	}
}
