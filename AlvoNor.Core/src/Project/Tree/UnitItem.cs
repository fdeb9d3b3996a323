/*
 * Root tree node for one unit, tagged with the unit product and shown with the product's name and
 * description rather than its type. RegenerateChildren rebuilds its children: one BranchItem per
 * branch, then an accessories group and a MAR group when the unit has them.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;

namespace AlvoNor.Core.Project.Tree
{
	public class UnitItem : ProductItem
	{
		private UnitData _unitData;
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="unitData"></param>
		//======================================================
		public UnitItem(UnitData unitData) : base(unitData.Unit, null, true)
		{
			_unitData = unitData;
			RegenerateChildren();
		}

		public UnitData UnitData { get => _unitData; }

		public override bool HasName => true;

		public override string Name => Product.Name.CurrentOrDefault();

		public override bool HasDescription => !Description.IsNullOrEmpty();

		public override string Description => Product.Description.CurrentOrDefault();

		public void RegenerateChildren()
		{
			Children.Clear();
			// While branches are regenerating, the children stay cleared until RegenerateChildren
			// runs again.
			if(_unitData.RegeneratingBranches)
			{
				return;
			}
			foreach (Branch branch in _unitData.Branches)
			{
				Children.Add(new BranchItem(branch, this));
			}
			if (UnitData.HasAccessories)
			{
				Children.Add(new AccessoriesItem(this));
			}
			if (UnitData.HasMARComponents)
			{
				Children.Add(new MARItem(this));
			}
		}

		//======================================================
	}
}
