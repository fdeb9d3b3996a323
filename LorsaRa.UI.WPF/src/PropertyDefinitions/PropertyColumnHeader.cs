/*
 * A column header for a single IProperty. It resolves the property's display name, condition,
 * quality, mask and resources from metadata for the given owner type and context. Setup does this
 * resolution and reruns when Property or Context changes. It only acts once the control is
 * initialized, and the Loaded handler covers values that were set before that. A weak
 * PropertyChanged listener on the resolved condition keeps ConditionIsAlwaysSatified current
 * without the condition holding the header alive.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
  public class PropertyColumnHeader : Control, IWeakEventListener
  {
    #region Construction and Destruction
    static PropertyColumnHeader()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyColumnHeader),
        new FrameworkPropertyMetadata(typeof(PropertyColumnHeader)));
    }

    public PropertyColumnHeader()
    {
      // The header is kept out of keyboard tab navigation.
      IsTabStop = false;
      // Setup skips work before initialization, so Loaded triggers the first real resolution.
      Loaded += OnLoaded;
    }

    public PropertyColumnHeader(IProperty property, string? propertyContext = null)
      : this()
    {
      Property = property;
      Context = propertyContext;
    }
    #endregion

    #region Dependency Properties

    /// <summary>
    /// This is registered under the name PropertyContext while the CLR wrapper is Context; a change
    /// reruns Setup.
    /// </summary>
    public static readonly DependencyProperty ContextProperty = DependencyProperty
      .Register("PropertyContext",
      typeof(string),
      typeof(PropertyColumnHeader),
      new PropertyMetadata(OnPropertyContextChanged));

    public static readonly DependencyProperty PropertyProperty = DependencyProperty
      .Register("Property",
      typeof(IProperty),
      typeof(PropertyColumnHeader),
      new PropertyMetadata(OnPropertyChanged));

    public static readonly DependencyProperty ShowPropertyConditionEditorProperty = DependencyProperty
      .Register("ShowPropertyConditionEditor",
      typeof(bool),
      typeof(PropertyColumnHeader),
      new PropertyMetadata(true));

    private static readonly DependencyPropertyKey PropertyNamePropertyKey = DependencyProperty
      .RegisterReadOnly("PropertyName",
      typeof(string),
      typeof(PropertyColumnHeader),
      new PropertyMetadata());

    /// <summary>
    /// The change callback moves the weak listener from the old condition to the new one.
    /// </summary>
    private static readonly DependencyPropertyKey PropertyConditionPropertyKey = DependencyProperty
      .RegisterReadOnly("PropertyCondition",
      typeof(ICondition<object>),
      typeof(PropertyColumnHeader),
      new PropertyMetadata(OnPropertyConditionChanged));

    private static readonly DependencyPropertyKey PropertyQualityPropertyKey = DependencyProperty
      .RegisterReadOnly("PropertyQuality",
      typeof(IQuality),
      typeof(PropertyColumnHeader),
      new PropertyMetadata());

    /// <summary>
    /// The owner type is read only inside Setup, and changing it does not rerun Setup by itself.
    /// </summary>
    public static readonly DependencyProperty OwnerTypeProperty = DependencyProperty
      .Register("OwnerType",
      typeof(Type),
      typeof(PropertyColumnHeader),
      new PropertyMetadata(propertyChangedCallback: null));

    /// <summary>
    /// The default is true, so the header counts as unconstrained until a condition is resolved.
    /// </summary>
    public static readonly DependencyProperty ConditionIsAlwaysSatifiedProperty = DependencyProperty
      .Register("ConditionIsAlwaysSatified",
      typeof(bool),
      typeof(PropertyColumnHeader),
      new PropertyMetadata(true));

    #endregion

    #region Properties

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

    public ICondition<object> PropertyCondition
    {
      get
      {
        return (ICondition<object>)GetValue(PropertyConditionPropertyKey.DependencyProperty);
      }
      private set
      {
        SetValue(PropertyConditionPropertyKey, value);
      }
    }

    public string Context
    {
      get
      {
        return (string)GetValue(ContextProperty);
      }
      set
      {
        SetValue(ContextProperty, value);
      }
    }

    public string PropertyName
    {
      get
      {
        return (string)GetValue(PropertyNamePropertyKey.DependencyProperty);
      }
      private set
      {
        SetValue(PropertyNamePropertyKey, value);
      }
    }

    public IQuality PropertyQuality
    {
      get
      {
        return (IQuality)GetValue(PropertyQualityPropertyKey.DependencyProperty);
      }
      private set
      {
        SetValue(PropertyQualityPropertyKey, value);
      }
    }

    public bool ShowPropertyConditionEditor
    {
      get
      {
        return (bool)GetValue(ShowPropertyConditionEditorProperty);
      }
      set
      {
        SetValue(ShowPropertyConditionEditorProperty, value);
      }
    }

    public Type OwnerType
    {
      get
      {
        return (Type)GetValue(OwnerTypeProperty);
      }
      set
      {
        SetValue(OwnerTypeProperty, value);
      }
    }

    public bool ConditionIsAlwaysSatified
    {
      get
      {
        return (bool)GetValue(ConditionIsAlwaysSatifiedProperty);
      }
      set
      {
        SetValue(ConditionIsAlwaysSatifiedProperty, value);
      }
    }

    #endregion

    #region IWeakEventListener Members

    /// <summary>
    /// Any property change on the current condition recomputes whether it is always satisfied; true
    /// marks the event as handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      UpdateConditionIsSatisfied();
      return true;
    }

    #endregion

    #region Private

    private void Setup()
    {
      // Dependency property callbacks can fire during construction or XAML loading, before
      // IsInitialized is set.
      if (!IsInitialized)
        return;

      IProperty property = Property;
      ICondition<object>? condition = null;
      string? name = null;
      IQuality? quality = null;

      // With no property, condition, name and quality all stay null and are written back, which
      // clears the header.
      if (!TypeHelper.IsNull(property))
      {
        string context = Context;
        Type ownerType = OwnerType;
        MetadataCollection metadata = property.Metadata;

        condition = LorsaRa.Common.Metadata<object>.Condition.GetValueForType(metadata, ownerType, context);
        name = LorsaRa.Common.Metadata.Name.GetValueForType(metadata, ownerType, context)?.ToString();
        quality = LorsaRa.Common.Metadata.Quality.GetValueForType(metadata, ownerType, context);

        // Only double qualities get a unit suffix. The display quality comes first from metadata,
        // then from the application's context map, and finally falls back to the quality itself.
        // For example, the name "Length" with a formatted shortcut "m" becomes "Length [m]".
        if (quality is Quality<double>)
        {
          IQuality? displayQuality = LorsaRa.Common.Metadata.DisplayQuality.GetValueForType(metadata, ownerType, context);
          if (displayQuality == null)
            AppInitialization.Instance.ContextToDisplayQuality.TryGetValue((quality as Quality<double>)!.Context, out displayQuality);
          if (displayQuality == null)
            displayQuality = quality;

          name = string.Format("{0} [{1}]", name, LorsaRa.Common.Qualities.Helper.FormatQualityShortcut(displayQuality.Shortcut));
        }

        string? mask = LorsaRa.Common.Metadata.Mask.GetValueForType(metadata, ownerType, context);
        // The mask is attached to this header so templates can read it; a null mask is passed
        // through as well.
        MaskedTextBoxHelper.SetMask(this, mask);

        ResourceDictionary? resources = LorsaRa.Common.WPF.Metadata.Resources.GetValueForType(metadata, ownerType, context);
        if (resources != null)
        {
          // Entries are copied key by key, overwriting keys of the same name; keys already in the
          // header's own dictionary that metadata no longer supplies stay in place.
          foreach (object key in resources.Keys)
          {
            Resources[key] = resources[key];
          }
        }
      }

      // Setting PropertyCondition triggers the listener rewiring before the satisfaction flag is
      // recomputed below.
      PropertyCondition = condition;
      PropertyName = name;
      PropertyQuality = quality;
      UpdateConditionIsSatisfied();
    }

    private void UpdateConditionIsSatisfied()
    {
      // No condition means nothing restricts the column, which is treated as always satisfied.
      if (PropertyCondition == null)
      {
        ConditionIsAlwaysSatified = true;
        return;
      }
      ConditionIsAlwaysSatified = PropertyCondition.IsAlwaysSatisfied();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing makes Loaded run Setup only once; later updates come from the change
      // callbacks.
      Loaded -= OnLoaded;
      Setup();
    }

    #endregion

    #region Dependency property changed methods

    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as PropertyColumnHeader)!.Setup();
    }

    private static void OnPropertyContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as PropertyColumnHeader)!.Setup();
    }

    private static void OnPropertyConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PropertyColumnHeader? header = d as PropertyColumnHeader;
      // The weak event manager keeps the condition from strongly referencing the header. An empty
      // property name subscribes to changes of every property, and removing the listener from the
      // old value stops stale notifications.
      if (e.OldValue is INotifyPropertyChanged)
        PropertyChangedEventManager.RemoveListener(e.OldValue as INotifyPropertyChanged, header, string.Empty);
      if (e.NewValue is INotifyPropertyChanged)
        PropertyChangedEventManager.AddListener(e.NewValue as INotifyPropertyChanged, header, string.Empty);
    }

    #endregion
  }
}
