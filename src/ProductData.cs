/*
 * Serializable product and kit descriptions, each with a function mask and display text.
 * ContainedFunction checks the mask against a flag. A product named "All" lists every other
 * product from the shared database, while a kit lists its own products. Both join the names with a
 * newline and a space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class ProductBase
{
	public string name;
	public Texture2D descriptionImage;
	public Texture2D connectionImage;

	public abstract FunctionMask FunctionMask { get; }
	public abstract string ProductsText { get; }

	public bool ContainedFunction(FunctionMask flag)
	{
		// Every bit of the flag must be set: mask A|B contains A|B and A, but not A|C.
		return (FunctionMask & flag) == flag;
	}
}

[Serializable]
public class ProductData : ProductBase
{
	public int order;
	public FunctionMask functionMask = FunctionMask.All;
	
	public override FunctionMask FunctionMask { get { return functionMask; } }
	
	public override string ProductsText
	{
		get
		{
			if (name != "All")
			{
				return name;
			}
			
			var list = new List<string>();
			
			foreach (var prod in ManagerDataBase.Instance.allProductData)
			{
				if (prod.name == "All")
					continue;
				
				list.Add(prod.name);
			}
			
			var text = new System.Text.StringBuilder();
			
			// Separators follow every name but the last, so A, B and C give "A\n B\n C".
			for (int i = 0; i < list.Count - 1; ++i)
			{
				text.AppendFormat("{0}\n ", list[i]);
			}
			
			text.Append(list[list.Count - 1]);
			
			return text.ToString();
		}
	}
}

[Serializable]
public class KitData : ProductBase
{
	public int order;
	public Texture2D colorLogo;
	public Texture2D whiteLogo;
	public FunctionMask functionMask = FunctionMask.All;

	public List<string> products = new List<string>();

	public override FunctionMask FunctionMask { get { return functionMask; } }
	
	public override string ProductsText
	{
		get
		{
			if (products.Count == 0)
			{
				return string.Empty;
			}
			
			var text = new System.Text.StringBuilder();
			
			// Uses the same joining rule as ProductData, applied to this kit's own product list.
			for (int i = 0; i < products.Count - 1; ++i)
			{
				text.AppendFormat("{0}\n ", products[i]);
			}
			
			text.Append(products[products.Count - 1]);
			
			return text.ToString();
		}
	}
}
