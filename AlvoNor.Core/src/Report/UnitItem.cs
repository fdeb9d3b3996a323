/*
 * Pairs a project unit with an on/off flag for the report. Change notification comes from the base
 * class, and XML round-tripping goes through Serialize and the nested Activator.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace AlvoNor.Core.Report;

public class UnitItem : NotifyPropertyChangeSimple, ISerializable
{
    private bool _isEnabled;

    /// <summary>
    /// Unlike Item's id, unit is not checked here, so it may be null.
    /// </summary>
    public UnitItem(Project.UnitData unit, bool isEnabled)
    {
        Unit = unit;
        _isEnabled = isEnabled;
    }

    public Project.UnitData Unit { get; }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            SetValue(nameof(IsEnabled), _isEnabled != value, value, ref _isEnabled);
        }
    }

    public void Serialize(ISerializationData data)
    {
        data.AddValueType(IsEnabled, nameof(IsEnabled));
        data.Add(Unit, nameof(Unit), SerializationType.Element);
    }

    public class Activator : IObjectActivator
    {
        public bool CanFillProperties => false;

        /// <summary>
        /// Rebuilds the item through the constructor from the same two names that Serialize writes.
        /// </summary>
        public object CreateObject(IDeserializationData data)
        {
            return new UnitItem(data.GetPropertyValue<Project.UnitData>(nameof(Unit)), data.GetPropertyValue<bool>(nameof(IsEnabled)));
        }

        public void FillProperties(IDeserializationData data, object item)
        {
            throw new NotImplementedException();
        }
    }
}
