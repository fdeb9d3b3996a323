/*
 * Groups the unit's MAR component products under one collapsed tree node, adding a ComponentItem
 * for each in ascending order of current type text, shown with a localized label.
 */
using System;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using AlvoNor.Core.Properties;

namespace AlvoNor.Core.Project.Tree
{
	public class MARItem : Item
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="parent"></param>
		//======================================================
		public MARItem(UnitItem parent) : base("MAR", parent, false)
		{
			foreach (Product acc in parent.UnitData.MARComponents.OrderBy(p => p.Type.CurrentOrDefault()))
			{
				Children.Add(new ComponentItem(acc, this));
			}
		}
		//======================================================
		public override string Name =>Resources.MAR_Text;
	}
}
