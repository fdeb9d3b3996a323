/*
 * Maps the recuperator's three configurations onto pairs of material and enthalpic base in the air
 * inlet's RV characteristic. It registers sealing and configuration as settings. It derives the
 * owner's type key from the configuration and the containing unit's size. Setting Configuration
 * writes the characteristic, refreshes the key and re-applies the containing DuoventCompactRV2018
 * specification to its owner.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Properties;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator
{
	public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification, ISpecification
	{
		#region properties

		public static readonly IProperty SealingProperty;
        public static readonly IProperty ConfigurationProperty;

		/// <summary>
		/// SealingProperty is a property path from Data through RecuperationCharacteristic to
		/// Sealing, so a settings editor changes the sealing on the characteristic itself. Both
		/// properties go into the settings group.
		/// </summary>
		static Specification()
		{
			var dataCh = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("RecuperationCharacteristic");
			var chSealing = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RV.RecuperationCharacteristic>("Sealing", true, false, new ResourceValue<string>("RotorSealing"));
			SealingProperty = Specification.DataProperty.SubProperty(dataCh.SubProperty(chSealing));
			LorsaRa.Common.Metadata.Group[SealingProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;

			ConfigurationProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("Configuration", true, false, new ResourceValue<string>("ConstructionDesign"));
			LorsaRa.Common.Metadata.Group[ConfigurationProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
		}

		/// <summary>
		/// Appends both properties, nested under the product's specification property, after the
		/// base settings.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper.Concat(base.SettingsProperties,
			LorsaRa.Products.Product.SpecificationProperty.SubProperty(SealingProperty), LorsaRa.Products.Product.SpecificationProperty.SubProperty(ConfigurationProperty));

        public Configuration Configuration
        {
            get
            {
                // Returns Unknown when Data is not this recuperator's Data type. A null or non-RV
                // characteristic also ends as Unknown through GetConfiguration.
                var data = this.Data as Data;
				if (data == null)
	                return Configuration.Unknown;
				return GetConfiguration(data.AirInlet.RecuperationCharacteristic as RV.RecuperationCharacteristic);
            }
            set
            {
                // Unchecked casts: the setter needs Data of this type, a non-null AirInlet and an
                // RV characteristic.
                var ch = (this.Data as Data).AirInlet.RecuperationCharacteristic as RV.RecuperationCharacteristic;
                SetConfiguration(ch, value);
				// Runs after SetConfiguration, so the Configuration getter already reads the new
				// materials when the key is built.
				UpdateTypeAndPriceListKey();
                
				var duoVentCompactSpecification = Owner?.Container?.Specification as G3.DuoventCompactRV2018.Specification;
                // Re-applies the enclosing unit's specification only when the owner sits in a
                // DuoventCompactRV2018 container.
                if (duoVentCompactSpecification != null)
                    duoVentCompactSpecification.Set(duoVentCompactSpecification.Owner, true);
            }
        }

		public override string Name => AlvoNor.Products.Properties.Resources.Regenerator;

		#endregion

        #region type and price list key

        public void UpdateTypeAndPriceListKey()
        {
            // Outside a DuoventCompactRV2018 container the owner's type is left unchanged.
            var duoVentCompactSpecification = Owner?.Container?.Specification as G3.DuoventCompactRV2018.Specification;
            if (duoVentCompactSpecification == null)
                return;

            // For Unknown no case matches and the key stays empty. Example: Enthalpic with
            // UnitSize 10 gives "E4 1,6 RV 10".
            string key = String.Empty;

            switch (this.Configuration)
            {
                case Configuration.Thermal:
                    key = $"T 1,6 RV {duoVentCompactSpecification.UnitSize}";
                    break;
                case Configuration.Enthalpic:
                    key = $"E4 1,6 RV {duoVentCompactSpecification.UnitSize}";
                    break;
                case Configuration.Sorption:
                    key = $"EZ 1,6 RV {duoVentCompactSpecification.UnitSize}";
                    break;
            }

            this.Owner.Type = key.Invariant();
        }

        #endregion

        #region configuration

        /// <summary>
        /// Unknown or any other value leaves ch unchanged. ch must not be null for the three
        /// handled values.
        /// </summary>
        public static void SetConfiguration(RV.RecuperationCharacteristic ch, Configuration value)
        {
            switch (value)
            {
                case Configuration.Thermal:
                    ch.Material = RV.BasicMaterial.Plastic;
                    ch.Enthalpic = RV.BaseMaterial.None;
                    break;
                case Configuration.Enthalpic:
                    ch.Material = RV.BasicMaterial.Xcel;
                    ch.Enthalpic = RV.BaseMaterial.Enthalpic;
                    break;
                case Configuration.Sorption:
                    ch.Material = RV.BasicMaterial.Xcel;
                    ch.Enthalpic = RV.BaseMaterial.Sorption;
                    break;
            }
        }

        /// <summary>
        /// Requires an exact pair of material and enthalpic base, the inverse of SetConfiguration,
        /// so the three configurations round-trip. Any other combination gives Unknown.
        /// </summary>
        public static Configuration GetConfiguration(RV.RecuperationCharacteristic ch)
        {
            if (ch == null)
                return Configuration.Unknown;

            if (ch.Material == RV.BasicMaterial.Plastic && ch.Enthalpic == RV.BaseMaterial.None)
                return Configuration.Thermal;
            if (ch.Material == RV.BasicMaterial.Xcel && ch.Enthalpic == RV.BaseMaterial.Enthalpic)
                return Configuration.Enthalpic;
            if (ch.Material == RV.BasicMaterial.Xcel && ch.Enthalpic == RV.BaseMaterial.Sorption)
                return Configuration.Sorption;

            return Configuration.Unknown;
        }

        #endregion

		/// <summary>
		/// Supplies no 3D appearance factory for the recuperator.
		/// </summary>
		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null; 
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			// Refreshes the type key before the base applies the specification to the owner.
			UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

		#region Activator
		/// <summary>
		/// Reads no extra entries, since Configuration has no field of its own and is read back
		/// from the characteristic.
		/// </summary>
		public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}

		#endregion
	}
}
