/*
 * Reports how many items coilStore holds, read fresh on every access.
 */
using CoilDesign;

namespace welveVia
{
    public partial class Calculation
    {
        public int Count { get { return coilStore.Items.Count; } }
    }
}
