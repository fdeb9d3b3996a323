/*
 * Defines product conditions of type Condition<Product>, each configured through boolean
 * properties and tested against a candidate product in IsSatisfied. The shared base recomputes
 * IsValid and then ToolTip after every property change except ToolTip. It also offers recursive
 * searches through a product's Content tree and a builder for air flow and pressure conditions.
 * Each derived condition turns its flags into a requirement: a minimum filtration class, a set of
 * recuperator types, or a construction and remote-controller rule. The construction and residency
 * conditions also copy their flags into the shared DataSource.Instance.CurrentOptions whenever a
 * property changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Conditions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Physics.Flows.Conditions.VolumeFlow;
using LorsaRa.Products.Conditions;
using AlvoNor.Core.Properties;
using AlvoNor.Products;
using AlvoNor.Core.Report.ProductData;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Common.Collections;
using PhysicsConnections = LorsaRa.Physics.Flows.Connections;
using ProductsConnections = LorsaRa.Products.Connections;
using FlowsHelper = LorsaRa.Physics.Flows.Helper;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Conditions.Pressure;

namespace AlvoNor.Core.Project.Wizards
{
    /// <summary>
    /// Derived classes supply DoIsValid and CreateToolTip, and the base keeps IsValid and ToolTip
    /// updated from them.
    /// </summary>
    public abstract class ConditionBase : Condition<Product>
    {
        #region Private constants

        private bool _isValid = true;

        #endregion

        #region Construction and Destruction

        protected ConditionBase() : base()
        {

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts true and is recomputed only on a property change. A derived constructor that
        /// assigns its fields directly therefore keeps this value until the first change.
        /// </summary>
        public bool IsValid
        {
            set
            {
                SetValue<bool>(
                    "IsValid", !(value == _isValid), value, ref _isValid, true);
            }

            get { return _isValid; }
        }

        private object _toolTip;
        /// <summary>
        /// Compared by reference, so a newly built tooltip string counts as a change even when its
        /// text matches the old one.
        /// </summary>
        public object ToolTip
        {
            set
            {
                SetValue<object>(
                    "ToolTip", !(value == _toolTip), value, ref _toolTip, true);
            }

            get { return _toolTip; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Lazy depth-first walk that yields the product itself before its content. Every level of
        /// Content is searched, so nested components are found too.
        /// </summary>
        public static IEnumerable<Product> GetComponents(Product product, Type specificationType)
        {
            if (product.Specification != null && specificationType.IsInstanceOfType(product.Specification))
            {
                yield return product;
            }

            foreach (var component in product.Content)
            {
                var componentResult = GetComponents(component.Item, specificationType);

                foreach (var item in componentResult)
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<Product> GetComponents(Product product, Type[] specificationTypes)
        {
            // The cast selects the IEnumerable<Type> overload instead of calling this one again.
            return GetComponents(product, (IEnumerable<Type>)specificationTypes);
        }

        /// <summary>
        /// A product is yielded once for each listed type its specification matches, so a
        /// specification matching two of the types appears twice.
        /// </summary>
        public static IEnumerable<Product> GetComponents(Product product, IEnumerable<Type> specificationTypes)
        {
            if (product.Specification != null)
            {
                foreach (var specificationType in specificationTypes)
                {
                    if (specificationType.IsInstanceOfType(product.Specification))
                    {
                        yield return product;
                    }
                }
            }

            foreach (var component in product.Content)
            {
                var componentResult = GetComponents(component.Item, specificationTypes);

                foreach (var item in componentResult)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Inlet and recuperation units get a volume flow condition and a higher-than-or-equal
        /// pressure condition on the air inlet tag. Residency recuperation units also get the same
        /// pair on the air outlet tag. Any other category produces a group with no flow conditions.
        /// </summary>
        public static PortProviderCondition CreateFlowCondition(IMultiFlowData flowData, string context, Category unitCategory)
        {
            var flowConditions = new List<IFlowCondition>();
            switch (unitCategory)
            {
                case Category.InletUnit:
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.VolumeFlow.Condition(context, flowData, FlowsHelper.AirInletFlowConditionTag));
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.Pressure.Condition(context, flowData, FlowsHelper.AirInletFlowConditionTag, LorsaRa.Physics.Flows.Conditions.Pressure.Condition.Modes.HigherThanOrEqual));
                    break;
                case Category.RecuperationUnit:
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.VolumeFlow.Condition(context, flowData, FlowsHelper.AirInletFlowConditionTag));
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.Pressure.Condition(context, flowData, FlowsHelper.AirInletFlowConditionTag, LorsaRa.Physics.Flows.Conditions.Pressure.Condition.Modes.HigherThanOrEqual));
                    break;
                case Category.ResidencyRecuperationUnit:
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.VolumeFlow.Condition(context, flowData, FlowsHelper.AirInletFlowConditionTag));
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.Pressure.Condition(context, flowData, FlowsHelper.AirInletFlowConditionTag, LorsaRa.Physics.Flows.Conditions.Pressure.Condition.Modes.HigherThanOrEqual));
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.VolumeFlow.Condition(context, flowData, FlowsHelper.AirOutletFlowConditionTag));
                    flowConditions.Add(new LorsaRa.Physics.Flows.Conditions.Pressure.Condition(context, flowData, FlowsHelper.AirOutletFlowConditionTag, LorsaRa.Physics.Flows.Conditions.Pressure.Condition.Modes.HigherThanOrEqual));
                    break;
                default:
                    break;
            }

            return new PortProviderCondition(new FlowConditionGroup(context, flowData, flowConditions.ToArray()));
        }

        #endregion

        #region Protected methods

        protected abstract bool DoIsValid();

        protected void EnsureIsValid()
        {
            IsValid = DoIsValid();
        }

        protected abstract object CreateToolTip();

        protected void EnsureToolTip()
        {
            ToolTip = CreateToolTip();
        }

        /// <summary>
        /// ToolTip is skipped because EnsureToolTip assigns it, and reacting to that change would
        /// start the same recomputation again. IsValid is computed first because the CreateToolTip
        /// implementations read it.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            if (propertyName != "ToolTip")
            {
                EnsureIsValid();
                EnsureToolTip();
            }
        }

        #endregion
    }

    public class FiltrationClassCondition : ConditionBase
    {
        #region Private constants

        /// <summary>
        /// These are the class checkboxes; the class that IsSatisfied requires is held separately
        /// in _selectedValue.
        /// </summary>
        private bool _g4 = true;
        private bool _f5 = false;
        private bool _f7 = false;
        private bool _f7Visible = false;
        private bool _f5Visible = false;
        private bool _g4Visible = false;
        #endregion

        #region Private fields

        private FiltrationClasses _selectedValue = FiltrationClasses.G4;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// The fields are assigned directly, so DoOnPropertyChanged does not run here and
        /// _selectedValue stays G4 even though _f7 is now true.
        /// </summary>
        public FiltrationClassCondition() : base()
        {
            _g4Visible =true;
            _f5Visible = true;
            _f7 = true;
            EnsureToolTip();
        }

        #endregion

        #region Public properties

        public bool G4
        {
            set
            {
                SetValue<bool>(
                    "G4", !(value == _g4), value, ref _g4, true);
            }

            get { return _g4; }
        }

        public bool G4Visible
        {
            set
            {
                SetValue<bool>(
                    "G4Visible", !(_g4Visible == value), value, ref _g4Visible, true);
            }

            get { return _g4Visible; }
        }

        public bool F5
        {
            set
            {
                SetValue<bool>(
                    "F5", !(value == _f5), value, ref _f5, true);
            }

            get { return _f5; }
        }

        public bool F5Visible
        {
            set
            {
                SetValue<bool>(
                    "F5Visible", !(_f5Visible == value), value, ref _f5Visible, true);
            }

            get { return _f5Visible; }
        }

        public bool F7
        {
            set
            {
                SetValue<bool>(
                    "F7", !(value == _f7), value, ref _f7, true);
            }

            get { return _f7; }
        }

        public bool F7Visible
        {
            set
            {
                SetValue<bool>(
                    "F7Visible", !(_f7Visible == value), value, ref _f7Visible, true);
            }

            get { return _f7Visible; }
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Collects every filter in the product tree and keeps only inlet-side filters when there
        /// are several. It passes if any remaining filter's class is at or above _selectedValue.
        /// </summary>
        public override bool IsSatisfied(Product item)
        {
            var filters = GetFilters(item);
            if (filters == null)
            {
                return false;
            }

            // With a single filter the port check is skipped, so a lone filter counts wherever it
            // sits. With several, a filter is kept only when the first input connection of its
            // first input port carries the air inlet flow tag; a filter with no input port is
            // dropped.
            if (filters.Count() > 1)
            {
                filters = filters.Where(g =>
                {
                    var inputPort = LorsaRa.Products.Helper.Ports(g)
                        .FirstOrDefault(p => LorsaRa.Products.Helper.IsInput(g, p));
                    return inputPort != null
                        && FlowsHelper.AirInletFlowConditionTag.Equals(PhysicsConnections.Helper.FlowConnectionTag(inputPort.InputConnections.First()));
                });
            }

            // The comparison follows the declared order of FiltrationClasses, so a class ranked
            // above the requirement also satisfies it.
            return filters.Any(
                f => (FiltrationClasses)f.Value(Specification.FiltrationClassProperty) >= _selectedValue);
        }

        public override bool IsAlwaysSatisfied()
        {
            return false;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The class turned on most recently becomes the requirement, and turning a class off
        /// leaves _selectedValue unchanged. This runs before the base call so the recomputed
        /// tooltip already shows the updated class.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            if (propertyName == "G4")
            {
                if (G4)
                {
                    _selectedValue = FiltrationClasses.G4;
                }
            }

            if (propertyName == "F5")
            {
                if (F5)
                {
                    _selectedValue = FiltrationClasses.F5;
                }
            }

            if (propertyName == "F7")
            {
                if (F7)
                {
                    _selectedValue = FiltrationClasses.F7;
                }
            }

            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        protected override bool DoIsValid()
        {
            // Valid while at least one class is checked.
            return G4 || F5 || F7;
        }

        protected override object CreateToolTip()
        {
            if (!IsValid)
            {
                return Resources.InvalidCondition;
            }

            // The selected class is appended by its enum name; with F5 selected, the text ends in
            // " F5.".
            return Resources.UnitHasToContain + " " + Products.Properties.Resources.Filter + " " + _selectedValue + ".";
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Same pre-order walk as GetComponents, limited to filter specifications.
        /// </summary>
        static private IEnumerable<Product> GetFilters(Product product)
        {
            if (product.Specification is Specification)
            {
                yield return product;
            }

            foreach (var component in product.Content)
            {
                var result = GetFilters(component.Item);

                foreach (var item in result)
                {
                    yield return item;
                }
            }
        }

        #endregion
    }

    public class RecuperatorTypeCondition : ConditionBase
    {
        #region Private constants

        private bool _crossPlate;
        private bool _counterFlow;
        private bool _rotational;

        #endregion

        #region Private fields

        /// <summary>
        /// Recuperator types that pass. DoOnPropertyChanged keeps this list in step with the three
        /// flags, in the order the types were turned on.
        /// </summary>
        private IList<LorsaRa.Products.HVAC.Components.Recuperator.Type> _selectedValues = new List<LorsaRa.Products.HVAC.Components.Recuperator.Type>();

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// All three types start allowed; the fields and the list are filled directly, without
        /// change notifications.
        /// </summary>
        public RecuperatorTypeCondition()
        {
            _rotational = true;
            _crossPlate = true;
            _counterFlow = true;
            _selectedValues.Add(LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotating);
            _selectedValues.Add(LorsaRa.Products.HVAC.Components.Recuperator.Type.CrossFlow);
            _selectedValues.Add(LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow);

            EnsureToolTip();
        }

        #endregion

        #region Public Properties

        public bool CrossPlate
        {
            set
            {
                SetValue<bool>(
                    "CrossPlate", !(value == _crossPlate), value, ref _crossPlate, false);
            }

            get { return _crossPlate; }
        }

        public bool CounterFlow
        {
            set
            {
                SetValue<bool>(
                    "CounterFlow", !(value == _counterFlow), value, ref _counterFlow, false);
            }

            get { return _counterFlow; }
        }

        public bool Rotational
        {
            set
            {
                SetValue<bool>(
                    "Rotational", !(value == _rotational), value, ref _rotational, false);
            }

            get { return _rotational; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Only the first recuperator found in the product tree is checked. A product with no
        /// recuperator, or an empty selection, fails.
        /// </summary>
        public override bool IsSatisfied(Product item)
        {
            if (_selectedValues.IsNullOrEmpty<LorsaRa.Products.HVAC.Components.Recuperator.Type>())
            {
                return false;
            }

            var recuperator = GetRecuperator(item);
            if (recuperator == null)
            {
                return false;
            }

            return _selectedValues.Contains(recuperator.RecuperatorType());
        }

        public override bool IsAlwaysSatisfied()
        {
            return false;
        }

        /// <summary>
        /// Returns the first product in pre-order whose specification is a recuperator, or null
        /// when the tree holds none.
        /// </summary>
        static public Product GetRecuperator(Product product)
        {
            if (product.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification)
            {
                return product;
            }

            foreach (var component in product.Content)
            {
                var result = GetRecuperator(component.Item);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Updates _selectedValues to match the flags before the base call recomputes validity and
        /// tooltip, because CreateToolTip lists the selected types.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            if (propertyName == "CrossPlate")
            {
                if (CrossPlate)
                {
                    _selectedValues.Add(LorsaRa.Products.HVAC.Components.Recuperator.Type.CrossFlow);
                }
                else
                {
                    _selectedValues.Remove(LorsaRa.Products.HVAC.Components.Recuperator.Type.CrossFlow);
                }
            }
            else if (propertyName == "CounterFlow")
            {
                if (CounterFlow)
                {
                    _selectedValues.Add(LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow);
                }
                else
                {
                    _selectedValues.Remove(LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow);
                }
            }
            else if (propertyName == "Rotational")
            {
                if (Rotational)
                {
                    _selectedValues.Add(LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotating);
                }
                else
                {
                    _selectedValues.Remove(LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotating);
                }
            }

            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }


        protected override bool DoIsValid()
        {
            return CrossPlate || CounterFlow || Rotational;
        }

        protected override object CreateToolTip()
        {
            if (!IsValid)
            {
                return Resources.InvalidCondition;
            }

            var toolTip = Resources.UnitHasToContain;

            // For two selected types the text reads: prefix, first type, the "or" word, second
            // type and a closing period. Each type name is lower-cased.
            foreach (var item in _selectedValues)
            {
                toolTip += " " + RecuperatorData.RecuperatorTypeToText(item).ToLower();
                if (item != _selectedValues.Last())
                {
                    toolTip += " ";
                    toolTip += LorsaRa.Common.Properties.Resources.Or;
                }
                else
                {
                    toolTip += ".";
                }
            }

            return toolTip;
        }

        #endregion
    }

    public class ConstructionParametersCondition : ConditionBase
    {
        #region Private constants

        private bool _horizontalConstruction;
        private bool _verticalConstruction;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Both orientations start allowed, and the flags are copied to the shared data source
        /// options right away.
        /// </summary>
        public ConstructionParametersCondition()
        {
            _horizontalConstruction = _verticalConstruction = true;

            EnsureToolTip();
            EnsureDataSourceOptions();
        }

        #endregion

        #region Public Properties

        public bool HorizontalConstruction
        {
            set
            {
                SetValue<bool>(
                    "HorizontalConstruction", !(value == _horizontalConstruction), value, ref _horizontalConstruction, false);
            }

            get { return _horizontalConstruction; }
        }

        public bool VerticalConstruction
        {
            set
            {
                SetValue<bool>(
                    "VerticalConstruction", !(value == _verticalConstruction), value, ref _verticalConstruction, false);
            }

            get { return _verticalConstruction; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Passes only when the product's own specification exposes a construction that matches an
        /// allowed orientation.
        /// </summary>
        public override bool IsSatisfied(Product item)
        {
            if (!CheckConstruction(item))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With both orientations allowed, the condition reports that it always holds.
        /// </summary>
        public override bool IsAlwaysSatisfied()
        {
            return HorizontalConstruction && VerticalConstruction;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Runs for every property change, including IsValid and ToolTip, and copies the flags into
        /// the shared options before the base call recomputes.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            EnsureDataSourceOptions();

            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        protected override bool DoIsValid()
        {
            return HorizontalConstruction || VerticalConstruction;
        }

        protected override object CreateToolTip()
        {
            if (!IsValid)
            {
                return Resources.InvalidCondition;
            }

            // With no orientation selected, IsValid is false and the branch above returns, so one
            // of the three messages always applies here.
            var value = string.Empty;

            if (HorizontalConstruction && VerticalConstruction)
            {
                value += Resources.ConstructionDoesNotAffectSelection;
                value += ".\n";
            }
            else if (HorizontalConstruction)
            {
                value += Resources.UnitHasToBeHorizontal;
                value += ".\n";
            }
            else if (VerticalConstruction)
            {
                value += Resources.UnitHasToBeVertical;
                value += ".\n";
            }

            return value;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Example: with only VerticalConstruction set and a horizontal unit, the first check is
        /// skipped, the second compares Horizontal with Vertical, and the result is false.
        /// </summary>
        private bool CheckConstruction(Product item)
        {
            if (!HorizontalConstruction && !VerticalConstruction)
            {
                return false;
            }

            // A null item, or a specification without construction data, fails the check.
            var constructionSpecification = item?.Specification as ISpecificationWithConstruction;
            if (constructionSpecification == null)
            {
                return false;
            }

            var value = false;

            if (HorizontalConstruction)
            {
                value = constructionSpecification.Construction == Construction.Horizontal;
            }

            if (!value && VerticalConstruction)
            {
                value = constructionSpecification.Construction == Construction.Vertical;
            }

            return value;
        }

        /// <summary>
        /// Writes to the shared DataSource.Instance, so the condition that changed last overwrites
        /// what another condition wrote there.
        /// </summary>
        private void EnsureDataSourceOptions()
        {
            var source = DataSource.Instance;

            source.CurrentOptions.HorizontalConstruction = HorizontalConstruction;
            source.CurrentOptions.VerticalConstruction = VerticalConstruction;
        }

        #endregion
    }

    public class ResidencyUnitParametersCondition : ConditionBase
    {
        #region Private constants

        private bool _remoteControler;
        private bool _analogControl;
        private bool _horizontalConstruction;
        private bool _verticalConstruction;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Defaults require a vertical unit with no remote controller and no analog-control
        /// requirement. The options are published immediately, including the residency unit type.
        /// </summary>
        public ResidencyUnitParametersCondition()
        {
            _verticalConstruction = true;

            EnsureToolTip();
            EnsureDataSourceOptions();
        }

        #endregion

        #region Public Properties

        public bool RemoteControler
        {
            set
            {
                SetValue<bool>(
                    "RemoteControler", !(value == _remoteControler), value, ref _remoteControler, false);
            }

            get { return _remoteControler; }
        }

        public bool AnalogControl
        {
            set
            {
                SetValue<bool>(
                    "AnalogControl", !(value == _analogControl), value, ref _analogControl, false);
            }

            get { return _analogControl; }
        }

        public bool HorizontalConstruction
        {
            set
            {
                SetValue<bool>(
                    "HorizontalConstruction", !(value == _horizontalConstruction), value, ref _horizontalConstruction, false);
            }

            get { return _horizontalConstruction; }
        }

        public bool VerticalConstruction
        {
            set
            {
                SetValue<bool>(
                    "VerticalConstruction", !(value == _verticalConstruction), value, ref _verticalConstruction, false);
            }

            get { return _verticalConstruction; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks construction first, then requires remote-controller presence to equal the
        /// RemoteControler flag. If AnalogControl is set, it also requires the product's
        /// SupportsAnalogControlProperty.
        /// </summary>
        public override bool IsSatisfied(Product item)
        {
            if (!CheckConstruction(item))
            {
                return false;
            }

            var value = false;

            // Only the direct Content entries are inspected, not nested components.
            var itemHasRemoteControler = item.Content.Any(p =>
                p.Item.Specification is Products.G3.EHR280.RemoteControler.Specification ||
                p.Item.Specification is Products.G3.EHR140.RemoteControler.Specification ||
                p.Item.Specification is Products.G3.EHR325.RemoteControler.Specification);

            // The match works both ways: with RemoteControler false, a product that has one of
            // these controllers fails.
            if (RemoteControler == itemHasRemoteControler)
            {
                value = true;
            }
            else
            {
                value = false;
            }

            if (AnalogControl)
            {
                if (!item.Value(Products.Helper.SupportsAnalogControlProperty))
                {
                    value = false;
                }
            }

            return value;
        }

        public override bool IsAlwaysSatisfied()
        {
            return false;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// ToolTip changes are skipped; every other change republishes the options before the base
        /// call recomputes.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            if (propertyName != "ToolTip")
            {
                EnsureDataSourceOptions();
            }

            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        /// <summary>
        /// Any combination of flags is accepted, so this condition never shows the
        /// invalid-condition tooltip.
        /// </summary>
        protected override bool DoIsValid()
        {
            return true;
        }

        /// <summary>
        /// The tooltip reflects only the remote-controller flag.
        /// </summary>
        protected override object CreateToolTip()
        {
            if (RemoteControler)
            {
                return Resources.UnitHasToContainRemoteControler;
            }
            else
            {
                return Resources.UnitCantContainRemoteControler;
            }
        }

        #endregion

        #region Private methods

        private bool CheckConstruction(Product item)
        {
            if (!HorizontalConstruction && !VerticalConstruction)
            {
                return false;
            }

            // Unlike ConstructionParametersCondition, allowing both orientations passes without
            // looking at the specification.
            if (HorizontalConstruction && VerticalConstruction)
            {
                return true;
            }

            var constructionSpecification = item.Specification as ISpecificationWithConstruction;
            if (constructionSpecification == null)
            {
                return false;
            }

            var value = false;

            if (HorizontalConstruction)
            {
                value = constructionSpecification.Construction == Construction.Horizontal;
            }

            if (!value && VerticalConstruction)
            {
                value = constructionSpecification.Construction == Construction.Vertical;
            }

            return value;
        }

        private void EnsureDataSourceOptions()
        {
            var source = DataSource.Instance;

            // The unit type is set on every publish, so this condition also sets residency
            // recuperation units in the shared options.
            source.CurrentOptions.UnitType = UnitType.ResidencyRecuperationUnit;

            source.CurrentOptions.HorizontalConstruction = HorizontalConstruction;
            source.CurrentOptions.VerticalConstruction = VerticalConstruction;

            source.CurrentOptions.RemoteControler = RemoteControler;
        }

        #endregion
    }
}
