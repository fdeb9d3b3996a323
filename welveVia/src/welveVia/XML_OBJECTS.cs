/*
 * Defines data-contract types for DataContractSerializer: one flat record of numeric and text
 * values, and a lazily created single holder that deserializes a list of XML_T_SUDD_CIRCUITO
 * records from a resource string and finds them by ID. The holder is reached only through
 * GetInstance, whose first call runs the private constructor; that constructor parses the UTF-8
 * XML text once and stores the list, and later calls return the same object. FindCircuitById scans
 * that stored list, so a failure during loading shows up later as a null lookup result rather than
 * as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace welveVia
{
    /// <summary>
    /// Each property is a DataMember over a private backing field, so DataContractSerializer reads
    /// and writes it even though it is internal; members bind by property name, so renaming a
    /// property changes the XML element it maps to.
    /// </summary>
    [DataContract()]
    internal class XML_GEOMETRY
    {
        /// <summary>
        /// Members missing from the XML keep their type defaults (0 for int and double, false for
        /// Boolean, null for string), because the serializer sets only the elements it finds.
        /// </summary>
        int _ID;                  [DataMember()] internal int ID {get { return _ID;} set { _ID= value;}}
        int _IDPLANT;             [DataMember()] internal int IDPLANT {get { return _IDPLANT;} set { _IDPLANT= value;}}
        string _GEOM;             [DataMember()] internal string GEOM {get { return _GEOM;} set { _GEOM= value;}}
        string _SURF;             [DataMember()] internal string SURF {get { return _SURF;} set { _SURF= value;}}
        string _OTTIM;            [DataMember()] internal string OTTIM {get { return _OTTIM;} set { _OTTIM= value;}}
        Boolean _SURF_ST;         [DataMember()] internal Boolean SURF_ST {get { return _SURF_ST;} set { _SURF_ST= value;}}
        string _COIL_USE;         [DataMember()] internal string COIL_USE {get { return _COIL_USE;} set { _COIL_USE= value;}}
        Double _DM_DIA_TB;        [DataMember()] internal double DM_DIA_TB {get { return _DM_DIA_TB;} set { _DM_DIA_TB= value;}}
        Double _DM_PAS_TU;        [DataMember()] internal double DM_PAS_TU {get { return _DM_PAS_TU;} set { _DM_PAS_TU= value;}}
        Double _DM_PAS_RA;        [DataMember()] internal double DM_PAS_RA {get { return _DM_PAS_RA;} set { _DM_PAS_RA= value;}}
        Double _PA_NA_MN;         [DataMember()] internal double PA_NA_MN {get { return _PA_NA_MN;} set { _PA_NA_MN= value;}}
        Double _PA_NA_MX;         [DataMember()] internal double PA_NA_MX {get { return _PA_NA_MX;} set { _PA_NA_MX= value;}}
        string _PN_TU_NIP;        [DataMember()] internal string PN_TU_NIP {get { return _PN_TU_NIP;} set { _PN_TU_NIP= value;}}
        Double _DM_LG_NIP;        [DataMember()] internal double DM_LG_NIP {get { return _DM_LG_NIP;} set { _DM_LG_NIP= value;}}
        Double _DM_X_NIP_SP;      [DataMember()] internal double DM_X_NIP_SP {get { return _DM_X_NIP_SP;} set { _DM_X_NIP_SP= value;}}
        Double _DM_X_RIF_SP;      [DataMember()] internal double DM_X_RIF_SP {get { return _DM_X_RIF_SP;} set { _DM_X_RIF_SP= value;}}
        Double _DM_X_RB_ST;       [DataMember()] internal double DM_X_RB_ST {get { return _DM_X_RB_ST;} set { _DM_X_RB_ST= value;}}
        Double _DM_X_RB_PT;       [DataMember()] internal double DM_X_RB_PT {get { return _DM_X_RB_PT;} set { _DM_X_RB_PT= value;}}
        string _PN_RB_ST;         [DataMember()] internal string PN_RB_ST {get { return _PN_RB_ST;} set { _PN_RB_ST= value;}}
        string _PN_RB_PT;         [DataMember()] internal string PN_RB_PT {get { return _PN_RB_PT;} set { _PN_RB_PT= value;}}
        string _PN_RB_SP;         [DataMember()] internal string PN_RB_SP {get { return _PN_RB_SP;} set { _PN_RB_SP= value;}}
        Double _SVI_RB_ST;        [DataMember()] internal double SVI_RB_ST {get { return _SVI_RB_ST;} set { _SVI_RB_ST= value;}}
        Double _SVI_RB_PT;        [DataMember()] internal double SVI_RB_PT {get { return _SVI_RB_PT;} set { _SVI_RB_PT= value;}}
        string _PN_LFT_LUG;       [DataMember()] internal string PN_LFT_LUG {get { return _PN_LFT_LUG;} set { _PN_LFT_LUG= value;}}
        string _PN_C1R;           [DataMember()] internal string PN_C1R {get { return _PN_C1R;} set { _PN_C1R= value;}}
        Double _K_DPA;            [DataMember()] internal double K_DPA {get { return _K_DPA;} set { _K_DPA= value;}}
        string _TB_LAYOUT;        [DataMember()] internal string TB_LAYOUT {get { return _TB_LAYOUT;} set { _TB_LAYOUT= value;}}
        Double _MA_PR_NTMX;       [DataMember()] internal double MA_PR_NTMX {get { return _MA_PR_NTMX;} set { _MA_PR_NTMX= value;}}
        Double _K0;               [DataMember()] internal double K0 {get { return _K0;} set { _K0= value;}}
        Double _K1;               [DataMember()] internal double K1 {get { return _K1;} set { _K1= value;}}
        Double _K2;               [DataMember()] internal double K2 {get { return _K2;} set { _K2= value;}}
        Double _K3;               [DataMember()] internal double K3 {get { return _K3;} set { _K3= value;}}
        Double _K5;               [DataMember()] internal double K5 {get { return _K5;} set { _K5= value;}}
        Double _K6;               [DataMember()] internal double K6 {get { return _K6;} set { _K6= value;}}
        Double _K11;              [DataMember()] internal double K11 {get { return _K11;} set { _K11= value;}}
        Double _K12;              [DataMember()] internal double K12 {get { return _K12;} set { _K12= value;}}
        Double _K13;              [DataMember()] internal double K13 {get { return _K13;} set { _K13= value;}}
        int _UNI_GEOM;            [DataMember()] internal int UNI_GEOM {get { return _UNI_GEOM;} set { _UNI_GEOM= value;}}
        Double _K_ETAW;           [DataMember()] internal double K_ETAW {get { return _K_ETAW;} set { _K_ETAW= value;}}
        Double _EQCUR;            [DataMember()] internal double EQCUR {get { return _EQCUR;} set { _EQCUR= value;}}
        Double _DM_D;             [DataMember()] internal double DM_D {get { return _DM_D;} set { _DM_D= value;}}
        Double _DM_E1;            [DataMember()] internal double DM_E1 {get { return _DM_E1;} set { _DM_E1= value;}}
        Double _DM_E2;            [DataMember()] internal double DM_E2 {get { return _DM_E2;} set { _DM_E2= value;}}
        Double _DM_NOM_SD_PLT;    [DataMember()] internal double DM_NOM_SD_PLT {get { return _DM_NOM_SD_PLT;} set { _DM_NOM_SD_PLT= value;}}
    }

    [DataContract()]
    internal class XML_T_SUDD_CIRCUITI
    {
        /// <summary>
        /// Holds the single instance; it stays null until the first GetInstance call creates it.
        /// </summary>
        static XML_T_SUDD_CIRCUITI _meObj = null;

        /// <summary>
        /// Stays null if deserialization in the constructor fails, because the assignment at the
        /// end of the try block is then skipped.
        /// </summary>
        List<XML_T_SUDD_CIRCUITO> _t_circ;
        [DataMember()]
        internal List<XML_T_SUDD_CIRCUITO> SuddCircuitiList { get { return _t_circ; } set { _t_circ = value; } }


        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        XML_T_SUDD_CIRCUITI() : base()
        {
            // Any exception from encoding, reading or parsing is caught and discarded, which
            // leaves a constructed object with a null list.
            try
            {
                // The serializer is built for the list type itself, so the root of the resource
                // XML must be the data-contract form of List<XML_T_SUDD_CIRCUITO>.
                DataContractSerializer ser = new DataContractSerializer(typeof(List<XML_T_SUDD_CIRCUITO>));
                // The resource text is turned into UTF-8 bytes so the text reader can parse it
                // from a stream.
                MemoryStream memStream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_SUDD_CIRCUITI));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(memStream, new XmlDictionaryReaderQuotas());

                // ReadObject parses the whole document before the property is assigned, so a parse
                // error leaves SuddCircuitiList unchanged.
                SuddCircuitiList = (List<XML_T_SUDD_CIRCUITO>)ser.ReadObject(reader);
                memStream.Close();
            }
            catch
            {
            }
        }

        internal static XML_T_SUDD_CIRCUITI GetInstance()
        {
            // Only the first call builds the instance: two calls return the same object, and the
            // resource is parsed once.
            if (_meObj == null)
            {
                _meObj = new XML_T_SUDD_CIRCUITI();
            }

            return _meObj;
        }

        /// <summary>
        /// Returns the first XML_T_SUDD_CIRCUITO whose ID equals circuitId in list order, so when
        /// IDs are duplicated the earliest entry wins.
        /// </summary>
        internal XML_T_SUDD_CIRCUITO FindCircuitById(int circuitId)
        {
            try
            {
                // First throws when nothing matches, and the query throws when the list is null;
                // both cases land in the catch. The anonymous Scope wrapper only carries the
                // element through the select.
                return (from a in SuddCircuitiList where a.ID == circuitId select new { Scope = a }).First().Scope;
            }
            catch { }

            // Reached when no element matches or the list was never loaded; for example, an ID of
            // 7 that is absent from the list yields null.
            return null;
        }
    }
}
