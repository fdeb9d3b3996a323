/*
 * Chooses the DataTemplate for each project tree node. Product items are matched by the runtime
 * type of their specification against a type-keyed table, cables are recognised by name, branches
 * by their flow tag, and accessories and MAR nodes get fixed templates; everything else gets the
 * default template. Each template is an application resource found through a ComponentResourceKey
 * on the WPFHelper type plus a string id. Every lookup is wrapped in a Lazy, so each resource is
 * fetched at most once per wrapper and then reused by later calls to SelectTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Sensor.Pressure;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Regulators;
using LorsaRa.UI.WPF;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Tree;
using AlvoNor.Products.G9.CORRIGO;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.Sensor;
using Type = System.Type;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// Picks the tree item template by item kind and, for products, by the runtime type of their
    /// specification.
    /// </summary>
    public class TreeViewItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Templates are resolved lazily, so the application resources only need to be loaded on
        /// first use, not when this selector is constructed.
        /// </summary>
        private readonly Lazy<DataTemplate> _defaultTemplate;
        /// <summary>
        /// These templates and the default one are chosen by item kind or by the cable name test in
        /// SelectTemplate, not through the specification type table.
        /// </summary>
        private readonly Lazy<DataTemplate> _inletTemplate;
        private readonly Lazy<DataTemplate> _outletTemplate;
        private readonly Lazy<DataTemplate> _accessoriesTemplate;
        private readonly Lazy<DataTemplate> _marTemplate;
        private readonly Lazy<DataTemplate> _cableTemplate;

        /// <summary>
        /// Maps a specification class or interface to its template. Several keys can share one Lazy
        /// instance, so a resource fetched for one key is reused for the others.
        /// </summary>
        private readonly Dictionary<Type, Lazy<DataTemplate>> _templates;

        /// <summary>
        /// The constructor only builds the lazy wrappers and reads no resources.
        /// Application.Current is read inside each factory, so it must be set by the time a
        /// template is first selected, not when the selector is constructed.
        /// </summary>
        public TreeViewItemTemplateSelector()
        {
            // The table is built once here and never changed afterwards, so the order its keys
            // were added in stays the same for the life of the selector.
            _templates = new Dictionary<Type, Lazy<DataTemplate>>();

            // The XAML resource must be declared with the same owner type and id. FindResource
            // throws when the key is missing, and because the default Lazy caches an exception
            // thrown by its factory, every later access of the same wrapper throws it again. A
            // resource that is not a DataTemplate becomes null, and SelectTemplate then returns
            // null.
            _defaultTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "DefaultTemplate")) as DataTemplate);
            _accessoriesTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "AccessoriesTemplate")) as DataTemplate);
            _marTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "MARTemplate")) as DataTemplate);
            _inletTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "InletTemplate")) as DataTemplate);
            _outletTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "OutletTemplate")) as DataTemplate);

            // Lookup is an instance-of test, so a subclass of a registered specification type also
            // gets that type's template.
            _templates[typeof(LorsaRa.Products.HVAC.Components.Fan.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "FanTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Filter.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "FilterTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "ElectricHeaterTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Heater.Water.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "WaterHeaterTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "WaterCoolerTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Recuperator.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "RecuperatorTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Damper.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "DamperTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Silencer.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "SilencerTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Roof.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "RoofTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.FlangeConnector.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "FlangeConnectorTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "WaterMixingValveTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Sensor.Pressure.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "PressureSensorTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "ThermalSensorTemplate")) as DataTemplate);

            _templates[typeof(LorsaRa.Products.HVAC.Units.Universal.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "UniversalUnitTemplate")) as DataTemplate);
            // The UnitWithHeater specification is shown with the resource named InletUnitTemplate.
            _templates[typeof(LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "InletUnitTemplate")) as DataTemplate);
            _templates[typeof(LorsaRa.Products.HVAC.Units.Recuperator.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "RecuperatorUnitTemplate")) as DataTemplate);

            // All three control unit families share one template instance.
            var controlUnitTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "ControlUnitTemplate")) as DataTemplate);
            // Assigning through the indexer replaces the value if a type is already registered, so
            // registering a type twice keeps only the later template.
            _templates[typeof(AlvoNor.Products.G9.DIGIREG.ControlUnit.Specification)] = controlUnitTemplate;
            _templates[typeof(AlvoNor.Products.G9.MINIREG.ControlUnit.Specification)] = controlUnitTemplate;
            _templates[typeof(AlvoNor.Products.G9.CORRIGO.ControlUnit.Specification)] = controlUnitTemplate;

            var regulatorTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "RegulatorTemplate")) as DataTemplate);
            // Regulators match by interface, so any specification implementing it uses the
            // regulator template.
            _templates[typeof(LorsaRa.Products.Regulators.ISpecification)] = regulatorTemplate;
            // Compound specifications share the same Lazy as regulators, so both resolve the
            // RegulatorTemplate resource only once.
            _templates[typeof(ICompoundSpecification)] = regulatorTemplate;

            _templates[typeof(LorsaRa.Products.Electrical.Components.Actuator.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "ActuatorTemplate")) as DataTemplate);
            // The cable template is kept out of the type table because cables are found through a
            // product that has no specification.
            _cableTemplate = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "CableTemplate")) as DataTemplate);

            _templates[typeof(AlvoNor.Products.G8.G4.Siphon.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "SiphonUnitTemplate")) as DataTemplate);
            // This sensor reuses the thermal sensor template, with its own Lazy wrapper around the
            // same resource key.
            _templates[typeof(AlvoNor.Products.G9.Sensor.EDF.Specification)] = new Lazy<DataTemplate>(() => Application.Current.FindResource(new ComponentResourceKey(typeof(WPF.WPFHelper), "ThermalSensorTemplate")) as DataTemplate);
        }

        /// <summary>
        /// Worked cases: a ProductItem whose specification is a Fan.Specification returns
        /// FanTemplate. A ProductItem with no specification whose type name contains "JYTY" returns
        /// the cable template. A BranchItem returns the inlet or outlet template. A null item or
        /// any other kind returns the default. The container argument is not used.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ProductItem productItem)
            {
                // A product that is not a Product, or whose specification matches no key, falls
                // through to the default template at the end.
                if (productItem.Product is Product product)
                {
                    var specification = product.Specification;
                    if (specification != null)
                    {
                        // The dictionary is scanned in enumeration order and the first type that
                        // matches wins, so a specification that matches several keys, such as a
                        // class and an interface, takes whichever comes first; adding or
                        // reordering keys can change the result.
                        foreach (var pair in _templates)
                        {
                            // IsInstanceOfType is true for the key type itself, for any subclass
                            // of it and for any type implementing a key interface. That is why one
                            // specification can match several keys.
                            if (pair.Key.IsInstanceOfType(specification))
                                return pair.Value.Value;
                        }
                    }
                    else
                    {
                        // A product without a specification is recognised as a cable only by its
                        // current type name containing "JYTY"; anything else falls through to the
                        // default template.
                        var catalog = product.Type.CurrentOrDefault();
                        // A product whose type has no current value gets the default template.
                        if (catalog != null)
                        {
                            if (catalog.Contains("JYTY"))
                            {
                                return _cableTemplate.Value;
                            }
                        }
                    }
                }
            }
            else if (item is BranchItem branchItem)
            {
                // A branch gets the inlet template only for the air inlet flow tag; every other
                // branch is shown as an outlet.
                if (branchItem.Branch.FlowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
                    return _inletTemplate.Value;
                else
                    return _outletTemplate.Value;
            }
            else if (item is AccessoriesItem)
            {
                // Accessories nodes always use the same template; their data is not inspected.
                return _accessoriesTemplate.Value;
            }
            else if (item is MARItem)
            {
                // MAR nodes likewise use one fixed template regardless of their data.
                return _marTemplate.Value;
            }

            // This is reached by a null item, by unknown item kinds and by product items that
            // matched no template above.
            return _defaultTemplate.Value;
        }

        /// <summary>
        /// Shared instance for use from XAML; its templates resolve on first selection.
        /// </summary>
        public static TreeViewItemTemplateSelector Instance = new TreeViewItemTemplateSelector();
    }
}
