using System;
using System.Windows;
using System.Windows.Data;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    /// <summary>
    /// Provides a base class to group sub-property values based on a метаданные.
    /// Любой объект, not null, в том числе NoValue и MultipleValue, становится именем группы.
    /// </summary>
    public class GroupMetadataDescription : PropertyGroupDescription
    {
        private string _context;
        /// <summary>
        /// A weak reference lets the owner be collected while this description lives in a view;
        /// Target then becomes null and grouping falls back to no owner.
        /// </summary>
        private WeakReference _owner;


        /// <summary>
        /// Initializes a new instance of the <see cref="GroupMetadataDescription">PropertyGroupDescriptionBase</see> 
        /// class using the specified property name in a sub-property.
        /// </summary>
        /// <param name="owner">parent object for sub-property</param>
        /// <param name="context">context of group</param>
        public GroupMetadataDescription(object owner, string context)
        {
            // A null owner leaves _owner null, so grouping never resolves a parent value.
            if (owner != null)
            {
                _owner = new WeakReference(owner);
            }
            _context = context;
        }

        /// <summary>
        /// Returns the name that each group item belongs to.
        /// </summary>
        /// <param name="item">item of IProperty</param>
        /// <param name="level">placeholder argument, required for to implement abstract method</param>
        /// <param name="culture">placeholder argument, required for to implement abstract method</param>
        /// <returns>The name that the given item should belong to.</returns>
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            var property = item as IProperty;
            // Items that are not IProperty get a null name, so the base class places them in no
            // named group.
            if (property == null)
            {
                return null;
            }
            return GroupName(property, _owner == null ? null : _owner.Target, _context);
        }

        /// <summary>
        /// Returns the name that the specified property belongs to.
        /// </summary>
        /// <param name="property">property</param>
        /// <param name="owner">owner of specified property</param>
        /// <param name="context">context in which you are grouping</param>
        /// <returns>The name that the given property belongs to.</returns>
        public static object GroupName(IProperty property, object owner, string context)
        {
            object metadata;
            // With an owner, the metadata is looked up against the sub-property's parent value, so
            // the group can depend on that value and the context.
            if (owner != null)
            {
                metadata = LorsaRa.Common.Metadata.Group.GetValue(property.Metadata, LorsaRa.Common.PropertyDefinitions.Helper.GetSubPropertyParentValue(owner, property), context);
            }
            else
            {
                metadata = LorsaRa.Common.Metadata.Group.GetValue(property.Metadata, null, context);
            }

            // An IValue<string> is unwrapped to its string so equal names fall into one group; any
            // other non-null object is returned as it is and becomes the name.
            if (metadata is IValue<string>)
            {
                return (metadata as IValue<string>).Value;
            }
            return metadata;
        }
    }
}
