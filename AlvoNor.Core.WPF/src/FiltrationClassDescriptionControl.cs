/*
 * A templated control that shows one filtration class description through a single dependency
 * property. The nested holder class carries the description text, a list of filtered items and a
 * list of recommendations, all fixed at construction. The visual layout comes from the default
 * style keyed to this type, whose template reads the holder through the property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AlvoNor.Core.WPF;

public class FiltrationClassDescriptionControl : Control
{
	/// <summary>
	/// The holder offers only getters and sends no change notification. To show new content, assign
	/// a new instance to the control's property.
	/// </summary>
	public class FiltrationClassDescription
	{
		private IEnumerable<string> _filteredItems;

		private IEnumerable<string> _recomendations;

		private string _description;

		public IEnumerable<string> FilteredItems
		{
			get
			{
				return _filteredItems;
			}
		}

		public IEnumerable<string> Recomendations
		{
			get
			{
				return _recomendations;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
		}

		/// <summary>
		/// The arguments are stored as given; no null check or copy is made, so changes made later
		/// through the passed sequences show through.
		/// </summary>
		public FiltrationClassDescription(string description, IEnumerable<string> filteredItems, IEnumerable<string> recomendations)
		{
			_description = description;
			_filteredItems = filteredItems;
			_recomendations = recomendations;
		}
	}

	public static readonly DependencyProperty FiltrationClassDescriptionDependencyProperty;

	static FiltrationClassDescriptionControl()
	{
		// The registered name "FiltrationClassDescription" is not the name of the CLR wrapper,
		// which is Description.
		FiltrationClassDescriptionDependencyProperty = DependencyProperty.Register("FiltrationClassDescription", typeof(FiltrationClassDescription), typeof(FiltrationClassDescriptionControl));
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FiltrationClassDescriptionControl), new FrameworkPropertyMetadata(typeof(FiltrationClassDescriptionControl)));
	}

	public FiltrationClassDescription Description
	{
		get
		{
			// Using "as" returns null when no value is set, instead of throwing.
			return GetValue(FiltrationClassDescriptionDependencyProperty) as FiltrationClassDescription;
		}
		set
		{
			SetValue(FiltrationClassDescriptionDependencyProperty, value);
		}
	}
}
