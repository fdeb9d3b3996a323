/*
 * Holds one unit entry, an integer ID and its UM text, as read by DataContractSerializer.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// Class to model a unit of measure entry
    /// </summary>
    [DataContract()]
    class XML_UnitM
    {
        

        /// <summary>
        /// DataContractSerializer does not run this constructor when reading, so only objects built
        /// in code get ID 0 and an empty UM.
        /// </summary>
        internal XML_UnitM()
        {
            this.XML_UnitM_Costructor(0, "");
        }

        [DataMember()]
        internal int ID { get; set; }

        [DataMember()]
        internal string UM { get; set; }

        private void XML_UnitM_Costructor(int id, string um)
        {
            this.ID = id;
            this.UM = um;
        }

    }
}
