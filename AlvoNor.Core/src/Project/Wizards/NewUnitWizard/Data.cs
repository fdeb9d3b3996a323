using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using AlvoNor.Core.Properties;
using Action = System.Action;

namespace AlvoNor.Core.Project.Wizards.NewUnitWizard;
/// <summary>
/// Wizard data for adding a unit: page one holds name and category, page two holds product and flow
/// values; Result builds the unit from both.
/// </summary>
public class Data : SimpleWizardDataBase
{
    #region Member variables

    /// <summary>
    /// Indicates if changing the project properties is possible or not.
    /// </summary>
    private readonly bool _allowProjectProperties;

    /// <summary>
    /// The associated project of this wizard.
    /// </summary>
    private Project _project;
    #endregion
    #region Construction, destruction

    /// <summary>
    /// Constructs a new Data instance.
    /// </summary>
    /// <param name="project">The project to create the data for. Must not be null.</param>
    /// <param name="allowProjectProperties">States if the project properties could be changed or not.</param>
    public Data(Project project, bool allowProjectProperties) : base(null)
    {
        ValidationHelper.ValidateNonNullArgument(project, nameof(project));

        using (Pages.SuppressChangeNotifications())
        {
            PageOneData pageOne = new PageOneData
            {
                UnitName = $"{Resources.DefaultUnitName} {project.Products.Count + 1}"
            };
            // 1st page
            Pages.Add(pageOne);
            // 2nd page
            Pages.Add(new PageTwoData(pageOne, project));
            // Notifications are suppressed while pages are added, so no page change fires before
            // both pages exist; the wizard then starts on the first page.
            Pages.CurrentIndex = 0;
        }
        // Assigned after the pages are built; the second page receives the project directly, not
        // through this field.
        _project = project;
        _allowProjectProperties = allowProjectProperties;
    }
    #endregion
    #region Public properties

    /// <summary>
    /// The described <see cref="Project"/>.
    /// </summary>
    public Project Project => _project;
    #endregion
    #region Protected methods

    /// <summary>
    /// Does initialize the commands.
    /// </summary>
    protected override void InitCommands()
    {
        base.InitCommands();
        // Replace standard finish with own
        Commands.Remove(nameof(Finish));
        // The standard finish command is replaced so this override of CanFinish and the Add
        // caption are used.
        Commands.Add(Finish, CanFinish, nameof(Finish),
                     LorsaRa.Common.Properties.Resources.Add);
    }

    /// <summary>
    /// Checks if finish is possible. In addition to the base implementation,
    /// <see cref="PageTwoData"/> is checked.
    /// </summary>
    /// <returns>If this wizard can finish or not.</returns>
    public override bool CanFinish()
    {
        if (!base.CanFinish())
        {
            return false;
        }
        var lastPage = PageTwoData;
        // Finishing is only offered on the last page, never from the first page even when a
        // product was selected earlier.
        if (lastPage == null || !ReferenceEquals(CurrentPage, lastPage))
        {
            return false;
        }
        // Finishing waits until the product list has loaded, so a selection from a stale list
        // cannot be finished.
        return !lastPage.IsLoadingItems && lastPage.SelectedProduct != null;
    }

    /// <summary>
    /// Overridden to set the selected <see cref="Product"/> of the last page to null.
    /// </summary>
    public override void GoBack()
    {
        // Selected product might not be reachable any more.
        if (CurrentPage is PageTwoData)
        {
            ((PageTwoData)CurrentPage).SelectedProduct = null;
        }
        // The selection is cleared before leaving the second page, so returning there requires a
        // new product choice.
        base.GoBack();
    }

    /// <summary>
    /// Does remove all pages and deinitializes the wizard so it can be reused again.
    /// </summary>
    public override void Clear()
    {
        foreach (var page in Pages)
        {
            if (page is IPageData)
            {
                ((IPageData)page).Clear();
            }
        }
        // Pages are cleared only after each page cleared its own data; the project reference is
        // dropped so the wizard can be reused with another one.
        Pages.Clear();
        _project = null;
        base.Clear();
    }
    #endregion
    #region Public methods / functions

