/*
 * Antivibration-coupling specification with the same per-context pressure state, "DP.State" set
 * rule and price-list refresh as the transformation piece. Its 3D model comes from the IAE
 * Model3DFactory. SetToOwner updates the price-list key before calling the base. The Activator
 * creates this type on deserialization.
 */
using System;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using LorsaRa.Data;
using LorsaRa.Common.XML;
using LorsaRa.Common.Contexts;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Physics.Flows;
using LorsaRa.Common.Collections;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.Universal;
using LorsaRa.Modelling;
using LorsaRa.Common;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Math;



namespace AlvoNor.Products.G3.DuoventModularRV.IAE
{
	public class Specification : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification, ISpecification
	{
		public new Data Data
		{
			get
			{
				return base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}

		/// <summary>
		///  Gets or sets the maximal permitted pressure at this port.
		/// </summary>
		/// <value>The pressure at this port.</value>
		public double PressureState
		{
			get
			{
				// Reads only the state stored under the null context.
				return LorsaRa.Physics.Flows.Helper.State(this, null);
			}
			set
			{
				// Writes the value under every context and then under the null context, so the
				// getter returns what was just set.
				if (this.Contexts != null)
				{
					foreach (var context in this.Contexts)
					{
						LorsaRa.Physics.Flows.Helper.SetState(this, context.Id, value);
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
			// The namespace-qualified name picks the IAE factory, not the one in the DUO_DV_PRO
			// namespace.
			return new G3.DuoventModularRV.IAE.Model3DFactory(this);
		}

		#region Command queue
		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			// A property name ending in "DP.State" always forces a set; every other name, null
			// included, defers to the base.
			if (propertyName != null && propertyName.EndsWith("DP.State"))
			{
				return true;
			}

			return base.IsSetRequired(args, propertyName);
		}
		#endregion

		#region Updaters
		/// <summary>
		/// Unlike the transformation piece, this override has no default for updateAppearances, so
		/// callers must pass it explicitly.
		/// </summary>
		protected override bool SetToOwner(bool updateAppearances)
		{
			this.UpdateTypeAndPriceListKey();

			return base.SetToOwner(updateAppearances);
		}
		#endregion

		public class Activator : ContextualSpecification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
