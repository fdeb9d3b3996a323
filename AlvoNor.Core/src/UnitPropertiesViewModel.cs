/*
 * View model for editing one unit. It tracks the assigned UnitData and keeps inlet and outlet
 * branch flow view models in step with the unit's air branches. It also exposes two property
 * providers that turn the unit into editable properties. Model changes move the PropertyChanged
 * subscription and rebuild the branch view models. Events from the unit trigger a rebuild after
 * branch regeneration ends, or a property refresh when an output validity flag changes. Clear
 * detaches the model and calls the unit's EnsureUnitRegulator and EnsureCondensationUnit before
 * unsubscribing.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Regulators;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core
{
    public class UnitPropertiesViewModel : SimpleViewModelBase<UnitData>
    {
        /// <summary>
        /// Each branch view model is null when the unit has no such branch, or after
        /// ClearBranchViewModels.
        /// </summary>
        private BranchFlowViewModel _inletBranchFlowViewModel;
        
        private BranchFlowViewModel _outletBranchFlowViewModel;

        public UnitPropertiesViewModel()
        {
            UniqueComponentPropertyProvider = new ComponentPropertyProvider(this);
        }

        public ComponentPropertyProvider UniqueComponentPropertyProvider
        {
            get;
        }

        public UnitPropertyProvider UniqueUnitPropertyProvider => UnitPropertyProvider.Instance;

        public BranchFlowViewModel InletBranchFlowViewModel
        {
            get => _inletBranchFlowViewModel;
            // Passes a flag telling whether the new reference differs from the stored one,
            // together with the backing field to update.
            private set => SetValue(nameof(InletBranchFlowViewModel), value != _inletBranchFlowViewModel, value, ref _inletBranchFlowViewModel);
        }

        public BranchFlowViewModel OutletBranchFlowViewModel
        {
            get => _outletBranchFlowViewModel;
            private set => SetValue(nameof(OutletBranchFlowViewModel), value != _outletBranchFlowViewModel, value, ref _outletBranchFlowViewModel);
        }

        /// <summary>
        /// Branch view models are cleared first. Model is then nulled, and the former unit, held in
        /// tmp, is finished off and unsubscribed.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            ClearBranchViewModels();

            var tmp = Model;
            Model = null;

            if (tmp != null)
            {
                bool isSet = false;
                // Both Ensure calls run inside the suppression scope, and |= evaluates the second
                // call even when the first returned true. The specification is then set once with
                // tmp.Unit only if either call reported true.
                using (tmp.Specification.SuppressSpecificationSet())
                {
                    isSet = tmp.EnsureUnitRegulator();
                    isSet |= tmp.EnsureCondensationUnit();
                };
                if(isSet)
                {
                    tmp.Specification.Set(tmp.Unit, true);
                }
                    
                tmp.PropertyChanged -= OnUnitPropertyChanged;
            }
        }

        protected override void InitCommands()
        {
            Commands.AddCancelCommand(OnCancel);
        }

        protected override void OnModelChanged(UnitData newValue, UnitData oldValue)
        {
            // The subscription moves from the old unit to the new one, and the old branch view
            // models are cleared before new ones are built from the new Model.
            base.OnModelChanged(newValue, oldValue);
            RegisterUnitChanges(oldValue, newValue);
            ClearBranchViewModels();
            RegenerateBranchViewModels();
        }

        /// <summary>
        /// A branch view model is created only for a branch that exists; a missing branch leaves
        /// the property null from the preceding clear.
        /// </summary>
        private void RegenerateBranchViewModels()
        {
            if (Model?.AirInletBranch != null)
            {
                InletBranchFlowViewModel = new BranchFlowViewModel(Model.AirInletBranch);
            }

            if (Model?.AirOutletBranch != null)
            {
                OutletBranchFlowViewModel = new BranchFlowViewModel(Model.AirOutletBranch);
            }
        }

        private void RegisterUnitChanges(UnitData oldValue, UnitData newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnUnitPropertyChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += OnUnitPropertyChanged;
            }
        }

        /// <summary>
        /// Reads Model rather than sender and ignores events while no model is assigned.
        /// </summary>
        private void OnUnitPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var unitData = Model;

            if (unitData == null)
            {
                return;
            }

            var propertyName = e.PropertyName;

            switch (propertyName)
            {
                case nameof(UnitData.RegeneratingBranches):

                    // Acts only when RegeneratingBranches becomes false, so properties are
                    // refreshed and branch view models rebuilt after regeneration finishes rather
                    // than during it.
                    if (!unitData.RegeneratingBranches)
                    {
                        UniqueComponentPropertyProvider.OnNeedDoPropertiesOf();
                        ClearBranchViewModels();
                        RegenerateBranchViewModels();
                    }

                    break;

                default:
                    // Any property whose name ends with OutputIsValid refreshes component
                    // properties only, leaving the branch view models as they are.
                    if (propertyName != null && propertyName.EndsWith("OutputIsValid"))
                    {
                        UniqueComponentPropertyProvider.OnNeedDoPropertiesOf();
                    }
                    break;
            }
        }

        private void OnCancel()
        {
            NavigateBack();
        }

        /// <summary>
        /// Each branch view model is cleared before its property is set to null through SetValue.
        /// </summary>
        private void ClearBranchViewModels()
        {
            if (InletBranchFlowViewModel != null)
            {
                InletBranchFlowViewModel.Clear();
                InletBranchFlowViewModel = null;
            }

            if (OutletBranchFlowViewModel != null)
            {
                OutletBranchFlowViewModel.Clear();
                OutletBranchFlowViewModel = null;
            }
        }
        /// <summary>
        /// Label data attached as group metadata to each component property. Foreground is red when
        /// the report item's air flow is not valid and black otherwise, and ToString falls back to
        /// an empty string.
        /// </summary>
        public class ComponentGroup
        {
            private Branch _branch;

            private string _name;

            private LorsaRa.Products.Product _product;

            private string _branchName;

            private string _tooltip;
            private BaseItem _baseItem;

            public ComponentGroup(BaseItem baseItem, Branch branch, LorsaRa.Products.Product product, string branchName, string name, string tooltip)
            {
                _baseItem = baseItem;
                _branch = branch;
                _name = name;
                _product = product;
                _branchName = branchName;
                _tooltip = tooltip;
            }

            public Branch Branch => _branch;

            public string ToolTip => _tooltip;

            public string Name => _name;

            public string BranchName => _branchName;

            public IColor Foreground => _baseItem.IsAirFlowValid ? Colors.Black : Colors.Red;
            public override string ToString()
            {
                return _name ?? string.Empty;
            }
        }

        /// <summary>
        /// Builds one property per property of each report item that has a specification. Each is
        /// wrapped in a SubProperty path that reads that report item back from the unit, and tagged
        /// with a ComponentGroup naming the component and its branch.
        /// </summary>
        public class ComponentPropertyProvider : PropertyProvider
        {
            private UnitPropertiesViewModel _unitDataControl;

            public ComponentPropertyProvider(UnitPropertiesViewModel unitDataControl)
            {
                _unitDataControl = unitDataControl;
            }

            protected override bool DoIsValid(object item)
            {
                return item is UnitData;
            }

            protected override void DoPropertiesOf(object item, List<IProperty> properties)
            {
                var unitData = item as UnitData;

                // The state property is set to the unit's current context before any report item
                // property is produced.
                LorsaRa.Physics.Flows.Helper.StateProperty.ForContext(unitData.CurrentContext);

                foreach (var reportItem in unitData.ReportItems)
                {
                    var specification = reportItem.Value.Specification;

                    if(specification == null)
                    {
                        continue;
                    }

                    string group = string.Empty;

                    // Group label: owner name "Fan" with type "EC" gives "Fan - EC", a name alone
                    // gives its current culture text, and otherwise the type is used even if it is
                    // null.
                    var specName = specification.Owner.Name;
                    var specType = Helper.GetType(specification.Owner);

                    if (specName != null && specType != null)
                    {
                        group = specName.Current + " - " + specType;
                    }
                    else if (specName != null)
                    {
                        group = specName.Current;
                    }
                    else
                    {
                        group = specType;
                    }
                    
                    string branchName = string.Empty;
                    string tooltip = string.Empty;
                    // A component on a branch takes that branch's connection tag and name. One
                    // without a branch but with an ISpecificationBase specification is labelled
                    // with the MAR_Text resource.
                    var branch = unitData.ComponentBranch(reportItem.Value);
                    if(branch != null)
                    {
                        tooltip = branch.FlowConnectionTag;
                        branchName = branch.Name;
                    }
                    else if(reportItem.Value.Specification is ISpecificationBase)
                    {
                        branchName = AlvoNor.Core.Properties.Resources.MAR_Text;
                    }
                    // Recuperator components override the branch result: no branch, the inlet and
                    // outlet resource texts joined with a comma, and the InputOutput tooltip.
                    if(reportItem.Value.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification)
                    {
                        tooltip = "InputOutput";
                        branch = null;
                        branchName = AlvoNor.Products.Properties.Resources.Inlet + ", " + AlvoNor.Products.Properties.Resources.Outlet;
                    }

                    var subGroup = new ComponentGroup(reportItem, branch, reportItem.Value, tooltip, group, branchName);
                    if (reportItem.Properties != null)
                    {
                        foreach (var property in reportItem.Properties)
                        {
                            // The path uses the report item's array position, so the item at index
                            // 3 yields ReportItem_3. The same index is given to SubProperty to
                            // read the item back, and the group is written to the clone's
                            // metadata.
                            var name = "ReportItem_" + Array.IndexOf(unitData.ReportItems, reportItem);
                            IProperty prop = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(new SubProperty(Array.IndexOf(unitData.ReportItems, reportItem), name), property).CloneWithForcedMetadata();
                            LorsaRa.Common.Metadata.Group.SetValue(prop.Metadata, subGroup);
                            properties.Add(prop);
                        }
                    }
                }
            }

            /// <summary>
            /// Property on UnitData whose value is the report item at a fixed index. Its value type
            /// is BaseItem, its default is null, and writing throws NotSupportedException.
            /// </summary>
            public class SubProperty : Property
            {
                private int _index;

                public SubProperty(int index, string path)
                    : base(path, typeof(UnitData))
                {
                    _index = index;
                }

                protected override object GetDefaultValue(object owner)
                {
                    return null;
                }

                protected override bool GetIsReadOnly(object owner)
                {
                    return false;
                }

                protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
                {
                    var data = owner as UnitData;
                    // The owner must be a UnitData and the index must lie within its ReportItems.
                    // The lookup is by position, so a reordered array yields a different item.
                    value = data.ReportItems.ElementAt(_index);

                    return true;
                }

                protected override System.Type GetValueType(object owner)
                {
                    return typeof(BaseItem);
                }

                protected override void SetValue(object owner, object value)
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Shared provider listing the unit's electrical and acoustic properties. Current and input
        /// power are listed for each supply voltage only when that power is above zero, and casing
        /// noise and humidity data are always listed.
        /// </summary>
        public class UnitPropertyProvider : PropertyProvider
        {
            public static readonly UnitPropertyProvider Instance = new UnitPropertyProvider();

            protected override bool DoIsValid(object item)
            {
                return item is UnitData;
            }

            protected override void DoPropertiesOf(object item, List<IProperty> properties)
            {
                UnitData sw = item as UnitData;

                // With 230V power 0 and 400V power 1.5, only the 400V current and power are
                // listed, followed by casing noise and humidity.
                if ((item as UnitData).InputPower230V > 0)
                {
                    properties.Add(UnitData.Current230VProperty);
                    properties.Add(UnitData.InputPower230VProperty);
                }

                if (sw.InputPower400V > 0)
                {
                    properties.Add(UnitData.Current400VProperty);
                    properties.Add(UnitData.InputPower400VProperty);
                }

                properties.Add(UnitData.CasingNoiseProperty);

                properties.Add(UnitData.HumidityDataProperty);
            }
        }
    }
}