    /// <summary>
    /// Gets the result for the wizard.
    /// </summary>
    public UnitData Result
    {
        get
        {
            var pageOne = PageOneData;
            var pageTwo = PageTwoData;
            // Null until a product is selected on the second page.
            if (pageOne == null || pageTwo == null || pageTwo.SelectedProduct == null)
            {
                return null;
            }
            // The selected product is cloned so the new unit never shares the instance held by the
            // page's product list.
            var product = pageTwo.SelectedProduct.CloneWithContext(new CloningContext(false));
            var unitData = Project.CreateUnitData(product, pageOne.UnitName);
            unitData.SynchronizeBranchFlows = pageTwo.OutletSameAsInlet;
            unitData.CanUnsynchronizeBranchFlows = pageTwo.CanHaveDifferentInletAndOutlet;
            Project.SetupUnitBranchData(unitData, pageTwo.InletVolumeFlow, pageTwo.InletExternalPressureLoss,
                                        pageTwo.RequestedTemperature, pageTwo.RequestedSummerTemperature,
                                        pageTwo.OutletVolumeFlow, pageTwo.OutletExternalPressureLoss);
            
            // If a catalog unit has been created some checks for the requested volume flow need
            // to be ensured.
            if (pageOne.UnitCategory == Category.Catalog)
            {
                // If a selected catalog product has a unit conversion map, the volume flow data
                // might be changed. For catalog units somehow the requested must match a possible (
                // discreet) value.
                unitData.SetRequestedVolumeFlowToValidValue();
            }
            return unitData;
        }
    }

    /// <summary>
    /// Get the page one data.
    /// </summary>
    public PageOneData PageOneData => Pages.OfType<PageOneData>().FirstOrDefault();

    /// <summary>
    /// Get the page two data.
    /// </summary>
    public PageTwoData PageTwoData => Pages.OfType<PageTwoData>().FirstOrDefault();
    #endregion

    #region Protected methods

    /// <summary>
    /// Overridden to auto load products on selecting the <see cref="PageTwoData"/>.
    /// </summary>
    /// <param name="propertyName">The property name.</param>
    /// <param name="newValue">The new value. Might be null.</param>
    /// <param name="oldValue">The old value. Might be null.</param>
    protected override void DoOnPropertyChanged(string propertyName, object newValue = null,
        object oldValue = null)
    {
        base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        // Entering the second page switches on automatic loading of its products.
        if (propertyName == nameof(CurrentPage) && CurrentPage is PageTwoData)
        {
            ((PageTwoData)CurrentPage).AutoLoadItems = true;
        }
    }
    #endregion

    /// <summary>
    /// Chooses which second-page properties are displayed, depending on the category chosen on page
    /// one.
    /// </summary>
    public class FlowPropertiesProvider : PropertyProvider
    {
        public static readonly FlowPropertiesProvider Instance = new FlowPropertiesProvider();
        /// <summary>
        /// The outlet group taken from the outlet volume flow metadata; when outlet equals inlet,
        /// every property in this group is shown read-only.
        /// </summary>
        private static readonly object _outletGroup;
        private static readonly IList<IProperty> _residencyRecuperationUnitProperties;
        private static readonly IList<IProperty> _recuperationUnitProperties;
        private static readonly IList<IProperty> _inletUnitProperties;
        #region Construction, destruction

