using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace welveVia
{
    /// <summary>
    /// The refrigerant distributor catalogue T_DISTRIBUZIONI, parsed once per process.
    /// </summary>
    [DataContract()]
    internal class XML_T_DISTRIBUZIONI
    {
        static XML_T_DISTRIBUZIONI instance;
        List<XML_T_DISTRIBUZIONE> distribuzioniList;

        private XML_T_DISTRIBUZIONI()
        {
            try
            {
                DataContractSerializer sReader = new DataContractSerializer(typeof(List<XML_T_DISTRIBUZIONE>));
                var TinXmlMs = new MemoryStream(Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_DISTRIBUZIONI));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(TinXmlMs, new XmlDictionaryReaderQuotas());
                // If the resource fails to load, DistribuzioniList stays null and the queries
                // below answer nothing.
                DistribuzioniList = (List<XML_T_DISTRIBUZIONE>)sReader.ReadObject(reader);
                TinXmlMs.Close();
            }
            catch
            {
            }
        }

        [DataMember()]
        internal List<XML_T_DISTRIBUZIONE> DistribuzioniList { get => distribuzioniList; set => distribuzioniList = value; }

        internal static XML_T_DISTRIBUZIONI GetInstance()
        {
            if (instance == null)
            {
                instance = new XML_T_DISTRIBUZIONI();
            }
            return instance;
        }

        /// <summary>
        /// The smallest distributor of the plant, with the given OP_66 and OP_67 codes, that has
        /// at least as many outlets as asked for; null when none has.
        /// </summary>
        internal XML_T_DISTRIBUZIONE FindLowestDistribution(int op66, int op67, double outlets)
        {
            try
            {
                return DistribuzioniList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.Op66Code == op66 && x.Op67Code == op67 && x.NetValue >= outlets)
                    .OrderBy(x => x.NetValue).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }
    }
}
