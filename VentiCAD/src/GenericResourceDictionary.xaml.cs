/*
 * Code-behind for a resource dictionary; its constructor adds no behavior.
 */
namespace VentiCAD;

public partial class GenericResourceDictionary
{
    #region Construction

    public GenericResourceDictionary()
    {
    }

    #endregion
}
