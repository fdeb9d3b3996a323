// Stand-in for the outside ERICEC counterflow plate-exchanger calculator: its option enums, with
// the members AlvoNor.Products's ERI and RV recuperation characteristics use. Not the vendor's code.
namespace ERICEC.Enums
{
    /// <summary>Plate material.</summary>
    public enum MaterialType
    {
        Aluminium,
    }

    /// <summary>Gap between the plates: 2.4 mm by default, 3.4 mm for the high one.</summary>
    public enum PlatesDistance
    {
        DefaultPlatesDistance,
        HighPlatesDistance,
    }

    /// <summary>Arrangement of the streams; L is the plain counterflow.</summary>
    public enum AirflowType
    {
        L,
    }

    /// <summary>Energy efficiency classes, from none to the best.</summary>
    public enum EnergyEfficiencyClass
    {
        None,
        L05E,
        L07B,
        L10B,
        L10H,
    }
}
