/*
 * Holds a flange component's data: a single air pressure section on top of the shared component
 * data. Air is registered as a property descriptor and appended to AvailableProperties, and its
 * setter goes through SetValue with a change flag. Serialize writes Air under its name. The nested
 * Activator reads it back by that key after the base properties are restored. DoClone copies Air
 * into the base clone with the same context.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications.Flows;
using System.Collections.Generic;

namespace LorsaRa.Products.HVAC.Components.Flange
{
    public abstract class Data : LorsaRa.Products.HVAC.Components.Data
    {
        /// <summary>
        /// The display name of this descriptor comes from the resource key Air_Name.
        /// </summary>
        public static readonly IProperty AirProperty =
            Common.PropertyDefinitions.Helper.PropertyOf<Data>("Air",
                false, false,
                new LorsaRa.Common.Collections.ResourceValue<string>(nameof(Air) + "_Name"));

        #region Members

        private PressureData _air;

        #region Implementation of IData

        /// <summary>
        /// Gets the data's available properties.
        /// </summary>
        /// <value>The data's available properties.</value>
        public override IEnumerable<IProperty> AvailableProperties
        {
            // The base list is kept and only AirProperty is added after it.
            get => base.AvailableProperties.Concat(new IProperty[] { AirProperty });
        }

        #endregion Implementation of IData

        /// <summary>
        /// The new modifier hides an inherited member of the same name, so calls made through a
        /// base-typed reference do not reach this property.
        /// </summary>
        public new PressureData Air
        {
            get => _air;
            // SetValue gets false as its change flag when the same instance is assigned again.
            set => SetValue(nameof(Air), value != _air, value,
                ref _air);
        }

        #region IPersistable

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddReferenceType(_air, nameof(Air));
        }

        protected override object DoClone(object context)
        {
            var result = base.DoClone(context) as Data;

            result._air = _air.CloneWithContext(context);

            return result;
        }

        #endregion IPersistable

        #endregion Members
        public abstract class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            #region IXmlRoot Members

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are restored first, then Air is read by the key Serialize wrote.
                // A missing value, or one of another type, leaves Air null because of the as cast.
                base.FillProperties(data, item);

                (item as Data)._air = data.GetPropertyValue(nameof(Air)) as PressureData;
            }

            #endregion
        }
    }
}
