/*
 * Captures a PropertyTable's user layout so it can be saved and later re-applied: sort order,
 * hidden properties, property order, column widths and per-property conditions, with widths and
 * conditions keyed by property name. Create reads all of this from a table. Serialize writes only
 * the parts that are non-empty. The nested Activator restores the parts under the same names.
 * SetupPropertyTable applies them back, and it sets column widths only when the table's resolved
 * absolute control path equals this object's Id.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.PropertyDefinitions;
using System.Windows.Controls;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.Common.XML;
using System;
using Collections = LorsaRa.Common.Collections;

namespace LorsaRa.UI.WPF.UserSettings
{
	using Conditions = LorsaRa.Common.Conditions;

	public class PropertyTableSettings : UserSettingsBase
	{
		private PropertyTableSettings( string id )
			: base( id )
		{ }

		public static PropertyTableSettings Create( PropertyTable propertyTable, string id )
		{
			// A null table gives no settings object at all.
			if ( TypeHelper.IsNull( propertyTable ) )
				return null;

			var columns = new Dictionary<string, DataGridLength>( propertyTable.Columns.Count );

			// Skips only columns whose width is Auto with value 1. Columns whose header is not an
			// IProperty are ignored, and a repeated property name keeps the last width.
			foreach ( DataGridColumn col in propertyTable.Columns.Where( c => !c.Width.IsAuto || c.Width.Value != 1 ) )
			{
				if ( col.Header is IProperty property )
					columns[ property.Name ] = col.Width;
			}

			// The loop walks the table's VisibleProperties; conditions that are always satisfied
			// are not stored.
			var invisiblePropertyNames = propertyTable.VisibleProperties;
			var columnConditions = new Dictionary<string, Conditions.ICondition<object>>( propertyTable.Columns.Count );
			if ( Collections.Helper.IsNullOrEmpty( invisiblePropertyNames ) == false )
			{
				foreach ( var property in invisiblePropertyNames )
				{
					var condition = Metadata<object>.Condition[ property.Metadata ];
					if ( condition != null && condition.IsAlwaysSatisfied() == false )
					{
						// Unwraps the condition fully and takes the last layer that is
						// IUsePropertyWritable. If that layer has an inner condition, only the
						// inner one is stored. Otherwise, including when that layer has no inner
						// condition, the whole metadata condition is stored.
						var condition2 = Conditions.Helper.UnwrapAll( condition, true ).LastOrDefault( c => c is IUsePropertyWritable ) as Conditions.IConditionWithCondition;
						if ( condition2 != null )
							columnConditions[ property.Name ] = condition2.Condition;
						else
							columnConditions[ property.Name ] = condition;
					}
				}
			}

			return new PropertyTableSettings( id )
			{
				_sortDescriptions = propertyTable.SortDescriptions.OfType<System.ComponentModel.SortDescription>().ToArray(),
				_columnsSize = columns,
				_invisibleColumnNames = propertyTable.InvisiblePropertyNames?.ToArray(),
				_propertiesNamesOrder = propertyTable.PropertiesNamesOrder?.ToArray(),
				_columnConditions = columnConditions
			};
		}

		public void SetupPropertyTable( PropertyTable propertyTable )
		{
			if ( TypeHelper.IsNull( propertyTable ) )
				return;

			// Sorting is cleared first, so a null or empty saved list leaves the table unsorted.
			propertyTable.SortDescriptions.Clear();
			if ( Collections.Helper.IsNullOrEmpty( _sortDescriptions ) == false )
				Collections.Helper.Add( propertyTable.SortDescriptions, _sortDescriptions );

			// Assigned even when null, replacing whatever the table currently has.
			propertyTable.InvisiblePropertyNames = _invisibleColumnNames;
			propertyTable.PropertiesNamesOrder = _propertiesNamesOrder;

			// Widths are applied only if the table's absolute control path matches Id (see
			// SetupColumnsSize).
			SetupColumnsSize( propertyTable.Columns, Helper.GetAbsoluteControlPath( propertyTable ) );
			SetupPropertyConditions( propertyTable );
		}
		/// <summary>
		/// Does nothing when id differs from Id or there are no columns. Columns with no saved
		/// width keep their current one.
		/// </summary>
		public void SetupColumnsSize( IEnumerable<DataGridColumn> columns, string id )
		{
			if ( string.Equals( id, Id ) == false || Collections.Helper.IsNullOrEmpty( columns ) )
				return;

			if ( Collections.Helper.IsNullOrEmpty( _columnsSize ) == false )
			{
				foreach ( var col in columns )
				{
					if ( col.Header is IProperty property )
					{
						if ( _columnsSize.TryGetValue( property.Name, out DataGridLength width ) )
							col.Width = width;
					}
				}
			}
		}
		public void SetupPropertyConditions( PropertyTable propertyTable )
		{
			if ( _columnConditions == null ||
				 propertyTable.Properties == null )
				return;

			foreach ( var item in _columnConditions )
			{
				// Saved names that match no current property are skipped.
				var property = propertyTable.Properties.FirstOrDefault( p => p.Name == item.Key );
				if ( property != null )
				{
					var wrappedCondition = Metadata<object>.Condition[ property.Metadata ];
					if ( wrappedCondition != null )
					{
						// Uses the same unwrapping as Create. When a matching layer exists, its
						// inner condition is replaced, so the surrounding wrappers stay in place.
						// Any exception from cloning or assigning is swallowed, and the old
						// condition remains.
						if ( Conditions.Helper.UnwrapAll( wrappedCondition, true ).LastOrDefault( c => c is IUsePropertyWritable ) is Conditions.IConditionWithCondition conditionWithCondition )
						{
							try
							{
								conditionWithCondition.Condition = Common.Helper.CloneOrDefault( item.Value );
							}
							catch
							{ }
						}
						else if ( Common.Helper.CloneOrDefault( item.Value ) is Conditions.ICondition<object> condition )
						{
							Metadata<object>.Condition[ property.Metadata ] = condition;
						}
					}
				}
			}
		}
		/// <summary>
		/// The names passed here must match those FillProperties reads.
		/// </summary>
		public override void Serialize( ISerializationData data )
		{
			base.Serialize( data );
			if ( Collections.Helper.IsNullOrEmpty( _sortDescriptions ) == false )
				data.AddArray( _sortDescriptions, nameof( _sortDescriptions ), true );
			if ( Collections.Helper.IsNullOrEmpty( _invisibleColumnNames ) == false )
				data.AddArray( _invisibleColumnNames, nameof( _invisibleColumnNames ), false, SerializationType.Full );
			if ( Collections.Helper.IsNullOrEmpty( _propertiesNamesOrder ) == false )
				data.AddArray( _propertiesNamesOrder, nameof( _propertiesNamesOrder ), false, SerializationType.Full );

			if ( Collections.Helper.IsNullOrEmpty( _columnsSize ) == false )
				data.AddDictionary( _columnsSize, nameof( _columnsSize ), false, SerializationType.NotDefined );
			if ( Collections.Helper.IsNullOrEmpty( _columnConditions ) == false )
				data.AddDictionary( _columnConditions, nameof( _columnConditions ), false, SerializationType.NotDefined, SerializationType.Full );
		}

		/// <summary>
		/// CreateObject rebuilds the object from its stored Id, then FillProperties assigns each
		/// field by the same names Serialize used.
		/// </summary>
		public new class Activator : UserSettingsBase.Activator
		{
			public override object CreateObject( IDeserializationData data )
			{
				return new PropertyTableSettings( data.GetPropertyValue<string>( nameof( Id ) ) );
			}

			public override void FillProperties( IDeserializationData data, object item )
			{
				base.FillProperties( data, item );

				( item as PropertyTableSettings )._columnsSize = data.GetPropertyValue<Dictionary<string, DataGridLength>>( nameof( _columnsSize ) );
				( item as PropertyTableSettings )._sortDescriptions = data.GetPropertyValue<System.ComponentModel.SortDescription[]>( nameof( _sortDescriptions ) );
				( item as PropertyTableSettings )._invisibleColumnNames = data.GetPropertyValue<string[]>( nameof( _invisibleColumnNames ) );
				( item as PropertyTableSettings )._propertiesNamesOrder = data.GetPropertyValue<string[]>( nameof( _propertiesNamesOrder ) );
				( item as PropertyTableSettings )._columnConditions = data.GetPropertyValue<Dictionary<string, Conditions.ICondition<object>>>( nameof( _columnConditions ) );
			}
		}

		private System.ComponentModel.SortDescription[] _sortDescriptions;
		private string[] _invisibleColumnNames;
		private string[] _propertiesNamesOrder;
		/// <summary>
		/// Column widths keyed by property name, as taken from IProperty column headers.
		/// </summary>
		private Dictionary<string, DataGridLength> _columnsSize;
		/// <summary>
		/// Conditions keyed by property name, holding either an inner condition or the whole
		/// metadata condition (see Create).
		/// </summary>
		private Dictionary<string, Conditions.ICondition<object>> _columnConditions;
	}
}
