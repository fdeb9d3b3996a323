/*
 * Holds a filter component's data on top of the shared component data: an air pressure section and
 * an optional list of filtration classes. Air is registered as a property descriptor so the
 * generic property list includes it, and its setter goes through SetValue with a change flag.
 * Serialize writes both fields by key. The nested Activator reads them back by the same keys after
 * the base properties are filled. DoClone copies both fields into the base clone, passing the
 * clone context along.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications.Flows;
using System.Collections.Generic;

namespace LorsaRa.Products.HVAC.Components.Filter
{
    public abstract class Data : LorsaRa.Products.HVAC.Components.Data
    {
        /// <summary>
        /// AirProperty is appended to AvailableProperties, and its display name comes from the
        /// resource key Air_Name.
        /// </summary>
        public static readonly IProperty AirProperty =
            Common.PropertyDefinitions.Helper.PropertyOf<Data>("Air",
                false, false,
                new LorsaRa.Common.Collections.ResourceValue<string>(nameof(Air) + "_Name"));

        #region Members

        private PressureData _air;
        private IEnumerable<FiltrationClasses> _availableFiltrationClasses;
        #region Implementation of IData

        /// <summary>
        /// Gets the data's available properties.
        /// </summary>
        /// <value>The data's available properties.</value>
        public override IEnumerable<IProperty> AvailableProperties
        {
            // The base list is extended rather than replaced, so every property of the base data
            // stays visible.
            get => base.AvailableProperties.Concat(new IProperty[] { AirProperty });
        }

        #endregion Implementation of IData

        public PressureData Air
        {
            get => _air;
            // The second argument tells SetValue whether the reference changed, so assigning the
            // same instance again passes false.
            set => SetValue(nameof(Air), value != _air, value,
                ref _air);
        }

        #region IPersistance

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddReferenceType(_air, nameof(Air));
            // This key must match the one FillProperties reads, or the list is not restored on
            // load.
            data.AddArray(_availableFiltrationClasses, "AvailableFilrationClasses");
        }

        protected override object DoClone(object context)
        {
            var result = base.DoClone(context) as Data;

            result._air = _air.CloneWithContext(context);
            // The list is optional, so a null list stays null in the clone instead of being
            // cloned.
            if (_availableFiltrationClasses!= null)
                result._availableFiltrationClasses = _availableFiltrationClasses.Clone();

            return result;
        }

        #endregion IPersistance

        #endregion Members

        public abstract class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            #region IXmlRoot Members

            /// <summary>
            /// Restores Air and the optional list of filtration classes.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Data)._air = data.GetPropertyValue(nameof(Air)) as PressureData;
                (item as Data)._availableFiltrationClasses =
                    data.GetPropertyValue("AvailableFilrationClasses") as IEnumerable<FiltrationClasses>;
            }
            #endregion
        }
    }
}
