/*
 * Describes an air-conditioning unit by two module type strings, which Serialize writes as
 * attributes and the nested Activator reads back after the base fill, and offers a static search
 * for a condensation unit. The search collects every product in the data source whose
 * specification is this class or derived from it, and sorts them by total nominal cooling power.
 * It then walks up to the first unit strictly stronger than requested, and may swap it for an
 * adjacent unit of equal power whose rated voltage matches. The private Equals helper does that
 * neighbour test.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.UU
{
    public class Specification : LorsaRa.Products.HVAC.Components.Specification
    {
        public override string Name
        {
            get
            {
                return Resources.AirConditioningSystem;
            }
        }
        /// <summary>
        /// Free text stored as an XML attribute; it loads as null when the attribute is absent.
        /// </summary>
        public string CommunicationModuleType { get; set; }
        public string PowerRegulationModuleType { get; set; }
        /// <summary>
        /// Picks the first unit, by rising total nominal cooling power, whose power is strictly
        /// above the request; returns null if none exists or none is stronger.
        /// </summary>
        public static LorsaRa.Products.Product FindOptimalCondensationUnit(DataSource dataSource, double desiredNominalPower, double ratedVoltage)
        {
            // A null data source fails here before any query runs.
            ValidationHelper.ValidateNonNullArgument(dataSource, "dataSource");
            List<LorsaRa.Products.Product> units = (from p in dataSource.Query<LorsaRa.Products.Product>()
                                                    where p.Specification is Specification
                                                    select p).ToList<LorsaRa.Products.Product>();
            // No unit of this kind exists, so there is nothing to choose.
            if (units.Count == 0)
            {
                return null;
            }
            DynamicProperty property = Products.Helper.TotalNominalCoolingPowerProperty;
            // Sorting lets the first unit above the request be the smallest sufficient one.
            units.Sort((LorsaRa.Products.Product a, LorsaRa.Products.Product b) => LorsaRa.Common.Collections.Helper.Value<double>(a, property).CompareTo(LorsaRa.Common.Collections.Helper.Value<double>(b, property)));
            // Example: with powers 5, 7, 7, 9 and a request of 6, the loop stops at index 1. If
            // that unit has 400 V and 230 V was asked, index 0 (power 5) fails the neighbour test,
            // but index 2 (power 7, 230 V) passes and is returned.
            for (int i = 0; i < units.Count; i++)
            {
                LorsaRa.Products.Product unit = units[i];
                double val = LorsaRa.Common.Collections.Helper.Value<double>(unit, property);
                // The test is strictly greater, so a unit exactly equal to the request is passed
                // over: a request of 7 with powers 5, 7, 9 yields the 9.
                if (val > desiredNominalPower)
                {
                    // When voltages differ, a neighbour with the same power (within 0.001) and the
                    // requested voltage is preferred; otherwise the mismatched unit is still
                    // returned.
                    if (!DoubleHelper.Equal(LorsaRa.Products.Helper.RatedVoltage(unit), ratedVoltage, 0.001))
                    {
                        // Only the two immediate neighbours are tried, the lower one first.
                        if (i > 0 && Specification.Equals(val, ratedVoltage, units[i - 1], property))
                        {
                            return units[i - 1];
                        }
                        if (i + 1 < units.Count && Specification.Equals(val, ratedVoltage, units[i + 1], property))
                        {
                            return units[i + 1];
                        }
                    }
                    return units[i];
                }
            }
            // Every unit is at or below the requested power.
            return null;
        }
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(CommunicationModuleType, "CommunicationModuleType", SerializationType.Attribute);
            data.Add(PowerRegulationModuleType, "PowerRegulationModuleType", SerializationType.Attribute);
        }
        /// <summary>
        /// This unit has no ports, 3D model or schema symbol.
        /// </summary>
        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                return null;
            }
        }
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return null;
        }
        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
        }
        /// <summary>
        /// Compares power and rated voltage, each within 0.001.
        /// </summary>
        private static bool Equals(double unitPower, double ratedVoltage, LorsaRa.Products.Product unit, DynamicProperty property)
        {
            return DoubleHelper.Equal(LorsaRa.Common.Collections.Helper.Value<double>(unit, property), unitPower, 0.001) && DoubleHelper.Equal(LorsaRa.Products.Helper.RatedVoltage(unit), ratedVoltage, 0.001);
        }
        public class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first; a missing attribute leaves the module type
                // null.
                base.FillProperties(data, item);
                (item as Specification).CommunicationModuleType = data.GetPropertyValue<string>("CommunicationModuleType", null);
                (item as Specification).PowerRegulationModuleType = data.GetPropertyValue<string>("PowerRegulationModuleType", null);
            }
        }
    }
}
