/*
 * Holds one fin press row of a catalogue as a data contract that a DataContractSerializer reads
 * from and writes to XML. A row mixes text descriptions, integer keys such as ID, IDGEOM and
 * PRIORITY, and many double limits and coefficients. Every property is internal and marked
 * [DataMember] with no Name or Order, so each element is named after its property, and elements
 * appear in ordinal alphabetical order. A copy constructor lets callers clone a row field by
 * field.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// One fin press of the catalogue T_PRESSE. A [DataMember] name is its element name in the
    /// catalogue XML.
    /// </summary>
    [DataContract()]
    internal class XML_T_PRESSA
    {
        /// <summary>
        /// Declaration order has no effect on the XML, because the serializer sorts members
        /// alphabetically. For example, DM_DIA_C, declared far below, is written directly after
        /// DIE, and DESCR_LINE through DESCR_UNCOIL come before both. On reading, elements out of
        /// that order are skipped and their properties keep defaults, so hand-edited catalogue XML
        /// must keep the sorted order.
        /// </summary>
        [DataMember]
        internal string DESCR_LINE { get; set; }
        [DataMember]
        internal string DESCR_PRESS { get; set; }
        [DataMember]
        internal string DESCR_SUCT { get; set; }
        [DataMember]
        internal string DESCR_UNCOIL { get; set; }
        [DataMember]
        internal string DIE { get; set; }
        /// <summary>
        /// ID, IDGEOM, PRIORITY, UNI_GEOM and IDPLANT are ints. An element holding a decimal such
        /// as 1.5 for one of them makes reading fail, while a missing element gives 0.
        /// </summary>
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal int IDGEOM { get; set; }
        [DataMember]
        internal string GEOM { get; set; }
        [DataMember]
        internal string SURF { get; set; }
        [DataMember]
        internal int PRIORITY { get; set; }
        [DataMember]
        internal string RIPPLED_EDGE { get; set; }
        /// <summary>
        /// Doubles are parsed with XML number rules, not the machine's culture. The catalogue must
        /// use a dot as the decimal separator, so 0.25 reads as a quarter everywhere. INF, -INF and
        /// NaN are also accepted.
        /// </summary>
        [DataMember]
        internal double MA_PR_PAMN { get; set; }
        [DataMember]
        internal double MA_PR_PAMX { get; set; }
        [DataMember]
        internal double MA_PR_NTMN { get; set; }
        [DataMember]
        internal double MA_PR_NTMN1 { get; set; }
        [DataMember]
        internal double MA_PR_NTMX { get; set; }
        [DataMember]
        internal double MA_PR_NR { get; set; }
        [DataMember]
        internal double MA_PR_PR { get; set; }
        [DataMember]
        internal double MA_PR_SPM { get; set; }
        [DataMember]
        internal double MA_PR_DIS { get; set; }
        [DataMember]
        internal double MA_PR_SCA { get; set; }
        [DataMember]
        internal double PESO_MAX { get; set; }
        [DataMember]
        internal double T_PR_RO_IM { get; set; }
        [DataMember]
        internal double K_PR_OP { get; set; }
        [DataMember]
        internal double K_PR { get; set; }
        [DataMember]
        internal double T_PR_PM1 { get; set; }
        [DataMember]
        internal double T_PR_PM2 { get; set; }
        [DataMember]
        internal double T_PR_PM3 { get; set; }
        [DataMember]
        internal double T_PR_PM4 { get; set; }
        [DataMember]
        internal double T_PR_PM5 { get; set; }
        [DataMember]
        internal double K_MO { get; set; }
        [DataMember]
        internal double DM_DIA_C { get; set; }
        [DataMember]
        internal double DM_PAS_RA { get; set; }
        [DataMember]
        internal double DM_PAS_TU { get; set; }
        [DataMember]
        internal double MA_PR_SPMN { get; set; }
        [DataMember]
        internal double MA_PR_SPMX { get; set; }
        [DataMember]
        internal double PD { get; set; }
        [DataMember]
        internal double XF { get; set; }
        [DataMember]
        internal double DM_LH { get; set; }
        [DataMember]
        internal double DM_LP { get; set; }
        [DataMember]
        internal double DM_TETA { get; set; }
        [DataMember]
        internal int UNI_GEOM { get; set; }
        [DataMember]
        internal double K_DPA_FIN { get; set; }
        [DataMember]
        internal double K_DPA_WET { get; set; }
        [DataMember]
        internal double K_XJ_FIN { get; set; }
        [DataMember]
        internal double LIM1_PA { get; set; }
        [DataMember]
        internal double LIM2_PA { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }

        /// <summary>
        /// Used to build new rows in code. Deserialized rows never pass through it, since a
        /// DataContractSerializer creates them without running a constructor.
        /// </summary>
        internal XML_T_PRESSA()
        {
        }

        /// <summary>
        /// Copy of another row; a null row gives an empty one.
        /// </summary>
        internal XML_T_PRESSA(XML_T_PRESSA source)
        {
            // With a null source every property keeps its default: the five ints are 0, every
            // double is 0.0 and every string is null.
            if (source != null)
            {
                // Each assignment copies a value or a reference to an immutable string, so the
                // copy and the source can be changed independently. A property added to the class
                // must also be added here, or its copies will hold the default.
                DESCR_LINE = source.DESCR_LINE;
                DESCR_PRESS = source.DESCR_PRESS;
                DESCR_SUCT = source.DESCR_SUCT;
                DESCR_UNCOIL = source.DESCR_UNCOIL;
                DIE = source.DIE;
                ID = source.ID;
                IDGEOM = source.IDGEOM;
                GEOM = source.GEOM;
                SURF = source.SURF;
                PRIORITY = source.PRIORITY;
                RIPPLED_EDGE = source.RIPPLED_EDGE;
                MA_PR_PAMN = source.MA_PR_PAMN;
                MA_PR_PAMX = source.MA_PR_PAMX;
                MA_PR_NTMN = source.MA_PR_NTMN;
                MA_PR_NTMN1 = source.MA_PR_NTMN1;
                MA_PR_NTMX = source.MA_PR_NTMX;
                MA_PR_NR = source.MA_PR_NR;
                MA_PR_PR = source.MA_PR_PR;
                MA_PR_SPM = source.MA_PR_SPM;
                MA_PR_DIS = source.MA_PR_DIS;
                MA_PR_SCA = source.MA_PR_SCA;
                PESO_MAX = source.PESO_MAX;
                T_PR_RO_IM = source.T_PR_RO_IM;
                K_PR_OP = source.K_PR_OP;
                K_PR = source.K_PR;
                T_PR_PM1 = source.T_PR_PM1;
                T_PR_PM2 = source.T_PR_PM2;
                T_PR_PM3 = source.T_PR_PM3;
                T_PR_PM4 = source.T_PR_PM4;
                T_PR_PM5 = source.T_PR_PM5;
                K_MO = source.K_MO;
                DM_DIA_C = source.DM_DIA_C;
                DM_PAS_RA = source.DM_PAS_RA;
                DM_PAS_TU = source.DM_PAS_TU;
                MA_PR_SPMN = source.MA_PR_SPMN;
                MA_PR_SPMX = source.MA_PR_SPMX;
                PD = source.PD;
                XF = source.XF;
                DM_LH = source.DM_LH;
                DM_LP = source.DM_LP;
                DM_TETA = source.DM_TETA;
                UNI_GEOM = source.UNI_GEOM;
                K_DPA_FIN = source.K_DPA_FIN;
                K_DPA_WET = source.K_DPA_WET;
                K_XJ_FIN = source.K_XJ_FIN;
                LIM1_PA = source.LIM1_PA;
                LIM2_PA = source.LIM2_PA;
                IDPLANT = source.IDPLANT;
            }
        }
    }
}
