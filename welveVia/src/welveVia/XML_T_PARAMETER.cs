/*
 * Data contract for one plant parameter record: an id, a code, a numeric value and the owning
 * plant id. DataContractSerializer reads and writes it through the four DataMember properties.
 */
using System.Security.Principal;
using System.Xml.Serialization;
using System.Runtime;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Security;


namespace welveVia
{
    /// <summary>
    /// plant parameters
    /// </summary>

    [DataContract]
    internal class XML_T_PARAMETER
    {
        private int id = 0;
        private string code = "";
        private double value = 0;
        private int idPlant = 0;

        /// <summary>
        /// With no Order set, DataContractSerializer expects the elements in alphabetical order:
        /// CODE, ID, IDPLANT, VALUE.
        /// </summary>
        [DataMember]
        internal int ID
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        internal string CODE
        {
            get { return code; }
            set { code = value; }
        }

        [DataMember]
        internal double VALUE
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Paired with CODE as the lookup key in ParameterCache.GetParameterValue.
        /// </summary>
        [DataMember]
        internal int IDPLANT
        {
            get { return idPlant; }
            set { idPlant = value; }
        }
    }
}
