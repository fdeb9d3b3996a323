/*
 * Builds the subtree for one product, where compound products expand into the products of their
 * content. Each content product passes through AddComponent, which finds the nearest BranchItem
 * ancestor and filters against it: it drops MAR and accessory products, admits actuators under a
 * recuperator only on an inlet bypass branch, keeps products without air-flow ports, and keeps
 * air-flow products only if the branch lists them. TryAddChild then wraps an accepted product as a
 * RegulationComponentItem or a ComponentItem, and each new child repeats the process in its own
 * constructor.
 */
using System;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9;

namespace AlvoNor.Core.Project.Tree
{
	public class ComponentItem : ProductItem
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="component"></param>
		/// <param name="parent"></param>
		//======================================================
		public ComponentItem(Product component, Item parent) : base(component, parent, false)
		{
			// AddComponents is virtual and read during construction, so RegulationComponentItem's
			// override of true applies here.
			if (AddComponents)
			{
				BranchItem branchItem = BranchItem;
				if (branchItem != null)
				{
					// Content follows the branch's component order, and products missing from
					// AllComponents go last. With AllComponents [A, B, C] and content [C, X, A],
					// the keys are 2, MaxValue and 0, giving A, C, X.
					foreach (IItemQuantity<Product, double> quantity in component.Content.OrderBy(i => {
						int index = Array.IndexOf(branchItem.Branch.AllComponents, i.Item);
						if (index < 0) return int.MaxValue;
						return index;
						}))
					{
						TryAddChild(quantity.Item);
					}
				}
				else
				{
					foreach (IItemQuantity<Product, double> quantity in component.Content)
					{
						TryAddChild(quantity.Item);
					}
				}
			}
		}
		//======================================================
		public BranchItem BranchItem
		{
			get
			{
				// The walk starts at the parent, so this node never counts as its own branch. The
				// result is null under AccessoriesItem or MARItem.
				Item parent = this;
				while (parent != null)
				{
					parent = parent.Parent;
					if (parent is BranchItem)
					{
						break;
					}
				}
				return parent as BranchItem;
			}
		}
		//======================================================
		protected virtual bool AddComponents
		{
			// Only compound specifications have content worth expanding.
			get => Product.Specification is CompoundSpecificationWithPorts || Product.Specification is LorsaRa.Products.Regulators.CompoundSpecification;
		}
		//======================================================
		protected virtual bool AddComponent(Product component)
		{
			BranchItem branchItem = BranchItem;
			if (branchItem is not null)
			{
				// MAR and accessory products already appear in their own groups under the unit.
				if (branchItem.Branch.UnitData.MARComponents.Contains(component) || branchItem.Branch.UnitData.Accessories.Contains(component))
					return false;

				// An actuator inside a recuperator unit is decided here, before the port checks.
				// It is kept only when the recuperator bypasses on the inlet and this branch is
				// the air inlet branch.
				if (component.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification && Product.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
				{
					var recupSpec = (Product.Specification as LorsaRa.Products.HVAC.Units.Recuperator.Specification).Data.Recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification;
					if (recupSpec.ByPassOnInlet && branchItem.Branch.FlowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
						return true;
					return false;
				}
			}

			// A product without a port list is kept wherever it appears.
			var ports = component.Ports();
			if (ports == null)
			{
				return true;
			}
			// Products with no air-flow port belong to no branch, so they are kept.
			if (ports.FirstOrDefault(p => LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p)) == null)
			{
				return true;
			}
			// An air-flow product can only be placed against a branch, so with no branch ancestor
			// it is dropped.
			if (branchItem == null)
			{
				return false;
			}
			return branchItem.Branch.AllComponents.Contains(component);
		}
		//======================================================
		private void TryAddChild(Product product)
		{
			if (AddComponent(product))
			{
				// Under a DIGIREG, MINIREG or CORRIGO product, an accepted child is added only as
				// a RegulationComponentItem and only when exp holds. Otherwise it is not added at
				// all.
				if (Product.Specification is AlvoNor.Products.G9.DIGIREG.Specification || Product.Specification is AlvoNor.Products.G9.MINIREG.Specification || Product.Specification is AlvoNor.Products.G9.CORRIGO.Specification)
				{
					// exp starts true unless the child is one of these families' electric heaters.
					bool exp = !(product.Specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification) &&
						!(product.Specification is AlvoNor.Products.G9.MINIREG.ElectricHeater.Specification) &&
						!(product.Specification is AlvoNor.Products.G9.CORRIGO.ElectricHeater.Specification);
					// For a regulator child this result replaces the heater test: it counts only
					// if it regulates some product.
					if (product.Specification is LorsaRa.Products.Regulators.ISpecification spec)
					{
						exp = spec.RegulatedProduct != null;
					}

					if (exp)
					{
						Children.Add(new RegulationComponentItem(product, this));
						return;
					}
				}
				else
				{
					Children.Add(new ComponentItem(product, this));
				}
			}
		}
	}
}
