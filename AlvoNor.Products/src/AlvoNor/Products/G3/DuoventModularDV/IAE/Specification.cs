/*
 * An antivibration coupling specification that exposes a pressure state, forces a set for property
 * names ending in "DP.State", and refreshes its price list key from its type before each set to
 * its owner.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventModularDV.IAE
{
	public class Specification : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification, ISpecification
	{
		public new Data Data
		{
			get { return base.Data as Data; }
			set { base.Data = value; }
		}

		public double PressureState
		{
			// Reads the state stored under a null context.
			get { return LorsaRa.Physics.Flows.Helper.State(this, null); }
			set
			{
				// Writes the value under every context id and then under the null context, which
				// is the one the getter reads.
				if (Contexts != null)
				{
					foreach (var c in Contexts)
					{
						LorsaRa.Physics.Flows.Helper.SetState(this, c.Id, value);
					}
				}
				LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
			}
		}

		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}


		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		protected override bool IsSetRequired(System.EventArgs args, string propertyName)
		{
			// A null property name makes the `?.` comparison false and falls through to the base
			// rule.
			if (propertyName?.EndsWith("DP.State") == true)
			{
				return true;
			}

			return base.IsSetRequired(args, propertyName);
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			UpdateTypeAndPriceListKey();

			return base.SetToOwner(updateAppearances);
		}

		public class Activator : ContextualSpecification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
