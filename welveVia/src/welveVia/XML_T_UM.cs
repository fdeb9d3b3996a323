/*
 * Reads the unit-of-measure list from the XML text in PropertyResources.T_UM with
 * DataContractSerializer, and GetInstance caches the result so the parse runs once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using CoilDesign;

namespace welveVia
{
    /// <summary>
    /// Class to build a XMLUnitList fetching datas from an embedded XML resource
    /// <para>Use static method GetInstance() for initializing the class</para>
    /// </summary>
    [DataContract()]
    class XML_T_UM
    {
        private static XML_T_UM instance = null;
       

        internal List<XML_UnitM> UnitsMList { get; set; }

        XML_T_UM()
        {
            // Any parse failure is swallowed and leaves UnitsMList null. Because the instance is
            // still cached, GetInstance never retries the parse.
            try
            {
                DataContractSerializer dcs = new DataContractSerializer(
                                typeof(List<XML_UnitM>));
                MemoryStream m = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_UM));
                XmlDictionaryReader reader =
                    XmlDictionaryReader.CreateTextReader(m, new XmlDictionaryReaderQuotas());

                this.UnitsMList = (List<XML_UnitM>)dcs.ReadObject(reader);
                m.Close();

            }
            catch 
            {
            }

        }

       


        // Singleton class
        internal static XML_T_UM GetInstance()
        {
            if (instance == null)
            {
                // The first call does the parse, and every later call returns this same object.
                instance = new XML_T_UM();
            }
            return instance;
        }

    }

    
}
