/*
 * Specifies a silencer whose data is this namespace's Data type and whose 3D appearance comes from
 * its Model3DFactory. That factory draws the body, flanges and plates from the shape values. Each
 * time the specification is set to its owner, the price list key is first set from its type
 * through Helper, and then the base logic runs.
 */
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Silencer;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.TAA
{
	public class Specification : global::LorsaRa.Products.HVAC.Components.Silencer.Specification, ISpecification
	{
		#region Properties

		public new Data Data
		{
			get
			{
				// Yields null when the base holds data of another type. Model3DFactory casts the
				// same way and then reads the shape from the result.
				return base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}

		#endregion

		#region Methods

		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			UpdateTypeAndPriceListKey();

			return base.SetToOwner(updateAppearances);
		}


		#endregion
		#region Activator Class

		public class Activator : global::LorsaRa.Products.Specifications.ContextualSpecification.Activator
		{
			#region Methods

			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}

			#endregion
		}

		#endregion
	}
}
