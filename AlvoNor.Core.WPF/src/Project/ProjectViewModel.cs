/*
 * Keeps a project's units in sync across a tree, a 3D model view and a 2D schema view, and carries
 * out the project editing and export commands. The SelectedUnit, SelectedProduct and SelectedPort
 * setters report real changes, and DoOnPropertyChanged cascades each change into the tree
 * selection, the report item and the selected scene nodes of both controls. Selection made in
 * either scene flows back through OnSelectedNodesChanged, and _suppressSelectedNodesChange stops
 * the node edits made here from echoing back. Highlights are mirrored between the two views by
 * matching node tags. Most commands refuse to run while the selected unit is regenerating
 * branches. Clear detaches all handlers and leaves the controls and tree null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvoNor.Core.Project.Tree;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Core.Report.ProductData;
using System.Threading.Tasks;
using LorsaRa.UI.WPF.Properties;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Modelling.Scene;
using LorsaRa.Physics.Flows.Connections;

namespace AlvoNor.Core.WPF.Project
{
    public partial class ProjectViewModel : SimpleViewModelBase<Core.Project.Project>
    {
        #region fields

        /// <summary>
        /// Raised while OnSelectedProductChanged and OnSelectedPortChanged edit scene selections,
        /// so OnSelectedNodesChanged ignores the collection events those edits raise. Without it,
        /// removing the old product's node can empty the collection, and the handler would set
        /// SelectedProduct and SelectedPort to null before the new node is added.
        /// </summary>
        private bool _suppressSelectedNodesChange;
        private IPropertyProvider _productPropertyProvider;
        /// <summary>
        /// Holds the live unit that OnCopy stored, not a snapshot. OnPaste clones it only at paste
        /// time, so edits made to the unit after copying show up in the pasted copy.
        /// </summary>
        private UnitData _clipboard;
        private UnitData _selectedUnit;
        private Product _selectedProduct;
        private IConnectionPort _selectedPort;
        /// <summary>
        /// Report item whose Value is the selected product. It is null when no unit is selected, no
        /// product is selected, or the product has a unit-level specification.
        /// </summary>
        private BaseItem _selectedReportProduct;
        /// <summary>
        /// Cleared by the first ViewHostLoaded command, so OnLoaded runs the new-project prompts at
        /// most once per view model.
        /// </summary>
        private bool _firstTimeLoaded = true;

        #endregion

        #region constructors

        /// <summary>
        /// Builds the tree and both scene controls, each with one render window, then subscribes to
        /// highlight and selection changes on both scene managers. Clear removes exactly these
        /// subscriptions.
        /// </summary>
        public ProjectViewModel()
        {
            TreeViewModel = new TreeViewModel();

            TreeViewModel.PropertyChanged += OnTreeViewModelPropertyChanged;

            _productPropertyProvider = new PropertyProvider(this);


            ProductModelControl = new ProductModelControl();
            ProductModelControl.SceneViewer.AddRenderWindow(ProductModelControl.SceneViewer.CreateRenderWindow());

            var sceneViewer = new ProductSchemaControl.SchemaSceneViewerControl(false, true);
            sceneViewer.AddRenderWindow(sceneViewer.CreateRenderWindow());

            ProductSchemaControl = new ProductSchemaControl(sceneViewer);
            // Both controls' selection changes go to the shared OnSelectedNodesChanged. Each
            // highlight handler is separate because it copies highlights into the other view.
            ProductSchemaControl.SceneViewer.SceneManager.HighlightedNodes.CollectionChanged += OnSchemaControlHighlightedNodesChanged;
            ProductSchemaControl.SceneViewer.SceneManager.SelectedNodes.CollectionChanged += OnSelectedNodesChanged;
            ProductModelControl.SceneViewer.SceneManager.HighlightedNodes.CollectionChanged += OnModelControlHighlightedNodesChanged;
            ProductModelControl.SceneViewer.SceneManager.SelectedNodes.CollectionChanged += OnSelectedNodesChanged;
        }

        #endregion

        #region properties

        public UnitData SelectedUnit
        {
            get { return _selectedUnit; }
            // SetValue gets the inequality test, so assigning the current unit again is treated as
            // no change; DoOnPropertyChanged reacts to this property by name.
            set { SetValue(nameof(SelectedUnit), _selectedUnit != value, value, ref _selectedUnit, true); }
        }

        public Product SelectedProduct
        {
            get { return _selectedProduct; }
            set { SetValue(nameof(SelectedProduct), _selectedProduct != value, value, ref _selectedProduct, true); }
        }

        public IConnectionPort SelectedPort
        {
            get { return _selectedPort; }
            set { SetValue(nameof(SelectedPort), _selectedPort != value, value, ref _selectedPort, true); }
        }

        /// <summary>
        /// True both when no unit is selected and when the selected unit reports itself empty.
        /// </summary>
        public bool SelectedUnitIsEmpty => SelectedUnit?.IsEmpty ?? true;

        /// <summary>
        /// Gates the DXF exports, unit properties and custom computation. The checks run in this
        /// order: a selected unit, a non-null product, no branch regeneration in progress, and a
        /// compound specification holding at least one product connection. For example, a new
        /// compound with zero connections yields false.
        /// </summary>
        public bool CanExport
        {
            get
            {
                var unit = SelectedUnit;
                if (unit == null)
                {
                    return false;
                }

                var product = unit.Unit;
                // The data layer's null test is used rather than == null.
                if (LorsaRa.Data.Item.IsNull(product))
                {
                    return false;
                }

                if (unit.RegeneratingBranches)
                {
                    return false;
                }

                var spec = product.Specification as UniversalCompoundSpecification;
                return spec != null && spec.Data.ProductConnectionsData.Count != 0;
            }
        }

        public BaseItem SelectedReportProduct
        {
            get { return _selectedReportProduct; }
            set { SetValue(nameof(SelectedReportProduct), _selectedReportProduct != value, value, ref _selectedReportProduct, true); }
        }

        public IPropertyProvider ProductPropertyProvider => _productPropertyProvider;

        /// <summary>
        /// Set to null by Clear, as is ProductSchemaControl; code that runs later must allow for
        /// that.
        /// </summary>
        public ProductModelControl ProductModelControl { get; private set; }

        public ProductSchemaControl ProductSchemaControl { get; private set; }

        public TreeViewModel TreeViewModel { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// SelectedUnit is set to null first, while the controls and the tree still exist. Its
        /// change handling detaches OnUnitDataPropertyChanged and resets the controls' Unit; after
        /// the controls are nulled below, that handling would dereference null.
        /// </summary>
        public override void Clear()
        {
            SelectedUnit = null;
            if (Model != null)
            {
                // Each unit in the project is cleared before the base class clears its own state.
                foreach (var unitData in Model.Products)
                {
                    unitData.Clear();
                }
            }
            base.Clear();
            _clipboard = null;
            // Unsubscribes the same four handlers the constructor attached, before the controls
            // are cleared and dropped.
            ProductModelControl.SceneViewer.SceneManager.HighlightedNodes.CollectionChanged -= OnModelControlHighlightedNodesChanged;
            ProductModelControl.SceneViewer.SceneManager.SelectedNodes.CollectionChanged -= OnSelectedNodesChanged;
            ProductSchemaControl.SceneViewer.SceneManager.HighlightedNodes.CollectionChanged -= OnSchemaControlHighlightedNodesChanged;
            ProductSchemaControl.SceneViewer.SceneManager.SelectedNodes.CollectionChanged -= OnSelectedNodesChanged;
            ProductModelControl.Clear();
            ProductSchemaControl.Clear();
            ProductModelControl = null;
            ProductSchemaControl = null;

            if (TreeViewModel != null)
            {
                TreeViewModel.PropertyChanged -= OnTreeViewModelPropertyChanged;
                // The tree is detached from the product collection before its own Clear and before
                // the reference is dropped.
                TreeViewModel.Model = null;
                TreeViewModel.Clear();
                TreeViewModel = null;
            }
        }

        /// <summary>
        /// Chooses the port to select in unit. With no selectedProduct, or when it is the unit
        /// itself, it returns the unit's first port. Otherwise it keeps only ports for which
        /// AddArrowForPort holds and returns the first one with a connection whose input or output
        /// belongs to selectedProduct. If none matches, it returns the first filtered port, which
        /// can be null. Example: ports A, B, C, where only B and C pass the filter and C connects
        /// to the product, gives C; if neither connects, B.
        /// </summary>
        public static IConnectionPort GetSelectedPort(Product unit, Product selectedProduct)
        {
            var ports = LorsaRa.Products.Helper.Ports(unit);
            // A unit without ports has nothing to select, whatever the product.
            if (ports.IsNullOrEmpty())
            {
                return null;
            }

            if (selectedProduct != null && unit != selectedProduct)
            {
                var componentPorts = LorsaRa.Products.Helper.Ports(selectedProduct);
                // ports is reassigned here, so the fallback at the end also returns only an arrow
                // port.
                ports = ports.Where(p => p.AddArrowForPort()).ToArray();
                foreach (var p in ports)
                {
                    foreach (var conn in p.Connections)
                    {
                        if (componentPorts.Contains(conn.Input) || componentPorts.Contains(conn.Output))
                        {
                            return p;
                        }
                    }
                }
            }

            return ports.FirstOrDefault();
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Moves the contexts subscription from the old project to the new one. It selects the
        /// project's first product entry, pushes the current context id to both controls and binds
        /// the tree to the product list.
        /// </summary>
        protected override void OnModelChanged(Core.Project.Project newValue, Core.Project.Project oldValue)
        {
            base.OnModelChanged(newValue, oldValue);
            Core.Project.Project project;

            project = oldValue;
            if (project != null)
            {
                project.Contexts.PropertyChanged -= OnContextsPropertyChanged;
            }

            project = newValue;
            if (project != null)
            {
                // An empty or null product list leaves SelectedUnit as it was.
                if (!project.Products.IsNullOrEmpty())
                {
                    // A null first entry selects nothing instead of throwing.
                    var unitData = project.Products.First();
                    if (unitData != null)
                    {
                        SelectedUnit = unitData;
                    }
                    else
                    {
                        SelectedUnit = null;
                    }
                }

                ProductSchemaControl.Context = Model.Contexts?.Current?.Id;
                ProductModelControl.Context = Model.Contexts?.Current?.Id;
                TreeViewModel.Model = project.Products;
                project.Contexts.PropertyChanged += OnContextsPropertyChanged;
            }
        }

        /// <summary>
        /// Each command is registered with its execute and can-execute callbacks, a key and a
        /// caption. The keys matter elsewhere; for example, OnLoaded runs "AddUnit" by its key.
        /// ProjectProperties and ViewHostLoaded have no can-execute callback.
        /// </summary>
        protected override void InitCommands()
        {
            Commands.Add(OnRemoveUnit, OnCanRemoveUnit, "RemoveUnit", Core.Properties.Resources.RemoveUnit);
            Commands.Add(OnRemoveComponent, OnCanRemoveComponent, "RemoveComponent", Core.Properties.Resources.RemoveComponent);
            Commands.Add(OnAddUnit, OnCanAddUnit, "AddUnit", Core.Properties.Resources.AddUnit);
            Commands.Add(OnAddComonent, OnCanAddComponent, "AddComponent", Core.Properties.Resources.AddComponent);
            Commands.Add(OnAddSensor, OnCanAddSensor, "AddSensor", Core.Properties.Resources.AddSensor);
            Commands.Add(OnReplace, OnCanReplace, "ReplaceUnit", Core.Properties.Resources.ReplaceUnit);
            Commands.Add(OnProjectProperties, null, "ProjectProperties", Core.Properties.Resources.ProjectProperties);
            Commands.Add(OnUnitProperties, OnCanUnitProperties, "UnitProperties", Core.Properties.Resources.UnitProperties);
            Commands.Add(OnCustomComputation, OnCanCustomComputation, "CustomComputation", Core.Properties.Resources.CustomComputation);
            Commands.Add(OnComponentProperties, OnCanComponentProperties, "ComponentProperties", Core.Properties.Resources.ComponentProperties);
            Commands.Add(OnDxf2DExport, OnCanDxf2DExport, "DxfExport2D", Core.Properties.Resources.DxfExport2D);
            Commands.Add(OnDxf3DExport, OnCanDxf3DExport, "DxfExport3D", Core.Properties.Resources.DxfExport3D);
            // The schema export reuses the 2D export's can-execute callback, so all three DXF
            // exports share CanExport.
            Commands.Add(OnExportSchemaToDxf, OnCanDxf2DExport, "ExportSchemaToDxf", Core.Properties.Resources.ExportSchemaToDxf);
            Commands.Add(OnLoaded, null, "ViewHostLoaded", "ViewHostLoaded");
            Commands.Add(OnAddRegulation, OnCanAddRegulation, "AddRegulation", Core.Properties.Resources.AddRegulation);
            Commands.Add(OnAddAntivibrationCoupling, OnCanAddAntivibrationCoupling, "AddAntivibrationCoupling", Core.Properties.Resources.AddAntivibrationCoupling);
            Commands.Add(OnCopy, OnCanCopy, "ClipboardCopy", Resources.Copy);
            Commands.Add(OnPaste, OnCanPaste, "ClipboardPaste", Resources.Paste);
        }

        /// <summary>
        /// Central reaction to selection changes; the three selections cascade into one another
        /// here.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(SelectedProduct))
            {
                // With no unit selected, only the report selection is cleared. The early return
                // also skips the tree and scene updates and the context refresh at the end.
                if (SelectedUnit == null)
                {
                    SelectedReportProduct = null;
                    return;
                }

                var selectedProduct = newValue as Product;

                // Unit-level specifications have no report item; every other product is matched to
                // a report item of the selected unit by value.
                if (selectedProduct == null || selectedProduct.Specification is LorsaRa.Products.HVAC.Units.Specification)
                {
                    SelectedReportProduct = null;
                }
                else
                {
                    SelectedReportProduct = SelectedUnit.ReportItems.FirstOrDefault(i => i.Value == selectedProduct);
                }

                // For a null product, only a component item in the tree is deselected, so a
                // selected unit item stays selected.
                if (LorsaRa.Data.Item.IsNull(selectedProduct))
                {
                    var item = TreeViewModel.SelectedItem as ComponentItem;
                    if (item != null)
                    {
                        TreeViewModel.SelectedItem = null;
                    }
                }
                else
                {
                    if (TreeViewModel != null)
                    {
                        TreeViewModel.SelectedItem = TreeViewModel.FindItem(selectedProduct);
                    }
                }

                // Deselects the old product's nodes and selects the new product's nodes in both
                // views.
                OnSelectedProductChanged(ProductModelControl, oldValue as Product, newValue as Product);
                OnSelectedProductChanged(ProductSchemaControl, oldValue as Product, newValue as Product);
            }
            else if (propertyName == nameof(SelectedUnit))
            {
                var oldUnitData = oldValue as UnitData;
                if (oldUnitData != null)
                {
                    // The property-change subscription follows the selected unit, so only the
                    // selected unit's regeneration updates the tree.
                    oldUnitData.PropertyChanged -= OnUnitDataPropertyChanged;
                }
                var newUnitData = newValue as UnitData;
                // Assigning SelectedProduct here re-enters this method for SelectedProduct while
                // the new unit is already stored. That clears the report item and the product's
                // scene selection first.
                SelectedProduct = null;
                if (newUnitData == null)
                {
                    SelectedPort = null;

                    if (TreeViewModel != null)
                    {
                        TreeViewModel.SelectedItem = null;
                    }
                }
                else
                {
                    // Removing before adding keeps a single subscription even if this unit was
                    // already subscribed.
                    newUnitData.PropertyChanged -= OnUnitDataPropertyChanged;
                    newUnitData.PropertyChanged += OnUnitDataPropertyChanged;
                    // With no product, GetSelectedPort returns the unit's first port.
                    SelectedPort = GetSelectedPort(newUnitData.Unit, null);
                    if (TreeViewModel != null)
                    {
                        TreeViewModel.SelectedItem = TreeViewModel.FindItem(newUnitData);
                    }
                }

                // Once the controls receive the new unit, the product and port selections are
                // reapplied with null old values. Nothing is deselected; only the current nodes
                // are added.
                ProductModelControl.Unit = SelectedUnit;
                ProductSchemaControl.Unit = SelectedUnit;

                OnSelectedProductChanged(ProductModelControl, null, SelectedProduct);
                OnSelectedProductChanged(ProductSchemaControl, null, SelectedProduct);
                OnSelectedPortChanged(ProductModelControl, null, SelectedPort);
                OnSelectedPortChanged(ProductSchemaControl, null, SelectedPort);
            }
            else if (propertyName == nameof(SelectedPort))
            {
                OnSelectedPortChanged(ProductModelControl, oldValue as IConnectionPort, newValue as IConnectionPort);
                OnSelectedPortChanged(ProductSchemaControl, oldValue as IConnectionPort, newValue as IConnectionPort);
            }

            // Runs after every handled or unhandled property change, except the early return
            // above. The controls always show the project's current context.
            ProductModelControl.Context = Model?.Contexts?.Current?.Id;
            ProductSchemaControl.Context = Model?.Contexts?.Current?.Id;
        }

        /// <summary>
        /// Removes the nodes tagged with the old product and selects every node at any depth tagged
        /// with the new one. The work is done on the control's scene manager and, when a render
        /// window exists, on its 2D overlay manager. The suppression flag stays raised throughout.
        /// </summary>
        protected void OnSelectedProductChanged<V>(ProductSceneNodeAppearanceControl<V> control, Product oldValue, Product newValue)
            where V : struct, LorsaRa.Math.LinearAlgebra.IVector<V, double>
        {
            _suppressSelectedNodesChange = true;
            var control2D = control.SceneViewer.CurrentRenderWindow?.SceneViewer2D?.SceneManager;

            if (LorsaRa.Data.Item.IsNotNull(oldValue))
            {
                control.SceneViewer.SceneManager.SelectedNodes.Remove(node => node.Tag == oldValue);

                if (control2D != null)
                {
                    control2D.SelectedNodes.Remove(node => node.Tag == oldValue);
                }
            }

            // New nodes are only selected once the control has a scene; the old nodes are removed
            // regardless.
            if (LorsaRa.Data.Item.IsNotNull(newValue) && control.SceneViewer.SceneManager.Scene != null)
            {
                var nodes = control.SceneViewer.SceneManager.Scene.ThisAndAllChildren().Where(n => n.Tag == newValue);
                if (nodes != null)
                {
                    control.SceneViewer.SceneManager.SelectedNodes.AddNotContained(nodes);
                }
                
                if (control2D != null)
                {
                    var nodes2D = control2D.Scene.ThisAndAllChildren().Where(n => n.Tag == newValue);
                    if (nodes2D != null)
                    {
                        control2D.SelectedNodes.AddNotContained(nodes2D);
                    }
                }
            }

            _suppressSelectedNodesChange = false;
        }

        /// <summary>
        /// Unlike products, port nodes are searched only among the scene root's direct children and
        /// only in the main scene manager, not in the 2D overlay. Only the first match is selected.
        /// </summary>
        protected void OnSelectedPortChanged<V>(ProductSceneNodeAppearanceControl<V> control, IConnectionPort oldValue, IConnectionPort newValue)
            where V : struct, LorsaRa.Math.LinearAlgebra.IVector<V, double>
        {
            _suppressSelectedNodesChange = true;
            if (oldValue != null)
            {
                control.SceneViewer.SceneManager.SelectedNodes.Remove(node => node.Tag == oldValue);
            }

            if (newValue != null && control.SceneViewer.SceneManager.Scene != null)
            {
                var node = control.SceneViewer.SceneManager.Scene.Children.FirstOrDefault(n => n.Tag == newValue);
                if (node != null)
                {
                    control.SceneViewer.SceneManager.SelectedNodes.AddNotContained(node);
                }
            }
            _suppressSelectedNodesChange = false;
        }

        /// <summary>
        /// On the first load only, when the project's entry in the projects list has no Uri, it
        /// opens the project properties dialog and then runs the AddUnit command.
        /// </summary>
        private void OnLoaded()
        {
            if (_firstTimeLoaded)
            {
                _firstTimeLoaded = false;
                var project = Model;
                if (project != null)
                {
                    var projects = AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel?.Model;
                    // First throws if the project has no entry in the list.
                    if (projects != null && projects.First(d => d.Data == project).Uri == null)
                    {
                        // new project
                        OnProjectProperties();
                        ExecuteCommand("AddUnit", true);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors highlight changes from the 3D model view into the schema view. For each added or
        /// removed node, the first schema node at any depth carrying the same Tag is highlighted or
        /// unhighlighted. A Reset clears all schema highlights. Nodes without a tagged counterpart
        /// are skipped.
        /// </summary>
        private void OnModelControlHighlightedNodesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var scene = ProductSchemaControl?.SceneViewer?.SceneManager;
            // Nothing is mirrored while the schema control or its scene is missing, as after
            // Clear.
            if (scene?.Scene == null)
            {
                return;
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                scene.HighlightedNodes.Clear();
            }
            else
            {
                if (e.NewItems != null)
                {
                    // The foreach casts each item to a 3D scene node; the model control's
                    // collections hold 3D nodes.
                    foreach (LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector3> node in e.NewItems)
                    {
                        var n = scene.Scene.ThisAndAllChildren().FirstOrDefault(n => n.Tag == node.Tag);
                        if (n != null)
                        {
                            scene.HighlightedNodes.AddNotContained(n);
                        }
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector3> node in e.OldItems)
                    {
                        var n = scene.Scene.ThisAndAllChildren().FirstOrDefault(n => n.Tag == node.Tag);
                        if (n != null)
                        {
                            scene.HighlightedNodes.Remove(n);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same mirroring in the other direction, from 2D schema highlights into the 3D model view,
        /// matched by Tag.
        /// </summary>
        private void OnSchemaControlHighlightedNodesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This direction has no null-conditional access, so it relies on the model control
            // still existing.
            var scene = ProductModelControl.SceneViewer.SceneManager;
            if (scene.Scene == null)
            {
                return;
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                scene.HighlightedNodes.Clear();
            }
            else
            {
                if (e.NewItems != null)
                {
                    foreach (LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> node in e.NewItems)
                    {
                        var n = scene.Scene.ThisAndAllChildren().FirstOrDefault(n => n.Tag == node.Tag);
                        if (n != null)
                        {
                            scene.HighlightedNodes.AddNotContained(n);
                        }
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> node in e.OldItems)
                    {
                        var n = scene.Scene.ThisAndAllChildren().FirstOrDefault(n => n.Tag == node.Tag);
                        if (n != null)
                        {
                            scene.HighlightedNodes.Remove(n);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a confirmed catalogue product into the selected unit's compound specification.
        /// The first component becomes a standalone connection entry. Later ones are inserted at
        /// SelectedPort, which yields the connection data used for the flange prompt. The
        /// specification is applied, then the optional flange connector and water mixing valve are
        /// offered. Finally the product and a port related to it are selected.
        /// </summary>
        private void OnNewProductSelectionConfirmed(Product product)
        {
            var unitData = SelectedUnit;
            var spec = unitData.Specification;

            UniversalCompoundSpecificationData.ConnectionData connectionData = null;
            // For the first component connectionData stays null, so TryAddFlangeConnectors returns
            // false and no flange prompt appears.
            if (spec.Data.ProductConnectionsData.Count == 0)
            {
                spec.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(product));
            }
            else
            {
                connectionData = Core.Helper.InsertComponent(SelectedUnit.Specification, SelectedPort, product);
            }
            // Applies the insertion before the follow-up prompts, so they see the updated
            // specification.
            spec.Set(spec.Owner);

            bool setSpecification = false;
            // Inside this scope the follow-up additions are collected without applying the
            // specification each time. One Set below applies them together, and only if something
            // changed.
            using (unitData.Specification.SuppressSpecificationSet())
            {
                // |= rather than || makes sure the water valve prompt is still offered after a
                // flange connector was added.
                setSpecification |= TryAddFlangeConnectors(unitData, connectionData);
                setSpecification |= TryAddWaterMixingValve(unitData, product);
            }

            if (setSpecification)
            {
                spec.Set(spec.Owner);
            }

            SelectedProduct = product;
            SelectedPort = GetSelectedPort(unitData.Unit, product);
        }

        /// <summary>
        /// Returns true only when a flange connector was actually connected. Null connectionData,
        /// no candidate port, a No answer or a cancelled picker all give false.
        /// </summary>
        private bool TryAddFlangeConnectors(UnitData unit, UniversalCompoundSpecificationData.ConnectionData connectionData)
        {
            if (connectionData == null)
            {
                return false;
            }

            // Gathers the flange properties of every product in the new connection. The first
            // property whose owner port is one of the connection's ports and whose value is unset
            // gives the parent port.
            var parentPort = connectionData.Products
                .SelectMany(p => unit.ProductFlangeProperties(p))
                .Select(p =>
                {
                    var isConnectionPort = connectionData.ConnectionPorts.Contains(p.OwnerPort);
                    LorsaRa.Common.PropertyDefinitions.Helper.TryGetValue(p, p.Owner, out object value);
                    return isConnectionPort && value == null ? p.OwnerPort : null;
                })
                .NonNull()
                .FirstOrDefault();

            if (parentPort != null && 
                NavigationService.Current.ShowMessageBox(Core.Properties.Resources.AddFlangeConnector, Core.Properties.Resources.AddFlangeConnector, BradazaMessageBoxButton.YesNo, BradazaMessageBoxImage.Question, BradazaMessageBoxResult.None) == BradazaMessageBoxResult.Yes)
            {
                var spec = unit.Specification;
                // The child port is the component port connected to the parent port; both ports
                // constrain the connector picker.
                var childPort = FlangeConnectorProperty.ConnectedComponentPort(unit, parentPort);
                return AddFlangeConnector(spec, parentPort, childPort);
            }

            return false;
        }

        /// <summary>
        /// Replaces oldUnit in its unit data with newUnit. Every other component is removed first
        /// and then the old unit, which leaves an empty specification. The new unit gets a
        /// regulator if its specification supports one and is added as the single connection entry.
        /// Port and product selection are then refreshed. First throws if no unit data contains
        /// oldUnit.
        /// </summary>
        private void OnReplaceUnitWizardWizardCompleted(LorsaRa.Products.Product oldUnit, LorsaRa.Products.Product newUnit)
        {
            var project = Model;
            if (LorsaRa.Data.Item.IsNull(newUnit) || project == null)
            {
                return;
            }

            var unitData = project.Products.First(i => i.Components.Contains(oldUnit));
            var otherComponents = unitData.Components.Except(oldUnit).ToArray();
            foreach (var component in otherComponents)
            {
                Core.Helper.RemoveComponent(unitData, component);
            }
            Core.Helper.RemoveComponent(unitData, oldUnit);

            // The new unit gets its regulator as a unit added through the wizard does
            // (Project.CreateUnitData).
            if (newUnit.Specification is LorsaRa.Products.Regulators.ISpecificationWithRegulator regulatorSpec)
            {
                regulatorSpec.Regulator = Core.Helper.SelectRegulator(regulatorSpec);
            }

            unitData.Specification.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(newUnit)
            {

            });
            // Applies the rebuilt specification to the unit before ports are queried from it.
            unitData.Specification.Set(unitData.Unit);

            // The port is chosen from the unit's ports with no product filter, and then the new
            // unit is selected as the product.
            SelectedPort = GetSelectedPort(unitData.Unit, null);
            SelectedProduct = newUnit;
        }

        /// <summary>
        /// Shared handler for both controls' selection collections; sender is the collection
        /// itself. An empty collection clears both selections. A Reset picks the first
        /// product-tagged and the first port-tagged node. Removed nodes clear whichever selection
        /// they match. For added nodes, the last product and the last port win: adding nodes tagged
        /// P1, port X, P2 leaves SelectedProduct P2 and SelectedPort X.
        /// </summary>
        private void OnSelectedNodesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Ignores the node edits made by OnSelectedProductChanged and OnSelectedPortChanged.
            if (_suppressSelectedNodesChange)
                return;

            var nodes = sender as System.Collections.IList;
            if (nodes.Count == 0)
            {
                SelectedProduct = null;
                SelectedPort = null;
            }
            else
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    var items = nodes.OfType<LorsaRa.Modelling.Scene.ISceneItem>();
                    var selectedItem = items.FirstOrDefault(n => n.Tag is Product);
                    SelectedProduct = selectedItem?.Tag as Product;
                    selectedItem = items.FirstOrDefault(n => n.Tag is IConnectionPort);
                    SelectedPort = selectedItem?.Tag as IConnectionPort;
                }

                if (e.OldItems != null)
                {
                    foreach (LorsaRa.Modelling.Scene.ISceneItem node in e.OldItems.OfType<LorsaRa.Modelling.Scene.ISceneItem>())
                    {
                        // A removed node clears the product if its tag matches; otherwise it
                        // clears the port.
                        if (SelectedProduct == node.Tag)
                        {
                            SelectedProduct = null;
                        }
                        else if (SelectedPort == node.Tag)
                        {
                            SelectedPort = null;
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (LorsaRa.Modelling.Scene.ISceneItem node in e.NewItems.OfType<LorsaRa.Modelling.Scene.ISceneItem>())
                    {
                        if (node.Tag is Product)
                        {
                            SelectedProduct = node.Tag as Product;
                        }
                        else if (node.Tag is IConnectionPort)
                        {
                            SelectedPort = node.Tag as IConnectionPort;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any property change on the contexts pushes the current context id to both controls. The
        /// null checks cover controls already dropped by Clear.
        /// </summary>
        private void OnContextsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ProductModelControl != null)
            {
                ProductModelControl.Context = Model?.Contexts.Current?.Id;
            }

            if (ProductSchemaControl != null)
            {
                ProductSchemaControl.Context = Model?.Contexts.Current?.Id;
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Base for the default export file names, to which " 2D" or " 3D" is appended. It is the
        /// project's current name when non-empty, otherwise the name of the project's entry in the
        /// projects list, and an empty string without a project.
        /// </summary>
        private string GetFileName()
        {
            var project = Model;
            if (project == null)
            {
                return string.Empty;
            }

            var name = project.Name;
            if (name != null && !name.Current.IsNullOrEmpty())
            {
                return name.Current;
            }

            return AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel.Model.First(d => d.Data == project).Name;
        }

        /// <summary>
        /// When the selected unit finishes regenerating branches, rebuilds its tree children, then
        /// restores the selection and each item's expanded state from matching items. Matching uses
        /// TreeViewModel.AreEqual. The property provider is refreshed last.
        /// </summary>
        private void OnUnitDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.SinglePropertyName() == "RegeneratingBranches")
            {
                var unitData = sender as UnitData;
                if (!unitData.RegeneratingBranches)
                {
                    var unitItem = TreeViewModel.FindItem(unitData);
                    // ToArray takes a snapshot before RegenerateChildren replaces the children; a
                    // lazy sequence would enumerate the new children instead.
                    var oldChildren = unitItem.AllChildren().ToArray();
                    var selectedItem = TreeViewModel.SelectedItem;
                    unitItem.RegenerateChildren();

                    // The selection is mapped to the regenerated child that matches the item
                    // selected before RegenerateChildren.
                    TreeViewModel.SelectedItem = unitItem.AllChildren().FirstOrDefault(i => { return TreeViewModel.AreEqual(i, selectedItem); });
                    // Each regenerated item copies IsExpanded from its old counterpart; items
                    // without one keep their default.
                    foreach (var item in unitItem.AllChildren())
                    {
                        var old = oldChildren.FirstOrDefault(i => TreeViewModel.AreEqual(i, item));
                        if (old != null)
                        {
                            item.IsExpanded = old.IsExpanded;
                        }
                    }

                    ProductPropertyProvider.OnNeedDoPropertiesOf();
                }
            }
        }

        /// <summary>
        /// A unit can't be copied while its branches regenerate.
        /// </summary>
        private bool OnCanCopy()
        {
            return SelectedUnit != null && !SelectedUnit.RegeneratingBranches;
        }

        private void OnCopy()
        {
            _clipboard = SelectedUnit;
        }

        private bool OnCanPaste()
        {
            return _clipboard != null && Model != null && !_clipboard.RegeneratingBranches;
        }

        /// <summary>
        /// Pastes a clone of the copied unit. If the clone is still regenerating branches, it is
        /// added to the project only when OnPastedUnitPropertyChanged sees regeneration finish.
        /// Otherwise it is added and selected at once.
        /// </summary>
        private void OnPaste()
        {
            var copy = _clipboard.CloneOrDefault();
            if (copy.RegeneratingBranches)
            {
                copy.PropertyChanged += OnPastedUnitPropertyChanged;
            }
            else
            {
                Model.Products.Add(copy);
                SelectedUnit = copy;
            }
        }

        private bool OnCanAddUnit()
        {
            return Model.IsNotNull();
        }

        /// <summary>
        /// Runs the new-unit wizard. A confirmed result with a compound specification gets its
        /// branches invalidated and awaited before it joins the project and becomes selected. Its
        /// first content item is then selected with a matching port, and branch flows are
        /// synchronized when the unit asks for it. The wizard data is cleared whether or not the
        /// wizard was confirmed.
        /// </summary>
        private async Task OnAddUnit()
        {
            var data = new Core.Project.Wizards.NewUnitWizard.Data(Model, false);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                var unitData = data.Result;
                var project = Model;
                if (unitData != null && unitData.Unit.Specification is UniversalCompoundSpecification && project != null && project.Products != null)
                {
                    await unitData.InvalidateBranches();
                    project.Products.Add(unitData);
                    // SelectedUnit must come first, because its change resets SelectedProduct to
                    // null and SelectedPort to the unit's first port. Product and port are set
                    // afterwards.
                    SelectedUnit = unitData;
                    var item = unitData.Unit.Content.FirstOrDefault();
                    if (item != null)
                    {
                        SelectedProduct = item.Item;
                    }
                    SelectedPort = GetSelectedPort(unitData.Unit, SelectedProduct);

                    if (unitData.SynchronizeBranchFlows)
                    {
                        unitData.SynchronizeBranches();
                    }
                }
            }

            data.Clear();
        }

        /// <summary>
        /// Adding a component needs a compound unit that is not regenerating and a selected port
        /// with a value for the region property.
        /// </summary>
        private bool OnCanAddComponent()
        {
            if (Model == null || SelectedUnit == null || SelectedPort == null)
            {
                return false;
            }
            if (!(SelectedUnit.Unit.Specification is LorsaRa.Products.Specifications.UniversalCompoundSpecification))
            {
                return false;
            }

            if (SelectedPort.Value(LorsaRa.Math.Connections.RegionConnectionReactor.RegionProperty) == null)
            {
                return false;
            }

            if (SelectedUnit.RegeneratingBranches)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the unit branch whose FlowConnectionTag equals the first flow connection tag among
        /// the selected port's connections. The component picker is limited by a condition built
        /// from that branch and port. A confirmed product is inserted by
        /// OnNewProductSelectionConfirmed.
        /// </summary>
        private void OnAddComonent()
        {
            var port = SelectedPort;
            var flowTag = port.Connections.FirstFlowConnectionTag();

            var branch = SelectedUnit.Branches.FirstOrDefault(b => b.FlowConnectionTag == flowTag);
            if (branch == null)
            {
                branch = SelectedUnit.AirInletBranch; // third circuit is dummy - use the first flow branch
                port = branch.OutputPort;
            }             
            var data = new NewComponentViewModel(Core.Properties.Resources.AddComponent, Core.Helper.CreateBranchAccessoriesCondition(branch, port), DataSource.Instance);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                OnNewProductSelectionConfirmed(data.Result.Product);
            }

            data.Clear();
        }

        /// <summary>
        /// Same checks as adding a component, except that no port is needed.
        /// </summary>
        private bool OnCanAddSensor()
        {
            if (Model == null || SelectedUnit == null)
            {
                return false;
            }

            if (!(SelectedUnit.Unit.Specification is LorsaRa.Products.Specifications.UniversalCompoundSpecification))
            {
                return false;
            }

            if (SelectedUnit.RegeneratingBranches)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Offers only one sensor specification type. A clone of the picked product, not the picked
        /// instance, is added as a standalone connection entry, and the specification is applied.
        /// </summary>
        private void OnAddSensor()
        {
            // The unit is captured before the dialog opens, and the sensor is added to that unit.
            var unitData = SelectedUnit;

            var condition = new PredicateCondition<Product>(p => p.Specification is Products.G9.Sensor.General.Specification);
            var data = new NewSensorViewModel(Core.Properties.Resources.AddComponent, condition, DataSource.Instance);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                var spec = unitData.Specification; 
                spec.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(data.SelectedProduct.Clone()));
                spec.Set(spec.Owner);
            }

            data.Clear();
        }

        private bool OnCanReplace()
        {
            // there's an issue with regenerating during replacing the unit e.g. W/o branch is not regenerated for B version of unit, hence this workaround
            if (SelectedUnit != null && SelectedUnit.RegeneratingBranches)
            {
                return false;
            }

            var product = SelectedProduct;
            if (product == null)
            {
                return false;
            }

            // Only the two unit specification types tested here can be replaced.
            return product.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification || product.Specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification;
        }

        /// <summary>
        /// Passes a clone of the chosen product to the completion step. CloneOrDefault is applied
        /// to the picked product before the replacement runs.
        /// </summary>
        private void OnReplace()
        {          
            var data = new ReplaceUnitViewModel(Model, SelectedProduct);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                OnReplaceUnitWizardWizardCompleted(SelectedProduct, data.SelectedProduct.CloneOrDefault());
            }

            data.Clear();
        }

        /// <summary>
        /// Refuses generated components, products inside a container other than a universal unit,
        /// products without a specification, unit-level specifications and regulator
        /// specifications.
        /// </summary>
        private bool OnCanRemoveComponent()
        {
            // there's an issue with regenerating during replacing the unit e.g. W/o branch is not regenerated for B version of unit, hence this workaround
            if (SelectedUnit != null && SelectedUnit.RegeneratingBranches)
            {
                return false;
            }

            var product = SelectedProduct;
            if (product == null || product.Value(Products.Helper.IsGeneratedComponentProperty))
            {
                return false;
            }

            if (product.Container.IsNotNull() && !(product.Container.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification))
            {
                return false;
            }

            var spec = product.Specification;
            if (spec == null)
            {
                return false;
            }

            if (spec is LorsaRa.Products.HVAC.Units.Specification)
            {
                return false;
            }

            if (spec is LorsaRa.Products.Regulators.ISpecificationBase)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After a confirmed removal, the product selection is cleared and the port falls back to
        /// the unit's first port.
        /// </summary>
        private void OnRemoveComponent()
        {
            var question = Core.Properties.Resources.ProjectEditor_DoYouReallyWantToDeleteTheSelectedComponent;
            if (NavigationService.Current.ShowMessageBox(question, ApplicationInfo.Instance.Name, BradazaMessageBoxButton.YesNo, BradazaMessageBoxImage.Question, BradazaMessageBoxResult.None) == BradazaMessageBoxResult.Yes)
            {
                var component = SelectedProduct;
                var unitData = SelectedUnit;
                Core.Helper.RemoveComponent(unitData, component, true);
                SelectedProduct = null;
                SelectedPort = GetSelectedPort(unitData.Unit, null);
            }
        }

        private bool OnCanRemoveUnit()
        {
            var unitData = SelectedUnit;
            return unitData != null && !unitData.RegeneratingBranches;
        }

        /// <summary>
        /// Removes the selected unit after confirmation and selects the first remaining unit, or
        /// none. The removed unit data is cleared only after the selection has moved away from it,
        /// so the change handling detaches from it first.
        /// </summary>
        private void OnRemoveUnit()
        {
            var project = Model;
            var question = Core.Properties.Resources.ProjectEditor_DoYouReallyWantToDeleteTheSelectedUnit;
            if (NavigationService.Current.ShowMessageBox(question, ApplicationInfo.Instance.Name, BradazaMessageBoxButton.YesNo, BradazaMessageBoxImage.Question, BradazaMessageBoxResult.None) == BradazaMessageBoxResult.Yes)
            {
                var unitData = SelectedUnit;
                project.Products.Remove(unitData);
                if (project.Products.Count > 0)
                {
                    SelectedUnit = project.Products.First();
                }
                else
                {
                    SelectedUnit = null;
                }

                unitData.Clear();
            }
        }

        private bool OnCanComponentProperties()
        {
            var product = SelectedProduct;
            if (product == null)
            {
                return false;
            }

            if (product.Specification == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the product detail view for the selected product with the current context id and
        /// the shared property provider.
        /// </summary>
        private void OnComponentProperties()
        {
            var vm = new ProductDetailViewModel();
            vm.Model = SelectedProduct;
            vm.ContextId = Model.Contexts.Current.Id;
            vm.ProductPropertiesProvider = ProductPropertyProvider;

            var dlg = vm;
            NavigationService.Current.NavigateTo(dlg, true);
        }

        private bool OnCanUnitProperties()
        {
            return CanExport;
        }

        /// <summary>
        /// Brackets the unit properties dialog. Schema change registration is switched off and
        /// regeneration after flow distribution is suppressed before the dialog. Both are restored
        /// afterwards, and the schema overlay is updated.
        /// </summary>
        private void OnUnitProperties()
        {
            if (ProductSchemaControl != null)
            {
                ProductSchemaControl.RegisterChanges(SelectedUnit, false);
            }
            SelectedUnit.SuppressRegenerationAfterFlowIsDistributed = true;
            var vm = new UnitPropertiesViewModel();
            vm.Model = SelectedUnit;
            var dlg = vm;
            NavigationService.Current.NavigateTo(dlg, true);

            if (ProductSchemaControl != null)
            {
                ProductSchemaControl.RegisterChanges(SelectedUnit, true);
                (ProductSchemaControl.SceneViewer as ProductSchemaControl.SchemaSceneViewerControl).UpdateOverlay();
            }
            SelectedUnit.SuppressRegenerationAfterFlowIsDistributed = false;
        }

        /// <summary>
        /// Only the product types tested here allow custom computation, depending on whether the
        /// current context id contains "Winter". A water or electric heater needs it; a water
        /// cooler needs it absent. A direct evaporator is always allowed outside it and inside it
        /// only when reversible. Any other product, or none, gives false.
        /// </summary>
        private bool OnCanCustomComputation()
        {
            if (!CanExport)
            {
                return false;
            }

            var spec = SelectedProduct?.Specification;

            var context = Model.Contexts.Current.Id;
            if (spec is LorsaRa.Products.HVAC.Components.Heater.Water.Specification || spec is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
            {
                return context.Contains("Winter");
            }
            else if (spec is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
            {
                return !context.Contains("Winter");
            }
            else if (spec is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
            {
                if (!context.Contains("Winter"))
                {
                    return true;
                }

                if ((spec as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
                {
                    return context.Contains("Winter");
                }
            }

            return false;
        }

        private void OnProjectProperties()
        {
            INavigationService menu = NavigationService.Current;
            var questionPropertyDialog = new ProjectPropertiesViewModel();
            questionPropertyDialog.Model = Model;
            menu.NavigateTo(questionPropertyDialog, true);
        }

        private bool OnCanDxf2DExport()
        {
            return CanExport;
        }

        private void OnDxf2DExport()
        {
            var data = NavigationService.Current.ShowSaveDialog(new SaveDialogData(Core.Properties.Resources.DxfExport2D, Core.Properties.Resources.DxfFiles + "|*.dxf", GetFileName() + " 2D"));
            // A null dialog result or an empty path means the user cancelled.
            if (string.IsNullOrEmpty(data?.Path))
                return;

            // Failures are logged and reported in a message box instead of propagating out of the
            // command.
            try
            {
                Helper.ExportToDxf2D(SelectedUnit.Unit, data.Path, Products.Helper.SurfaceMeshParametes);
            }
            catch (Exception exc)
            {
                ApplicationLog.Instance.AddException(exc);
                NavigationService.Current.ShowErrorMessageBox(Core.Properties.Resources.DxfExportFailed);
            }
        }

        private bool OnCanDxf3DExport()
        {
            return CanExport;
        }

        private void OnDxf3DExport()
        {
            var data = NavigationService.Current.ShowSaveDialog(new SaveDialogData(Core.Properties.Resources.DxfExport3D, Core.Properties.Resources.DxfFiles + "|*.dxf", GetFileName() + " 3D"));
            // A null result and an empty path both count as a cancelled dialog.
            if (data == null)
                return;

            if (string.IsNullOrEmpty(data.Path))
                return;

            try
            {
                Helper.ExportToDxf(SelectedUnit.Unit, data.Path);
            }
            catch (Exception exc)
            {
                ApplicationLog.Instance.AddException(exc);
                NavigationService.Current.ShowErrorMessageBox(Core.Properties.Resources.DxfExportFailed);
            }
        }

        /// <summary>
        /// Writes the schema to DXF for the winter context. For recuperator units it places a
        /// summer copy to the right. The current context and the branch timer delay are saved and
        /// changed, branch input editors are hidden for the export, and everything is restored in
        /// finally even if the export fails.
        /// </summary>
        private void OnExportSchemaToDxf()
        {
            var data = NavigationService.Current.ShowSaveDialog(new SaveDialogData(Core.Properties.Resources.DxfExport2D, Core.Properties.Resources.DxfFiles + "|*.dxf", GetFileName() + " 2D"));
            if (string.IsNullOrEmpty(data?.Path))
            {
                return;
            }

            var oldContext = Model.Contexts.Current;
            var oldBranchTimerDelay = UnitData.BranchTimerDelay;
            UnitData.BranchTimerDelay = 0; // disable regenerating branches after certain time to prevent disabling branch input editors

            try
            {
                ProductSchemaControl.TypedSceneViewer.ShowBranchInputEditors = false;

                // First throws if no context has the winter id; the catch below reports that as a
                // failed export.
                Model.Contexts.Current = Model.Contexts.First(c => c.Id == Core.Contexts.WinterContextId);

                var nodes = new List<LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>>();
                // The bounds are taken once, in the winter context, and also position the summer
                // copy.
                var bounds = ProductSchemaControl.SceneViewer.SceneManager.Scene.BoundingBox;

                double sizeX = 0;
                double sizeY = 0;
                
                if (bounds != null)
                {
                    // The summer copy is shifted by 2.5 half-widths, or 1.25 full widths. For a
                    // half size of 400 it starts 1000 units right of the winter schema. Headers
                    // sit at the scene's half height.
                    sizeX = bounds.HalfSize.X1 * 2.5;
                    sizeY = bounds.HalfSize.X2;
                }

                AddNodes(ProductSchemaControl.SceneViewer, 0, sizeY, Core.Properties.Resources.Winter, nodes);

                if (SelectedUnit?.HVACUnit?.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                {
                    Model.Contexts.Current = Model.Contexts.First(c => c.Id == Core.Contexts.SummerContextId);
                    AddNodes(ProductSchemaControl.SceneViewer, sizeX, sizeY, Core.Properties.Resources.Summer, nodes);
                }

                // Coordinates are written with millimetres, the product of the SI metre and the
                // milli prefix, as the unit.
                LorsaRa.Modelling.IO.Dxf.Write(new LorsaRa.Modelling.IO.Dxf.ExportData(data.Path, nodes, Helper.DXFExportSceneViewMode, LorsaRa.Common.Qualities.Helper.Multiply(LorsaRa.Common.Qualities.SI.Base.Meter, LorsaRa.Common.Qualities.SI.Prefixes.Milli)));
            }
            catch (Exception exc)
            {
                ApplicationLog.Instance.AddException(exc);
                NavigationService.Current.ShowErrorMessageBox(Core.Properties.Resources.DxfExportFailed);
            }
            finally
            {
                ProductSchemaControl.TypedSceneViewer.ShowBranchInputEditors = true;
                Model.Contexts.Current = oldContext;
                UnitData.BranchTimerDelay = oldBranchTimerDelay;
            }
        }

        /// <summary>
        /// Opens a flange connector picker limited by a condition built from both ports. The chosen
        /// connector is connected at firstPort only. Returns true only when a product was chosen.
        /// </summary>
        private bool AddFlangeConnector(UniversalCompoundSpecification specification, IConnectionPort firstPort, IConnectionPort secondPort)
        {
            bool specificationUpdated = false;
            var condition = Core.Helper.CreateFlangeConenctorCondition(firstPort, secondPort);
            var data = new NewComponentViewModel(Core.Properties.Resources.AddFlangeConnector, condition, DataSource.Instance);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                var result = data.Result;
                if (result != null)
                {
                    Core.Helper.ConnectFlangeConnector(specification, firstPort, result.Product, false);
                    specificationUpdated = true;
                }
            }

            data.Clear();

            return specificationUpdated;
        }

        /// <summary>
        /// Opens a water mixing valve picker for the given component, with a custom comparer and
        /// initial selection index, and connects the chosen valve to the component. Returns true
        /// only when a valve was chosen.
        /// </summary>
        private static bool AddWaterMixingValve(UniversalCompoundSpecification specification, Product component)
        {
            var dataSource = DataSource.Instance;
            bool specificationUpdated = false;
            var condition = Core.Helper.CreateWaterMixingValveCondition(component.Specification as LorsaRa.Products.HVAC.Components.Specification);
            var data = new NewComponentViewModel(Core.Properties.Resources.AddWaterMixingValve, condition, dataSource, Products.Helper.EsuComparer, initialSelectionIndex: 3);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                var result = data.Result;
                if (result != null)
                {
                    Products.Helper.ConnectWaterMixingValve(specification, component, result.Product);
                    specificationUpdated = true;
                }
            }

            data.Clear();

            return specificationUpdated;
        }

        /// <summary>
        /// The regulator picker combines the regulator condition derived from the specification
        /// with the exclusion of one specification type. A chosen non-null product becomes the
        /// regulator, and the port selection is recomputed.
        /// </summary>
        private void AddRegulation(LorsaRa.Products.Regulators.ISpecificationWithRegulator specification)
        {
            var condition = new LorsaRa.Common.Conditions.ConditionGroup<Product>(new LorsaRa.Common.Conditions.ICondition<Product>[]
                {
                    AlvoNor.SpecificationToRegulatorConditionCoverter.CreateCondition(specification),
                    new PredicateCondition<Product>(p => !(p.Specification is Products.G9.Universal.Specification))
                });

            var data = new NewComponentViewModel(Core.Properties.Resources.AddRegulation, condition, DataSource.Instance);
            if (NavigationService.Current.NavigateTo(data, false) == true)
            {
                var result = data.Result;
                if (result != null && LorsaRa.Data.Item.IsNotNull(result.Product))
                {
                    specification.Regulator = result.Product;
                    SelectedPort = GetSelectedPort(SelectedUnit.Unit, SelectedProduct);
                }
            }

            data.Clear();
        }

        /// <summary>
        /// Needs a selected unit that has an HVAC unit and is not regenerating.
        /// </summary>
        private bool OnCanAddRegulation()
        {
            var unit = SelectedUnit;
            return unit != null && LorsaRa.Data.Item.IsNotNull(unit.HVACUnit) && !unit.RegeneratingBranches;
        }

        private void OnAddRegulation()
        {
            AddRegulation(SelectedUnit.HVACUnit.Specification as LorsaRa.Products.Regulators.ISpecificationWithRegulator);
        }

        /// <summary>
        /// Requires an HVAC unit and excludes two specification types whose UnitSize is at or below
        /// 3600 and 1200 respectively, plus a third type entirely.
        /// </summary>
        private bool OnCanAddAntivibrationCoupling()
        {
            var unit = SelectedUnit;
            if (LorsaRa.Data.Item.IsNull(unit?.HVACUnit))
            {
                return false;
            }

            if (unit.HVACUnit.Specification is Products.G3.DuoventCompactDVTop2018.Specification && (unit.HVACUnit.Specification as Products.G3.DuoventCompactDVTop2018.Specification).UnitSize <= 3600)
            {
                return false;
            }

            if (unit.HVACUnit.Specification is Products.G3.DuoventCompact2018.Specification && (unit.HVACUnit.Specification as Products.G3.DuoventCompact2018.Specification).UnitSize <= 1200)
            {
                return false;
            }

            if (unit.HVACUnit.Specification is Products.G2.RM.Specification)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For each HVAC unit port not yet used by any connection entry and having a region
        /// condition, it looks for the first catalogue antivibration coupling that satisfies the
        /// condition and belongs to the unit's specification family. A clone is connected on the
        /// appropriate side, and the specification is applied once at the end.
        /// </summary>
        private void OnAddAntivibrationCoupling()
        {
            var hvac = SelectedUnit.HVACUnit;
            var spec = SelectedUnit.Unit.Specification as LorsaRa.Products.HVAC.Units.Universal.Specification;
            var ports = hvac.Ports();

            var coresSpecificationType = hvac.Specification.GetType().FullName;
            // Strips the trailing ".Specification" from the full type name to get a family prefix;
            // a type A.B.Unit.Specification gives A.B.Unit. Couplings qualify only when their own
            // specification type name starts with this prefix.
            coresSpecificationType = coresSpecificationType.Remove(coresSpecificationType.Length - ".Specification".Length, ".Specification".Length);

            // AntivibrationCoupling is added only if there is no connection between port and product port. ProductPort area contain area of port
            foreach (var port in ports)
            {
                if (spec.Data.ProductConnectionsData.Any(d => d.InputProductPort == port || d.OutputProductPort == port))
                {
                    continue;
                }

                ICondition<Product> portCondition = Core.Helper.CreatePortRegionCondition(port);
                if (portCondition == null)
                {
                    continue;
                }

                var antivibrationCoupling = DataSource.Instance.Query<Product>().AsEnumerable().FirstOrDefault(p =>
                {
                    if (!(p.Specification is LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification))
                    {
                        return false;
                    }

                    if (!portCondition.IsSatisfied(p))
                    {
                        return false;
                    }

                    var type = p.Specification.GetType().FullName;
                    if (type.StartsWith(coresSpecificationType))
                    {
                        return true;
                    }

                    return false;
                });

                if (antivibrationCoupling == null)
                    continue;

                antivibrationCoupling = antivibrationCoupling.CloneOrDefault();
                var acPorts = antivibrationCoupling.Ports();

                // For an input port the coupling's second port feeds the unit; otherwise the unit
                // port feeds the coupling's first port. Inlet and outlet ports are handled the
                // same way, and ports that are neither are skipped.
                if (port.IsAirInletFlowPort())
                {
                    if (hvac.IsInput(port))
                    {
                        var d = spec.CreateConnectionData(antivibrationCoupling, acPorts.ElementAt(1), hvac, port);
                        spec.Data.ProductConnectionsData.Add(d);
                    }
                    else
                    {
                        var d = spec.CreateConnectionData(hvac, port, antivibrationCoupling, acPorts.First());
                        spec.Data.ProductConnectionsData.Add(d);
                    }
                }
                else if (port.IsAirOutletFlowPort())
                {
                    if (hvac.IsInput(port))
                    {
                        var d = spec.CreateConnectionData(antivibrationCoupling, acPorts.ElementAt(1), hvac, port);
                        spec.Data.ProductConnectionsData.Add(d);
                    }
                    else
                    {
                        var d = spec.CreateConnectionData(hvac, port, antivibrationCoupling, acPorts.First());
                        spec.Data.ProductConnectionsData.Add(d);
                    }
                }
            }

            spec.Set(spec.Owner);
        }

        /// <summary>
        /// Waits for a pasted clone to finish regenerating, then adds it to the project and selects
        /// it. If the project is gone by then, the unit is not added.
        /// </summary>
        private void OnPastedUnitPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var unit = sender as UnitData;
            if (!unit.RegeneratingBranches)
            {
                // remove the handler only after regeneration completes
                unit.PropertyChanged -= OnPastedUnitPropertyChanged;
                var model = Model;
                if (model != null)
                {
                    model.Products.Add(unit);
                    SelectedUnit = unit;
                }
            }
        }

        /// <summary>
        /// Appends export nodes for one schema copy: a header text at the given offsets, each
        /// top-level scene child converted to 3D and shifted by horizontalOffset, and the render
        /// window's 2D overlay children. Overlay children are cloned and mapped from the overlay's
        /// world space through the viewport into the main scene's world space before the same
        /// shift.
        /// </summary>
        private static void AddNodes(ISceneViewerHost<Vector2> sceneViewer, double horizontalOffset, double headerVerticalOffset, string header, List<LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>> nodes)
        {
            var scene = sceneViewer.SceneManager.Scene;
            var renderScene = sceneViewer.CurrentRenderWindow;
            var translate = MatrixD3.Translation(horizontalOffset, 0, 0);
            var translate2 = MatrixD2.Translation(horizontalOffset, 0);

            nodes.Add(new LorsaRa.Modelling.Scene.Nodes.D3.TextNode(header, new LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector3>("Arial", 9, LorsaRa.Common.Colors.Colors.White))
            {
                Transformation = MatrixD3.Translation(horizontalOffset, headerVerticalOffset, 0)
            });

            foreach (LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> child in scene.Children)
            {
                var c = child.ConvertTo3D();
                c.Transform(translate);
                nodes.Add(c);
            }

            if (renderScene != null)
            {
                scene = renderScene.SceneViewer2D.SceneManager.Scene;
                foreach (LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> child in scene.Children)
                {
                    // The matrices are appended in order: overlay world to viewport, then viewport
                    // to main world, then the horizontal shift.
                    var tranformation = renderScene.SceneViewer2D.WorldToViewport.ToMatrixD2();
                    tranformation.Append(renderScene.SceneViewer.ViewportToWorld.ToMatrixD2());
                    tranformation.Append(translate2);

                    // The overlay node is cloned before it is transformed, so the nodes shown on
                    // screen are not moved.
                    var node2D = child.CloneOrDefault();
                    node2D.Transform(tranformation);
                    nodes.Add(node2D.ConvertTo3D());
                }
            }
        }

        /// <summary>
        /// Returns the input flow for the given context and connection tag. It takes the flow from
        /// the path found along that tag, or else the branch data's input flow when it is a Flow.
        /// It is null when neither exists.
        /// </summary>
        private static DynamicProperties GetInputFlow(UnitData unitData, List<LorsaRa.Common.Connections.ConnectionPath> paths, string context, string connectionTag)
        {
            var rootPath = LorsaRa.Physics.Flows.Connections.Helper.FindAlongFlowTag(paths, connectionTag);
            var flow = rootPath?.Input?.GetFlow(context);
            if (flow == null)
            {
                var branchData = unitData.GetBranchData(context, connectionTag);
                if (branchData == null)
                {
                    return null;
                }

                flow = branchData.InputFlow as LorsaRa.Physics.Flows.Flow;
            }

            return flow;
        }

        /// <summary>
        /// Builds new branch data with the same tag, a cloned flow, and the original pressure loss,
        /// requested output temperature and requested volume flow.
        /// </summary>
        private static UnitData.BranchData CopyWithFlow(UnitData.BranchData branchData, DynamicProperties flow)
        {
            return new UnitData.BranchData(branchData.FlowConnectionTag, flow.CloneOrDefault())
            {
                ExternPressureLoss = branchData.ExternPressureLoss,
                RequestedOutputTemperature = branchData.RequestedOutputTemperature,
                RequestedVolumeFlow = branchData.RequestedVolumeFlow
            };
        }

        /// <summary>
        /// Only water heaters prompt for a mixing valve. Returns true only when the user agrees and
        /// picks a valve.
        /// </summary>
        private static bool TryAddWaterMixingValve(UnitData unit, Product insertedProduct)
        {
            if (insertedProduct.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
            {
                var question = AlvoNor.Core.Properties.Resources.AddWaterMixingValve;
                if (NavigationService.Current.ShowMessageBox(question, question, BradazaMessageBoxButton.YesNo, BradazaMessageBoxImage.Question, BradazaMessageBoxResult.None) == BradazaMessageBoxResult.Yes)
                {
                    return AddWaterMixingValve(unit.Specification, insertedProduct);
                }
            }

            return false;
        }

        #endregion

        #region nested types

        /// <summary>
        /// Supplies the properties shown for report items and products. Product lists gain the
        /// selected unit's flange and water valve properties once its branches are generated.
        /// </summary>
        public class PropertyProvider : FilteredPropertiesProvider
        {
            #region fields

            private ProjectViewModel _projectViewModel;

            #endregion

            #region constructors

            public PropertyProvider(ProjectViewModel projectViewModel)
                : base(null)
            {
                _projectViewModel = projectViewModel;
            }

            #endregion

            #region methods

            /// <summary>
            /// A report item lists its own properties first, then the properties of its wrapped
            /// value as sub-properties of ValueProperty. Value properties whose unwrapped name
            /// already appears are skipped: an item with Name, whose value has Name and Weight,
            /// gains only Weight.
            /// </summary>
            protected override void DoPropertiesOf(object item, List<LorsaRa.Common.PropertyDefinitions.IProperty> properties)
            {
                if (item is BaseItem)
                {
                    var phi = item as BaseItem;
                    properties.AddRange(phi.Properties);
                    foreach (var p in PropertiesOf(phi.Value))
                    {
                        var propertyName = p.Unwrap(true).Name;
                        if (!properties.Any(p2 => string.Equals(p2.Unwrap(true).Name, propertyName)))
                        {
                            properties.Add(BaseItem.ValueProperty.SubProperty(p));
                        }
                    }
                }
                else
                {
                    // Any other item gets the base properties. The flange property set is always
                    // appended once branches are generated, and the valve property only when one
                    // exists.
                    var unit = _projectViewModel.SelectedUnit;
                    base.DoPropertiesOf(item, properties);
                    if (unit != null && unit.AreBranchesGenerated())
                    {
                        var flangeProperties = unit.ProductFlangeProperties(item as Product);
                        var valveProperty = unit.WaterMixingValveProperty(item as Product);
                        if (valveProperty != null)
                        {
                            properties.Add(flangeProperties);
                            properties.Add(valveProperty);
                        }
                        else
                        {
                            properties.Add(flangeProperties);
                        }
                    }
                }
            }

            /// <summary>
            /// Every item is accepted as valid.
            /// </summary>
            protected override bool DoIsValid(object item)
            {
                return true;
            }

            #endregion
        }

        #endregion

    }
}
