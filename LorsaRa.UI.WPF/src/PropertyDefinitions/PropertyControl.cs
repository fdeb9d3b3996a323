/*
 * An editor control that shows and edits the value of one IProperty on one Item. Setup waits until
 * both Item and Property have been set, as tracked by _itemSet and _propertySet in SkipSetup.
 * SetupFrom then reads the metadata to configure value type, read-only state, validation, number
 * format, templates and suggestions. It binds ValueProperty either to a path under Item or, when
 * the property has no usable path, to ItemPropertyValue, which goes through the property's
 * indexer. In the latter case a weak PropertyChanged listener on the item makes ReceiveWeakEvent
 * refresh the binding. Static factories supply default viewer and editor templates for double and
 * int values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Factories;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.WPF.Converters;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
  public class PropertyControl : ValueControl, IWeakEventListener
  {
    #region Attached Properties

    /// <summary>
    /// This getter reads the inherited attached flag, which defaults to true. While it is true,
    /// every Item change reruns setup, even when an Item was already set.
    /// </summary>
    public static bool SetupAfterItemChange(DependencyObject control)
    {
      return (bool)control.GetValue(SetupAfterItemChangeProperty);
    }

    public static void SetSetupAfterItemChange(DependencyObject control, bool value)
    {
      control.SetValue(SetupAfterItemChangeProperty, value);
    }

    #endregion
    #region Properties

    /// <summary>
    /// Item property.
    /// </summary>
    public static readonly DependencyProperty ItemProperty = DependencyProperty
        .Register("Item",
        typeof(object),
        typeof(PropertyControl),
        new UIPropertyMetadata(OnItemChanged));

    public object Item
    {
      get
      {
        return GetValue(ItemProperty);
      }

      set
      {
        SetValue(ItemProperty, value);
      }
    }

    /// <summary>
    /// Property property.
    /// </summary>
    public static readonly DependencyProperty PropertyProperty = DependencyProperty
        .Register("Property",
        typeof(IProperty),
        typeof(PropertyControl),
        new UIPropertyMetadata(OnPropertyChanged));

    public IProperty Property
    {
      get
      {
        return (IProperty)GetValue(PropertyProperty);
      }

      set
      {
        SetValue(PropertyProperty, value);
      }
    }

    public static readonly DependencyProperty PropertyToolTipTemplateProperty = 
      DependencyProperty.Register("PropertyToolTipTemplate",
      typeof(DataTemplate), 
      typeof(PropertyControl));

    /// <summary>
    /// The flag inherits down the element tree, so setting it on an ancestor applies to every
    /// PropertyControl below that ancestor.
    /// </summary>
    public static readonly DependencyProperty SetupAfterItemChangeProperty = DependencyProperty
       .RegisterAttached("SetupAfterItemChange", 
       typeof(bool), 
       typeof(DependencyObject),
       new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

    public DataTemplate? PropertyToolTipTemplate
    {
      get
      {
        return (DataTemplate?)(GetValue(PropertyToolTipTemplateProperty));
      }
      set
      {
        SetValue(PropertyToolTipTemplateProperty, value);
      }
    }

    /// <summary>
    /// The tooltip presenter is created lazily on first hover and reused afterwards.
    /// </summary>
    ContentPresenter? _propertyToolTipPresenter;
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      // Assigning the tooltip on each hover restores it after SetupFrom has set ToolTip to null
      // for an invalid item.
      ToolTip = PropertyToolTipPresenter;
    }

    private ContentPresenter PropertyToolTipPresenter
    {
      get
      {
        if (_propertyToolTipPresenter == null)
        {
          _propertyToolTipPresenter = new();

          // Both bindings use this control as their source, so the tooltip follows later changes
          // of Property and PropertyToolTipTemplate.
          _propertyToolTipPresenter.SetBinding(ContentPresenter.ContentProperty,
            new Binding(nameof(Property)) { Source = this });
          _propertyToolTipPresenter.SetBinding(ContentPresenter.ContentTemplateProperty,
            new Binding(nameof(PropertyToolTipTemplate)) { Source = this });
        }
        return _propertyToolTipPresenter;
      }
    }

    #endregion
    #region IWeakEventListener Members
    public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      // Events raised on threads marked as background, such as thread-pool threads, are
      // acknowledged without touching the binding. The binding belongs to this control's thread.
      if (Thread.CurrentThread.IsBackground)
        return true;

      // The property decides whether the change affects its value; UpdateTarget then re-reads the
      // source into Value.
      if (Property is not null && Property.ShouldUpdateItemPropertyValue(e))
      {
        BindingExpression be = BindingOperations.GetBindingExpression(this, ValueProperty);
        be?.UpdateTarget();
      }
      return true;
    }

    #endregion
    #region Properties

    public object? SubPropertyParentValue
    {
      get
      {
        return LorsaRa.Common.PropertyDefinitions.Helper.GetSubPropertyParentValue(Item, Property);
      }
    }

    /// <summary>
    /// The getter returns null when Item or Property is missing. Otherwise it applies the metadata
    /// value converter, if there is one, to the raw indexer value.
    /// </summary>
    public object? ItemPropertyValue
    {
      get
      {
        object? item = Item;
        if (item == null)
          return null;

        IProperty? p = Property;
        if (p == null)
          return null;

        var converter = LorsaRa.Common.WPF.Metadata.ValueConverter.GetValue(p.Metadata, Item);
        if (converter != null)
          return converter.Convert(p[item], typeof(object), null, CultureInfo.CurrentCulture);
        else
          return p[item];

      }

      // The setter applies ConvertBack from the same converter before writing through the property
      // indexer.
      set
      {
        object? item = Item;
        IProperty? p = Property;

        var converter = LorsaRa.Common.WPF.Metadata.ValueConverter.GetValue(p.Metadata, Item);
        if (converter != null)
          p[item] = converter.ConvertBack(value, typeof(object), null, CultureInfo.CurrentCulture);
        else
          p[item] = value;

      }
    }

    /// <summary>
    /// Setup stays suppressed until both Item and Property have been assigned at least once.
    /// </summary>
    protected override bool SkipSetup { get { return base.SkipSetup || !_itemSet || !_propertySet; } }

    #endregion
    #region Bindings

    /// <summary>
    /// This binds to the Item of the nearest PropertyControl ancestor. For example, the path "Name"
    /// gives "Item.Name", and a null or empty path gives "Item" itself.
    /// </summary>
    public static Binding CreateOtherItemPropertyBinding(string? path = null, IValueConverter? converter = null)
    {
      return new Binding(string.IsNullOrEmpty(path) ? "Item" : "Item." + path)
      {
        Mode = BindingMode.OneWay,
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(PropertyControl), 1),
        Converter = converter,
      };
    }

    /// <summary>
    /// This binds to the target element itself. The converter then walks up to the enclosing
    /// PropertiesControl and reads the given path from its value, but only when that value is
    /// DynamicProperties; otherwise it yields null.
    /// </summary>
    public static Binding CreateOtherItemPropertyBinding2(string path, IValueConverter? converter = null)
    {
      return new Binding
      {
        Mode = BindingMode.OneWay,
        RelativeSource = new RelativeSource(RelativeSourceMode.Self),
        Converter = new DelegateConverter((object v) =>
        {
          UIElement? element = v as UIElement;
          if (element == null)
            return null;

          PropertiesControl? propertiesControl = LorsaRa.UI.WPF.Helper.FindParent<PropertiesControl>(element);
          if (propertiesControl == null)
            return null;

          if (propertiesControl.Value is DynamicProperties && !string.IsNullOrEmpty(path))
            return (propertiesControl.Value as DynamicProperties)![path];

          return null;
        }, null),
      };
    }

    #endregion
    #region Setup

    protected void SetupFromProperty()
    {
      SetupFrom(Item, Property);
    }

    protected virtual void SetupFrom(object item, IProperty property)
    {
      // DeferSetup batches the property changes below, and Setup runs once after the using block
      // has ended.
      using (DeferSetup())
      {
        // An item that is missing or not valid for the property resets the control to a read-only
        // state with no templates and no validation.
        if (item == null || property==null || !property.IsValidOwner(item))
        {
          ValueType = null;
          IsReadOnlyValueAccess = true;
          IsReadOnlyValue = true;
          ClearValue(NumberFormatProperty);
          ViewerTemplate = null;
          EditorTemplate = null;
          AssigningEditorTemplate = null;
          ToolTip = null;
          ValidationRule = null;
        }
        else
        {
          MetadataCollection metadata = property.Metadata;
          object? owner = SubPropertyParentValue;
          string? context = LorsaRa.UI.WPF.UserSettings.Helper.GetAbsoluteControlPath(this);

          // A value type of object carries no type information, so it is treated as unknown
          // (null).
          Type? valueType = LorsaRa.Common.PropertyDefinitions.Helper.ValueTypeSafe(property, item, null);
          if (valueType == typeof(object))
            valueType = null;
          ValueType = valueType;

          bool isValueReadOnly;
          Binding valueBinding;
          // A path ending with a dot cannot be rebased. Otherwise the binding is rebased, for
          // example "Address.City" becomes "Item.Address.City" with this control as source. That
          // binding follows Item on its own, so no re-setup is needed after an item change.
          if (property.Path != null && !property.Path.EndsWith("."))
          {
            valueBinding = LorsaRa.Common.WPF.Helper.ToValueBinding(property, item, context, out isValueReadOnly);
            //rebase the value binding on this control
            if (valueBinding.Path != null)
            {
              valueBinding.Path.Path = "Item." + valueBinding.Path.Path;
              valueBinding.Source = this;
            }
            _needsSetupAfterItemChange = false;
          }
          else
          {
            //special case (for Widgets only)
            isValueReadOnly = LorsaRa.Common.PropertyDefinitions.Helper.IsReadOnlyValueAccessSafe(property, item, context, true, true);
            // A path binding to ItemPropertyValue does not notice when Item changes, so setup must
            // rerun after every item change, and item changes must be forwarded through
            // ReceiveWeakEvent.
            valueBinding = new Binding
            {
              Source = this,
              Path = new PropertyPath(nameof(ItemPropertyValue)),
              Mode = isValueReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
            };
            _needsSetupAfterItemChange = true;

            if (item is  INotifyPropertyChanged ) {
              // Removing before adding avoids a second registration when setup repeats for the
              // same item.
              PropertyChangedEventManager.RemoveListener(item as INotifyPropertyChanged, this, "");
              PropertyChangedEventManager.AddListener(item as INotifyPropertyChanged, this, "");
            }

          }

          ValidationRule validator;
          // A metadata ValueValidator takes precedence and is wrapped as a rule; only without one
          // is a WPF ValidationRule taken from metadata.
          var valueValidator = LorsaRa.Common.Metadata.ValueValidator.GetValue(metadata, owner, context);
          if (valueValidator != null)
            validator = new ValidatorValidationRule(valueValidator);
          else
            validator = LorsaRa.Common.WPF.Metadata.ValidationRule.GetValue(metadata, owner, context);
          if (validator != null)
            valueBinding.ValidationRules.Add(validator);
          ValidationRule = validator;

          IsReadOnlyValueAccess = isValueReadOnly;
          IsReadOnlyValue = LorsaRa.Common.Metadata.IsReadOnlyValue.GetValue(metadata, owner, context);

          bool? isReadOnly = LorsaRa.Common.Metadata.IsReadOnly.GetValue(metadata, owner, context);
          // Metadata can only make a control read-only; a control that is already read-only stays
          // read-only whatever the metadata says.
          if (!IsReadOnly && isReadOnly != null)
            IsReadOnly = (bool)isReadOnly;

          // The number format is looked up without a context, unlike the lookups around it.
          string? numberFormat = LorsaRa.Common.Metadata.NumberFormat.GetValue(metadata, owner);
          if (numberFormat != null)
            SetNumberFormat(this, numberFormat);
          else
            ClearValue(NumberFormatProperty);

          ViewerTemplate = LorsaRa.Common.WPF.Metadata.ViewerTemplate.GetValue(metadata, owner, context);
          EditorTemplate = LorsaRa.Common.WPF.Metadata.EditorTemplate.GetValue(metadata, owner, context);
          AssigningEditorTemplate = LorsaRa.Common.WPF.Metadata.AssigningEditorTemplate.GetValue(metadata, owner, context);

          SetupSuggestionsContent(property, metadata, item, valueType, context);

          // The number defaults run after the metadata templates, so they only fill templates that
          // metadata left null.
          SetupTemplatesForNumberProperty(property, metadata, owner, valueType, context);
          // The binding is set only after the validation rule has been added to it.
          SetBinding(ValueProperty, valueBinding);
          SetValue(TextBoxWithDefaultValue.DefaultTextProperty, LorsaRa.Common.Metadata.Name.GetValue(metadata, owner, context));
          ResourceDictionary? r = LorsaRa.Common.WPF.Metadata.Resources.GetValue(metadata, context: context);
          if (r != null)
          {
            // The scope is set to this control before its resources are filled from metadata.
            ContextualDataTemplateSelector.SetScope(this, this);

            foreach (object key in r.Keys)
            {
              Resources[key] = r[key];
            }
          }
        }
      }

      Setup();
    }

    private void SetupSuggestionsContent(IProperty property, MetadataCollection metadata, object owner, Type valueType, string context)
    {
      // When suggestions are disabled, SuggestionsContent and its template are left untouched.
      // When there is no factory, the content is cleared, and the template is replaced only when
      // metadata supplies one.
      if (Metadata.EnableSuggestions.GetValue(property.Metadata, owner, context))
      {
        IPropertyValueSuggestionsServiceFactory? suggestionsServiceFactory = LorsaRa.Common.Metadata.SuggestionsServiceFactory.GetValue(property.Metadata, owner, context);
        if (suggestionsServiceFactory != null)
        {
          int suggestionsLimit = LorsaRa.Common.Metadata.SuggestionsLimit.GetValue(property.Metadata, owner, context);
          SuggestionsContent = suggestionsServiceFactory.Create(property, owner, suggestionsLimit);
          var dt = LorsaRa.Common.WPF.Metadata.SuggestionsTemplate.GetValue(property.Metadata, owner, context);
          if (dt != null)
            SuggestionsContentTemplate = dt;
        }
        else
        {
          SuggestionsContent = null;
        }
      }
    }

    #region Factories for DataTemplates

    /// <summary>
    /// This table is a process-wide lookup of default editor factories keyed by exact value type;
    /// entries can be replaced or added at run time.
    /// </summary>
    public static Dictionary<Type, Func<DataTemplateInput, DataTemplate>> PropertyEditorTemplateFactories { get; private set; }

    static PropertyControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyControl),
        new FrameworkPropertyMetadata(typeof(PropertyControl)));

      PropertyEditorTemplateFactories = 
        new Dictionary<Type, Func<DataTemplateInput, DataTemplate>>();

      // Double editors get an up-down editor created with its flag set to true.
      PropertyEditorTemplateFactories[typeof(double)] =  (DataTemplateInput t) => Helper.CreateUpDownDoubleEditorTemplate(t, true);

      PropertyEditorTemplateFactories[typeof(int)] =  Helper.CreateUpDownIntEditorTemplate;

      CreateDoublePropertyViewerTemplate =  Helper.CreateDoubleViewerTemplate ;
      CreateIntPropertyViewerTemplate =  Helper.CreateDoubleViewerTemplate;

    }
    public static Func<DataTemplateInput, DataTemplate>  CreateDoublePropertyViewerTemplate { get; set; }
    public static Func<DataTemplateInput, DataTemplate>  CreateIntPropertyViewerTemplate { get; set; }

    #endregion
    private void SetupTemplatesForNumberProperty(IProperty property, MetadataCollection metadata, object owner, Type valueType, string context)
    {
      // ShowQuality is read from this control; it is passed on for doubles, while int viewers
      // always get false.
      bool showQuality = (bool)GetValue(QualifiedValueEditor.ShowQualityProperty);

      if (valueType == typeof(double))
      {
        if (ViewerTemplate == null
          && CreateDoublePropertyViewerTemplate != null)
          ViewerTemplate = 
            CreateDoublePropertyViewerTemplate(new DataTemplateInput(property, owner, context, showQuality, false));
      }
      else if (valueType == typeof(int))
      {
        if (ViewerTemplate == null
          && CreateIntPropertyViewerTemplate != null)
          ViewerTemplate = CreateIntPropertyViewerTemplate(new DataTemplateInput(property, owner, context, false, false));
      }

      // A default editor is chosen only when no assigning editor came from metadata, the type is
      // known and the value access is writable. The metadata allocator wins over the table. The
      // table matches the exact type, so typeof(int?) does not find the typeof(int) entry.
      if (AssigningEditorTemplate == null
       && valueType != null
       && IsReadOnlyValueAccess == false
        )
      {
        Func<DataTemplateInput, DataTemplate> editorFactory = null;
        editorFactory = 
          Metadata.EditorTemplateAllocator.GetValue(property.Metadata, owner, context);
        if (editorFactory == null)
          PropertyEditorTemplateFactories.TryGetValue(valueType, out editorFactory);

        if (editorFactory != null)
          AssigningEditorTemplate = editorFactory(new DataTemplateInput(property, owner, context, showQuality, false));
      }
    }
    #endregion
    #region Dependency property changed methods

    /// <summary>
    /// These flags are only ever set to true, so after the first assignment of each value every
    /// later change counts.
    /// </summary>
    private bool _itemSet = false;
    private bool _propertySet = false;
    private bool _needsSetupAfterItemChange = false;

    private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PropertyControl? pc = d as PropertyControl;
      pc._itemSet = true;
      // The old item's listener is removed in every case; a new one is added only if SetupFrom
      // takes the non-path branch.
      if(e.OldValue is INotifyPropertyChanged) {
        PropertyChangedEventManager.RemoveListener(e.OldValue as INotifyPropertyChanged, pc, "");
      }
      if (pc._propertySet)
      {
        // The first item, a non-path binding or the inherited flag forces setup. For example, with
        // the flag false and a rebased path binding, replacing one item with another skips setup
        // and the binding follows the new Item.
        if (e.OldValue == null
          || pc._needsSetupAfterItemChange
          || SetupAfterItemChange(pc))
        {
          pc.SetupFromProperty();
        }
      }
    }

    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PropertyControl pc = d as PropertyControl;
      pc._propertySet = true;
      // A property change always reruns setup once an item is present.
      if (pc._itemSet)
      {
        pc.SetupFromProperty();
      }
    }
    #endregion
  }
}
