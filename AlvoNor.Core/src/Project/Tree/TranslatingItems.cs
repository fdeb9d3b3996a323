/*
 * Observable collection over a sequence of UnitData that turns each unit into a UnitItem through
 * TranslateItem. As a result, each unit becomes a root node carrying its full subtree.
 */
using LorsaRa.Common.Collections;
using System.Collections;
using System.Collections.Generic;

namespace AlvoNor.Core.Project.Tree
{
	public class TranslatingItems : TranslatingObservableCollection<UnitData, UnitItem>
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="items"></param>
		//======================================================
		public TranslatingItems(IEnumerable<UnitData> items) : base(null)
		{
			Items = items;
		}
		//======================================================
		public override UnitItem TranslateItem(UnitData item)
		{
			return new UnitItem(item);
		}
	}
}
