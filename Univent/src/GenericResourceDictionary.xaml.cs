using System.Windows;

namespace Univent
{
    /// <summary>
    /// Interaction logic for Generic.xaml
    /// </summary>
    public partial class GenericResourceDictionary : ResourceDictionary
    {
    }
}
