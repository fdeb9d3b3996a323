/*
 * Holds the air pressure data of an antivibration coupling and carries it through editing,
 * serialization, cloning and loading. The Air value enters through the setter, Serialize writes it
 * under the key "Air", and the Activator reads it back under the same key, so renaming the key in
 * only one of those places loses the value on reload. DoClone gives each clone its own air entry,
 * and AvailableProperties appends AirProperty to the inherited property list.
 */
namespace LorsaRa.Products.HVAC.Components.AntivibrationCoupling
{
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Common.XML;
    using LorsaRa.Products.Specifications.Flows;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates all essential information about cooling air antivibration coupling structure
    /// </summary>
    public abstract class Data :
        LorsaRa.Products.HVAC.Components.Data
    {
        #region fields ******************************************************* fields

        /// <summary>
        /// Backing field for Air. The Activator and DoClone assign it directly, so the setter's
        /// SetValue call is not made on those paths.
        /// </summary>
        private PressureData _air;

        /// <summary>
        /// Definition of property "Air"
        /// </summary>
        public static readonly IProperty AirProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(
            "Air",
            false,
            false,
            new ResourceValue<string>("Air_Name"));
        #endregion fields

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
                // The change flag is worked out with != against the current field before SetValue
                // runs.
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
                // Inherited properties come first and AirProperty is appended after them.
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

            // Called after base.Serialize, so the base entries precede "Air" in the output.
            data.AddReferenceType<PressureData>(_air, "Air");
        }

        #endregion serialization

        #region overriden methods

        protected override object DoClone(object context)
        {
            Data clone = base.DoClone(context) as Data;

            // Replaces the clone's air field with the result of CloneWithContext, passing on the
            // context the whole clone received.
            clone._air = LorsaRa.Common.Helper.CloneWithContext<PressureData>(_air, context);

            return clone;
        }

        #endregion overriden methds

        #endregion methods

        #region activator **************************************************** activator

        /// <summary>
        /// Hides the base Activator with "new" and adds filling of the Air field to the base
        /// filling step.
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
                // The as cast leaves the field null when the stored "Air" value is not a
                // PressureData.
                data2._air = data.GetPropertyValue("Air") as PressureData;
            }

            #endregion methods
        }

        #endregion activator
    }
}