        static FlowPropertiesProvider()
        {
            _outletGroup = Metadata.Group[PageTwoData.OutletVolumeFlowProperty.Metadata];

            _recuperationUnitProperties = new List<IProperty>();
            _recuperationUnitProperties.Add(PageTwoData.InletVolumeFlowProperty);
            _recuperationUnitProperties.Add(PageTwoData.InletExternalPressureLossProperty);
            _recuperationUnitProperties.Add(PageTwoData.OutletVolumeFlowProperty);
            _recuperationUnitProperties.Add(PageTwoData.OutletExternalPressureLossProperty);
            _recuperationUnitProperties.Add(PageTwoData.RequestedTemperatureProperty);
            _recuperationUnitProperties.Add(PageTwoData.RequestedSummerTemperatureProperty);
            _recuperationUnitProperties.Add(PageTwoData.LocationProperty);
            _recuperationUnitProperties.Add(PageTwoData.WinterInputTemperatureProperty);
            _recuperationUnitProperties.Add(PageTwoData.WinterInputRelativeHumidityProperty);
            _recuperationUnitProperties.Add(PageTwoData.SummerInputTemperatureProperty);
            _recuperationUnitProperties.Add(PageTwoData.SummerInputRelativeHumidityProperty);
            _recuperationUnitProperties.Add(PageTwoData.OutletSameAsInletProperty);

            _residencyRecuperationUnitProperties = new List<IProperty>();
            _residencyRecuperationUnitProperties.Add(PageTwoData.InletVolumeFlowProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.InletExternalPressureLossProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.OutletVolumeFlowProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.OutletExternalPressureLossProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.RequestedTemperatureProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.RequestedSummerTemperatureProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.WinterInputTemperatureProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.WinterInputRelativeHumidityProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.SummerInputTemperatureProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.SummerInputRelativeHumidityProperty);
            _residencyRecuperationUnitProperties.Add(PageTwoData.LocationProperty);

            _inletUnitProperties = new List<IProperty>();
            _inletUnitProperties.Add(PageTwoData.InletVolumeFlowProperty);
            _inletUnitProperties.Add(PageTwoData.InletExternalPressureLossProperty);
            _inletUnitProperties.Add(PageTwoData.RequestedTemperatureProperty);
            _inletUnitProperties.Add(PageTwoData.WinterInputTemperatureProperty);
            _inletUnitProperties.Add(PageTwoData.WinterInputRelativeHumidityProperty);
            _inletUnitProperties.Add(PageTwoData.LocationProperty);
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Checks if provides properties for the given item which must have at least the type of
        /// <see cref="PageTwoData"/>.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>If provides.</returns>
        protected override bool DoIsValid(object item) => item is PageTwoData;

        /// <summary>
        /// Gets the properties of the given item.
        /// </summary>
        /// <param name="item">The item to return the properties of.</param>
        /// <param name="properties">The destination collection for the properties.</param>
        protected override void DoPropertiesOf(object item, List<IProperty> properties)
        {
            var pageData = item as PageTwoData;
            var pageOne = pageData.PageOneData;
            if (pageOne == null)
            {
                // Without a first page the category is unknown, so no properties are provided.
                return;
            }
            if (pageOne.UnitCategory == Category.InletUnit)
            {
                properties.AddRange(_inletUnitProperties);
                return;
            }
            if (pageOne.UnitCategory == Category.RecuperationUnit)
            {
                // If outlet flow is same as inlet flow the properties must not be displayed.
                if (pageData.OutletSameAsInlet)
                {
                    // Each property is cloned with its own metadata before the read-only flag is
                    // set, so the shared static lists keep their editable metadata for the next
                    // call.
                    foreach (var prop in _recuperationUnitProperties
                        .Select(p => p.CloneWithForcedMetadata()).ToArray())
                    {
                        // Only properties in the outlet group are locked; inlet, temperature and
                        // climate values stay editable.
                        if (Metadata.Group[prop.Metadata].Equals(_outletGroup))
                        {
                            Metadata.IsReadOnly[prop.Metadata] = true;
                        }
                        properties.Add(prop);
                    }
                    return;
                }
                else
                {
                    properties.AddRange(_recuperationUnitProperties);
                    return;
                }
            }
            // Any category other than inlet and recuperation units, including Catalog, falls
            // through to the residency recuperation set, which has no outlet-same-as-inlet switch.
            properties.AddRange(_residencyRecuperationUnitProperties);
        }
        #endregion
    }

    /// <summary>
    /// Marker interface for wizard pages.
    /// </summary>
    public interface IPageData : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Clears the page data.
        /// </summary>
        void Clear();
    }
}
