/*
 * Picks a DataTemplate for an item by searching resources under a ContextualDataTemplateKey built
 * from each of the item's types and the selector's Context, and caches every lookup result, found
 * or not. SelectTemplate takes the item's type, or the container's DefaultType when the item is
 * null. It gets a per-context map from FoundTemplates and fills that map through FindTemplate. The
 * cache lives in one static dictionary or, when the inherited Scope property is set, in a
 * dictionary attached to the scope object, so separate scopes never share entries.
 * RemoveFoundTemplates empties the entries for this selector's Context so that templates are
 * looked up again.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
	public class ContextualDataTemplateSelector : DataTemplateSelector
	{
		#region DefaultType Property

		/// <summary>
		/// Used only when the item is null, as the type to select a template for; coercion rejects
		/// System.Object.
		/// </summary>
		public static readonly DependencyProperty DefaultTypeProperty =
			DependencyProperty.RegisterAttached(
				"DefaultType",
				typeof(Type),
				typeof(ContextualDataTemplateSelector),
				new FrameworkPropertyMetadata(null, null, CoerceDefaultType));

		public static Type GetDefaultType(DependencyObject obj)
		{
			return (Type)obj.GetValue(DefaultTypeProperty);
		}

		public static void SetDefaultType(DependencyObject obj, Type value)
		{
			obj.SetValue(DefaultTypeProperty, value);
		}

		#endregion DefaultType Property

		#region Scope Property
		/// <summary>
		/// Inherited, so setting it once on an ancestor gives every descendant container the same
		/// scope object and therefore the same cache.
		/// </summary>
		public static readonly DependencyProperty ScopeProperty =
			DependencyProperty.RegisterAttached(
				"Scope",
				typeof(DependencyObject),
				typeof(ContextualDataTemplateSelector),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		public static DependencyObject GetScope(DependencyObject obj)
		{
			return (DependencyObject)obj.GetValue(ScopeProperty);
		}

		public static void SetScope(DependencyObject obj, DependencyObject value)
		{
			obj.SetValue(ScopeProperty, value);
		}
		#endregion Scope Property

		/// <summary>
		/// Built with a null context, so it is not added to Instances; Selectors returns it for a
		/// null context.
		/// </summary>
		public static readonly ContextualDataTemplateSelector Default = new ContextualDataTemplateSelector(null);
		public static readonly Selectors Instances = new Selectors();

		/// <summary>
		/// Stands in for a null Context as the dictionary key, since Dictionary does not accept
		/// null keys.
		/// </summary>
		private static object s_nullContext = "null";
		private static Dictionary<object, Dictionary<Type, DataTemplate>> s_foundTemplates = new Dictionary<object, Dictionary<Type, DataTemplate>>();
		/// <summary>
		/// Holds the per-scope cache on the Scope object, with the same shape as s_foundTemplates:
		/// a Context key mapped to a map from type to template.
		/// </summary>
		private static readonly DependencyProperty FoundTemplatesProperty =
			DependencyProperty.RegisterAttached(
				"FoundTemplates",
				typeof(Dictionary<object, Dictionary<Type, DataTemplate>>),
				typeof(ContextualDataTemplateSelector));

		/// <summary>
		/// Creates and stores the scope dictionary and the inner map on first use, so later calls
		/// with the same scope and Context get the same map instance.
		/// </summary>
		private Dictionary<Type, DataTemplate> FoundTemplates(DependencyObject container)
		{
			var scopemplates = s_foundTemplates;
			var scope = GetScope(container);
			if (scope != null)
			{
				scopemplates = GetFoundTemplates(scope);
				if (scopemplates == null)
				{
					scopemplates = new Dictionary<object, Dictionary<Type, DataTemplate>>();
					SetFoundTemplates(scope, scopemplates);
				}
			}

			var key = Context ?? s_nullContext;
			var foundTemplates = scopemplates.Value(key);
			if (foundTemplates == null)
			{
				foundTemplates = new Dictionary<Type, DataTemplate>();
				scopemplates[key] = foundTemplates;
			}
			return foundTemplates;
		}

		private static Dictionary<object, Dictionary<Type, DataTemplate>> GetFoundTemplates(DependencyObject obj)
		{
			return (Dictionary<object, Dictionary<Type, DataTemplate>>)obj.GetValue(FoundTemplatesProperty);
		}
		private static void SetFoundTemplates(DependencyObject obj, Dictionary<object, Dictionary<Type, DataTemplate>> value)
		{
			obj.SetValue(FoundTemplatesProperty, value);
		}

		/// <summary>
		/// The search in SelectTemplate skips object, so an object default could match nothing but
		/// DefaultTemplate; null and any other type pass unchanged.
		/// </summary>
		private static object CoerceDefaultType(DependencyObject d, object baseValue)
		{
			if (baseValue is Type && ((Type)baseValue).Equals(typeof(object)))
			{
				throw new ArgumentException("Type can be only null or a type other than System.Object.", "DefaultType");
			}
			return baseValue;
		}

		/// <summary>
		/// A non-null context registers the new selector in Instances.
		/// </summary>
		public ContextualDataTemplateSelector(object context = null, DataTemplate defaultTemplate = null)
		{
			_context = context;
			DefaultTemplate = defaultTemplate;

			if (context != null)
			{
				Instances.AddNotContained(this);
			}
		}

		public object Context
		{
			get { return _context; }
		}
		private readonly object _context;

		public DataTemplate DefaultTemplate
		{
			get;
			set;
		}

		/// <summary>
		/// When set, a type with no template of its own may fall back to the template found for
		/// string.
		/// </summary>
		public bool TryStringTemplateIfTypeIsConvertibleFromString
		{
			get;
			set;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			DataTemplate dataTemplate = null;
			// UIElement and ContentElement items get null, so no template is applied to them.
			if (!(item is UIElement || item is ContentElement))
			{
				var type = item != null ? item.GetType() : GetDefaultType(container);
				if (type != null)
				{
					var foundTemplates = FoundTemplates(container);
					// A cached entry, even a null one, stops the search; a null entry then falls
					// through to DefaultTemplate.
					if (!foundTemplates.TryGetValue(type, out dataTemplate))
					{
						var objectType = typeof(object);
						var types = type.Types();
						var findResourceMethod = container.FindResourceMethod();
						foreach (var t in types)
						{
							// Types are tried in the order Types() returns them, object excepted,
							// and the first with a template wins; for example, a Derived item with
							// no Derived template but with a Base template gets the Base template.
							if (t == objectType)
							{
								continue;
							}

							dataTemplate = FindTemplate(t, foundTemplates, findResourceMethod);
							if (dataTemplate != null)
							{
								break;
							}
						}

						if (dataTemplate == null && TryStringTemplateIfTypeIsConvertibleFromString && typeof(string).CanConvertTo(type))
						{
							dataTemplate = FindTemplate(typeof(string), foundTemplates, findResourceMethod);
						}

						// Stores the final result, null included, under the item type, so a miss
						// is not searched again until RemoveFoundTemplates runs.
						foundTemplates[type] = dataTemplate;
					}
				}

				if (dataTemplate == null)
				{
					dataTemplate = DefaultTemplate;
				}
			}
			return dataTemplate;
		}

		/// <summary>
		/// The lookup for each type is cached in the same map, so a base type looked up for one
		/// item type is not looked up again for another.
		/// </summary>
		private DataTemplate FindTemplate(Type type, Dictionary<Type, DataTemplate> foundTemplates, Func<object, object> findResource)
		{
			DataTemplate t;
			if (!foundTemplates.TryGetValue(type, out t))
			{
				var dataTemplateKey = new ContextualDataTemplateKey(type, Context);
				t = findResource(dataTemplateKey) as DataTemplate;
				foundTemplates[type] = t;
			}
			return t;
		}

		/// <summary>
		/// Clears only the entries under this selector's Context, both in every scope dictionary
		/// attached to the descendants that AllChildren returns and in the static cache. It then
		/// removes the container's own attached cache entirely, for every context.
		/// </summary>
		public void RemoveFoundTemplates(DependencyObject container = null)
		{
			ValidationHelper.ValidateNonNullArgument(container, "container");

			var key = Context ?? s_nullContext;
			Dictionary<Type, DataTemplate> scopemplates;
			foreach (var obj in container.AllChildren())
			{
				var foundTemplates = GetFoundTemplates(obj);
				if (foundTemplates != null && foundTemplates.TryGetValue(key, out scopemplates))
				{
					scopemplates?.Clear();
				}
			}

			if (s_foundTemplates.TryGetValue(key, out scopemplates))
			{
				scopemplates?.Clear();
			}
			container.ClearValue(FoundTemplatesProperty);
		}

		public override string ToString()
		{
			var text = base.ToString();
			if (Context != null)
			{
				text = string.Format("{0} for context {1}", text, Context);
			}
			return text;
		}

		public class Selectors : KeyedCollection<object, ContextualDataTemplateSelector>
		{
			public ContextualDataTemplateSelector this[object context, bool createSelectorIfNotFound = true]
			{
				get 
				{
					// A null context maps to Default; an unknown context produces a new selector,
					// which its constructor registers in Instances, so the next lookup finds it.
					var item = context != null ? (TryGetValue(context, out var found) ? found : null) : ContextualDataTemplateSelector.Default;
					if (item == null)
					{
						item = new ContextualDataTemplateSelector(context);
					}
					return item;
				}
			}

			/// <summary>
			/// Items are keyed by Context, so two selectors with the same non-null Context cannot
			/// both be stored.
			/// </summary>
			protected override object GetKeyForItem(ContextualDataTemplateSelector item)
			{
				return item.Context;
			}
		}
	}
}
