/*
 * Stores two attached string properties on WPF dependency objects: a control's own path segment
 * and an optional full path. GetAbsoluteControlPath returns the full path when one is set.
 * Otherwise it builds one by walking the parents from LorsaRa.UI.WPF.Helper.Parents and prepending
 * each parent's segment. It then appends the control's own segment, joining the pieces with
 * PathSeparator.
 */
using System.Windows;

namespace LorsaRa.UI.WPF.UserSettings
{
	public static class Helper
	{
		/// <summary>
		/// Holds only this control's own segment; parents without one add nothing to a resolved
		/// path.
		/// </summary>
		public static readonly DependencyProperty ControlPathProperty = DependencyProperty.RegisterAttached( "ControlPath", typeof( string ), typeof( Helper ) );
		/// <summary>
		/// When set and non-empty on a parent, this value stands for everything above that parent,
		/// so resolution stops there.
		/// </summary>
		public static readonly DependencyProperty AbsoluteControlPathProperty = DependencyProperty.RegisterAttached( "AbsoluteControlPath", typeof( string ), typeof( Helper ) );

		public static string ControlPath( this DependencyObject control ) => control.GetValue( ControlPathProperty ) as string;
		public static void SetControlPath( this DependencyObject control, string path ) => control.SetValue( ControlPathProperty, path );

		public static void SetAbsoluteControlPath( this DependencyObject control, string absoluteControlPath ) => control.SetValue( AbsoluteControlPathProperty, absoluteControlPath );
		public static string GetAbsoluteControlPath( this DependencyObject control )
		{
			var path = control.GetValue( AbsoluteControlPathProperty ) as string;
			if ( string.IsNullOrEmpty( path ) )
				path = control.ResolveAbsoluteControlPath();
			return path;
		}
		/// <summary>
		/// Example: Parents yields a parent with segment "Grid", then one with absolute path
		/// "Main", and the control has segment "Table". The builder becomes "Grid", then
		/// "Main\Grid" and stops, then "Main\Grid\Table".
		/// </summary>
		private static string ResolveAbsoluteControlPath( this DependencyObject control )
		{
			if ( _stringBuilder == null )
				_stringBuilder = new System.Text.StringBuilder();
			else
				_stringBuilder.Clear();

			var parents = LorsaRa.UI.WPF.Helper.Parents( control );
			bool fullyResolved = false;

			foreach ( DependencyObject parentControl in parents )
			{
				string parentControlPath = parentControl.GetValue( AbsoluteControlPathProperty ) as string;
				if ( string.IsNullOrEmpty( parentControlPath ) == false )
				{
					fullyResolved = true;
				}
				else
				{
					parentControlPath = parentControl.ControlPath();
					if ( string.IsNullOrEmpty( parentControlPath ) )
						continue;
				}

				// A separator is added only between segments, so the result never starts with one.
				if ( _stringBuilder.Length > 0 )
					_stringBuilder.Insert( 0, PathSeparator );

				_stringBuilder.Insert( 0, parentControlPath );

				if ( fullyResolved )
					break;
			}

			var controlPath = control.ControlPath();
			if ( controlPath != null )
			{
				if ( _stringBuilder.Length > 0 )
					_stringBuilder.Append( PathSeparator );

				_stringBuilder.Append( controlPath );
			}

			// The shared builder is emptied again after copying, so no text is carried into the
			// next call.
			string res = _stringBuilder.ToString();
			_stringBuilder.Clear();
			return res;
		}
		public static readonly char PathSeparator = '\\';
		private static System.Text.StringBuilder _stringBuilder = null;
	};
}
