/*
 * Shows one value in a ContentPresenter template part and swaps the DataTemplate used for it among
 * a viewer, an editor and an assigning editor, chosen from the read-only flags. Applying the
 * control template finds the presenter and builds a suggestions popup. From then on, changes to
 * most dependency properties run Setup, which derives Context, rebuilds the presenter's Content
 * binding to Value (with ValueConverter and ValidationRule) when needed, and reselects the
 * template from an explicit template property or the shared contextual selector. A counter raised
 * by DeferSetup turns Setup into a no-op while it is above zero, so property writes made during
 * setup do not re-enter it. Static helpers build bindings and default templates for strings,
 * numbers, bools, multi-culture strings, URIs and intervals, and register them in a
 * ResourceDictionary per context and type.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Factories;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.WPF.Converters;
using LorsaRa.UI.WPF.Containments;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF.PropertyDefinitions;
using System;
using System.Linq.Expressions;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
	/// <summary>
	/// The control template must supply a ContentPresenter named ValuePresenter; without it
	/// SkipSetup stays true and no binding or template is ever applied.
	/// </summary>
	[TemplatePart(Name = "ValuePresenter", Type = typeof(ContentPresenter))]
	public class ValueControl : Control
	{
		public static readonly DependencyProperty ValueProperty;
		public static readonly DependencyProperty ValueTypeProperty;
		public static readonly DependencyProperty ValueConverterProperty;
		public static readonly DependencyProperty ViewerTemplateProperty;
		public static readonly DependencyProperty EditorTemplateProperty;
		public static readonly DependencyProperty AssigningEditorTemplateProperty;
		public static readonly DependencyProperty IsReadOnlyProperty;
		public static readonly DependencyProperty IsReadOnlyValueAccessProperty;
		public static readonly DependencyProperty IsReadOnlyValueProperty;
		public static readonly DependencyProperty ContextProperty;
		public static readonly DependencyProperty SuggestionsContentProperty;
		public static readonly DependencyProperty SuggestionsContentTemplateProperty;
		public static readonly DependencyProperty NumberFormatProperty;
		public static readonly DependencyProperty ValidationRuleProperty;

		/// <summary>
		/// These objects are the identities of the three display modes; GetValueTemplateProperty
		/// compares against these exact objects, and the template registrations below key on them.
		/// </summary>
		public static readonly object ViewerContext;
		public static readonly object EditorContext;
		public static readonly object AssigningEditorContext;

		static ValueControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ValueControl), new FrameworkPropertyMetadata(typeof(ValueControl)));

			// These must be assigned before the registrations, because ContextProperty takes
			// AssigningEditorContext as its default value; assigned later, that default would be
			// null.
			ViewerContext = "Viewer";
			EditorContext = "Editor";
			AssigningEditorContext = "AssigningEditor";

			// Value binds two-way by default and has its own callback, which runs Setup only when
			// the value's null-ness or runtime type changes.
			ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
			ValueTypeProperty = DependencyProperty.Register("ValueType", typeof(Type), typeof(ValueControl), new FrameworkPropertyMetadata(OnValueTypeChanged));
			// The default is the pass-through Converter, so every Value binding built in Setup
			// carries a converter whose ConvertBack brings edited values to the value's type.
			ValueConverterProperty = DependencyProperty.Register("ValueConverter", typeof(IValueConverter), typeof(ValueControl), new UIPropertyMetadata(ValueControl.Converter.Instance, OnDependencyPropertyChanged));
			ViewerTemplateProperty = DependencyProperty.Register("ViewerTemplate", typeof(DataTemplate), typeof(ValueControl), new UIPropertyMetadata(OnDependencyPropertyChanged));
			EditorTemplateProperty = DependencyProperty.Register("EditorTemplate", typeof(DataTemplate), typeof(ValueControl), new UIPropertyMetadata(OnDependencyPropertyChanged));
			AssigningEditorTemplateProperty = DependencyProperty.Register("AssigningEditorTemplate", typeof(DataTemplate), typeof(ValueControl), new UIPropertyMetadata(OnDependencyPropertyChanged));
			// Shares the property identity with Helper.IsReadOnlyProperty through AddOwner, so
			// setting that property on a ValueControl is the same as setting IsReadOnly.
			IsReadOnlyProperty = Helper.IsReadOnlyProperty.AddOwner(typeof(ValueControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnDependencyPropertyChanged));
			IsReadOnlyValueAccessProperty = DependencyProperty.Register("IsReadOnlyValueAccess", typeof(bool), typeof(ValueControl), new UIPropertyMetadata(OnDependencyPropertyChanged));
			// IsReadOnlyValue defaults to true, so with IsReadOnlyValueAccess set and
			// IsReadOnlyValue left alone, GetContext picks the viewer.
			IsReadOnlyValueProperty = DependencyProperty.Register("IsReadOnlyValue", typeof(bool), typeof(ValueControl), new UIPropertyMetadata(true, OnDependencyPropertyChanged));
			ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(ValueControl), new UIPropertyMetadata(AssigningEditorContext, OnDependencyPropertyChanged));
			SuggestionsContentProperty = DependencyProperty.Register("SuggestionsContent", typeof(ISuggestionsService), typeof(ValueControl), new UIPropertyMetadata(null, OnDependencyPropertyChanged));
			SuggestionsContentTemplateProperty = DependencyProperty.Register("SuggestionsContentTemplate", typeof(DataTemplate), typeof(ValueControl), new UIPropertyMetadata(null, OnDependencyPropertyChanged));
			// NumberFormat has no change callback; changing it does not run Setup and reaches the
			// number viewer only through that template's own binding.
			NumberFormatProperty = DependencyProperty.RegisterAttached("NumberFormat", typeof(string), typeof(ValueControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			// It is registered as attached but read through the instance property; a change
			// rebuilds the Value binding so that the new rule is added to it.
			ValidationRuleProperty = DependencyProperty.RegisterAttached("ValidationRule", typeof(ValidationRule), typeof(ValueControl), new PropertyMetadata(OnDependencyPropertyChanged));

			InitDefaultContextualTemplates();
		}

		/// <summary>
		/// This is the default ValueConverter: values pass through unchanged toward the presenter,
		/// and on the way back edited values are converted to ValueType or else to the runtime type
		/// of the current Value.
		/// </summary>
		public class Converter : IValueConverter
		{
			public static readonly Converter Instance = new Converter();

			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// Relies on ConverterParameter being the owning control, which Setup sets whenever
				// it attaches a converter.
				ValueControl control = parameter as ValueControl;
				object currentValue = control.Value;
				Type currentValueType = control.ValueType;

				// Example: with ValueType unset and Value holding an int, an edited string is
				// passed to TypeHelper.ConvertTo with typeof(int); with both unset, the edited
				// value is returned unchanged.
				if (currentValueType == null && currentValue != null)
					currentValueType = currentValue.GetType();

				if (currentValueType != null)
					value = TypeHelper.ConvertTo(value, currentValueType);

				return value;
			}
		}

		/// <summary>
		/// A single helper instance is reused by every DeferSetup call; its constructor and
		/// Suppress each raise _skipSetupCount by one, and Dispose lowers it by one.
		/// </summary>
		private ValueControl.DeferSetupHelper _deferSetupHelper;
		private ContentPresenter _valuePresenter;
		private Popup _suggestionsContainer;
		/// <summary>
		/// This count is above zero while any DeferSetup scope is open; SkipSetup reads it.
		/// </summary>
		private int _skipSetupCount;
		/// <summary>
		/// Set by OnValueChanged and cleared when the presenter gets focus, so LostFocus records a
		/// suggestion only if the value changed during that focus period.
		/// </summary>
		private bool _valueChanged;
		/// <summary>
		/// Set by Escape while suggestions are shown and cleared on focus; while it is set,
		/// keystrokes no longer reopen the suggestions popup.
		/// </summary>
		private bool _suggestionsAborted;

		public static string GetNumberFormat(DependencyObject obj)
		{
			return obj.GetValue(NumberFormatProperty) as string;
		}

		public static void SetNumberFormat(DependencyObject obj, string value)
		{
			obj.SetValue(NumberFormatProperty, value);
		}

		/// <summary>
		/// Creates a binding when none is given, then sets Path and OneWay mode, overwriting any
		/// path or mode the passed binding had.
		/// </summary>
		public static Binding SetupOneWayBinding(Binding binding = null, string path = null)
		{
			if (binding == null)
				binding = new Binding();

			binding.Path = new PropertyPath(path);
			binding.Mode = BindingMode.OneWay;
			return binding;
		}

		/// <summary>
		/// Builds on SetupOneWayBinding, then switches to two-way mode, pushes to the source on
		/// each change by default, turns exceptions from the source into validation errors and
		/// raises SourceUpdated.
		/// </summary>
		public static Binding SetupTwoWayBinding(Binding binding = null, string path = "Value", UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.PropertyChanged)
		{
			binding = SetupOneWayBinding(binding, path);
			binding.Mode = BindingMode.TwoWay;
			binding.UpdateSourceTrigger = updateSourceTrigger;
			binding.ValidatesOnExceptions = true;
			binding.NotifyOnSourceUpdated = true;
			return binding;
		}

		/// <summary>
		/// Binds an editor element to the Content of its nearest ContentPresenter ancestor rather
		/// than to its DataContext. Inside a template applied by ValuePresenter, that Content is
		/// bound to Value, so edits flow back through ValueConverter to Value. Example: path "Data"
		/// becomes "Content.Data", and a null or empty path gives "Content".
		/// </summary>
		public static Binding CreateAssigningEditorBinding(string path = null, IValueConverter converter = null)
		{
			if (string.IsNullOrEmpty(path))
				path = "Content";
			else
				path = "Content." + path;

			Binding binding = SetupTwoWayBinding(null, path);
			binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ContentPresenter), 1);
			binding.Converter = converter;
			return binding;
		}

		/// <summary>
		/// Raised from OnValueChanged for every Value change, including changes made while setup is
		/// skipped.
		/// </summary>
		public event DependencyPropertyChangedEventHandler ValueChanged;

		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public Type ValueType
		{
			get { return GetValue(ValueTypeProperty) as Type; }
			set { SetValue(ValueTypeProperty, value); }
		}

		public IValueConverter ValueConverter
		{
			get { return GetValue(ValueConverterProperty) as IValueConverter; }
			set { SetValue(ValueConverterProperty, value); }
		}

		/// <summary>
		/// Returns Value as seen through a custom ValueConverter. The default pass-through
		/// converter is skipped because its Convert returns its input. The control itself is the
		/// converter parameter, matching the binding Setup builds, and the culture comes from the
		/// element's Language.
		/// </summary>
		public object DisplayValue
		{
			get
			{
				object value = Value;
				var converter = ValueConverter;

				if (converter != null && converter != Converter.Instance)
				{
					value = converter.Convert(value, typeof(object), this, Language.GetEquivalentCulture());
				}

				return value;
			}
		}

		public DataTemplate ViewerTemplate
		{
			get { return GetValue(ViewerTemplateProperty) as DataTemplate; }
			set { SetValue(ViewerTemplateProperty, value); }
		}

		public DataTemplate EditorTemplate
		{
			get { return GetValue(EditorTemplateProperty) as DataTemplate; }
			set { SetValue(EditorTemplateProperty, value); }
		}

		public DataTemplate AssigningEditorTemplate
		{
			get { return GetValue(AssigningEditorTemplateProperty) as DataTemplate; }
			set { SetValue(AssigningEditorTemplateProperty, value); }
		}

		public object Context
		{
			get { return GetValue(ContextProperty); }
			set { SetValue(ContextProperty, value); }
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		public bool IsReadOnlyValueAccess
		{
			get { return (bool)GetValue(IsReadOnlyValueAccessProperty); }
			set { SetValue(IsReadOnlyValueAccessProperty, value); }
		}

		public bool IsReadOnlyValue
		{
			get { return (bool)GetValue(IsReadOnlyValueProperty); }
			set { SetValue(IsReadOnlyValueProperty, value); }
		}

		public ISuggestionsService SuggestionsContent  
		{
			get { return (ISuggestionsService)GetValue(SuggestionsContentProperty); }
			set { SetValue(SuggestionsContentProperty, value); }	
		}

		public DataTemplate SuggestionsContentTemplate 
		{
			get { return (DataTemplate)GetValue(SuggestionsContentTemplateProperty); }
			set { SetValue(SuggestionsContentTemplateProperty, value); }	
		}

		/// <summary>
		/// Stays null until OnApplyTemplate finds the template part.
		/// </summary>
		public ContentPresenter ValuePresenter
		{
			get { return _valuePresenter; }
		}

		public ValidationRule ValidationRule
		{
			get { return GetValue(ValidationRuleProperty) as ValidationRule; }
			set { SetValue(ValidationRuleProperty, value); }	
		}

		/// <summary>
		/// Shortcut for the two-type overload, using the same type for the edited value and for its
		/// instance factories.
		/// </summary>
		public static void AddAssigningEditorTemplate<T>(ResourceDictionary resources,
			DataTemplate editorTemplate = null,
			bool canRemoveValue = true,
			bool showInstanceActions = true)
		{
			AddAssigningEditorTemplate<T, T>(resources, editorTemplate, canRemoveValue, showInstanceActions);
		}

		/// <summary>
		/// Wraps an optional editor template in an InstanceValueEditor template for T1, gives it
		/// the instance factories registered for T2, and stores it under AssigningEditorContext for
		/// T1. Example: AddDefaultMultiCultureStringTemplate passes ResourceValue&lt;string&gt; as
		/// T1 and IMultiCulture&lt;string&gt; as T2, so that editor offers the multi-culture string
		/// factories.
		/// </summary>
		public static void AddAssigningEditorTemplate<T1, T2>(ResourceDictionary resources,
			DataTemplate editorTemplate = null,
			bool canRemoveValue = true,
			bool showInstanceActions = true)
		{
			DataTemplate template = InstanceValueEditor.CreateTemplate<T1>(editorTemplate, canRemoveValue);
			template.VisualTree.SetValue(InstanceValueEditor.ShowInstanceActionsProperty, showInstanceActions);
			template.VisualTree.SetValue(InstanceValueEditor.InstanceFactoriesProperty, LorsaRa.Common.Factories.FactoryProvider<T2>.Instance.Factories);
			Helper.Add(resources, template, AssigningEditorContext, typeof(T1));
		}

		/// <summary>
		/// Looks up the presenter, hooks its focus events for suggestions, builds the suggestions
		/// popup, then runs a setup with a null property so that both the binding and the template
		/// are built.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_valuePresenter = GetTemplateChild("ValuePresenter") as ContentPresenter;

			if (_valuePresenter != null)
			{
				_valuePresenter.GotFocus += new RoutedEventHandler(OnValuePresenterGotFocus);
				_valuePresenter.LostFocus += new RoutedEventHandler(OnValuePresenterLostFocus);
				_valuePresenter.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnValuePresenterLostKeyboardFocus);
			}

			// The popup content binds to this control's SuggestionsContent and its template, so
			// later changes to either appear without rebuilding the popup.
			ContentControl suggestionsContent = new ContentControl() { Focusable = true };
			suggestionsContent.SetBinding(ContentControl.ContentProperty, new Binding("SuggestionsContent") { Source = this });
			suggestionsContent.SetBinding(ContentControl.ContentTemplateProperty, new Binding("SuggestionsContentTemplate") { Source = this });
			KeyboardNavigation.SetIsTabStop(suggestionsContent, true);

			// The popup is placed below the presenter and stays closed until a key other than
			// Escape is pressed in the control.
			_suggestionsContainer = new Popup()
				{
					IsOpen = false,
					Child = new Border() { Background = System.Windows.Media.Brushes.White, Child = suggestionsContent },
					Placement = PlacementMode.Bottom,
					PlacementTarget = _valuePresenter
				};
			// The open and close handlers attach and detach a window LocationChanged handler, so
			// the window is watched only while the popup is open.
			_suggestionsContainer.Opened += OnSuggestionsContainerOpened;
			_suggestionsContainer.Closed += OnSuggestionsContainerClosed;

			Setup((DependencyProperty)null);
		}

		/// <summary>
		/// Viewer for multi-culture strings: a left-aligned TextBlock showing the data item's
		/// Current property.
		/// </summary>
		public static DataTemplate CreateDefaultMultiCultureStringViewerTemplate()
		{
			var visual = new FrameworkElementFactory(typeof(TextBlock));
			visual.SetBinding(TextBlock.TextProperty, ValueControl.SetupOneWayBinding(null, "Current"));
			visual.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
			return new DataTemplate()
				{
					VisualTree = visual
				};
		}

		/// <summary>
		/// Same as the plain viewer but single-line with word ellipsis, and with the full Current
		/// text repeated as a tooltip so that trimmed text can still be read.
		/// </summary>
		public static DataTemplate CreateDefaultMultiCultureStringViewerWithTrimmingTemplate()
		{
			var visual = new FrameworkElementFactory(typeof(TextBlock));
			visual.SetBinding(TextBlock.TextProperty, ValueControl.SetupOneWayBinding(null, "Current"));
			visual.SetBinding(TextBlock.ToolTipProperty, ValueControl.SetupOneWayBinding(null, "Current"));
			visual.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
			visual.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
			visual.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.WordEllipsis);
			return new DataTemplate()
				{
					VisualTree = visual
				};
		}

		/// <summary>
		/// Assigning editor for strings: a TextBoxWithDefaultValue whose TextValue goes through the
		/// presenter-relative binding; acceptsReturn allows multi-line input.
		/// </summary>
		public static DataTemplate CreateDefaultStringTemplate(bool acceptsReturn = false)
		{
			DataTemplate template = Helper.CreateTemplate<string, TextBoxWithDefaultValue>(TextBoxWithDefaultValue.TextValueProperty, ValueControl.CreateAssigningEditorBinding());
			template.VisualTree.SetValue(TextBoxWithDefaultValue.DefaultForegroundProperty, System.Windows.Media.Brushes.Gray);
			template.VisualTree.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
			template.VisualTree.SetValue(TextBox.AcceptsReturnProperty, acceptsReturn);
			return template;
		}

		/// <summary>
		/// Registers the single-line string editor under AssigningEditorContext for string.
		/// </summary>
		public static void AddDefaultStringTemplate(ResourceDictionary resources)
		{
			Helper.Add(resources, ValueControl.CreateDefaultStringTemplate(), AssigningEditorContext, typeof(string));
		}

		/// <summary>
		/// Registers a right-aligned number viewer and a TextBoxWithDefaultValue editor for every
		/// type in NumberTypes.
		/// </summary>
		public static void AddDefaultNumbersTemplate(ResourceDictionary resources, bool delayBindingUpdate = false, bool selectAllOnFocus = false)
		{
			DataTemplate viewerTemplate = CreateNumberViewerTemplate();
			Helper.Add(resources, viewerTemplate, ViewerContext, LorsaRa.Common.Helper.NumberTypes);

			FrameworkElementFactory editorVisual = new FrameworkElementFactory(typeof(TextBoxWithDefaultValue));
			Binding binding = ValueControl.CreateAssigningEditorBinding();
			// With delayed updates, the source is written only on LostFocus; Enter pushes it at
			// once and is marked handled so it goes no further.
			if (delayBindingUpdate)
			{
				binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
				editorVisual.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler((o, e) =>
					{
						if (e.Key == Key.Enter)
						{
							(o as TextBox).GetBindingExpression(TextBoxWithDefaultValue.TextValueProperty)?.UpdateSource();
							e.Handled = true;
						}
					}));
			}
			editorVisual.SetBinding(TextBoxWithDefaultValue.TextValueProperty, binding);
			editorVisual.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Right);
			editorVisual.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
			editorVisual.SetValue(TextBoxWithDefaultValue.SelectAllOnFocusProperty, selectAllOnFocus);

			DataTemplate editorTemplate = new DataTemplate()
				{
					VisualTree = editorVisual
				};
			Helper.Add(resources, editorTemplate, AssigningEditorContext, LorsaRa.Common.Helper.NumberTypes);
		}

		/// <summary>
		/// The viewer text comes from two inputs: the value and the NumberFormat attached property
		/// read from the TextBlock itself. Example: 3.14159 with format "F2" gives "3.14" in the
		/// current culture; with no format, or for a value that is not IFormattable, ToString() is
		/// used, and null stays null.
		/// </summary>
		public static DataTemplate CreateNumberViewerTemplate()
		{
			var valueBinding = new MultiBinding()
			{
				Converter = new LorsaRa.Common.WPF.Converters.DelegateMultiConverter(v =>
					{
						object value = v[0];
						string format = v[1] as string;

						if (format != null && value is IFormattable formattable)
							return formattable.ToString(format, null);

						return value?.ToString();
					}, null),
			};

			valueBinding.Bindings.Add(ValueControl.SetupOneWayBinding());
			// RelativeSource Self makes the format come from the generated TextBlock, for example
			// through a style that sets ValueControl.NumberFormat on it.
			valueBinding.Bindings.Add(new Binding
			{
				RelativeSource = RelativeSource.Self,
				Path = new PropertyPath(NumberFormatProperty),
			});


			DataTemplate template = Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, valueBinding);
			template.VisualTree.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
			template.VisualTree.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);

			return template;
		}

		/// <summary>
		/// Registers a viewer that turns the bool into text with BoolToTextConverter, and a
		/// right-aligned CheckBox as the assigning editor.
		/// </summary>
		public static void AddCheckBoxBoolTemplate(ResourceDictionary resources)
		{
			Type valueType = typeof(bool);
			DataTemplate viewerTemplate = Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
				{
					Mode = BindingMode.OneWay,
					Converter = BoolToTextConverter.Instance
				});
			Helper.Add(resources, viewerTemplate, ViewerContext, valueType);

			var editorVisual = new FrameworkElementFactory(typeof(CheckBox));
			editorVisual.SetBinding(ToggleButton.IsCheckedProperty, ValueControl.CreateAssigningEditorBinding());
			editorVisual.SetValue(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Right);
			DataTemplate editorTemplate = new DataTemplate()
				{
					VisualTree = editorVisual
				};
			Helper.Add(resources, editorTemplate, AssigningEditorContext, valueType);
		}

		// path example: Value.Data
		public static DataTemplate CreateCheckBoxBoolTemplate(string path)
		{
			// Unlike AddCheckBoxBoolTemplate, the CheckBox binds two-way to the given path on its
			// DataContext rather than through the enclosing presenter, and the template is
			// returned without being registered.
			var visual = new FrameworkElementFactory(typeof(CheckBox));
			visual.SetBinding(ToggleButton.IsCheckedProperty, ValueControl.SetupTwoWayBinding(null, path));
			visual.SetValue(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Right);
			return new DataTemplate()
				{
					VisualTree = visual
				};
		}

		/// <summary>
		/// The ComboBox editor offers true and false, each item shown as text; the same text
		/// template is also registered as the bool viewer.
		/// </summary>
		public static void AddComboBoxBoolTemplate(ResourceDictionary resources)
		{
			Type valueType = typeof(bool);
			DataTemplate viewerItemTemplate = Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
				{
					Mode = BindingMode.OneWay,
					Converter = BoolToTextConverter.Instance
				});
			DataTemplate editorTemplate = Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, ValueControl.CreateAssigningEditorBinding());
			editorTemplate.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new bool[] { true, false });
			editorTemplate.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, viewerItemTemplate);

			Helper.Add(resources, editorTemplate, AssigningEditorContext, valueType);
			Helper.Add(resources, viewerItemTemplate, ViewerContext, valueType);
		}

		/// <summary>
		/// Registers only a viewer for ResourceValue&lt;string&gt;, showing its Current property.
		/// </summary>
		public static void AddResourceValueTemplate(ResourceDictionary resources)
		{
			Type valueType = typeof(ResourceValue<string>);
			var viewerVisual = new FrameworkElementFactory(typeof(TextBlock));
			viewerVisual.SetBinding(TextBlock.TextProperty, ValueControl.SetupOneWayBinding(null, "Current"));
			viewerVisual.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
			DataTemplate viewerTemplate = new DataTemplate()
				{
					VisualTree = viewerVisual
				};
			Helper.Add(resources, viewerTemplate, ViewerContext, valueType);
		}

		/// <summary>
		/// Registers templates for IMultiCulture&lt;string&gt; in all three contexts and an
		/// assigning editor for ResourceValue&lt;string&gt;. showDetailEditorButton picks the view,
		/// editCurrent is passed inverted to MultiCultureStringViewModel, and factory is handed to
		/// each view model the host creates.
		/// </summary>
		public static void AddDefaultMultiCultureStringTemplate(ResourceDictionary resources,
			bool showDetailEditorButton = false,
			bool showInstanceActions = false,
			bool editCurrent = true,
			ValidationRule stringValidationRule = null,
			Factory<MultiCulture<string>> factory = null)
		{
			Type valueType = typeof(IMultiCulture<string>);
			DataTemplate viewerTemplate = ValueControl.CreateDefaultMultiCultureStringViewerTemplate();
			Helper.Add(resources, viewerTemplate, ValueControl.ViewerContext, valueType);
			// The same viewer also serves ResourceValue<string> in the editor context, so in that
			// context such a value is shown as text rather than edited.
			Helper.Add(resources, viewerTemplate, ValueControl.EditorContext, typeof(ResourceValue<string>));
			DataTemplate template = showDetailEditorButton ? MultiCultureStringViewModel.GetDefaultView() : MultiCultureStringViewModel.GetSimpleView();
			template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<MultiCulture<string>>(template, CreateAssigningEditorBinding(), (host, m) => new MultiCultureStringViewModel(factory, m, !editCurrent));
			Helper.Add(resources, template, EditorContext, valueType);
			// With instance actions, the editor is wrapped in an InstanceValueEditor that can also
			// remove the value; otherwise it is registered directly.
			if (showInstanceActions)
			{
				AddAssigningEditorTemplate<IMultiCulture<string>>(resources, template, canRemoveValue: true, showInstanceActions: true);
			}
			else
			{
				Helper.Add(resources, template, AssigningEditorContext, valueType);
			}
			// ResourceValue<string> values get an InstanceValueEditor whose factories are those of
			// IMultiCulture<string>.
			AddAssigningEditorTemplate<ResourceValue<string>, IMultiCulture<string>>(resources, canRemoveValue: true, showInstanceActions: showInstanceActions);
		}

		/// <summary>
		/// Builds the same editor template as AddDefaultMultiCultureStringTemplate without
		/// registering it.
		/// </summary>
		public static DataTemplate CreateDefaultMultiCultureStringTemplate(bool showDetailEditorButton = false, bool editCurrent = true, Factory<MultiCulture<string>> factory = null)
		{
			DataTemplate template = showDetailEditorButton ? MultiCultureStringViewModel.GetDefaultView() : MultiCultureStringViewModel.GetSimpleView();
			template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<MultiCulture<string>>(template, CreateAssigningEditorBinding(), (host, m) => new MultiCultureStringViewModel(factory, m, !editCurrent));
			return template;
		}

		/// <summary>
		/// The Uri editor here is registered for EditorContext and binds two-way to the path "Uri"
		/// instead of using the presenter-relative binding; IUri values get a default
		/// InstanceValueEditor as their assigning editor.
		/// </summary>
		public static void AddDefaultIUriTemplate(ResourceDictionary resources)
		{
			DataTemplate template = null;
			template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<Uri, UriEditorViewModel>(null, SetupTwoWayBinding(null, "Uri"));
			Helper.Add(resources, template, EditorContext, typeof(Uri));
			AddAssigningEditorTemplate<LorsaRa.Common.IUri>(resources, null);
		}

		/// <summary>
		/// Registers the Uri editor for the assigning context, bound to the presenter's Content.
		/// </summary>
		public static void AddDefaultUriTemplate(ResourceDictionary resources)
		{
			DataTemplate template = null;
			template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<Uri, UriEditorViewModel>(null, ValueControl.CreateAssigningEditorBinding());
			Helper.Add(resources, template, AssigningEditorContext, typeof(Uri));
		}

		/// <summary>
		/// Registers an interval editor for IIntervalWritable&lt;T&gt; in the editor context, where
		/// each host creates an IntervalEditorViewModel with the given converter, plus a default
		/// InstanceValueEditor for the assigning context.
		/// </summary>
		public static void AddDefaultIntervalTemplate<T>(ResourceDictionary resources, DataTemplate view, IValueConverter converter = null)
		{
			DataTemplate template = null;
			template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<IIntervalWritable<T>>(view, ValueControl.CreateAssigningEditorBinding(),
				(host, m) => new IntervalEditorViewModel<T>() { Model = m, ValueConverter = converter });
			Helper.Add(resources, template, EditorContext, typeof(IIntervalWritable<T>));
			AddAssigningEditorTemplate<IIntervalWritable<T>>(resources, null);
		}

		/// <summary>
		/// Assigning editor for output colors: a ComboBox whose items come from the
		/// AvailableOutputColors property, reached through PropertyControl's helper binding, with
		/// each item shown as text by an EnumToTextConverter over OutputColor names.
		/// </summary>
		public static DataTemplate CreateOutputColorTemplate()
		{
			DataTemplate template = Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, CreateAssigningEditorBinding());
			template.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, PropertyControl.CreateOtherItemPropertyBinding("AvailableOutputColors"));

			DataTemplate editorItemTemplate = Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding() { Mode = BindingMode.OneWay,
				Converter = EnumToTextConverter.Create<OutputColor>(name => new ResourceValue<string>(name), "OutputColor_Unknown") });
			template.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, editorItemTemplate);

			return template;
		}

		/// <summary>
		/// Registers two QualifiedIntervalEditor templates that share the DefaultIntervalView
		/// resource, quality and display quality: an assigning editor for Interval&lt;T&gt; bound
		/// to the presenter's Content, and an implicit template for ContainmentCondition&lt;T&gt;
		/// bound two-way to its Containment property.
		/// </summary>
		public static void AddQualifiedIntervalTemplate<T>(ResourceDictionary resources, IValueConverter converter, LorsaRa.Common.Qualities.IQuality quality, LorsaRa.Common.Qualities.IQuality displayQuality)
		{
			// Under unit tests nothing is registered, so Application.Current and its resources are
			// never touched.
			if (ApplicationInfo.IsUnitTest) return;

			// FindResource throws when the key is not found; the as-cast only guards against a
			// resource of another type.
			DataTemplate containmentViewTemplate = Application.Current.FindResource(new ComponentResourceKey(typeof(ValueControl), "DefaultIntervalView")) as DataTemplate;

			DataTemplate template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<IIntervalWritable<T>, QualifiedIntervalEditor<T>>(
				containmentViewTemplate,
				ValueControl.CreateAssigningEditorBinding(),
				(m) => new QualifiedIntervalEditor<T>.QualifiedIntervalModel() { ValueConverter = converter, Model = m }
				);

			template.VisualTree.SetValue(QualifiedIntervalEditor<T>.QualityProperty, quality);
			template.VisualTree.SetValue(QualifiedIntervalEditor<T>.DisplayQualityProperty, displayQuality);
			LorsaRa.UI.WPF.Helper.Add(resources, template, ValueControl.AssigningEditorContext, typeof(Interval<T>));

			template = LorsaRa.UI.WPF.MVVM.Helper.CreateViewHostTemplate<IIntervalWritable<T>, QualifiedIntervalEditor<T>>(
				containmentViewTemplate,
				new Binding("Containment") { Mode = BindingMode.TwoWay },
				(m) => new QualifiedIntervalEditor<T>.QualifiedIntervalModel() { ValueConverter = converter, Model = m }
				);

			template.VisualTree.SetValue(QualifiedIntervalEditor<T>.QualityProperty, quality);
			template.VisualTree.SetValue(QualifiedIntervalEditor<T>.DisplayQualityProperty, displayQuality);
			// Setting DataType makes this an implicit template keyed by type, and Helper.Add is
			// called for it without a context.
			template.DataType = typeof(ContainmentCondition<T>);
			LorsaRa.UI.WPF.Helper.Add(resources, template);
		}

		/// <summary>
		/// Handling the preview stage lets the popup react before the editor inside the presenter
		/// handles the key. The first Escape while suggestions are shown closes the popup, marks
		/// suggestions as aborted and consumes the key; any other key reopens the popup unless
		/// suggestions were aborted. A later Escape, or any key when SuggestionsContent is null, is
		/// left untouched.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			if (e.Key == Key.Escape)
			{
				if (SuggestionsContent != null && !_suggestionsAborted && _suggestionsContainer != null)
				{
					_suggestionsAborted = true;
					_suggestionsContainer.IsOpen = false;
					e.Handled = true;
				}
			}
			else
			{
				if (SuggestionsContent != null && _suggestionsContainer != null && !_suggestionsAborted)
					_suggestionsContainer.IsOpen = true;
			}
		}

		/// <summary>
		/// True before the template part exists or while a DeferSetup scope is open; an override
		/// that drops these conditions lets Setup reach a null presenter.
		/// </summary>
		protected virtual bool SkipSetup
		{
			get { return _valuePresenter == null || _skipSetupCount > 0; }
		}

		/// <summary>
		/// Maps the three flags to a context. IsReadOnly gives Viewer regardless of the others.
		/// Otherwise, IsReadOnlyValueAccess false gives AssigningEditor, and IsReadOnlyValueAccess
		/// true gives Editor when IsReadOnlyValue is false and Viewer when it is true.
		/// </summary>
		protected object GetContext()
		{
			object context = ViewerContext;

			if (!IsReadOnly)
			{
				if (IsReadOnlyValueAccess)
				{
					if (!IsReadOnlyValue)
						context = EditorContext;
				}
				else
					context = AssigningEditorContext;
			}

			return context;
		}

		/// <summary>
		/// An explicit template property for the context wins. Only when it is null does the shared
		/// selector for that context choose, using DisplayValue rather than Value and this control
		/// as the container, the same object on which OnValueTypeChanged stores the default type.
		/// </summary>
		protected DataTemplate SelectValueTemplate(object context)
		{
			DependencyProperty property = GetValueTemplateProperty(context);
			DataTemplate template = GetValue(property) as DataTemplate;

			if (template == null)
			{
				ContextualDataTemplateSelector selector = ContextualDataTemplateSelector.Instances[context, true];
				object value = DisplayValue;
				template = selector.SelectTemplate(value, this);
			}

			return template;
		}

		/// <summary>
		/// Entry point for every property callback. Context is written inside a DeferSetup scope:
		/// that write raises OnDependencyPropertyChanged, whose Setup call finds SkipSetup true and
		/// returns instead of recursing. Because Context is recomputed on each run, a Context set
		/// from outside is replaced by GetContext whenever setup is not skipped.
		/// </summary>
		protected void Setup(DependencyProperty property = null)
		{
			if (SkipSetup) return;

			using (DeferSetup())
			{
				object context = GetContext();
				Context = context;
				Setup(_valuePresenter, property);
			}

			// Runs after the scope closes and re-reads Value into the presenter, so the converter
			// output is current even when the binding was kept.
			SynchronizeConvertedValue(true);
		}

		// The helper can get suppressed.
		protected IDisposable DeferSetup()
		{
			if (_deferSetupHelper == null)
			{
				_deferSetupHelper = new ValueControl.DeferSetupHelper(this);
			}
			else
			{
				_deferSetupHelper.Suppress();
			}
			return _deferSetupHelper;
		}

		/// <summary>
		/// fromValue true pulls Value into the presenter's Content through the binding, and false
		/// pushes the Content back to Value. Nothing happens when there is no presenter or no
		/// Content binding.
		/// </summary>
		protected void SynchronizeConvertedValue(bool fromValue)
		{
			if (_valuePresenter == null) return;

			BindingExpression expression = System.Windows.Data.BindingOperations.GetBindingExpression(_valuePresenter, ContentPresenter.ContentProperty);
			if (expression == null) return;

			if (fromValue)
			{
				expression.UpdateTarget();
			}
			else
			{
				expression.UpdateSource();
			}
		}

		/// <summary>
		/// Example: a change from 3 to 4 keeps the template, while 3 to "x" or null to 5 runs
		/// Setup(ValueProperty). When both old and new count as null per TypeHelper.IsNull,
		/// invokeSetup keeps its initial true and setup runs. ValueChanged is raised and
		/// _valueChanged is set for every change, whether setup ran or was skipped.
		/// </summary>
		protected virtual void OnValueChanged(DependencyPropertyChangedEventArgs e)
		{
			bool invokeSetup = !SkipSetup;
			if (invokeSetup)
			{
				// this setup invokation logic is basic, but for now:
				// If we have a new type of value setup is needed. (Just a simple example)
				bool newNull = TypeHelper.IsNull(e.NewValue);
				if (newNull ^ TypeHelper.IsNull(e.OldValue))
					invokeSetup = true;
				else
					if (!newNull) // if the new one is not null, we can check the type now (old is already checked, i.e. it is not null either)
						invokeSetup = e.NewValue.GetType() != e.OldValue.GetType();

				if (invokeSetup)
					Setup(e.Property);
			}

			ValueChanged?.Invoke(this, e);
			_valueChanged = true;
		}

		// dependency properties

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ValueControl).OnValueChanged(e);
		}

		/// <summary>
		/// Stores the new type as the selector's default type on this control and re-coerces Value
		/// inside a DeferSetup scope, so a Value change raised there does not run Setup midway. One
		/// Setup(ValueTypeProperty) afterwards normally reselects the template without rebuilding
		/// the binding.
		/// </summary>
		private static void OnValueTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ValueControl container = d as ValueControl;
			using (container.DeferSetup())
			{
				ContextualDataTemplateSelector.SetDefaultType(container, e.NewValue as Type);
				container.CoerceValue(ValueProperty);
			}
			container.Setup(e.Property);
		}

		/// <summary>
		/// The comparison is by reference because the operands are typed object; a value that
		/// merely equals one of the context strings but is a different string instance falls
		/// through to the exception.
		/// </summary>
		protected static DependencyProperty GetValueTemplateProperty(object context)
		{
			if (context == ViewerContext)
				return ViewerTemplateProperty;

			if (context == EditorContext)
				return EditorTemplateProperty;

			if (context == AssigningEditorContext)
				return AssigningEditorTemplateProperty;

			throw new ArgumentException(string.Format("Context {0} is unknown.", context), "context");
		}

		/// <summary>
		/// This shared callback passes the changed property on, so that the private Setup can
		/// decide between rebuilding the binding and only reselecting the template.
		/// </summary>
		protected static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ValueControl).Setup(e.Property);
		}

		/// <summary>
		/// Only a value changed since the presenter last got focus is offered to the suggestions
		/// service.
		/// </summary>
		private void OnValuePresenterLostFocus(object sender, RoutedEventArgs e)
		{
			if (_valueChanged)
				SuggestionsContent?.AddSuggestion(Value);
		}

		/// <summary>
		/// The popup closes when keyboard focus leaves the presenter.
		/// </summary>
		private void OnValuePresenterLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (_suggestionsContainer != null)
				_suggestionsContainer.IsOpen = false;
		}

		/// <summary>
		/// Each new focus period starts with no change recorded and with suggestions allowed again.
		/// </summary>
		private void OnValuePresenterGotFocus(object sender, RoutedEventArgs e)
		{
			_valueChanged = false;
			_suggestionsAborted = false;
		}

		/// <summary>
		/// Detaches, from the same window, the handler attached in OnSuggestionsContainerOpened.
		/// </summary>
		private void OnSuggestionsContainerClosed(object sender, EventArgs e)
		{
			var window = Window.GetWindow(_suggestionsContainer.PlacementTarget);
			if (window != null)
				window.LocationChanged -= OnSuggestionsContainerWindowLocationChanged;
		}

		/// <summary>
		/// A popup does not follow its placement target when the window moves; changing
		/// HorizontalOffset and then restoring it makes the popup recompute its position.
		/// </summary>
		private void OnSuggestionsContainerWindowLocationChanged(object sender, EventArgs e)
		{
			double horizontalOffset = _suggestionsContainer.HorizontalOffset;
			_suggestionsContainer.HorizontalOffset = horizontalOffset + 1;
			_suggestionsContainer.HorizontalOffset = horizontalOffset;
		}

		/// <summary>
		/// Follows window moves only while the popup is open; the Closed handler removes this
		/// subscription.
		/// </summary>
		private void OnSuggestionsContainerOpened(object sender, EventArgs e)
		{
			var window = Window.GetWindow(_suggestionsContainer.PlacementTarget);
			if (window != null)
				window.LocationChanged += OnSuggestionsContainerWindowLocationChanged;
		}

		/// <summary>
		/// isAll covers changes that alter the binding itself (IsReadOnly, IsReadOnlyValueAccess,
		/// ValidationRule, ValueConverter), a null property, and a presenter with no Content
		/// binding yet; these rebuild the binding and reselect the template. Changes to Value,
		/// ValueType, Context or the template properties only reselect. Other properties, such as
		/// IsReadOnlyValue or the suggestion properties, affect neither step here.
		/// </summary>
		private void Setup(ContentPresenter valuePresenter, DependencyProperty property)
		{
			bool isAll = property == null || property == IsReadOnlyProperty || property == IsReadOnlyValueAccessProperty || property == ValidationRuleProperty || property == ValueConverterProperty || valuePresenter.GetBindingExpression(ContentPresenter.ContentProperty) == null;
			bool invokeTemplateSetup = isAll || property == ValueProperty || property == ValueTypeProperty || property == ContextProperty
				|| property == ViewerTemplateProperty || property == EditorTemplateProperty || property == AssigningEditorTemplateProperty;

			if (isAll)
			{
				// The binding is two-way unless IsReadOnlyValueAccess is set, in which case edits
				// to the presenter's Content do not flow back to Value.
				Binding binding = new Binding("Value")
					{
						Source = this,
						Mode = IsReadOnlyValueAccess ? BindingMode.OneWay : BindingMode.TwoWay
					};

				IValueConverter converter = ValueConverter;

				if (converter != null)
				{
					binding.Converter = converter;
					// Converter.ConvertBack and DisplayValue rely on this parameter being the
					// control.
					binding.ConverterParameter = this;
				}

				ValidationRule validationRule = ValidationRule;

				if (validationRule != null)
					binding.ValidationRules.Add(validationRule);

				// Setting the new binding replaces the previous one, along with its converter and
				// rules, so the current flags decide everything from scratch.
				valuePresenter.SetBinding(ContentPresenter.ContentProperty, binding);
			}

			if (invokeTemplateSetup)
			{
				// Uses the Context just written by the public Setup.
				valuePresenter.ContentTemplate = SelectValueTemplate(Context);
			}
		}

		/// <summary>
		/// Turns on the option TryStringTemplateIfTypeIsConvertibleFromString for the
		/// assigning-editor selector only.
		/// </summary>
		private static void InitDefaultContextualTemplates()
		{
			ContextualDataTemplateSelector.Instances[AssigningEditorContext, true].TryStringTemplateIfTypeIsConvertibleFromString = true;
		}

		/// <summary>
		/// Construction counts as the first open scope; later scopes reuse this object through
		/// Suppress, and each scope's Dispose lowers the count by one.
		/// </summary>
		private sealed class DeferSetupHelper : IDisposable
		{
			private ValueControl _owner;

			public DeferSetupHelper(ValueControl owner)
			{
				this._owner = owner;
				owner._skipSetupCount++;
			}

			#region IDisposable Members

			public void Dispose()
			{
				_owner._skipSetupCount--;
			}

			public void Suppress()
			{
				_owner._skipSetupCount++;
			}

			#endregion
		}
	}
}
