/*
 * Groups a unit's accessory products under one collapsed tree node, adding a ComponentItem child
 * for each accessory in ascending order of its current type text, shown with a localized label.
 */
using System;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Products;

namespace AlvoNor.Core.Project.Tree
{
	public class AccessoriesItem : Item
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="parent"></param>
		//======================================================
		public AccessoriesItem(UnitItem parent) : base("Accessories", parent, false)
		{
			// Sorting by type text gives the accessories a predictable display order.
			foreach (Product acc in parent.UnitData.Accessories.OrderBy(p => p.Type.CurrentOrDefault()))
			{
				Children.Add(new ComponentItem(acc, this));
			}
		}
		//======================================================
		public override string Name => LorsaRa.Products.Properties.Resources.Accessories;
	}
}
