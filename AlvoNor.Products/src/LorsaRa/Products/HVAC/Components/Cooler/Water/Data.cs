/*
 * Holds the two sides of a water cooler as referenced objects: the air part and the water part.
 * Each side has a change-notifying property, and both are added to the available properties.
 * Serialize writes them as references, DoClone copies them under the clone context, and the nested
 * Activator restores them after the base fill.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Products.HVAC.Components.Cooler.Water
{
    /// <summary>
    /// Water cooler data with separate air-side and water-side parts.
    /// </summary>
    public abstract class Data : LorsaRa.Products.HVAC.Components.Data
    {
        public static readonly IProperty AirProperty;
        public static readonly IProperty WaterProperty;

        private AirData _air;
        private WaterData _water;

        /// <summary>
        /// Both property descriptors are built once per type, with display names taken from
        /// resource keys.
        /// </summary>
        static Data()
        {
            AirProperty = Common.PropertyDefinitions.Helper.PropertyOf<Data>("Air", false, false, new ResourceValue<string>("Air_Name"));
            WaterProperty = Common.PropertyDefinitions.Helper.PropertyOf<Data>("Water", false, false, new ResourceValue<string>("Water_Name"));
        }

        public AirData Air
        {
            get =>
                _air;
            // Change is judged by reference, so assigning a different but equal instance still
            // counts as a change.
            set =>
                SetValue(nameof(Air), !ReferenceEquals(value, _air), value, ref _air, false);
        }

        public WaterData Water
        {
            get =>
                _water;
            set =>
                SetValue(nameof(Water), !ReferenceEquals(value, _water), value, ref _water, false);
        }

        /// <summary>
        /// Air and Water are appended after the inherited properties.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties =>
            base.AvailableProperties.Concat(AirProperty, WaterProperty);

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Air and water are stored as references, not as inline definitions.
            data.AddReferenceType(_air, "Air");
            data.AddReferenceType(_water, "Water");
        }

        protected override object DoClone(object context)
        {
            // The base clone must be of this type, or the field writes below fail.
            var instance = base.DoClone(context) as Data;
            // Both sides are cloned with the shared context so references between them stay
            // consistent in the copy.
            instance._air = Common.Helper.CloneWithContext(_air, context);
            instance._water = Common.Helper.CloneWithContext(_water, context);
            return instance;
        }

        public abstract class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Inherited fields are filled first. The fields are then set directly, bypassing
                // change notification, and a stored value of another type becomes null through the
                // cast.
                base.FillProperties(data, item);
                    (item as Data)._air = data.GetPropertyValue("Air") as AirData;
                    (item as Data)._water = data.GetPropertyValue("Water") as WaterData;
            }

        }
    }
}
