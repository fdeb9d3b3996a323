/*
 * Holds the air-side pressure data of an electric heater together with an optional heating
 * characteristic, and carries that characteristic through property listing, flow calculation,
 * serialization, cloning and deserialization. When a characteristic is set, Processors adds an
 * electric heating processor built from it after the base processors. Otherwise the base set is
 * returned unchanged. The Activator creates an empty instance, lets the base fill the inherited
 * properties, and then reads the characteristic back under the name that Serialize wrote.
 */
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Physics.Flows.Connections;

using LorsaRa.Products.Specifications.Flows;

namespace LorsaRa.Products.HVAC.Components.Heater.Electric;

public class AirData : PressureData
{
    #region HEATING CHARACTERISTIC
    /// <summary>
    /// Property descriptor that AvailableProperties adds to the base list. Its display name comes
    /// from the resource key given here.
    /// </summary>
    public static readonly IProperty HeatingCharacteristicProperty = Common.PropertyDefinitions.Helper.PropertyOf<AirData>(nameof(HeatingCharacteristic), false, false, new ResourceValue<string>("EletricHeatingCharacteristic"), null);

    public ICharacteristic HeatingCharacteristic { get; set; }
    #endregion

    #region SPEC
    public override IEnumerable<IProperty> AvailableProperties => base.AvailableProperties.Concat(HeatingCharacteristicProperty);
    #endregion

    #region FLOW
    /// <summary>
    /// A new processor wraps the current characteristic on every read, so a reassigned
    /// HeatingCharacteristic takes effect the next time Processors is read.
    /// </summary>
    public override IEnumerable<IFlowProcessor> Processors =>
        HeatingCharacteristic == null ?
        base.Processors : base.Processors.Concat(new Physics.Flows.Characteristics.Heating.Electric.Processor(HeatingCharacteristic));
    #endregion

    #region SERIALIZATION
    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);
        data.Add(HeatingCharacteristic, nameof(HeatingCharacteristic), SerializationType.Required);
    }

    protected override object DoClone(object context)
    {
        AirData clone = base.DoClone(context) as AirData;
        // A null HeatingCharacteristic stays null in the clone (CloneWithContext keeps null), as Processors allows.
        clone.HeatingCharacteristic = HeatingCharacteristic.CloneWithContext(context);

        return clone;
    }

    public class Activator : PressureData.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new AirData();
        }

        public override void FillProperties(IDeserializationData data, object item)
        {
            // The base fills the inherited pressure data first. The characteristic is then
            // assigned to the object created by CreateObject.
            base.FillProperties(data, item);

            (item as AirData).HeatingCharacteristic = data.GetPropertyValue(nameof(HeatingCharacteristic)) as ICharacteristic;
        }
    }
    #endregion
}
