/*
 * Represents one flow branch of a unit as an expanded tree node tagged with the branch's flow
 * connection tag. It adds a ComponentItem for each branch component that is not also one of the
 * unit's accessories.
 */
using System;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using AlvoNor.Products.G9.DIGIREG;

namespace AlvoNor.Core.Project.Tree
{
	public class BranchItem : Item
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="branch"></param>
		/// <param name="parent"></param>
		//======================================================
		public BranchItem(Branch branch, Item parent) : base(branch.FlowConnectionTag, parent, true)
		{
			ValidationHelper.ValidateNonNullArgument(branch, nameof(branch));
			Branch = branch;
			foreach (Product component in branch.Components)
			{
				// Accessories get their own AccessoriesItem group under the unit, so skipping them
				// here keeps them out of the branch.
				if (!Branch.UnitData.Accessories.Contains(component))
				{
					Children.Add(new ComponentItem(component, this));
				}
			}
		}
		//======================================================
		public override string Name => Branch.Name;
		public Branch Branch { get; }
	}
}
