using LorsaRa.Common.Events;

namespace AlvoNor.Core.Project.Wizards.NewUnitWizard;

/// <summary>
/// The page one data. Contains selection for unit categories and properties of a unit.
/// </summary>
public class PageOneData : NotifyPropertyChangeSimple, Data.IPageData
{
    #region Public static fields

    /// <summary>
    /// The available categories values.
    /// </summary>
    public static Category[] AvailableCategoriesValue = new Category[]
    {
        Category.InletUnit,
        Category.ResidencyRecuperationUnit,
        Category.RecuperationUnit,
        Category.Catalog
    };
    #endregion

    #region Member variables

    /// <summary>
    /// The currently selected category.
    /// </summary>
    private Category _unitCategory;

    /// <summary>
    /// The entered unit name.
    /// </summary>
    private string _unitName;
    #endregion

    #region Construction, destruction

    /// <summary>
    /// Constructs a new PageOneData instance.
    /// </summary>
    public PageOneData()
    {
        // New units default to the recuperation category.
        _unitCategory = Category.RecuperationUnit;
        // Every page shares the same static array, so changing its contents affects all instances.
        AvailableCategories = AvailableCategoriesValue;
    }
    #endregion

    #region Public properties

    /// <summary>
    /// The entered unit name.
    /// </summary>
    public string UnitName
    {
        get => _unitName;
        // Change notification is raised only when the name differs by ordinal string comparison.
        set => SetValue(nameof(UnitName), !string.Equals(value, _unitName), value, ref _unitName);
    }

    /// <summary>
    /// The currently selected category.
    /// </summary>
    public Category UnitCategory
    {
        get => _unitCategory;
        set => SetValue(nameof(UnitCategory), value != _unitCategory, value, ref _unitCategory);
    }

    /// <summary>
    /// The available categories.
    /// </summary>
    public Category[] AvailableCategories { get; }
    #endregion

    #region IPageData Members

    /// <summary>
    /// Clears the page data.
    /// </summary>
    public void Clear()
    {
        // nothing to do
    }
    #endregion
}
