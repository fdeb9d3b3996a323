/*
 * Holds the air pressure data of a conjunction and carries it through editing, serialization,
 * cloning and loading. Serialize and the Activator share the key "Air", so renaming the key in
 * only one of them loses the value on reload. The static constructor clears the read-only metadata
 * flags of AirProperty once, before the type is first used. AvailableProperties appends
 * AirProperty to the inherited property list, and DoClone gives each clone its own air entry.
 */
namespace LorsaRa.Products.HVAC.Components.Conjunction
{
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Common.XML;
    using LorsaRa.Products.Specifications.Flows;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates all essential information about cooling air conjunction structure
    /// </summary>
    public abstract class Data :
        LorsaRa.Products.HVAC.Components.Data
    {
        #region fields ******************************************************* fields

        /// <summary>
        /// Backing field for Air. DoClone and the Activator write it directly, so the setter's
        /// SetValue call is not made on those paths.
        /// </summary>
        private PressureData _air;

        /// <summary>
        /// Definition of property "Air"
        /// </summary>
        public static readonly IProperty AirProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(
                                                                            "Air",
                                                                            true,
                                                                            false);
        #endregion fields

        #region constructors ************************************************* constructors

        /// <summary>
        /// Runs once before the type is first used, after the static field initializers, so
        /// AirProperty already exists when its metadata is changed here.
        /// </summary>
        static Data()
        {
            // All three read-only flags of the Air metadata are set to false, one after another.
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[AirProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[AirProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[AirProperty.Metadata] = false;
        }

        #endregion constructors

        #region properties *************************************************** properties

        /// <summary>
        /// Specification of the air part
        /// </summary>
        public PressureData Air
        {
            get
            {
                return _air;
            }
            set
            {
                // The != comparison with the current field is evaluated before SetValue receives
                // the new value.
                SetValue("Air", value != _air, value, ref _air, false);
            }
        }

        /// <summary>
        /// List of avalilable properties
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // Inherited properties come first and AirProperty is added last.
                return base.AvailableProperties.Concat(new IProperty[]
                    {
                        AirProperty
                    });
            }
        }

        #endregion properties

        #region methds ******************************************************* methods

        #region serialization

        /// <summary>
        /// Serializes object to serialization stream
        /// </summary>
        /// <param name="data">Serialization data that defines serialization destination</param>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // The type argument is inferred from _air as PressureData, matching the explicit form
            // used in the antivibration coupling data.
            data.AddReferenceType(_air, "Air");
        }

        #endregion serialization

        #region overriden methods

        protected override object DoClone(object context)
        {
            Data clone = base.DoClone(context) as Data;

            // Replaces whatever the base clone left in _air with a copy made by CloneWithContext,
            // using the same clone context.
            clone._air = LorsaRa.Common.Helper.CloneWithContext<PressureData>(_air, context);

            return clone;
        }

        #endregion overriden methds

        #endregion methods

        #region activator **************************************************** activator

        /// <summary>
        /// Hides the base Activator and extends its property filling with the Air field.
        /// </summary>
        public abstract new class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            #region methods ************************************************ methods

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base fields are filled first. The item must be an instance of this Data type, or
                // data2 is null on the next line.
                base.FillProperties(data, item);

                Data data2 = item as Data;
                // The as cast gives null when the stored "Air" value is not a PressureData.
                data2._air = data.GetPropertyValue("Air") as PressureData;
            }

            #endregion methods
        }

        #endregion activator
    }
}
