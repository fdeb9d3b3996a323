/*
 * Sets up, once at startup, the WPF data templates, text converters and value validators that the
 * property editors use to show and edit model values. InitTemplates writes to two kinds of
 * registry. The first is the application resource dictionary, where a template is added for a data
 * type and a context (viewer, editor or assigning editor). The second is the set of metadata
 * tables in WPF.Metadata, UI.PropertyDefinitions.Metadata, UI.Reports.Metadata and
 * Common.Metadata, where a template, converter or validator is tied to one property. Many
 * templates are built once into locals and then shared by several properties, so each must be
 * built before the lines that register it. The method reads Application.Current and named
 * component resources, so it can only run once the application object and those resources exist.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Common.WPF.Converters;
using LorsaRa.Products;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.Conditions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Application = System.Windows.Application;

namespace AlvoNor.Core.WPF
{
  using Common = LorsaRa.Common;
  using Products = AlvoNor.Products;
  using Core = AlvoNor.Core;
  using CoreWPF = AlvoNor.Core.WPF;
  using Math = LorsaRa.Math;
  using Modelling = LorsaRa.Modelling;
  using UI = LorsaRa.UI.WPF;
  using WPF = LorsaRa.Common.WPF;
  using Physics = LorsaRa.Physics;
  using PhysicsWPF = LorsaRa.Physics.WPF;

  public static partial class WPFHelper
  {
#region Methods

#region Initialization

    /// <summary>
    /// Takes no arguments and returns nothing. All of its results are side effects on
    /// Application.Current.Resources, the static metadata tables, the appearance template selector
    /// and the _mbeInputPowerTemplate field. The local t is reused for many templates. Assigning a
    /// new template to t never changes a template that was already stored, because only the
    /// reference to the old object was handed over.
    /// </summary>
    public static void InitTemplates()
    {
      // Compares two products by the current value of their Type property, read through
      // CurrentOrDefault and ordered with CompareTo. It is built once and shared as the item
      // comparer of the roof combo box and the damper actuator combo box further down.
      IComparer<Product> productComparer = Common.ComparisonHelper.ToComparer<Product>((a, b) => a.Type.CurrentOrDefault().CompareTo(b.Type.CurrentOrDefault()));
      // Every resources.Add and AddTemplate call below writes into this application-wide
      // dictionary, so the templates can be found from any element in the application.
      ResourceDictionary resources = Application.Current.Resources;
      // Shows a TextCondition in a TextConditionEditor. The editor's Condition property is bound
      // to the data item itself through the empty path.
      DataTemplate textConditionTemplate = UI.Helper.CreateTemplate<TextCondition, TextConditionEditor>(TextConditionEditor.ConditionProperty, "");
      // Puts the editor into its simple UI mode. The next line sets IsTabStop to false, which
      // keeps the editor control itself out of the tab order.
      textConditionTemplate.VisualTree.SetValue(TextConditionEditor.SimpleUIProperty, true);
      textConditionTemplate.VisualTree.SetValue(Control.IsTabStopProperty, false);
      // The same template instance is registered twice: once with no context argument, and once
      // under the editor context for TextCondition. Both lookups therefore give the same
      // presentation.
      resources.Add(textConditionTemplate);
      resources.Add(textConditionTemplate, UI.ValueControl.EditorContext, typeof(TextCondition));

      // Condition wrapper types are shown through a ContentPresenter whose Content is bound to
      // their inner "Condition". WPF then picks a template for the inner condition's own type. For
      // example, a wrapper holding a TextCondition reaches the TextCondition template above. Three
      // wrapper types are handled this way.
      resources.AddTemplate<ConditionWithCondition<object, IMultiCulture<string>>, ContentPresenter>(ContentPresenter.ContentProperty, "Condition");
      resources.AddTemplate<ConditionWithCondition<Product, IMultiCulture<string>>, ContentPresenter>(ContentPresenter.ContentProperty, "Condition");      
      resources.AddTemplate<MultiCultureValueCondition<string>, ContentPresenter>(ContentPresenter.ContentProperty, "Condition");      
      
      // Adds the library's default templates for numbers, multi-culture strings, plain strings and
      // check-box booleans. Custom registrations for the same kinds of value are added after this
      // point.
      UI.ValueControl.AddDefaultNumbersTemplate(resources);
      UI.ValueControl.AddDefaultMultiCultureStringTemplate(resources);
      UI.ValueControl.AddDefaultStringTemplate(resources);
      UI.ValueControl.AddCheckBoxBoolTemplate(resources);

      // A unit's humidity data is shown with UnitHxDiagramTemplate. The humidity properties of the
      // report items at the end of the method use HxDiagramTemplate instead.
      WPF.Metadata.ViewerTemplate[Core.Project.UnitData.HumidityDataProperty.Metadata] = UnitHxDiagramTemplate;

      // This style collapses whatever element it is applied to. In this method it is used only to
      // hide the clear button of the flange configuration button.
      Style btnStyle = new Style
      {
        Setters = 
        {
          new Setter{Property = UIElement.VisibilityProperty, Value = Visibility.Collapsed}
        }
      };

      // Builds a FactoryDetailWindowButton whose Result is bound to the Item of the nearest
      // PropertyControl ancestor (AncestorLevel 1). The button therefore works on the object that
      // the enclosing property control is showing.
      DataTemplate flangeConfigurationEditorTemplate = UI.Helper.CreateTemplate<UI.FactoryDetailWindowButton>(UI.FactoryDetailWindowButton.ResultProperty, new Binding("Item") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UI.PropertyDefinitions.PropertyControl), 1) });     
      // The set button takes the "DetailWindowSetButtonStyle" style from the AlvoNorInitialization
      // component resources. The clear button gets btnStyle, so it is collapsed and no clear
      // action appears.
      flangeConfigurationEditorTemplate.VisualTree.SetValue(LorsaRa.UI.WPF.DetailWindowButton.SetButtonStyleProperty, UI.Helper.FindStyle(typeof(AlvoNorInitialization), "DetailWindowSetButtonStyle"));
      flangeConfigurationEditorTemplate.VisualTree.SetValue(LorsaRa.UI.WPF.DetailWindowButton.ClearButtonStyleProperty, btnStyle);
      // One FlangeConfigurationFactory object is passed to SetValue, so every button created from
      // this template holds a reference to that same factory instance.
      flangeConfigurationEditorTemplate.VisualTree.SetValue(LorsaRa.UI.WPF.FactoryDetailWindowButton.FactoryProperty, new FlangeConfigurationFactory());      
      // The button's DataContext follows its own Result, so bindings inside the button resolve
      // against the current result. The template is kept in a local and registered further down
      // for several TypeOfFlangeConfiguration types.
      flangeConfigurationEditorTemplate.VisualTree.SetBinding(FrameworkElement.DataContextProperty, new Binding("Result") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) });

      DataTemplate controlCBHideIfNoItemTemplate = UI.Helper.CreateTemplate<ComboBox>();
      // Hidden, unlike Collapsed, still reserves the combo box's layout space. The
      // RequestedOutputTemperatureEmpty property therefore shows nothing, but its row keeps its
      // size.
      controlCBHideIfNoItemTemplate.VisualTree.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
      WPF.Metadata.ViewerTemplate[Core.Project.Branch.RequestedOutputTemperatureEmptyProperty.Metadata] = controlCBHideIfNoItemTemplate;

      // Memo editor built on a TextBoxWithDefaultValue. A gray DefaultForeground and left-aligned
      // text are set on the lines that follow.
      DataTemplate t = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(UI.TextBoxWithDefaultValue)) };
      // A two-way binding to "Current" with UpdateSourceTrigger.PropertyChanged pushes every
      // keystroke to the source instead of waiting for the box to lose focus.
      t.VisualTree.SetBinding(UI.TextBoxWithDefaultValue.TextValueProperty, UI.ValueControl.SetupTwoWayBinding(null, "Current", UpdateSourceTrigger.PropertyChanged));
      t.VisualTree.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
      t.VisualTree.SetValue(UI.TextBoxWithDefaultValue.DefaultForegroundProperty, System.Windows.Media.Brushes.Gray);
      // AcceptsReturn lets Enter insert a line break, so a memo can span several lines.
      t.VisualTree.SetValue(TextBoxBase.AcceptsReturnProperty, true);

      // The chained assignment stores one template instance in both the editor table and the
      // assigning editor table for the memo property.
      WPF.Metadata.EditorTemplate[LorsaRa.Products.Helper.MemoProperty.Metadata] = WPF.Metadata.AssigningEditorTemplate[LorsaRa.Products.Helper.MemoProperty.Metadata] = t;
      
      // Viewer for the actuator control mode. The converter casts the bound value to ControlMode
      // and maps Continuous and OpenClose to their localized resource texts.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding() { Converter = new WPF.Converters.DelegateConverter(value => 
        {
          switch ((LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlMode)value)
          {
            case LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlMode.Continuous: return LorsaRa.Products.Electrical.Properties.Resources.ActuatorControlModeContinuous;
            case LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlMode.OpenClose: return LorsaRa.Products.Electrical.Properties.Resources.ActuatorControlModeOpenClose;
          }
          // Any other ControlMode value falls out of the switch and is returned unchanged, so the
          // TextBlock shows its default string form.
          return value;
        }) });

      // Registered by type under the viewer context, not by property metadata, so it applies
      // wherever a ControlMode value is viewed.
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlMode));

      // Numeric assigning editor: a TextBoxWithDefaultValue bound through the library's assigning
      // editor binding.
      t = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(UI.TextBoxWithDefaultValue)) };
      var numberBinding = UI.ValueControl.CreateAssigningEditorBinding();
      // The "F0" format shows whole numbers only. For example, 12.6 is displayed as "13" and 7.2
      // as "7".
      numberBinding.StringFormat = "F0";
      t.VisualTree.SetBinding(UI.TextBoxWithDefaultValue.TextValueProperty, numberBinding);
      t.VisualTree.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Right);

      // The ten numeric CLR types all share the one right-aligned template, so an int property and
      // a decimal property get the same editor.
      Type[] numberTypes = new[] { typeof(double), typeof(float), typeof(decimal),
        typeof(int), typeof(long), typeof(short), typeof(uint), typeof(ulong), typeof(ushort), typeof(byte) };
      resources.Add(t, UI.ValueControl.AssigningEditorContext, numberTypes);

      // The EnumViewer turns each listed Construction value into its localized text through the
      // ValueToDisplayValue dictionary.
      var enumViewer = UI.Helper.CreateTemplate<UI.EnumViewer>(EnumViewer.ValueProperty, "");
      enumViewer.VisualTree.SetValue(UI.EnumViewer.ValueToDisplayValueProperty, new Dictionary<Enum, object>
      {
        {Products.Construction.Horizontal, Products.Properties.Resources.HorizontalConstruction},
        {Products.Construction.Vertical, Products.Properties.Resources.VerticalConstruction},
      });
      // The Construction combo box offers only the values found at
      // "Specification.ValidConstructions" of the item being edited, read through
      // CreateOtherItemPropertyBinding. The choices therefore follow the item's specification
      // rather than the full enum.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(Control.PaddingProperty, new Thickness(5, 2, 5, 2));
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      t.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.ValidConstructions"));
      // The combo box is registered as the assigning editor and the same enumViewer as the viewer,
      // so a chosen value reads the same in both contexts.
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(Products.Construction));
      resources.Add(enumViewer, UI.ValueControl.ViewerContext, typeof(Products.Construction));

      // Same arrangement for ConstructionDesign. Display texts come from the dictionary, and the
      // allowed items come from "Specification.ValidConstructionDesigns".
      enumViewer = UI.Helper.CreateTemplate<UI.EnumViewer>(EnumViewer.ValueProperty, "");
      enumViewer.VisualTree.SetValue(UI.EnumViewer.ValueToDisplayValueProperty, new Dictionary<Enum, object>
      {
        {Products.ConstructionDesign.FloorDesign, Products.Properties.Resources.ConstructionDesign_FloorDesign},
        {Products.ConstructionDesign.CeilingDesign, Products.Properties.Resources.ConstructionDesign_CeilingDesign},
      });
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(Control.PaddingProperty, new Thickness(5, 2, 5, 2));
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      t.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.ValidConstructionDesigns"));
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(Products.ConstructionDesign));
      resources.Add(enumViewer, UI.ValueControl.ViewerContext, typeof(Products.ConstructionDesign));
      
      // Report culture editor. Each culture is shown by name through
      // CultureToTranslatedNameConverter.
      enumViewer = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Converter = CultureToTranslatedNameConverter.Instance });
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      // ToArray takes a snapshot of the usable cultures, without the invariant culture, at the
      // time InitTemplates runs. Later changes to that list do not reach this combo box.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, CultureSelector.Instance.UsableCulturesWithoutInvariant.ToArray());
      // Tied only to the ReportCulture property's metadata. General CultureInfo values get a
      // separate editor further down.
      WPF.Metadata.AssigningEditorTemplate[Common.Reports.ReportSettingsData.ReportCultureProperty.Metadata] = t;

      // Wizard pages: each template puts the wizard's view model into the DataProperty of its
      // editor control. They are added with no context argument.
      t = UI.Helper.CreateTemplate<Core.Project.Wizards.NewComponentViewModel, Project.Wizards.NewProductWizard.DataEditor>(Project.Wizards.NewProductWizard.DataEditor.DataProperty);
      resources.Add(t);

      t = UI.Helper.CreateTemplate<Core.Project.Wizards.NewUnitWizard.PageTwoData, Project.Wizards.NewUnitWizard.PageTwoEditor>(Project.Wizards.NewUnitWizard.PageTwoEditor.PageTwoDataProperty);
      resources.Add(t);

      t = UI.Helper.CreateTemplate<Core.Project.Wizards.ReplaceUnitViewModel, Project.Wizards.ReplaceUnitWizard.Editor>(Project.Wizards.ReplaceUnitWizard.Editor.DataProperty);
      resources.Add(t);
      
      // Lists of groups are shown with a ListViewer whose Items property is bound to the list.
      t = UI.Helper.CreateTemplate<ListViewer>(ListViewer.ItemsProperty);
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(IList<LorsaRa.Data.Group>));

      // Company and Address are edited in a properties control. Both get the fixed user-settings
      // path "PropertiesControl".
      t = UI.Helper.CreatePropertiesControlEditorTemplate();
      t.VisualTree.SetValue(UI.UserSettings.Helper.AbsoluteControlPathProperty, "PropertiesControl");
      resources.Add(t, UI.ValueControl.EditorContext, typeof(LorsaRa.Data.Company), typeof(LorsaRa.Data.Address));
      // Company, Address, Person and StringContact all get assigning editor templates with the
      // same arguments (null, true, false). ImageAppearance, further down, uses (null, true,
      // true).
      UI.ValueControl.AddAssigningEditorTemplate<LorsaRa.Data.Company>(resources, null, true, false);
      UI.ValueControl.AddAssigningEditorTemplate<LorsaRa.Data.Address>(resources, null, true, false);

      // Person editor: a single PropertyControl whose Item is bound one-way to the person and
      // whose Property is fixed to GivenNameProperty. Only that one property is shown.
      t = UI.Helper.CreateTemplate<UI.PropertyDefinitions.PropertyControl>(UI.PropertyDefinitions.PropertyControl.ItemProperty, UI.ValueControl.SetupOneWayBinding());
      t.VisualTree.SetValue(UI.PropertyDefinitions.PropertyControl.PropertyProperty, LorsaRa.Data.Person.GivenNameProperty);
      resources.Add(t, UI.ValueControl.EditorContext, typeof(LorsaRa.Data.Person));
      UI.ValueControl.AddAssigningEditorTemplate<LorsaRa.Data.Person>(resources, null, true, false);

      // StringContact uses the same pattern with its ValueProperty. This template is created
      // without an explicit binding argument.
      t = UI.Helper.CreateTemplate<UI.PropertyDefinitions.PropertyControl>(UI.PropertyDefinitions.PropertyControl.ItemProperty);
      t.VisualTree.SetValue(UI.PropertyDefinitions.PropertyControl.PropertyProperty, LorsaRa.Data.StringContact.ValueProperty);
      resources.Add(t, UI.ValueControl.EditorContext, typeof(LorsaRa.Data.StringContact));
      UI.ValueControl.AddAssigningEditorTemplate<LorsaRa.Data.StringContact>(resources, null, true, false);

      // General CultureInfo assigning editor. Unlike the report culture editor, it lists all
      // usable cultures, including the invariant one, and names them with the display-name
      // converter. The list is again a fixed array taken at startup.
      enumViewer = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Converter = WPF.Converters.CultureToNameConverter.DisplayNameInstance });
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, CultureSelector.Instance.UsableCultures.ToArray());
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(CultureInfo));

      // A DateTime is edited with a DatePicker whose SelectedDate goes through the assigning
      // editor binding.
      t = UI.Helper.CreateTemplate<DatePicker>(DatePicker.SelectedDateProperty, UI.ValueControl.CreateAssigningEditorBinding());
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(DateTime));
      
      // 3D appearance viewer. SceneNode is bound two-way through a SceneNodeConverter that is
      // given a factory creating new Vector3 scene nodes.
      t = UI.Helper.CreateTemplate<Appearance3DNodeViewer>(Appearance3DNodeViewer.SceneNodeProperty, new Binding("SceneNode")
      { Mode = BindingMode.TwoWay, Converter = new SceneNodeConverter<Math.LinearAlgebra.Vector3>(() => new Modelling.Scene.Nodes.SceneNode<Math.LinearAlgebra.Vector3>()) });
      // The delegate selector stores this template under a predicate. Any appearance whose Tag
      // equals "AppearanceTag_3DModel" is shown with it. The static Equals returns false for a
      // null Tag instead of throwing.
      UI.AppearanceViewer.DelegateTemplateSelector.Instance.DelegateToTemplate[appearance => Equals(appearance.Tag, "AppearanceTag_3DModel")] = t;

      // The 2D counterpart uses Vector2 scene nodes and is selected for the
      // "AppearanceTag_SchemaSymbol" tag.
      t = UI.Helper.CreateTemplate<Appearance2DNodeViewer>(Appearance2DNodeViewer.SceneNodeProperty, new Binding("SceneNode")
      { Mode = BindingMode.TwoWay, Converter = new SceneNodeConverter<Math.LinearAlgebra.Vector2>(() => new Modelling.Scene.Nodes.SceneNode<Math.LinearAlgebra.Vector2>()) });
      UI.AppearanceViewer.DelegateTemplateSelector.Instance.DelegateToTemplate[appearance => Equals(appearance.Tag, "AppearanceTag_SchemaSymbol")] = t;

      // One statement stores the image template both as the selector's ImageTemplate and in t.
      // Source is bound to Uri.Value.OriginalString. When Uri or Value is null the path cannot
      // resolve, and FallbackValue sets Source to null.
      UI.AppearanceViewer.DelegateTemplateSelector.ImageTemplate = t = UI.Helper.CreateTemplate<Image>(Image.SourceProperty, new Binding("Uri.Value.OriginalString") { FallbackValue = null });
      t.VisualTree.SetValue(Image.StretchProperty, System.Windows.Media.Stretch.Uniform);
      // With Stretch.Uniform, DownOnly shrinks large images to fit while keeping their aspect
      // ratio, but never enlarges small ones. The next lines center the image.
      t.VisualTree.SetValue(Image.StretchDirectionProperty, StretchDirection.DownOnly);
      t.VisualTree.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
      t.VisualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

      // Appearance viewer capped at a MaxHeight of 50 device-independent units. The same instance
      // serves both the viewer and the editor context for Appearance.
      t = UI.Helper.CreateTemplate<UI.AppearanceViewer>(UI.AppearanceViewer.AppearanceProperty);
      t.VisualTree.SetValue(FrameworkElement.MaxHeightProperty, 50.0);
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(LorsaRa.Data.Appearance));
      resources.Add(t, UI.ValueControl.EditorContext, typeof(LorsaRa.Data.Appearance));
      UI.ValueControl.AddAssigningEditorTemplate<LorsaRa.Data.ImageAppearance>(resources, null, true, true);

      // Sequences of connection ports are shown in a PortsRegionViewer. Noise values, on the next
      // template, get a NoiseDetailPopupButton.
      t = UI.Helper.CreateTemplate<Project.PortsRegionViewer>(Project.PortsRegionViewer.PortsProperty);
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(IEnumerable<IConnectionPort>));

      t = UI.Helper.CreateTemplate<NoiseDetailPopupButton>(NoiseDetailPopupButton.NoiseProperty);
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(Physics.Noises.Noise));

      // Item template for named URIs. Each element goes through
      // MultiCultureNamedUriToHyperlinkConverter, and the ContentPresenter shows whatever the
      // converter returns.
      var contentPresenterTemplate = UI.Helper.CreateTemplate<ContentPresenter>(ContentPresenter.ContentProperty,
        new Binding { Converter = MultiCultureNamedUriToHyperlinkConverter.Instance });

      // The URI list is vertical with a transparent background, and each element uses the
      // converter template above.
      t = UI.Helper.CreateTemplate<UI.ListViewer>(UI.ListViewer.ItemsProperty);
      t.VisualTree.SetValue(UI.ListViewer.ItemsOrientationProperty, Orientation.Vertical);
      t.VisualTree.SetValue(UI.ListViewer.ItemTemplateProperty, contentPresenterTemplate);      
      t.VisualTree.SetValue(Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(IList<IMultiCulture<Common.INamedUri>>));

      // Lists of strings use the same vertical, transparent ListViewer but set no item template,
      // so each string uses default presentation.
      t = UI.Helper.CreateTemplate<UI.ListViewer>(UI.ListViewer.ItemsProperty);
      t.VisualTree.SetValue(UI.ListViewer.ItemsOrientationProperty, Orientation.Vertical);
      t.VisualTree.SetValue(Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(IList<string>));
      
      // One converter holds the three fluid type texts, given in this order.
      EnumToTextConverter fluidTypeConverter = EnumToTextConverter.Create<Products.FluidType>(
        Core.Properties.Resources.Water, Core.Properties.Resources.WaterWithEthylGlycol, Core.Properties.Resources.WaterWithPropylenGlycol);
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      // Enum.GetValues lists every FluidType value, and each item's text comes from the converter
      // template on the following lines.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.FluidType)));
      contentPresenterTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Converter = fluidTypeConverter });
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, contentPresenterTemplate);
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.FluidTypeProperty.Metadata] = t;
      // The same converter is also registered as the property's text converter, so the text
      // produced through ToTextConverter matches the combo box items.
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.FluidTypeProperty.Metadata] = fluidTypeConverter;

      // Characteristic viewer. The Characteristic path is bound, and the State path is bound
      // two-way, so the viewer's state is written back to the CharacteristicStateData. It is
      // registered for three characteristic kinds.
      t = UI.Helper.CreateTemplate<PhysicsWPF.GraphCharacteristics.Viewer>(PhysicsWPF.GraphCharacteristics.Viewer.CharacteristicProperty, "Characteristic");
      t.VisualTree.SetBinding(PhysicsWPF.GraphCharacteristics.Viewer.StateProperty, new Binding("State") { Mode = BindingMode.TwoWay });
      resources.Add(t, UI.ValueControl.ViewerContext,
        typeof(CharacteristicStateData<Physics.Flows.Characteristics.Pressure.ICharacteristic>),
        typeof(CharacteristicStateData<Physics.Flows.Characteristics.Heating.Electric.GraphCharacteristic>),
        typeof(CharacteristicStateData<Physics.Flows.Characteristics.Recuperation.IEffectivityCharacteristic>));

      // The noise characteristic viewer binds only Characteristic and has no State binding.
      t = UI.Helper.CreateTemplate<PhysicsWPF.GraphCharacteristics.Noise.Viewer>(PhysicsWPF.GraphCharacteristics.Noise.Viewer.CharacteristicProperty, "Characteristic");
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(CharacteristicStateData<Physics.Noises.Characteristics.ICharacteristic>));
      
      // ContentList viewer: a vertical ListViewer whose elements are each shown by a ValueControl
      // bound one-way to "Item". Each element then picks its own template by type. The same
      // instance serves the viewer and the editor context.
      t = UI.Helper.CreateTemplate<ListViewer>(ListViewer.ItemsProperty);
      var valueControl = UI.Helper.CreateTemplate<UI.ValueControl>(UI.ValueControl.ValueProperty, new Binding("Item") { Mode = BindingMode.OneWay });
      t.VisualTree.SetValue(ListViewer.ItemTemplateProperty, valueControl);
      t.VisualTree.SetValue(ListViewer.ItemsOrientationProperty, Orientation.Vertical);

      resources.Add(t, UI.ValueControl.ViewerContext, typeof(Product.ContentList));
      resources.Add(t, UI.ValueControl.EditorContext, typeof(Product.ContentList));


      // Regulator text template. It is shared as the item template of the regulator combo boxes
      // and as the regulator viewer.
      var productToRegulatorTextTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = RegulatorToTextConverter.Instance });
      // Filter text template, built by CreateInfoItemTemplate from the "FiltrationClass" path and
      // FilterToTextConverter. It is shared by every filter combo box and filter viewer below.
      var productToFilterTextTemplate = CreateInfoItemTemplate("FiltrationClass", FilterToTextConverter.Instance);

      // Viewer for FiltrationClassI. A FiltrationClasses value is turned into text by
      // FilterToTextConverter.FiltrationClassText, and any other value is passed through
      // unchanged.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
      {
        Mode = BindingMode.TwoWay,
        Converter = new DelegateConverter(v => { return (v is LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses) ? FilterToTextConverter.FiltrationClassText((LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses)v) : v; })
      });
      WPF.Metadata.ViewerTemplate[LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassIProperty.Metadata] = t;
      // The same logic is registered again as a separate DelegateConverter instance for the
      // property's text conversion.
      UI.PropertyDefinitions.Metadata.ToTextConverter[LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassIProperty.Metadata] =
        new DelegateConverter(v => { return (v is LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses) ? FilterToTextConverter.FiltrationClassText((LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses)v) : v; });

      // Inlet filter combo box. UseNullItem is false, so no empty entry is offered. Items are
      // ordered by FilterComparer, and the Condition is bound to
      // "Specification.InletFilterCondition" of the item being edited.
      var productFilterTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      productFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productToFilterTextTemplate);
      productFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      productFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, new FilterComparer());
      productFilterTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.InletFilterCondition"));

      // Exhaust filter combo box. It matches the inlet one except that its Condition comes from
      // "Specification.ExhaustFilterCondition".
      var productExhaustFilterTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      productExhaustFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productToFilterTextTemplate);
      productExhaustFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      productExhaustFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, new FilterComparer());
      productExhaustFilterTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.ExhaustFilterCondition"));

      // Heater combo box. An empty entry labelled NoHeater_Text is offered, and items are ordered
      // by CompareAccessories. This one instance is assigned to the heater property of several
      // product families below.
      var productHeaterViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = HeaterToTextConverter.Instance });
      var heaterEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      heaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productHeaterViewTemplate);
      heaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoHeater_Text);
      heaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      heaterEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.HeaterCondition"));
      heaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);

      // Same settings as the heater combo box, plus a Command bound to
      // "Specification.Commands.SwapHeaterAndCooler" of the item being edited.
      var heaterEditorTemplateWithSwapButton = UI.Helper.CreateTemplate<ComboBoxWithDataSourceAndButton>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      heaterEditorTemplateWithSwapButton.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productHeaterViewTemplate);
      heaterEditorTemplateWithSwapButton.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoHeater_Text);
      heaterEditorTemplateWithSwapButton.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      heaterEditorTemplateWithSwapButton.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.HeaterCondition"));
      heaterEditorTemplateWithSwapButton.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      heaterEditorTemplateWithSwapButton.VisualTree.SetBinding(ComboBoxWithDataSourceAndButton.CommandProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.Commands.SwapHeaterAndCooler"));

      // Preheater combo box. It uses HeaterToTextConverter2 for item text and takes its Condition
      // from "Specification.PreheaterCondition".
      var preheaterViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = HeaterToTextConverter2.Instance });
      var preheaterEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      preheaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, preheaterViewTemplate);
      preheaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoHeater_Text);
      preheaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      preheaterEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.PreheaterCondition"));
      preheaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);

      // Viewer texts for the three recuperator types, registered by type under the viewer context.
      enumViewer = UI.Helper.CreateTemplate<UI.EnumViewer>(EnumViewer.ValueProperty, "");
      enumViewer.VisualTree.SetValue(UI.EnumViewer.ValueToDisplayValueProperty, new Dictionary<Enum, object>
      {
        { LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow, Products.Properties.Resources.RecuperatorTypeCounterFlow },
        { LorsaRa.Products.HVAC.Components.Recuperator.Type.CrossPlate, Products.Properties.Resources.RecuperatorTypeCrossPlate },
        { LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotational, Products.Properties.Resources.RecuperatorTypeRotational },
      });
      resources.Add(enumViewer, UI.ValueControl.ViewerContext, typeof(LorsaRa.Products.HVAC.Components.Recuperator.Type));
      // FindResource throws if the key is absent, so a missing resource stops initialization. The
      // "as" cast yields null only if the resource exists but is not a DataTemplate.
      DataTemplate revolutionControlTemplate = Application.Current.FindResource(new ComponentResourceKey(typeof(AlvoNorInitialization), "RevolutionControlTemplate")) as DataTemplate;
      resources.Add(revolutionControlTemplate, UI.ValueControl.ViewerContext, typeof(Products.Helper.RevolutionControl));

      // Revolution control combo box. Its ItemsSource is bound to the Item of the nearest
      // PropertyControl, and a converter narrows the enum to the values that item allows.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(Control.PaddingProperty, new Thickness(5, 2, 5, 2));
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new Binding("Item") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UI.PropertyDefinitions.PropertyControl), 1), Converter = new DelegateConverter(o => {
        object item = o;
        bool isMinireg = false;
        bool isDigireg = false;
        // For a UnitData, the first report item that is MiniregData or DigiregData decides the
        // choices. If there is no such item, item becomes null and the tests below fall back to o
        // itself.
        if (o is Core.Project.UnitData)
          item = (o as Core.Project.UnitData).ReportItems.FirstOrDefault(i => i is Core.Report.ProductData.MiniregData || i is Core.Report.ProductData.DigiregData);
        if (item is Core.Report.ProductData.MiniregData)
          isMinireg = true;
        else if (item is Core.Report.ProductData.DigiregData)
          isDigireg = true;
        else if (o is Product)
        {
          // A Product counts only through the regulator on its ISpecificationWithRegulator
          // specification. The null-conditional checks leave both flags false when there is no
          // regulator.
          var regulator = (o as Product).Specification is LorsaRa.Products.Regulators.ISpecificationWithRegulator isr1 ? isr1.Regulator : null;
          if (regulator?.Specification is Products.G9.MINIREG.Specification)
            isMinireg = true;
          else if (regulator?.Specification is Products.G9.DIGIREG.Specification)
            isDigireg = true;
        }
        else if (o is Core.Report.ProductData.MiniRegRegulationBasicProperties)
          isMinireg = true;
        else if (o is Core.Report.ProductData.DigiRegRegulationBasicProperties)
          isDigireg = true;
        // A Minireg gives [Rev100]. A Digireg gives [Rev100, Rev160, Rev230]. Anything else, such
        // as a plain Product without a regulator, gives every RevolutionControl value.
        return isMinireg ? new[] { Products.Helper.RevolutionControl.Rev100 } : (isDigireg ? new[] { Products.Helper.RevolutionControl.Rev100, Products.Helper.RevolutionControl.Rev160, Products.Helper.RevolutionControl.Rev230 } : Enum.GetValues(typeof(Products.Helper.RevolutionControl)));
      }) });
      // Items use the same RevolutionControlTemplate that is registered as the viewer, so the list
      // and the shown value look alike.
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, revolutionControlTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(Products.Helper.RevolutionControl));

      // Roof text template. It serves as both the combo item template and the roof viewer.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = ProductToTextConverter.RoofConverter });

      var roofViewerTemplate = t;

      var roofEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      roofEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, roofViewerTemplate);
      roofEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      roofEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoRoof_Text);
      roofEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, productComparer);
      // The roof Condition is derived from the whole "Specification" through
      // SpecificationToRoofConditionCoverter, and items are ordered by productComparer.
      roofEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification", SpecificationToRoofConditionCoverter.Instance));

      WPF.Metadata.AssigningEditorTemplate[LorsaRa.Products.HVAC.Units.Recuperator.Specification.RoofProperty.Metadata] = roofEditorTemplate;
      WPF.Metadata.ViewerTemplate[LorsaRa.Products.HVAC.Units.Recuperator.Specification.RoofProperty.Metadata] = roofViewerTemplate;

      // Regulator combo box. IsRegulatorCombobox is set, no empty entry is offered, items are
      // ordered by CompareAccessories, and the Condition is derived from "Specification" through
      // SpecificationToRegulatorConditionCoverter.
      var regulatorEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productToRegulatorTextTemplate);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.IsRegulatorComboboxProperty, true);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoRegulator_Text);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      regulatorEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification", SpecificationToRegulatorConditionCoverter.Instance));
      // Bound to the shared units Specification.RegulatorProperty metadata. Two families get their
      // own copies of this combo box further down.
      WPF.Metadata.AssigningEditorTemplate[LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty.Metadata] = regulatorEditorTemplate;
      WPF.Metadata.ViewerTemplate[LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty.Metadata] = productToRegulatorTextTemplate;

      // Heater editor with its own combo box rather than the shared heaterEditorTemplate. It has
      // the same item template, comparer and condition, but sets no NullItemName.
      var rmHeaterEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      rmHeaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productHeaterViewTemplate);
      rmHeaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      rmHeaterEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      rmHeaterEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.HeaterCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G2.RM.Specification.HeaterProperty.Metadata] = rmHeaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G2.RM.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      // This property reuses the shared inlet filter combo box.
      WPF.Metadata.AssigningEditorTemplate[Products.G2.RM.Specification.FilterProperty.Metadata] = productFilterTemplate;

      // Orientation viewer with localized Left and Right texts.
      enumViewer = UI.Helper.CreateTemplate<UI.EnumViewer>(EnumViewer.ValueProperty, "");
      enumViewer.VisualTree.SetValue(UI.EnumViewer.ValueToDisplayValueProperty, new Dictionary<Enum, object>
      {
        {Products.Orientation.Left, Products.Properties.Resources.Orientation_Left},
        {Products.Orientation.Right, Products.Properties.Resources.Orientation_Right},
      });
      resources.Add(enumViewer, UI.ValueControl.ViewerContext, typeof(Products.Orientation));

      // The combo box lists every Products.Orientation value and shows each one through the viewer
      // above.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.Orientation)));
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(System.Windows.Controls.Orientation));
      WPF.Metadata.AssigningEditorTemplate[Products.G2.RM.Specification.OrientationProperty.Metadata] = t;

      // Manipulation space positions are shown as the literal texts "H1" and "H2".
      enumViewer = UI.Helper.CreateTemplate<UI.EnumViewer>(EnumViewer.ValueProperty, "");
      enumViewer.VisualTree.SetValue(UI.EnumViewer.ValueToDisplayValueProperty, new Dictionary<Enum, object>
      {
        {Products.G2.RM.ManipulationSpacePositions.H1, "H1" },
        {Products.G2.RM.ManipulationSpacePositions.H2, "H2"},
      });
      resources.Add(enumViewer, UI.ValueControl.ViewerContext, typeof(Products.G2.RM.ManipulationSpacePositions));
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.G2.RM.ManipulationSpacePositions)));
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(Products.G2.RM.ManipulationSpacePositions));
      WPF.Metadata.AssigningEditorTemplate[Products.G2.RM.Specification.ManipulationSpacePositionProperty.Metadata] = t;

      // Pattern repeated for each unit family below: the shared heater combo box goes on
      // Data.HeaterProperty and the heater viewer on Specification.HeaterProperty. A fresh cooler
      // combo box and cooler viewer are then built, and the shared flange and filter templates are
      // registered.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompact2018.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompact2018.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      // The cooler item template is t. A separate TextBlock template with the same converter is
      // created below as the cooler viewer.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      var coolerEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      // The empty entry is labelled NoCooler_Text, items are ordered by CompareAccessories, and
      // the Condition comes from "Specification.CoolerCondition".
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoCooler_Text);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      coolerEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.CoolerCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompact2018.Specification.CoolerProperty.Metadata] = coolerEditorTemplate;
      var coolerViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompact2018.Specification.CoolerProperty.Metadata] = coolerViewTemplate;

      // The one flangeConfigurationEditorTemplate instance is registered for this family's
      // TypeOfFlangeConfiguration type.
      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.DuoventCompact2018.TypeOfFlangeConfiguration));

      // The inlet filter editor and the shared filter viewer are set on the inlet property. The
      // exhaust property gets the viewer through the chained assignment and the exhaust combo box
      // on the line after.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompact2018.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompact2018.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompact2018.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompact2018.Data.ExhaustFilterProperty.Metadata] = productExhaustFilterTemplate;

      // Next family: same heater, cooler, flange and filter arrangement as above.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactDVTop2018.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactDVTop2018.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      // A fresh cooler item template and cooler combo box are built for this family with the same
      // settings.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      coolerEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoCooler_Text);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      coolerEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.CoolerCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactDVTop2018.Specification.CoolerProperty.Metadata] = coolerEditorTemplate;
      coolerViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactDVTop2018.Specification.CoolerProperty.Metadata] = coolerViewTemplate;

      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.DuoventCompactDVTop2018.TypeOfFlangeConfiguration));

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactDVTop2018.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactDVTop2018.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactDVTop2018.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactDVTop2018.Data.ExhaustFilterProperty.Metadata] = productExhaustFilterTemplate;

      // Next family: same heater, cooler, flange and filter arrangement.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRV2018.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRV2018.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      coolerEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoCooler_Text);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      coolerEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.CoolerCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRV2018.Specification.CoolerProperty.Metadata] = coolerEditorTemplate;
      coolerViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRV2018.Specification.CoolerProperty.Metadata] = coolerViewTemplate;

      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.DuoventCompactRV2018.TypeOfFlangeConfiguration));

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRV2018.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRV2018.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRV2018.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRV2018.Data.ExhaustFilterProperty.Metadata] = productExhaustFilterTemplate;

      // The sealing property becomes a list editor offering byte codes 1 and 2 with their
      // localized texts.
      Helper.SetupListPropertyTemplate(new Tuple<byte, string>[] { Tuple.Create<byte, string>(1, Products.Properties.Resources.RotorSealing_Special), Tuple.Create<byte, string>(2, Products.Properties.Resources.RotorSealing_Contact) },
        Products.G3.DuoventCompactRV2018.Recuperator.Specification.SealingProperty.Metadata);
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.G3.DuoventCompactRV2018.Recuperator.Specification.SealingProperty.Metadata] =
          new DelegateConverter(v => {
            // A byte 1 maps to the Special text, and every other byte (2, or for example 5) maps
            // to the Contact text. A value that is not a byte gives null, so no text is shown.
            return (v is byte) ? ((byte)v == 1 ? Products.Properties.Resources.RotorSealing_Special : Products.Properties.Resources.RotorSealing_Contact) : null;
          });

      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      // Only Thermal, Enthalpic and Sorption are offered. These come from an explicit array rather
      // than Enum.GetValues, so any other Configuration values do not appear.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new Products.G3.DuoventCompactRV2018.Recuperator.Configuration[] { Products.G3.DuoventCompactRV2018.Recuperator.Configuration.Thermal, Products.G3.DuoventCompactRV2018.Recuperator.Configuration.Enthalpic, Products.G3.DuoventCompactRV2018.Recuperator.Configuration.Sorption });
      var configurationConverter = EnumToTextConverter.Create(typeof(Products.G3.DuoventCompactRV2018.Recuperator.Configuration));
      var configurationViewTemplate = CreateInfoItemTemplate(null, configurationConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, configurationViewTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRV2018.Recuperator.Specification.ConfigurationProperty.Metadata] = t;
      // The configuration converter serves both as the item text and as the property's text
      // converter, so the two always agree.
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.G3.DuoventCompactRV2018.Recuperator.Specification.ConfigurationProperty.Metadata] = configurationConverter;

      // Next family: same heater, cooler, flange, filter, sealing and configuration arrangement as
      // the previous one.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRVTOP.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRVTOP.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      coolerEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoCooler_Text);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      coolerEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.CoolerCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRVTOP.Specification.CoolerProperty.Metadata] = coolerEditorTemplate;
      coolerViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRVTOP.Specification.CoolerProperty.Metadata] = coolerViewTemplate;

      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.DuoventCompactRVTOP.TypeOfFlangeConfiguration));

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRVTOP.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRVTOP.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventCompactRVTOP.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRVTOP.Data.ExhaustFilterProperty.Metadata] = productExhaustFilterTemplate;

      // Same byte codes and texts as for the previous family's sealing property.
      Helper.SetupListPropertyTemplate(new Tuple<byte, string>[] { Tuple.Create<byte, string>(1, Products.Properties.Resources.RotorSealing_Special), Tuple.Create<byte, string>(2, Products.Properties.Resources.RotorSealing_Contact) },
        Products.G3.DuoventCompactRVTOP.Recuperator.Specification.SealingProperty.Metadata);
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.G3.DuoventCompactRVTOP.Recuperator.Specification.SealingProperty.Metadata] =
          new DelegateConverter(v => {
            return (v is byte) ? ((byte)v == 1 ? Products.Properties.Resources.RotorSealing_Special : Products.Properties.Resources.RotorSealing_Contact) : null;
          });

      // Same three configuration choices, built here for this family's own Configuration enum.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new Products.G3.DuoventCompactRVTOP.Recuperator.Configuration[] { Products.G3.DuoventCompactRVTOP.Recuperator.Configuration.Thermal, Products.G3.DuoventCompactRVTOP.Recuperator.Configuration.Enthalpic, Products.G3.DuoventCompactRVTOP.Recuperator.Configuration.Sorption });
      configurationConverter = EnumToTextConverter.Create(typeof(Products.G3.DuoventCompactRVTOP.Recuperator.Configuration));
      configurationViewTemplate = CreateInfoItemTemplate(null, configurationConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, configurationViewTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventCompactRVTOP.Recuperator.Specification.ConfigurationProperty.Metadata] = t;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.G3.DuoventCompactRVTOP.Recuperator.Specification.ConfigurationProperty.Metadata] = configurationConverter;

      // Next family: heater, cooler, flange and filter arrangement.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularDV.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularDV.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      coolerEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoCooler_Text);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      coolerEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.CoolerCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularDV.Specification.CoolerProperty.Metadata] = coolerEditorTemplate;
      coolerViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularDV.Specification.CoolerProperty.Metadata] = coolerViewTemplate;

      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.DuoventModularDV.TypeOfFlangeConfiguration));

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularDV.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularDV.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularDV.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularDV.Data.ExhaustFilterProperty.Metadata] = productExhaustFilterTemplate;

      // Next family: heater, cooler, flange and filter arrangement, followed by sealing and
      // configuration editors.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularRV.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularRV.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      coolerEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoCooler_Text);
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      coolerEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      coolerEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.CoolerCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularRV.Specification.CoolerProperty.Metadata] = coolerEditorTemplate;
      coolerViewTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = CoolerToTextConverter.Instance });
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularRV.Specification.CoolerProperty.Metadata] = coolerViewTemplate;

      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.DuoventModularRV.TypeOfFlangeConfiguration));

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularRV.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularRV.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.DuoventModularRV.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularRV.Data.ExhaustFilterProperty.Metadata] = productExhaustFilterTemplate;


      // Sealing codes and texts as above, for this family's recuperator.
      Helper.SetupListPropertyTemplate(new Tuple<byte, string>[] { Tuple.Create<byte, string>(1, Products.Properties.Resources.RotorSealing_Special), Tuple.Create<byte, string>(2, Products.Properties.Resources.RotorSealing_Contact) },
        Products.G3.DuoventModularRV.Recuperator.Specification.SealingProperty.Metadata);
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.G3.DuoventModularRV.Recuperator.Specification.SealingProperty.Metadata] =
          new DelegateConverter(v => {
            return (v is byte) ? ((byte)v == 1 ? Products.Properties.Resources.RotorSealing_Special : Products.Properties.Resources.RotorSealing_Contact) : null;
          });

      // The same three configuration choices again, with this family's own enum and converter.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new Products.G3.DuoventModularRV.Recuperator.Configuration[] { Products.G3.DuoventModularRV.Recuperator.Configuration.Thermal, Products.G3.DuoventModularRV.Recuperator.Configuration.Enthalpic, Products.G3.DuoventModularRV.Recuperator.Configuration.Sorption });
      configurationConverter = EnumToTextConverter.Create(typeof(Products.G3.DuoventModularRV.Recuperator.Configuration));
      configurationViewTemplate = CreateInfoItemTemplate(null, configurationConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, configurationViewTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);

      WPF.Metadata.AssigningEditorTemplate[Products.G3.DuoventModularRV.Recuperator.Specification.ConfigurationProperty.Metadata] = t;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.G3.DuoventModularRV.Recuperator.Specification.ConfigurationProperty.Metadata] = configurationConverter;

      // This family maps only the shared heater, heater viewer, inlet filter editor and the filter
      // viewers.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.CADB_S.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.CADB_S.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;
      WPF.Metadata.AssigningEditorTemplate[Products.G3.CADB_S.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.CADB_S.Data.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.CADB_S.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;

      // A new regulator combo box with exactly the settings of the shared one above, assigned to
      // one family's RegulatorProperty. The following block repeats this for another family.
      regulatorEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productToRegulatorTextTemplate);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.IsRegulatorComboboxProperty, true);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoRegulator_Text);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      regulatorEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification", SpecificationToRegulatorConditionCoverter.Instance));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.EHR300.Specification.RegulatorProperty.Metadata] = regulatorEditorTemplate;

      regulatorEditorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productToRegulatorTextTemplate);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.IsRegulatorComboboxProperty, true);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoRegulator_Text);
      regulatorEditorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, Common.ComparisonHelper.ToComparer<Product>(CompareAccessories));
      regulatorEditorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification", SpecificationToRegulatorConditionCoverter.Instance));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.EHR480.Specification.RegulatorProperty.Metadata] = regulatorEditorTemplate;
      
      // The shared inlet filter combo box and the filter viewer, set for two more families.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.EHR140.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.EHR140.Specification.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.EHR140.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;

      WPF.Metadata.AssigningEditorTemplate[Products.G3.EHR280.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.EHR280.Specification.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.EHR280.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;

      // The shared flange template is registered for this family's TypeOfFlangeConfiguration as
      // well.
      resources.Add(flangeConfigurationEditorTemplate, UI.ValueControl.AssigningEditorContext, typeof(Products.G3.EHR280.TypeOfFlangeConfiguration));

      // A second orientation viewer and combo box, built the same way as the earlier pair. The
      // combo box is assigned to this family's OrientationProperty.
      enumViewer = UI.Helper.CreateTemplate<UI.EnumViewer>(EnumViewer.ValueProperty, "");
      enumViewer.VisualTree.SetValue(UI.EnumViewer.ValueToDisplayValueProperty, new Dictionary<Enum, object>
      {
        {Products.Orientation.Left, Products.Properties.Resources.Orientation_Left},
        {Products.Orientation.Right, Products.Properties.Resources.Orientation_Right},
      });
      resources.Add(enumViewer, UI.ValueControl.ViewerContext, typeof(Products.Orientation));

      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.Orientation)));
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(System.Windows.Controls.Orientation));

      WPF.Metadata.AssigningEditorTemplate[Products.G3.EHR280.Specification.OrientationProperty.Metadata] = t;


      // For this family only the inlet filter viewer is set here. The second inlet filter gets its
      // own combo box below.
      WPF.Metadata.ViewerTemplate[Products.G3.EHR325.Specification.InletFilterProperty.Metadata] = productToFilterTextTemplate;


      // Second inlet filter combo box. It is like the inlet one, but its Condition comes from
      // "Specification.SecondInletFilterCondition".
      var secondInletFilterTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      secondInletFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, productToFilterTextTemplate);
      secondInletFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, false);
      secondInletFilterTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, new FilterComparer());
      secondInletFilterTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.SecondInletFilterCondition"));
      WPF.Metadata.AssigningEditorTemplate[Products.G3.EHR325.Data.SecondInletFilterProperty.Metadata] = secondInletFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.EHR325.Specification.SecondInletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.EHR325.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;

      // Another family reuses the shared inlet filter editor and the filter viewer. The next
      // family reuses the heater editor and viewer.
      WPF.Metadata.AssigningEditorTemplate[Products.G3.IDEO450.Data.InletFilterProperty.Metadata] = productFilterTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.IDEO450.Specification.InletFilterProperty.Metadata] =
      WPF.Metadata.ViewerTemplate[Products.G3.IDEO450.Data.ExhaustFilterProperty.Metadata] = productToFilterTextTemplate;

      WPF.Metadata.AssigningEditorTemplate[Products.G3.LORVILIA.Data.HeaterProperty.Metadata] = heaterEditorTemplate;
      WPF.Metadata.ViewerTemplate[Products.G3.LORVILIA.Specification.HeaterProperty.Metadata] = productHeaterViewTemplate;


      // Power item text: a double is divided by 1000 and shown with " kW". For example, 2500.0
      // becomes "2.5 kW", formatted with the current culture. Values that are not doubles pass
      // through unchanged.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
      {
        Mode = BindingMode.OneWay,
        Converter = new DelegateConverter(v => { return (v is double) ? $"{(double)v / 1000} kW" : v; })
      });
      // Stored in the static field _mbeInputPowerTemplate rather than in a metadata table here.
      // Its items come from "Specification.Data.AvailableInputPowers" of the item being edited,
      // right-aligned.
      _mbeInputPowerTemplate = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      _mbeInputPowerTemplate.VisualTree.SetValue(Control.PaddingProperty, new Thickness(5, 2, 5, 2));
      _mbeInputPowerTemplate.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.Data.AvailableInputPowers"));
      _mbeInputPowerTemplate.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, t);
      _mbeInputPowerTemplate.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);

      // Identity converter: the value passes through unchanged, so the items show the default text
      // of each double.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
      {
        Mode = BindingMode.OneWay,
        Converter = new DelegateConverter(v => { return v; })
      });
      var heaterStateViewTemplate = t;

      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(Control.PaddingProperty, new Thickness(5, 2, 5, 2));
      // A fixed choice of eight values, from 0.1 to 0.8 in steps of 0.1, for the State property
      // set on the following lines.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new double[] { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8 });
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, heaterStateViewTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);

      WPF.Metadata.AssigningEditorTemplate[Products.G7.G1.IJK.Specification.StateProperty.Metadata] = t;

      // Filtration class viewer taken from the "FiltrationClassTemplate" component resource. The
      // same FindResource rules apply as for the revolution template.
      DataTemplate filterClassTemplate = Application.Current.FindResource(new ComponentResourceKey(typeof(AlvoNorInitialization), "FiltrationClassTemplate")) as DataTemplate;
      resources.Add(filterClassTemplate, UI.ValueControl.ViewerContext, typeof(LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses));
      // Filtration class descriptions are shown by a FiltrationClassDescriptionControl bound
      // one-way to the value.
      t = UI.Helper.CreateTemplate<FiltrationClassDescriptionControl>(FiltrationClassDescriptionControl.FiltrationClassDescriptionDependencyProperty, UI.ValueControl.SetupOneWayBinding());
      resources.Add(t, UI.ValueControl.ViewerContext, typeof(FiltrationClassDescriptionControl.FiltrationClassDescription));

      // Actuator text template. It is used both as the combo item template and as the actuator
      // viewer.
      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.OneWay, Converter = ActuatorToTextConverter.Instance });
      var dataSourceToActuatorTemplate = UI.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty, UI.ValueControl.CreateAssigningEditorBinding());
      dataSourceToActuatorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
      dataSourceToActuatorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, t);
      dataSourceToActuatorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoActuator_Text);
      dataSourceToActuatorTemplate.VisualTree.SetValue(ComboBoxWithDataSource.ItemComparerProperty, productComparer);
      // An empty entry labelled NoActuator_Text is offered, and items are ordered by
      // productComparer. The Condition is derived from "Value.Specification" through
      // SpecificationToActuatorConditionCoverter.
      dataSourceToActuatorTemplate.VisualTree.SetBinding(ComboBoxWithDataSource.ConditionProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Value.Specification", SpecificationToActuatorConditionCoverter.Instance));

      WPF.Metadata.AssigningEditorTemplate[LorsaRa.Products.HVAC.Components.Damper.Specification.ActuatorProperty.Metadata] = dataSourceToActuatorTemplate;
      WPF.Metadata.ViewerTemplate[LorsaRa.Products.HVAC.Components.Damper.Specification.ActuatorProperty.Metadata] = t;

      // Air quality sensor editor. It lists every enum value, and one converter feeds the item
      // template, the viewer and the text conversion.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.AirQualitySensor)));
      var sensorConverter = EnumToTextConverter.Create(typeof(Products.AirQualitySensor));
      contentPresenterTemplate = CreateInfoItemTemplate(null, sensorConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, contentPresenterTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.AirQualitySensorProperty.Metadata] = t;
      WPF.Metadata.ViewerTemplate[Products.Helper.AirQualitySensorProperty.Metadata] = contentPresenterTemplate;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.AirQualitySensorProperty.Metadata] = sensorConverter;

      // Humidity sensor editor, built the same way as the air quality sensor editor.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.AirHumiditySensor)));
      sensorConverter = EnumToTextConverter.Create(typeof(Products.AirHumiditySensor));
      contentPresenterTemplate = CreateInfoItemTemplate(null, sensorConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, contentPresenterTemplate);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.AirHumiditySensorProperty.Metadata] = t;
      WPF.Metadata.ViewerTemplate[Products.Helper.AirHumiditySensorProperty.Metadata] = contentPresenterTemplate;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.AirHumiditySensorProperty.Metadata] = sensorConverter;

      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      // The controller count choices are computed from the item the converter receives rather than
      // from a fixed list.
      t.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding(null, new DelegateConverter(v => {
        Common.Collections.IHaveDynamicProperties values = null;
        Product product = v as Product;
        // For a Product, the values come from its regulator's specification, and the
        // null-conditional chain yields null if there is no regulator.
        if (product is not null)
          values = (product.Specification as LorsaRa.Products.Regulators.ISpecificationWithRegulator)?.Regulator?.Specification;
        else
        {
          // Otherwise, a DigiRegRegulationBasicProperties supplies its Value.Specification.
          var digi2 = v as Core.Report.ProductData.DigiRegRegulationBasicProperties;
          if (digi2 is not null)
            values = digi2.Value.Specification;
        }
        // Reads AvailableControlersProperty from that specification. With no specification the
        // result is null, and a combo box with a null ItemsSource shows no items.
        return values?.DP.GetValue(Products.Helper.AvailableControlersProperty);
      })));
      // Item text, viewer and text conversion for the controller count all share this one
      // converter.
      var controlersConverter = EnumToTextConverter.Create(typeof(Products.NumberOfControlers));
      enumViewer = CreateInfoItemTemplate(null, controlersConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.NumberOfControlersProperty.Metadata] = t;
      WPF.Metadata.ViewerTemplate[Products.Helper.NumberOfControlersProperty.Metadata] = enumViewer;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.NumberOfControlersProperty.Metadata] = controlersConverter;

      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(typeof(Products.RegulatorPlacement)));
      // Regulator placement choices: a Digireg or Minireg regulator on a units specification
      // supplies its AllowedRegulatorPlacements.
      var bindingControllers = UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding(null, new DelegateConverter(v =>
      {
        Array nullableValues = null;
        if (v is Product unitProduct)
        {
          Product product = null;
          if (unitProduct.Specification is LorsaRa.Products.HVAC.Units.Specification)
            product = (unitProduct.Specification as LorsaRa.Products.HVAC.Units.Specification).Regulator;
          if (product?.Specification is Products.G9.DIGIREG.Specification)
            nullableValues = (product.Specification as Products.G9.DIGIREG.Specification).AllowedRegulatorPlacements;
          if (product?.Specification is Products.G9.MINIREG.Specification)
            nullableValues = (product.Specification as Products.G9.MINIREG.Specification).AllowedRegulatorPlacements;
        }
        // When no such regulator is found, or its list is null, every RegulatorPlacement value is
        // returned.
        if (nullableValues == null)
          nullableValues = Enum.GetValues(typeof(Products.RegulatorPlacement));
        return nullableValues;
      }));
      t.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, bindingControllers);
      var placementConverter = EnumToTextConverter.Create(typeof(Products.RegulatorPlacement));
      enumViewer = CreateInfoItemTemplate(null, placementConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.RegulatorPlacementProperty.Metadata] = t;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.RegulatorPlacementProperty.Metadata] = placementConverter;

      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      // Offers exactly Automatic, Regulator and PID, in that order, from an explicit array.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new[] { Products.RegulationMainSystem.Automatic, Products.RegulationMainSystem.Regulator, Products.RegulationMainSystem.PID, });
      var regulationConverter = EnumToTextConverter.Create(typeof(Products.RegulationMainSystem));
      enumViewer = CreateInfoItemTemplate(null, regulationConverter);
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);
      t.VisualTree.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.RegulationMainSystemProperty.Metadata] = t;
      WPF.Metadata.ViewerTemplate[Products.Helper.RegulationMainSystemProperty.Metadata] = enumViewer;
      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.RegulationMainSystemProperty.Metadata] = regulationConverter;

      // Company address and contact person use report templates taken from component resources.
      // FindResource throws if either key is absent.
      UI.Reports.Metadata.ReportTemplate[LorsaRa.Data.Company.AddressProperty.Metadata] = Application.Current.FindResource(new ComponentResourceKey(typeof(CoreWPF.AlvoNorInitialization), "AddressReportTemplate")) as DataTemplate;
      UI.Reports.Metadata.ReportTemplate[LorsaRa.Data.Company.ContactPersonProperty.Metadata] = Application.Current.FindResource(new ComponentResourceKey(typeof(CoreWPF.AlvoNorInitialization), "PersonReportTemplate")) as DataTemplate;

      // Water temperature editor. For each host it creates a WaterTemperatureDataViewModel over
      // the data, with SubtractDifference set to true for the water heater property.
      t = UI.MVVM.Helper.CreateViewHostTemplate<Products.WaterTemperatureData>(null, UI.ValueControl.CreateAssigningEditorBinding(), (host, d) =>
      {
        return new WaterTemperatureDataViewModel
        {
          Model = d,
          SubtractDifference = true, 
        };
      });
      WPF.Metadata.AssigningEditorTemplate[Core.Report.ProductData.WaterHeaterData.WaterTemperatureDataProperty.Metadata] = t;

      // Same editor for the water cooler property, but with SubtractDifference set to false.
      t = UI.MVVM.Helper.CreateViewHostTemplate<Products.WaterTemperatureData>(null, UI.ValueControl.CreateAssigningEditorBinding(), (host, d) =>
      {
        return new WaterTemperatureDataViewModel
        {
          Model = d,
          SubtractDifference = false,
        };
      });
      WPF.Metadata.AssigningEditorTemplate[Core.Report.ProductData.WaterCoolerData.WaterTemperatureDataProperty.Metadata] = t;

     
      // Converts a temperature cell to a double. A double is returned as is. A string such as
      // "-12" parses to -12 and becomes ZeroCelsius + (-12).
      Func<object, object> convertFunctionFromString = v =>
      {
        if (v is double)
          return (double)v;

        if (v is string)
        {
          string tempString = (string)v;

          double value;
          if (double.TryParse(tempString, out value))
            return Physics.Flows.Helper.ZeroCelsius + value;

          // If the first parse fails, every lowercase "v" is removed and the parse is retried. For
          // example, "5v" becomes "5", then ZeroCelsius + 5. Both parses use the current culture.
          tempString = tempString.Replace("v", "");
          if (double.TryParse(tempString, out value))
            return Physics.Flows.Helper.ZeroCelsius + value;

          // An unparsable string, null, or any other type gives 0.0, and ZeroCelsius is not added
          // in that case.
          return 0.0;
        }

        return 0.0;
      };

      // Converts a humidity cell to a double with no offset. "65" gives 65.0, and anything
      // unparsable or not a string or double gives 0.0.
      Func<object, object> convertFunctionToDouble = v =>
      {
        if (v is double)
          return (double)v;

        if (v is string)
        {
          double value;
          if (double.TryParse((string)v, out value))
            return value;

          return 0.0;
        }

        return 0.0;
      };

      // Weather area combo box: each item is shown by its Name.
      contentPresenterTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding(nameof(Core.Project.AreaWeatherData.Name)));
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, contentPresenterTemplate);


      // One CSV source, read with the "cs" culture. Each processor copies one named column into a
      // property of AreaWeatherData, converting temperatures and humidities with the two functions
      // above.
      LorsaRa.Data.CsvDataSource weatherDataSource = new LorsaRa.Data.CsvDataSource(new CultureInfo("cs"));
      weatherDataSource.DataSetProcessors.Add(new LorsaRa.Data.DataSets.PropertyDataSetProcessor<Core.Project.AreaWeatherData>
      {
        ColumnName = "Area",
        PropertyName = nameof(Core.Project.AreaWeatherData.Name),
      });
      weatherDataSource.DataSetProcessors.Add(new LorsaRa.Data.DataSets.PropertyDataSetProcessor<Core.Project.AreaWeatherData>
      {
        ColumnName = "WinterTemperature",
        PropertyName = nameof(Core.Project.AreaWeatherData.WinterTemperature),
        ValueConverter = convertFunctionFromString,
      });
      weatherDataSource.DataSetProcessors.Add(new LorsaRa.Data.DataSets.PropertyDataSetProcessor<Core.Project.AreaWeatherData>
      {
        ColumnName = "WinterRelativeHumidity",
        PropertyName = nameof(Core.Project.AreaWeatherData.WinterRelativeHumidity),
        ValueConverter = convertFunctionToDouble,
      });
      weatherDataSource.DataSetProcessors.Add(new LorsaRa.Data.DataSets.PropertyDataSetProcessor<Core.Project.AreaWeatherData>
      {
        ColumnName = "SummerTemeprature",
        PropertyName = nameof(Core.Project.AreaWeatherData.SummerTemperature),
        ValueConverter = convertFunctionFromString,
      });
      weatherDataSource.DataSetProcessors.Add(new LorsaRa.Data.DataSets.PropertyDataSetProcessor<Core.Project.AreaWeatherData>
      {
        ColumnName = "SummerRelativeHumidity",
        PropertyName = nameof(Core.Project.AreaWeatherData.SummerRelativeHumidity),
        ValueConverter = convertFunctionToDouble,
      });


      // The same source is reused for four files by changing FileName. ToArray reads each file at
      // once, before FileName is pointed at the next one.
      weatherDataSource.FileName = System.IO.Path.Combine(LorsaRa.Common.ApplicationInfo.Instance.Folder, @"Data\AreaWeather_CS.csv");
      var cs = weatherDataSource.Query<Core.Project.AreaWeatherData>().ToArray();
      weatherDataSource.FileName = System.IO.Path.Combine(LorsaRa.Common.ApplicationInfo.Instance.Folder, @"Data\AreaWeather_SK.csv");
      var sk = weatherDataSource.Query<Core.Project.AreaWeatherData>().ToArray();
      weatherDataSource.FileName = System.IO.Path.Combine(LorsaRa.Common.ApplicationInfo.Instance.Folder, @"Data\AreaWeather_DE.csv");
      var de = weatherDataSource.Query<Core.Project.AreaWeatherData>().ToArray();
      weatherDataSource.FileName = System.IO.Path.Combine(LorsaRa.Common.ApplicationInfo.Instance.Folder, @"Data\AreaWeather_UK.csv");
      var uk = weatherDataSource.Query<Core.Project.AreaWeatherData>().ToArray();

      // The areas keep file order: all rows from the first file, then the second, third and
      // fourth.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, cs.Concat(sk).Concat(de).Concat(uk).ToArray());

      resources.Add(t, UI.ValueControl.AssigningEditorContext, typeof(Core.Project.AreaWeatherData));

      // Unit design editor. Items come from "Specification.AvailableUnitDesigns", and one
      // converter feeds the item text, a separate viewer template and the text conversion.
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.AvailableUnitDesigns"));
      var unitDesignConverter = EnumToTextConverter.Create(typeof(Products.UnitDesign));
      enumViewer = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.TwoWay, Converter = unitDesignConverter });
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);

      WPF.Metadata.AssigningEditorTemplate[Products.Helper.UnitDesignProperty.Metadata] = t;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Converter = unitDesignConverter });
      WPF.Metadata.ViewerTemplate[Products.Helper.UnitDesignProperty.Metadata] = t;

      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.UnitDesignProperty.Metadata] = unitDesignConverter;

      // Filter access editor, built the same way from "Specification.AvailableFilterAccess".
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetBinding(ItemsControl.ItemsSourceProperty, UI.PropertyDefinitions.PropertyControl.CreateOtherItemPropertyBinding("Specification.AvailableFilterAccess"));
      var filterAccessConverter = EnumToTextConverter.Create(typeof(Products.FilterAccess));
      enumViewer = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Mode = BindingMode.TwoWay, Converter = filterAccessConverter });
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);

      WPF.Metadata.AssigningEditorTemplate[Products.Helper.FilterAccessProperty.Metadata] = t;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding { Converter = filterAccessConverter });
      WPF.Metadata.ViewerTemplate[Products.Helper.FilterAccessProperty.Metadata] = t;

      UI.PropertyDefinitions.Metadata.ToTextConverter[Products.Helper.FilterAccessProperty.Metadata] = filterAccessConverter;

      contentPresenterTemplate = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
      {
        Mode = BindingMode.TwoWay,
        Converter = new DelegateConverter(v =>
        {
          // Backup delay text. Values that are not int give null. Zero gives the Never text.
          if (!(v is int))
            return null;

          int i = (int)v;
          if (i == 0)
            return Core.Properties.Resources.Never;
          // Integer division by 60 gives whole minutes. For example, 300 gives "5 " plus the
          // minute shortcut, and 90 would give "1".
          return $"{i / 60} {Common.Properties.Resources.Minute_Shortcut}";
        })
      });
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, contentPresenterTemplate);
      // The offered delays 0, 300, 600, 900, 1800 and 3600 read as Never, 5, 10, 15, 30 and 60.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new[] { 0, 300, 600, 900, 1800, 3600, });
      WPF.Metadata.AssigningEditorTemplate[Core.Helper.PersistentBackupDelayProperty.Metadata] = t;

      t = UI.MVVM.Helper.CreateViewHostTemplate<int>(null, UI.ValueControl.CreateAssigningEditorBinding(), (host, d) =>
      {
        // The circuit count editor finds its PropertyControl parent. Without one, no view model is
        // created.
        var pc = UI.Helper.FindParent<UI.PropertyDefinitions.PropertyControl>(host);
        if (pc is null)
          return null;
        // The parent data is the control's Item or, failing that, its SubPropertyParentValue,
        // provided either is a DirectEvaporatorData. Otherwise no view model is created.
        var parentUnitData = (pc.Item as Core.Report.ProductData.DirectEvaporatorData) ?? (pc.SubPropertyParentValue as Core.Report.ProductData.DirectEvaporatorData);
        if (parentUnitData is null)
          return null;
        // Valid circuit counts come from the container's specification when it implements
        // ISpecificationWithValidDirectEvaporatorCircuitCounts. Otherwise circuitCounts stays
        // null.
        var circuitCounts = (parentUnitData.Value.Container.Specification as Products.ISpecificationWithValidDirectEvaporatorCircuitCounts)?.ValidDirectEvaporatorCircuitCounts;
        var numberOfCircuitsViewModel = new NumberOfCircuitsViewModel
        {
          Model = d,
        };
        // Each of the four options is enabled only if its number is in the list. When the list is
        // null, the flags keep the view model's own values.
        if (circuitCounts is not null)
        {
          numberOfCircuitsViewModel.OneEnabled = circuitCounts.Contains(1);
          numberOfCircuitsViewModel.TwoEnabled = circuitCounts.Contains(2);
          numberOfCircuitsViewModel.ThreeEnabled = circuitCounts.Contains(3);
          numberOfCircuitsViewModel.FourEnabled = circuitCounts.Contains(4);
        }
        return numberOfCircuitsViewModel;
      });
      WPF.Metadata.AssigningEditorTemplate[Products.Helper.NumberOfCircuitsProperty.Metadata] = t;

      t = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
      {
        Converter = new DelegateConverter(v =>
        {
          // Circuit count viewer: 1 to 4 map to localized texts. Any other int (for example 5) or
          // any non-int is shown unchanged.
          if (!(v is int))
            return v;

          int i = (int)v;
          if (i == 1)
            return Core.Properties.Resources.NumberOfCircuits_One;
          if (i == 2)
            return Core.Properties.Resources.NumberOfCircuits_Two;
          if (i == 3)
            return Core.Properties.Resources.NumberOfCircuits_Three;
          if (i == 4)
            return Core.Properties.Resources.NumberOfCircuits_Four;
          return v;
        })
      });
      WPF.Metadata.ViewerTemplate[Products.Helper.NumberOfCircuitsProperty.Metadata] = t;

      // Backup folder editor. It creates a PathEditorViewModel over the path string with
      // SelectFolderUri set, and is built without the assigning editor binding argument.
      t = UI.MVVM.Helper.CreateViewHostTemplate<string>(null, (host, uri) =>
      {
        return new LorsaRa.Common.PathEditorViewModel
        {
          Model = uri,
          SelectFolderUri = true,
        };
      });
      WPF.Metadata.AssigningEditorTemplate[Core.Helper.PersistentBackupsFolderProperty.Metadata] = t;

      t = UI.Helper.CreateTemplate<Button>();
      // The Command is bound to CustomComputation on the current project's commands, reached from
      // the AlvoNorInitialization instance set as Source. The binding therefore does not depend on
      // the button's DataContext.
      t.VisualTree.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(AlvoNorInitialization.ProjectsViewModel) + "." +
        nameof(Project.ProjectsViewModel.CurrentProjectViewModel) + "." +
        nameof(Project.ProjectViewModel.Commands) + "." +
        nameof(Commands.ProjectCommands.CustomComputation))
      {
        Source = LorsaRa.Common.AppInitialization<AlvoNorInitialization>.Instance,
      });
      t.VisualTree.SetValue(ContentControl.ContentProperty, LorsaRa.Common.Properties.Resources.View);

      // One button template, labelled with the View resource, serves as viewer, editor and
      // assigning editor for CustomComputation.
      WPF.Metadata.ViewerTemplate[Core.Report.ProductData.BaseItem.CustomComputationProperty.Metadata] = t;
      WPF.Metadata.EditorTemplate[Core.Report.ProductData.BaseItem.CustomComputationProperty.Metadata] = t;
      WPF.Metadata.AssigningEditorTemplate[Core.Report.ProductData.BaseItem.CustomComputationProperty.Metadata] = t;

      enumViewer = UI.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding
      {
        Converter = new DelegateConverter(v =>
        {
          if (!(v is bool))
            return v;

          bool is400V = (bool)v;
          // Voltage text: false shows "230 V" and true shows "400 V". A value that is not a bool
          // passes through unchanged.
          return is400V == false ? "230 V" : "400 V";
        })
      });
      t = UI.Helper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, UI.ValueControl.CreateAssigningEditorBinding());
      // The combo box offers false then true, shown through the voltage text above. It is assigned
      // to two 400 V fan properties.
      t.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, new[] { false, true, });
      t.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, enumViewer);

      WPF.Metadata.AssigningEditorTemplate.SetValue(Products.G3.DuoventCompact2018.Specification.Use400VFanFor1800UnitProperty.Metadata, t);
      WPF.Metadata.AssigningEditorTemplate.SetValue(Products.G3.DuoventCompactDVTop2018.Specification.Use400VFanFor1500UnitProperty.Metadata, t);

      // Count text for fan items. The count fills the FanQuantityFormat resource string, and
      // typeof(FanData) is passed alongside the count property's metadata.
      UI.PropertyDefinitions.Metadata.ToTextConverter.SetValue(Core.Report.ProductData.BaseItem.CountProperty.Metadata, new WPF.Converters.DelegateConverter(v =>
      {
        return string.Format(Core.Properties.Resources.FanQuantityFormat, v);
      }), typeof(Core.Report.ProductData.FanData));

      
      // Validation rules: extern pressure loss gets its own rule, and the requested output and
      // input temperatures share TemperatureValidationRule.
      Common.Metadata.ValueValidator[Core.Project.Branch.ExternPressureLossProperty.Metadata] = Core.Helper.ExternPressureLossValidationRule;
      Common.Metadata.ValueValidator[Core.Project.Branch.RequestedOutputTemperatureProperty.Metadata] = Core.Helper.TemperatureValidationRule;
      Common.Metadata.ValueValidator[Core.Project.Branch.InputTemperatureProperty.Metadata] = Core.Helper.TemperatureValidationRule;

      // The humidity data of five report item types all use HxDiagramTemplate as their viewer.
      WPF.Metadata.ViewerTemplate[Core.Report.ProductData.RecuperatorData.HumidityDataProperty.Metadata] = HxDiagramTemplate;
      WPF.Metadata.ViewerTemplate[Core.Report.ProductData.DirectEvaporatorData.HumidityDataProperty.Metadata] = HxDiagramTemplate;
      WPF.Metadata.ViewerTemplate[Core.Report.ProductData.ElectricHeaterData.HumidityDataProperty.Metadata] = HxDiagramTemplate;
      WPF.Metadata.ViewerTemplate[Core.Report.ProductData.WaterCoolerData.HumidityDataProperty.Metadata] = HxDiagramTemplate;
      WPF.Metadata.ViewerTemplate[Core.Report.ProductData.WaterHeaterData.HumidityDataProperty.Metadata] = HxDiagramTemplate;
    }
#endregion Initialization
#endregion Methods
  }
}
