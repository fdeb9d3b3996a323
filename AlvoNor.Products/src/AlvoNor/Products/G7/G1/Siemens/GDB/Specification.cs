/*
 * Specifies an actuator whose data is the Data class of this namespace and whose 3D appearance
 * comes from this namespace's Model3DFactory. Each time the specification is set to its owner, the
 * price list key is first derived from its type, and then the base owner logic runs.
 */
using System;
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.Siemens.GDB
{
	public class Specification : global::LorsaRa.Products.Electrical.Components.Actuator.Specification, ISpecification
	{
		#region Properties

		public new Data Data
		{
			get
			{
				// Returns null when the base holds data of another type.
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

		protected override bool SetToOwner(bool updateAppearances)
		{
			// Runs before the base call on every SetToOwner, whatever the value of
			// updateAppearances.
			UpdateTypeAndPriceListKey();

			return base.SetToOwner(updateAppearances);
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			// The factory is built here, after this instance fully exists, instead of in the base
			// constructor.
			return new Model3DFactory(this);
		}

		#endregion

		#region Activator Class

		public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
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
