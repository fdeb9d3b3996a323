using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// A named record of the catalogue that is neither a product nor a group.
    /// </summary>
    public class Data : ItemWithNameDescription
    {
        #region Class Activator

        public new class Activator : ItemWithNameDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion
    }
}
