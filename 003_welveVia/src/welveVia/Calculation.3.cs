using CoilDesign;

namespace welveVia
{
    public partial class Calculation
    {
        private VariableList coilStore;
        /// <summary>
        /// Throws if coilStore is still null; nothing here assigns it.
        /// </summary>
        public int Count { get { return coilStore.Items.Count; } }
    }
}
