/*
 * Loads a list of header selection rows from an XML resource string and picks a header size ID for
 * a given current. It uses the same lazy single instance as the other resource lists, and a parse
 * failure leaves the list null. GetOpHdrSzId returns the ID of the first row, in resource order,
 * whose MAX_F_FL is at least the given value, or -1 otherwise.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace welveVia
{
    [DataContract]
    class XML_T_HDRS_SELECT
    {
        /// <summary>
        /// This shared instance is created by the first GetInstance call and reused afterwards.
        /// </summary>
        static XML_T_HDRS_SELECT reference = null;
        List<XML_T_HDR_SELECT> hdrList;

        #region Default Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        XML_T_HDRS_SELECT()
        {
            try
            {
                //Serialization
                var serializer = new DataContractSerializer(typeof(List<XML_T_HDR_SELECT>));
                MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_HDR_SELECT));
                var dictionaryReader = XmlDictionaryReader.CreateTextReader(xmlStream, new XmlDictionaryReaderQuotas());
                // If parsing throws, HDRList stays null. GetOpHdrSzId then throws inside its try
                // and returns -1.
                HDRList = (List<XML_T_HDR_SELECT>)serializer.ReadObject(dictionaryReader);
                xmlStream.Close();
            }
            catch { }
        }
        #endregion

        #region Properties
        [DataMember]
        internal List<XML_T_HDR_SELECT> HDRList
        {
            get
            {
                return this.hdrList;
            }
            set
            {
                this.hdrList = value;
            }
        }
        #endregion

        #region API
        #region API
        internal static XML_T_HDRS_SELECT GetInstance()
        {
            if (reference == null)
                reference = new XML_T_HDRS_SELECT(); //Create an instance if there is no existing one
            return reference;
        }
        #endregion
        #endregion

        #region Public
        /// <summary>
        /// Only list order decides among qualifying rows. For rows with MAX_F_FL 10, 20 and 40 and
        /// IDs 1, 2 and 3, an input of 15 skips 10 and returns 2, and an input of 50 returns -1.
        /// </summary>
        internal int GetOpHdrSzId(double lrvAmpsRMS)
        {
            // -1 is returned when no row covers the value or the list did not load.
            int rid = -1;
            try
            {
                var fc = from F in HDRList
                         where F.MAX_F_FL >= lrvAmpsRMS
                         select new { Fault = F };

                foreach (var item in fc)
                {
                    return item.Fault.OP_HDR_SZ_ID;
                }
            }
            catch { }

            return rid;
        }
        #endregion
    }

    /// <summary>
    /// Holds one threshold row. OP_HDR_SZ_ID is the result, and MAX_F_FL is the highest current
    /// that row accepts.
    /// </summary>
    [DataContract]
    class XML_T_HDR_SELECT
    {
        int _z_id;
        double _max_f_fl;

        #region Default Constructor
        public XML_T_HDR_SELECT() { }
        #endregion

        #region Properties
        [DataMember]
        internal int OP_HDR_SZ_ID
        {
            get { return _z_id; }
            set { _z_id = value; }
        }

        [DataMember]
        internal double MAX_F_FL
        {
            get { return _max_f_fl; }
            set { _max_f_fl = value; }
        }
        #endregion
    }
}
