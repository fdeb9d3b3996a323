/*
 * Lists four wizard categories stored as a byte, numbered 0 to 3 in declaration order.
 */
namespace AlvoNor.Core.Project.Wizards
{
    public enum Category : byte
    {
        InletUnit,
        RecuperationUnit,
        ResidencyRecuperationUnit,
        Catalog
    }
}
