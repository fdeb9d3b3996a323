/*
 * Abstract base for electric heater data that adds one AirData section. The section is listed as a
 * property, written on serialization, cloned along with the owner and restored by the activator.
 * Derived activators run the base filling first and then assign the air section straight to the
 * field.
 */
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.HVAC.Components.Heater.Electric;

public abstract class Data : Components.Data
{
    #region AIR DATA
    public static readonly IProperty AirProperty = Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Air), false, false, new ResourceValue<string>("Air_Name"), null);

    private AirData _air;
    /// <summary>
    /// The setter passes SetValue a flag telling whether the new reference differs from the current
    /// one.
    /// </summary>
    public AirData Air { get => _air; set => SetValue(nameof(Air), value != _air, value, ref _air, false); }

    public override IEnumerable<IProperty> AvailableProperties => base.AvailableProperties.Concat(AirProperty);
    #endregion

    #region XML
    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);

        data.Add(_air, nameof(Air), SerializationType.Required);
    }

    protected override object DoClone(object context)
    {
        Data dataClone = base.DoClone(context) as Data;
        // The clone gets its own copy of the air section, made with the same clone context.
        dataClone._air = _air.CloneWithContext<AirData>(context);

        return dataClone;
    }

    public abstract class Activator: Components.Data.Activator
    {
        public override void FillProperties(IDeserializationData data, object item)
        {
            base.FillProperties(data, item);
            (item as Data)._air = data.GetPropertyValue(nameof(Air)) as AirData;
        }
    }
    #endregion
}
