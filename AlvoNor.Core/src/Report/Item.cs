/*
 * Represents one report section that can be switched on or off, keyed by a fixed string id.
 * Property-change notification comes from the base class, and the XML serializer writes and
 * rebuilds it through Serialize and the nested Activator.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace AlvoNor.Core.Report;

public class Item : NotifyPropertyChangeSimple, ISerializable
{
    private bool _isEnabled;

    public Item(string id, bool isEnabled)
    {
        ValidationHelper.ValidateNonNullOrEmptyArgument(id, nameof(id));
        Id = id;
        _isEnabled = isEnabled;
    }

    public string Id { get; }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            SetValue(nameof(IsEnabled), _isEnabled != value, value, ref _isEnabled);
        }
    }

    /// <summary>
    /// Looked up on every read by passing Id as a resource key, so it is neither stored nor
    /// serialized.
    /// </summary>
    public string Name => ResourceValue<string>.GetValue(Id);
    

    public void Serialize(ISerializationData data)
    {
        data.Add(Id, nameof(Id), SerializationType.Element);
        data.AddValueType(IsEnabled, nameof(IsEnabled));
    }

    public class Activator : IObjectActivator
    {
        public bool CanFillProperties => false;

        /// <summary>
        /// Reads the same two names that Serialize writes, so the two methods must stay in step.
        /// </summary>
        public object CreateObject(IDeserializationData data)
        {
            return new Item(data.GetPropertyValue<string>(nameof(Id)), data.GetPropertyValue<bool>(nameof(IsEnabled)));
        }

        public void FillProperties(IDeserializationData data, object item)
        {
            throw new NotImplementedException();
        }
    }
}
