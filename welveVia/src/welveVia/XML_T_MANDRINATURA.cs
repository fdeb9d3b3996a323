/*
 * A plain data record that DataContractSerializer reads from and writes to catalogue XML, plus a
 * copy constructor that duplicates one record member by member. The serializer fills the
 * properties directly, and code elsewhere can clone a loaded record with the copy constructor.
 * Every member is an int, a double or a string, so a copy holds plain values and immutable strings
 * and shares nothing mutable with its source.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// One tube expansion (mandrel) setting of the catalogue T_MANDRINATURE. A [DataMember] name is its element name in the
    /// catalogue XML.
    /// </summary>
    [DataContract()]
    internal class XML_T_MANDRINATURA
    {
        /// <summary>
        /// With no Order set on any DataMember, DataContractSerializer writes these elements in
        /// alphabetical order of name, not in declaration order. IsRequired is left false, so an
        /// element missing from the XML leaves its property at 0 or null instead of failing.
        /// </summary>
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal string DESCRIZIONE { get; set; }
        /// <summary>
        /// The int and double members need element text in XML Schema number form; text that does
        /// not parse makes deserialization throw rather than fall back to 0.
        /// </summary>
        [DataMember]
        internal int MA_EX_TY { get; set; }
        [DataMember]
        internal string GEOM { get; set; }
        [DataMember]
        internal string COIL_USE { get; set; }
        [DataMember]
        internal string MA_EX_HP { get; set; }
        [DataMember]
        internal double MA_EX_COP { get; set; }
        [DataMember]
        internal double MA_EX_MNR { get; set; }
        [DataMember]
        internal double MA_EX_MXR { get; set; }
        [DataMember]
        internal double MA_EX_MNL { get; set; }
        [DataMember]
        internal double MA_EX_MXL { get; set; }
        [DataMember]
        internal double MA_EX_MXT { get; set; }
        [DataMember]
        internal double MA_EX_MXK { get; set; }
        [DataMember]
        internal double MA_EX_PTY { get; set; }
        [DataMember]
        internal double MA_EX_SKG { get; set; }
        [DataMember]
        internal double MA_EX_TPC { get; set; }
        [DataMember]
        internal double MA_EX_RPC { get; set; }
        /// <summary>
        /// The T_EX_ group keeps one double per name, including the eight numbered T_EX_PM1 to
        /// T_EX_PM8, which are separate elements and not a list.
        /// </summary>
        [DataMember]
        internal double T_EX_EXP { get; set; }
        [DataMember]
        internal double T_EX_RIT { get; set; }
        [DataMember]
        internal double T_EX_PM1 { get; set; }
        [DataMember]
        internal double T_EX_PM2 { get; set; }
        [DataMember]
        internal double T_EX_PM3 { get; set; }
        [DataMember]
        internal double T_EX_PM4 { get; set; }
        [DataMember]
        internal double T_EX_PM5 { get; set; }
        [DataMember]
        internal double T_EX_PM6 { get; set; }
        [DataMember]
        internal double T_EX_PM7 { get; set; }
        [DataMember]
        internal double T_EX_PM8 { get; set; }
        [DataMember]
        internal double T_EX_HANDL { get; set; }
        [DataMember]
        internal double T_EX_CTRL { get; set; }
        [DataMember]
        internal double T_EX_BLT { get; set; }
        [DataMember]
        internal double T_EX_BICCH { get; set; }
        [DataMember]
        internal double T_EX_POSZ { get; set; }
        [DataMember]
        internal double T_EX_MO_OR { get; set; }
        [DataMember]
        internal double T_EX_MO_VE { get; set; }
        [DataMember]
        internal double K_EX_OP { get; set; }
        [DataMember]
        internal double MA_EX_RA { get; set; }
        [DataMember]
        internal double MA_EX_RP { get; set; }
        [DataMember]
        internal double MA_EX_BA { get; set; }
        [DataMember]
        internal double MA_EX_BP { get; set; }
        [DataMember]
        internal double MA_BZ_RA { get; set; }
        [DataMember]
        internal double MA_BZ_RP { get; set; }
        [DataMember]
        internal double MA_BZ_BA { get; set; }
        [DataMember]
        internal double MA_BZ_BP { get; set; }
        [DataMember]
        internal double K_EX { get; set; }
        /// <summary>
        /// The string members here are copied as references by the copy constructor, which gives an
        /// independent copy only because strings cannot be changed in place.
        /// </summary>
        [DataMember]
        internal string MA_EX_TB_MT { get; set; }
        [DataMember]
        internal string MA_EX_TB_SP { get; set; }
        [DataMember]
        internal double DM_PG_HP_PT { get; set; }
        [DataMember]
        internal double DM_PG_HP_ST { get; set; }
        [DataMember]
        internal double DM_PG_TB_PT { get; set; }
        [DataMember]
        internal double DM_PG_TB_ST { get; set; }
        [DataMember]
        internal int MA_EX_MN_TRM { get; set; }
        [DataMember]
        internal int MA_EX_PCT_TRM { get; set; }
        [DataMember]
        internal string FLAG_UT { get; set; }
        [DataMember]
        internal string X_REFERENCE { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }

        /// <summary>
        /// DataContractSerializer does not call this constructor when it builds a record from XML,
        /// so any setup added here would not reach deserialized records.
        /// </summary>
        internal XML_T_MANDRINATURA()
        {
        }

        /// <summary>
        /// Copy of another row; a null row gives an empty one.
        /// </summary>
        internal XML_T_MANDRINATURA(XML_T_MANDRINATURA source)
        {
            // With a null source nothing is assigned, so the new record keeps ID 0, every number
            // at 0 and every string null, the same as a missing element on load.
            if (source != null)
            {
                // This list has to name every DataMember property; a property added above but not
                // here would silently come out as 0 or null in each copy while still being read
                // from and written to XML.
                ID = source.ID;
                DESCRIZIONE = source.DESCRIZIONE;
                MA_EX_TY = source.MA_EX_TY;
                GEOM = source.GEOM;
                COIL_USE = source.COIL_USE;
                MA_EX_HP = source.MA_EX_HP;
                MA_EX_COP = source.MA_EX_COP;
                MA_EX_MNR = source.MA_EX_MNR;
                MA_EX_MXR = source.MA_EX_MXR;
                MA_EX_MNL = source.MA_EX_MNL;
                MA_EX_MXL = source.MA_EX_MXL;
                MA_EX_MXT = source.MA_EX_MXT;
                MA_EX_MXK = source.MA_EX_MXK;
                MA_EX_PTY = source.MA_EX_PTY;
                MA_EX_SKG = source.MA_EX_SKG;
                MA_EX_TPC = source.MA_EX_TPC;
                MA_EX_RPC = source.MA_EX_RPC;
                T_EX_EXP = source.T_EX_EXP;
                T_EX_RIT = source.T_EX_RIT;
                T_EX_PM1 = source.T_EX_PM1;
                T_EX_PM2 = source.T_EX_PM2;
                T_EX_PM3 = source.T_EX_PM3;
                T_EX_PM4 = source.T_EX_PM4;
                T_EX_PM5 = source.T_EX_PM5;
                T_EX_PM6 = source.T_EX_PM6;
                T_EX_PM7 = source.T_EX_PM7;
                T_EX_PM8 = source.T_EX_PM8;
                T_EX_HANDL = source.T_EX_HANDL;
                T_EX_CTRL = source.T_EX_CTRL;
                T_EX_BLT = source.T_EX_BLT;
                T_EX_BICCH = source.T_EX_BICCH;
                T_EX_POSZ = source.T_EX_POSZ;
                T_EX_MO_OR = source.T_EX_MO_OR;
                T_EX_MO_VE = source.T_EX_MO_VE;
                K_EX_OP = source.K_EX_OP;
                MA_EX_RA = source.MA_EX_RA;
                MA_EX_RP = source.MA_EX_RP;
                MA_EX_BA = source.MA_EX_BA;
                MA_EX_BP = source.MA_EX_BP;
                MA_BZ_RA = source.MA_BZ_RA;
                MA_BZ_RP = source.MA_BZ_RP;
                MA_BZ_BA = source.MA_BZ_BA;
                MA_BZ_BP = source.MA_BZ_BP;
                K_EX = source.K_EX;
                MA_EX_TB_MT = source.MA_EX_TB_MT;
                MA_EX_TB_SP = source.MA_EX_TB_SP;
                DM_PG_HP_PT = source.DM_PG_HP_PT;
                DM_PG_HP_ST = source.DM_PG_HP_ST;
                DM_PG_TB_PT = source.DM_PG_TB_PT;
                DM_PG_TB_ST = source.DM_PG_TB_ST;
                // The int counters are copied like the doubles, so a source with MA_EX_MN_TRM 3
                // gives a copy with 3, and later changes to either record do not affect the other.
                MA_EX_MN_TRM = source.MA_EX_MN_TRM;
                MA_EX_PCT_TRM = source.MA_EX_PCT_TRM;
                FLAG_UT = source.FLAG_UT;
                X_REFERENCE = source.X_REFERENCE;
                // IDPLANT is the last member copied, and the copy keeps the source's ID, so the
                // source and the copy carry the same ID after this constructor.
                IDPLANT = source.IDPLANT;
            }
        }
    }
}
