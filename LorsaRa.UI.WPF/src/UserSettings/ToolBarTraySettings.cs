/*
 * Records the Band and BandIndex of each named toolbar in a ToolBarTray, keyed by toolbar name, so
 * the layout can be restored. Create and SetupFrom read positions from a tray. SetupToolBarTray
 * moves matching toolbars back. Serialize writes the dictionary. The Activator reads back either a
 * dictionary or an array of (name, band, band index) tuples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using LorsaRa.Common;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.XML;

namespace LorsaRa.UI.WPF.UserSettings
{
	public class ToolBarTraySettings : UserSettingsBase
	{
		private ToolBarTraySettings( string id ) : base( id ) { }

		/// <summary>
		/// Each tuple is (name, band, band index); a repeated name keeps the last entry.
		/// </summary>
		public ToolBarTraySettings( string id, params Tuple<string, int, int>[] data ) : base( id )
		{
			_toolbarsData = new System.Collections.Generic.Dictionary<string, Tuple<int, int>>();
			foreach ( var time in data )
				_toolbarsData[ time.Item1 ] = Tuple.Create( time.Item2, time.Item3 );
		}

		public static ToolBarTraySettings Create( ToolBarTray toolBarTray, string id )
		{
			var res = new ToolBarTraySettings( id );
			res.SetupFrom( toolBarTray );

			return res;
		}
		/// <summary>
		/// Toolbars are matched by Name. Saved names missing from the tray are ignored, and
		/// toolbars without an entry are left where they are.
		/// </summary>
		public void SetupToolBarTray( ToolBarTray toolBarTray )
		{
			if ( _toolbarsData == null || toolBarTray == null )
				return;

			foreach ( var item in _toolbarsData )
			{
				var toolbar = toolBarTray.ToolBars.FirstOrDefault( t => string.Equals( t.Name, item.Key ) );
				if ( toolbar != null )
				{
					toolbar.Band = item.Value.Item1;
					toolbar.BandIndex = item.Value.Item2;
				}
			}
		}
		/// <summary>
		/// Merges into any existing data instead of replacing it. Unnamed toolbars are skipped
		/// because they could not be matched back by name.
		/// </summary>
		public void SetupFrom( ToolBarTray toolBarTray )
		{
			if ( _toolbarsData == null )
				_toolbarsData = new Dictionary<string, Tuple<int, int>>();

			foreach ( var toolbar in toolBarTray.ToolBars )
			{
				if ( string.IsNullOrEmpty( toolbar.Name ) == false )
					_toolbarsData[ toolbar.Name ] = Tuple.Create( toolbar.Band, toolbar.BandIndex );
			}
		}

		public override void Serialize( ISerializationData data )
		{
			base.Serialize( data );
			if ( _toolbarsData != null )
				data.AddDictionary( _toolbarsData, nameof( _toolbarsData ), false, SerializationType.NotDefined, SerializationType.NotDefined );
		}

		/// <summary>
		/// Returns null when nothing is stored or the name has no entry.
		/// </summary>
		public Tuple<int, int> GetToolbarData( string toolbarName )
		{
			Tuple<int, int> res = null;
			_toolbarsData?.TryGetValue( toolbarName, out res );
			return res;
		}

		public new class Activator : UserSettingsBase.Activator
		{
			public override object CreateObject( IDeserializationData data ) => new ToolBarTraySettings( data.GetPropertyValue<string>( nameof( Id ) ) );
			public override void FillProperties( IDeserializationData data, object item )
			{
				base.FillProperties( data, item );
				var toolBarTraySettings = item as ToolBarTraySettings;

				// Accepts either stored shape; any other value leaves the field unchanged, which
				// is null for a new object, and then SetupToolBarTray does nothing.
				object value = data.GetPropertyValue( nameof( _toolbarsData ) );
				if ( value is Tuple<string, int, int>[] values )
				{
					toolBarTraySettings._toolbarsData = new System.Collections.Generic.Dictionary<string, Tuple<int, int>>();
					foreach ( var time in values )
						toolBarTraySettings._toolbarsData[ time.Item1 ] = Tuple.Create( time.Item2, time.Item3 );
				}
				else if ( value is Dictionary<string, Tuple<int, int>> dict )
				{
					toolBarTraySettings._toolbarsData = dict;
				}
			}
		}

		/// <summary>
		/// Key is the toolbar Name; the value is (Band, BandIndex).
		/// </summary>
		private Dictionary<string, Tuple<int, int>> _toolbarsData;
	}
}
