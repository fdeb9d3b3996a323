using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common
{
    /// <summary>
    /// The program's settings (default inputs, backup folder ...): dynamic properties in named
    /// groups, with their values. A value not set is the property's default. Changes of values are
    /// raised as changes of "DP.*".
    /// </summary>
    public class ApplicationSettings : NotifyPropertyChange, IHaveDynamicProperties, ISerializable
    {
        #region Nested

        /// <summary>
        /// A group of settings as the editor shows it.
        /// </summary>
        public class Group
        {
            public Group(string name, string displayName)
            {
                Name = name;
                DisplayName = displayName;
            }

            public string Name { get; }

            public string DisplayName { get; }

            public List<DynamicProperty> Properties { get; } = new List<DynamicProperty>();
        }

        /// <summary>
        /// One stored value: the property by its name and owner type, and the value.
        /// </summary>
        public class Item : ISerializable
        {
            public Item(string name, string ownerType, object value)
            {
                Name = name;
                OwnerType = ownerType;
                Value = value;
            }

            public string Name { get; }

            public string OwnerType { get; }

            public object Value { get; }

            public void Serialize(ISerializationData data)
            {
                data.Add(Name, nameof(Name));
                data.Add(OwnerType, nameof(OwnerType));
                data.Add(Value, nameof(Value));
            }

            public class Activator : IObjectActivator
            {
                public bool CanFillProperties => false;

                public object CreateObject(IDeserializationData data)
                {
                    return new Item(data.GetPropertyValue<string>(nameof(Name), null), data.GetPropertyValue<string>(nameof(OwnerType), null), data.GetPropertyValue(nameof(Value), null));
                }

                public void FillProperties(IDeserializationData data, object item)
                {
                }
            }
        }

        /// <summary>
        /// Reads stored settings into <see cref="Instance"/>: a stored value of a property that is
        /// not in a group any more is skipped.
        /// </summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data)
            {
                return Instance;
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                var settings = (ApplicationSettings)item;
                var items = data.GetPropertyValue<IEnumerable<Item>>("Items", null);
                if (items == null)
                {
                    return;
                }
                foreach (var stored in items)
                {
                    var property = settings.Properties.FirstOrDefault(p => p.Name == stored.Name && p.OwnerType.ToString() == stored.OwnerType);
                    if (property != null)
                    {
                        settings.DP.SetValue(property, TypeHelper.ConvertTo(stored.Value, property.PropertyValueType));
                    }
                }
            }
        }

        #endregion

        #region Fields

        private static ApplicationSettings _instance;
        private readonly List<Group> _groups = new List<Group>();

        #endregion

        #region Constructors

        public ApplicationSettings()
        {
            DP = new DynamicProperties();
            RegisterSubChange(true, DP, nameof(DP));
        }

        #endregion

        #region Properties

        public static ApplicationSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApplicationSettings();
                }
                return _instance;
            }
        }

        public DynamicProperties DP { get; }

        public IReadOnlyList<Group> Groups => _groups;

        /// <summary>
        /// The properties of all groups.
        /// </summary>
        public IEnumerable<DynamicProperty> Properties => _groups.SelectMany(g => g.Properties);

        #endregion

        #region Methods

        /// <summary>
        /// Adds a group; adding a group of an existing name does nothing.
        /// </summary>
        public void AddGroup(string name, string displayName)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
            if (FindGroup(name) == null)
            {
                _groups.Add(new Group(name, displayName));
            }
        }

        /// <summary>
        /// Adds properties to the group <paramref name="groupName"/>, which must exist.
        /// </summary>
        public void AddProperties(string groupName, IEnumerable<DynamicProperty> properties)
        {
            ValidationHelper.ValidateNonNullArgument(properties, nameof(properties));
            var group = FindGroup(groupName) ?? throw new ArgumentException($"No settings group '{groupName}'.", nameof(groupName));
            foreach (var property in properties)
            {
                if (!group.Properties.Contains(property))
                {
                    group.Properties.Add(property);
                }
            }
        }

        public T GetValue<T>(DynamicProperty property)
        {
            return DP.Value<T>(property);
        }

        public void SetValue(DynamicProperty property, object value)
        {
            DP.SetValue(property, value);
        }

        /// <summary>
        /// A copy of the settings for an editor; <see cref="Apply"/> takes its values back.
        /// </summary>
        public ApplicationSettings GetDataForEditor()
        {
            var copy = new ApplicationSettings();
            foreach (var group in _groups)
            {
                copy.AddGroup(group.Name, group.DisplayName);
                copy.AddProperties(group.Name, group.Properties);
            }
            DP.CopyTo(copy.DP);
            return copy;
        }

        /// <summary>
        /// Takes the values of an edited copy.
        /// </summary>
        public void Apply(ApplicationSettings edited)
        {
            ValidationHelper.ValidateNonNullArgument(edited, nameof(edited));
            foreach (var property in Properties)
            {
                if (edited.DP.Contains(property))
                {
                    DP.SetValue(property, edited.DP.GetValue(property));
                }
            }
        }

        /// <summary>
        /// Removes the groups and values.
        /// </summary>
        public void Clear()
        {
            foreach (var property in DP.Properties.ToArray())
            {
                DP.ClearValueFast(property);
            }
            _groups.Clear();
        }

        public void Serialize(ISerializationData data)
        {
            var items = Properties
                .Where(p => DP.Contains(p))
                .Select(p => new Item(p.Name, p.OwnerType.ToString(), DP.GetValue(p)))
                .ToList();
            data.AddArray(items, "Items");
        }

        private Group FindGroup(string name)
        {
            return _groups.FirstOrDefault(g => g.Name == name);
        }

        #endregion
    }
}
