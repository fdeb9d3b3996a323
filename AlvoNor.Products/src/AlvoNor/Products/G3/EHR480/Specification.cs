/*
 * Specifies the whole unit. The static constructor registers a property path to the data's inlet
 * filter and a regulator property clone, and these feed the settings list. Construction is fixed
 * to horizontal, with floor or ceiling design. Regulator, bypass actuator and roof candidates are
 * checked here. Each component connection update derives the product type and price list key from
 * the regulator type and the bypass. SetToOwner first ensures the bypass actuator.
 * ConstructionDesign is written in Serialize and read back in Activator.FillProperties under the
 * same key. The Generator produces variants by cloning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Filter;

namespace AlvoNor.Products.G3.EHR480
{
	public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification,
		IVariantGeneratorSource, ISpecificationWithConstruction, ISpecificationWithConstructionDesign
	{
		public static readonly IProperty InletFilterProperty;
		public static readonly IProperty PreheaterProperty;
		public static readonly IProperty ReheaterProperty;
		public static readonly IProperty RegulatorProperty;

		static Specification()
		{
			// The path runs from the product's specification through its data to the inlet filter.
			// Its value is marked read-only, while the property itself stays editable.
			var settings = Product.SpecificationProperty.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty)
				.SubProperty(Data.InletFilterProperty);
			InletFilterProperty = settings;
			Metadata.IsReadOnlyValueAccess[settings.Metadata] = false;
			Metadata.IsReadOnlyValue[settings.Metadata] = true;
			Metadata.IsReadOnly[settings.Metadata] = false;

			RegulatorProperty = LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty.CloneWithForcedMetadata();
		}

		#region ISpecification implementation

		public override string Name => AlvoNor.Products.Properties.Resources.G3_EHR_SpecificationName;

		public override IEnumerable<IProperty> SettingsProperties
		{
			get
			{
				// No property backs the preheater and reheater of this unit yet: they are listed
				// only once one is assigned.
				if (PreheaterProperty != null)
					yield return PreheaterProperty;
				yield return InletFilterProperty;
				if (ReheaterProperty != null)
					yield return ReheaterProperty;
				yield return Helper.ConstructionDesignProperty;
				yield return RegulatorProperty;
				yield return HasBypassProperty;
			}
		}

		public new Data Data
		{
			get => base.Data as Data;
			set => base.Data = value;
		}

		#endregion ISpecification implementation
		#region IVariantGeneratorSource implementation

		public IVariantGenerator CreateGenerator(IDataSource dataSource)
		{
			return new Generator(Owner, dataSource);
		}

		#endregion IVariantGeneratorSource implementation

		/// <summary>
		/// The condition needs Data.InletFilter to exist with a Filter.Specification, since its
		/// FiltrationClass is read before any comparison. A candidate with the same class passes
		/// only if ProductsComparer finds it equal to the current filter. A candidate with another
		/// class passes when the owner's current type starts with the candidate's unit type. For
		/// example, an owner type "EHR 480 Ekonovent H" and a unit type "EHR 480" pass.
		/// </summary>
		public ICondition<Product> InletFilterCondition => new PredicateCondition<Product>(p =>
		{
			if (!(p.Specification is Filter.Specification filterSpec))
				return false;

			var filtrationClass = (Data.InletFilter.Specification as Filter.Specification).FiltrationClass;
			if (filterSpec.FiltrationClass == filtrationClass)
				return Helper.ProductsComparer.Equals(p, Data.InletFilter);

			var unitType = Helper.UnitType(p);
			if (string.IsNullOrEmpty(unitType))
				return false;

			if (Owner.Type.Current.StartsWith(unitType))
				return true;

			return false;
		});

		/// <summary>
		/// Construction is always horizontal, and it is also the only valid construction listed.
		/// </summary>
		public Construction Construction => Products.Construction.Horizontal;

		public IEnumerable<Construction> ValidConstructions
		{
			get
			{
				yield return Products.Construction.Horizontal;
			}
		}

		/// <summary>
		/// The power test is strict, so an MBE_AFP product with an input power of exactly 400 is
		/// rejected.
		/// </summary>
		public ICondition<Product> PreheaterCondition => new PredicateCondition<Product>(p =>
		{
			return p.Specification is G7.G1.MBE_AFP.Specification && LorsaRa.Products.Helper.InputPower(p) > 400;
		});

		ConstructionDesign _constructionDesign;

		public ConstructionDesign ConstructionDesign
		{
			get => _constructionDesign;
			set => SetValue("ConstructionDesign", value != _constructionDesign, value, ref _constructionDesign);
		}

		public IEnumerable<ConstructionDesign> ValidConstructionDesigns
		{
			get
			{
				yield return Products.ConstructionDesign.FloorDesign;
				yield return Products.ConstructionDesign.CeilingDesign;
			}
		}

		/// <summary>
		/// Only CTR07 and CTR08 specifications are accepted. This matches the two branches in
		/// CreateTypeOrPriceListKey.
		/// </summary>
		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			return specification is G9.CTR07.Specification
				|| specification is G9.CTR08.Specification;
		}

		/// <summary>
		/// Without an owner nothing happens. Otherwise the same string becomes both the product
		/// type and the price list key.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
		{
			var product = Owner;
			if (product == null)
				return;

			var typeAndPriceListKey = CreateTypeOrPriceListKey();
			product.Type = typeAndPriceListKey.Invariant();
			Helper.SetPriceListKey(product, typeAndPriceListKey);
		}

		public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
		{
			// This uses a case-sensitive ordinal comparison, so only an owner type of exactly
			// "LM24A" is accepted.
			return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
		}

		public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
		{
			// No roof specification is ever valid for this unit.
			return false;
		}

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);
			// ConstructionDesign is written after the base data under the key
			// "ConstructionDesign", which FillProperties reads back.
			data.AddValueType(_constructionDesign, "ConstructionDesign");
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		protected override void UpdateComponentConnections()
		{
			base.UpdateComponentConnections();

			// The type and price list key are recomputed after each connection update, so a change
			// of regulator or bypass shows in them.
			UpdateTypeAndPriceListKey();
		}

		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			// A change of ConstructionDesign always requires a set, in addition to whatever the
			// base requires.
			return propertyName == nameof(ConstructionDesign) || base.IsSetRequired(args, propertyName);
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			// The bypass actuator is ensured before the base SetToOwner runs, so the base works
			// with it in place.
			Helper.EnsureBypassAndAirMixingActuator<Actuator.Specification>(this, "Servopohon EHR 480");
			return base.SetToOwner(updateAppearances);
		}

		/// <summary>
		/// The key depends on the regulator type and the bypass. CTR07 with a bypass gives "EHR
		/// 480/7 Ekonovent H BP", and CTR08 without one gives "EHR 480/8 Ekonovent H". No
		/// regulator, or a regulator of another type, gives "EHR 480 Ekonovent H".
		/// </summary>
		string CreateTypeOrPriceListKey()
		{
			if (Regulator != null)
			{
				if (Regulator.Specification is G9.CTR07.Specification)
				{
					if (RecuperatorHasBypass)
						return "EHR 480/7 Ekonovent H BP";
					return "EHR 480/7 Ekonovent H";
				}
				if (Regulator.Specification is G9.CTR08.Specification)
				{
					if (RecuperatorHasBypass)
						return "EHR 480/8 Ekonovent H BP";
					return "EHR 480/8 Ekonovent H";
				}
			}
			return "EHR 480 Ekonovent H";
		}

		public class Generator : VariantGeneratorBase
		{
			public Generator(Product original, IDataSource dataSource)
				: base(original, dataSource)
			{
			}

			public override UnitType UnitType => UnitType.Recuperation;

			/// <summary>
			/// Only one option set is offered: vertical construction with the remote controller.
			/// </summary>
			protected override void FillAllOptions(HashSet<Options> possibleVariants)
			{
				possibleVariants.Add(new Options { Construction = Construction.Vertical, RemoteConroler = true });
			}

			protected override bool OptionsEquals(Options a, Options b)
			{
				// Two option sets are equal when both the construction and the remote controller
				// flag match.
				return a.Construction == b.Construction && a.RemoteConroler == b.RemoteConroler;
			}

			protected override Product CreateVariant(Options options)
			{
				// Each variant is a copy of the original product without its specification. The
				// original's specification is then cloned through CloningContext and attached to
				// the copy.
				var result = Original.CloneWithoutSpecification();
				var specification = Original.Specification.CloneWithContext(CloningContext) as Specification;
				result.Specification = specification;

				return result;
			}
		}

		public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}

			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);

				((Specification)item)._constructionDesign = data.GetPropertyValue("ConstructionDesign", ConstructionDesign.FloorDesign);
			}
		}
	}
}
