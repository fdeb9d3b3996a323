/*
 * Recuperator specification that maps a three-way Configuration choice onto the material and
 * enthalpic type of the air inlet's characteristic, and derives the owner's Type from that choice.
 * The static constructor builds a sealing property and a configuration property, both placed in
 * the Settings group, and SettingsProperties appends them under the product's specification
 * property. Writing Configuration goes through SetConfiguration, then refreshes the type key, then
 * re-sets the containing unit specification. UpdateTypeAndPriceListKey also runs on SetToOwner and
 * does nothing unless the owner's container specification is the unit specification, which
 * supplies UnitSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Common.PropertyDefinitions;
using AlvoNor.Products.G3.DuoventCompactRVTOP;
using LorsaRa.Common.Collections;
using AlvoNor.Service.Common;
using LorsaRa.Physics;
using LorsaRa.Physics.Properties;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Common;
using LorsaRa.Modelling.Scene;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Common.Specifications;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products.Regulators;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows;
using AlvoNor.Products.RV;
using LorsaRa.Modelling.Scene.Nodes.D2;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator
{
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification, ISpecification
    {
        /// <summary>
        /// Both fields are assigned once, in the static constructor.
        /// </summary>
        public static readonly IProperty SealingProperty;
        public static readonly IProperty ConfigurationProperty;

        static Specification()
        {
            // The characteristic step is taken from Data's RecuperationCharacteristic property,
            // and the sealing step from the Sealing property of the RV characteristic, with
            // "RotorSealing" as its display resource.
            PropertyWithDescriptor characteristic = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Data.RecuperationCharacteristic));
            PropertyWithDescriptor sealing = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<AlvoNor.Products.RV.RecuperationCharacteristic>(nameof(AlvoNor.Products.RV.RecuperationCharacteristic.Sealing), true, false, new ResourceValue<string>("RotorSealing"));
            // The nested SubProperty calls give the path specification Data, then
            // RecuperationCharacteristic, then Sealing.
            SealingProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(characteristic, sealing));
            Metadata.Group[SealingProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;

            // Configuration is a property of this specification itself, with "ConstructionDesign"
            // as its display resource.
            ConfigurationProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(nameof(Specification.Configuration), true, false, new ResourceValue<string>("ConstructionDesign"));
            Metadata.Group[ConfigurationProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        }

        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                // Both added properties are wrapped in Product.SpecificationProperty, so their
                // paths start at the product rather than at this specification.
                return base.SettingsProperties.Concat(
                    LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, SealingProperty),
                    LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, ConfigurationProperty)
                );
            }
        }

        public Configuration Configuration
        {
            get
            {
                // Missing data or data of another type reads as Unknown; a characteristic that is
                // not the RV type also becomes null here and reads as Unknown.
                if (Data is not Data data)
                    return Configuration.Unknown;
                return GetConfiguration(data.AirInlet.RecuperationCharacteristic as AlvoNor.Products.RV.RecuperationCharacteristic);
            }
            set
            {
                // The material pair is written first, so UpdateTypeAndPriceListKey then reads the
                // new configuration back through the getter.
                SetConfiguration((Data as Data).AirInlet.RecuperationCharacteristic as AlvoNor.Products.RV.RecuperationCharacteristic, value);
                UpdateTypeAndPriceListKey();
                // The containing unit specification is re-set on its owner only when it is of that
                // type; otherwise only this recuperator changes.
                if ((Owner?.Container?.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Specification) is { } cs)
                    cs.Set(cs.Owner, true);
            }
        }

        public override string Name
        {
            get { return AlvoNor.Products.Properties.Resources.Regenerator; }
        }

        public void UpdateTypeAndPriceListKey()
        {
            if ((Owner?.Container?.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Specification) is not { } cs) 
                return;
            string key = string.Empty;
            // For example, Enthalpic with a UnitSize of 10 gives "E4 1,6 RV 10"; Unknown matches
            // no case and leaves the key empty.
            switch (Configuration)
            {
                case Configuration.Thermal:
                    key = $"T 1,6 RV {cs.UnitSize}";
                    break;
                case Configuration.Enthalpic:
                    key = $"E4 1,6 RV {cs.UnitSize}";
                    break;
                case Configuration.Sorption:
                    key = $"EZ 1,6 RV {cs.UnitSize}";
                    break;
            }
            Owner.Type = key.Invariant();
        }

        /// <summary>
        /// Thermal is Metal with NonEnthalpic, Enthalpic is Ceramic with Ceolite, and Sorption is
        /// Polymer with Zeolite. These are the pairs GetConfiguration tests, so a set followed by a
        /// get returns the same value; Unknown leaves the characteristic unchanged.
        /// </summary>
        public static void SetConfiguration(AlvoNor.Products.RV.RecuperationCharacteristic ch, Configuration value)
        {
            switch (value)
            {
                case Configuration.Thermal:
                    ch.Material = RecuperationMaterial.Metal;
                    ch.Enthalpic = EnthalpicType.NonEnthalpic;
                    break;
                case Configuration.Enthalpic:
                    ch.Material = RecuperationMaterial.Ceramic;
                    ch.Enthalpic = EnthalpicType.Ceolite;
                    break;
                case Configuration.Sorption:
                    ch.Material = RecuperationMaterial.Polymer;
                    ch.Enthalpic = EnthalpicType.Zeolite;
                    break;
            }
        }

        /// <summary>
        /// Only those three exact pairs are recognised; any other mix, such as Metal with Zeolite,
        /// and a null characteristic both give Unknown.
        /// </summary>
        public static Configuration GetConfiguration(AlvoNor.Products.RV.RecuperationCharacteristic ch)
        {
            if (ch is null)
                return Configuration.Unknown;
            if (ch.Material == RecuperationMaterial.Metal && ch.Enthalpic == EnthalpicType.NonEnthalpic)
                return Configuration.Thermal;
            if (ch.Material == RecuperationMaterial.Ceramic && ch.Enthalpic == EnthalpicType.Ceolite)
                return Configuration.Enthalpic;
            if (ch.Material == RecuperationMaterial.Polymer && ch.Enthalpic == EnthalpicType.Zeolite)
                return Configuration.Sorption;
            return Configuration.Unknown;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The type is refreshed before the base call; it is skipped when the owner has no unit
            // specification as container.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
