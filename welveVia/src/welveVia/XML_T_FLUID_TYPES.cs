/*
 * Loads a list of fluid type records from an XML resource string with DataContractSerializer and
 * answers lookups by ID. GetInstance creates the single instance lazily, and the private
 * constructor parses the resource. A parse failure leaves the list null. GetFluidTypeCode and
 * GetIliq scan for the first record with the given ID. They return an empty string or 99 when
 * nothing matches or the list is null.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welveVia
{
    [DataContract]
    class XML_T_FLUID_TYPES
    {
        /// <summary>
        /// This shared instance is created by the first GetInstance call and reused afterwards.
        /// </summary>
        static XML_T_FLUID_TYPES reference = null;
        List<XML_T_FLUID_TYPE> fluidsTypeList;

        #region Default Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        XML_T_FLUID_TYPES()
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(List<XML_T_FLUID_TYPE>));
                // The resource text is encoded to UTF-8 bytes so the XML reader can parse it from
                // a stream.
                MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_FLUID_TYPE));
                var dictionaryReader = XmlDictionaryReader.CreateTextReader(xmlStream, new XmlDictionaryReaderQuotas());
                // If parsing throws, the empty catch leaves FluidsTypeList null. Later lookups
                // then throw inside their own try and fall back to their defaults.
                FluidsTypeList = (List<XML_T_FLUID_TYPE>)serializer.ReadObject(dictionaryReader);
                xmlStream.Close();
            }
            catch { }
        }
        #endregion

        #region Properties
        [DataMember]
        internal List<XML_T_FLUID_TYPE> FluidsTypeList
        {
            get
            {
                return this.fluidsTypeList;
            }
            set
            {
                this.fluidsTypeList = value;
            }
        }
        #endregion

        #region API
        internal static XML_T_FLUID_TYPES GetInstance()
        {
            if (reference == null)
                reference = new XML_T_FLUID_TYPES(); //Create an instance if there is no existing one
            return reference;
        }
        #endregion

        #region Public
        /// <summary>
        /// GetFldTypeCode
        /// </summary>
        internal string GetFluidTypeCode(int id)
        {
            try
            {
                // The query runs lazily. The foreach returns on the first record in list order
                // whose ID matches, so any duplicate IDs after it are ignored.
                var fc = from F in FluidsTypeList
                         where F.ID == id
                         select new { Value = F };

                foreach (var item in fc)
                {
                    return item.Value.FLUID_TYPE_CODE;
                }
            }
            catch { }

            // Reached when no record has the ID or the list is null.
            return "";
        }

        /// <summary>
        /// GetIliq
        /// </summary>
        internal int GetIliq(int id)
        {
            // 99 is returned when no record has the ID or the lookup throws.
            int rid = 99;
            try
            {
                var fc = from F in FluidsTypeList
                         where F.ID == id
                         select new { Value = F };

                foreach (var item in fc)
                {
                    return item.Value.ILIQ;
                }
            }
            catch { }

            return rid;
        }
        #endregion
    }

    /// <summary>
    /// Holds one deserialized record. Each DataMember property is filled from the XML element of
    /// the same name.
    /// </summary>
    [DataContract]
    class XML_T_FLUID_TYPE
    {
        bool _default;
        string _FLUID_TYPE_CODE;
        int _id;
        int _iliq;

        #region Default Constructor
        public XML_T_FLUID_TYPE() { }
        #endregion

        #region Properties
        [DataMember]
        internal bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        [DataMember]
        internal string FLUID_TYPE_CODE
        {
            get { return _FLUID_TYPE_CODE; }
            set { _FLUID_TYPE_CODE = value; }
        }

        [DataMember]
        internal int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        internal int ILIQ
        {
            get { return _iliq; }
            set { _iliq = value; }
        }
        #endregion
    }
}
