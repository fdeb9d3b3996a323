/*
 * Holds one tube machining row of a catalogue as a data contract, so that a DataContractSerializer
 * can read it from XML and write it back, and lets callers clone a row. Every property is internal
 * and marked [DataMember], which the serializer honours despite the visibility. With no Order set,
 * elements are written in ordinal alphabetical order of their names, not in declaration order. The
 * copy constructor is the only logic, and it duplicates every property one by one.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// One tube machining row of the catalogue T_LAV_TUBI. A [DataMember] name is its element name in the
    /// catalogue XML.
    /// </summary>
    [DataContract()]
    internal class XML_T_LAV_TUBO
    {
        /// <summary>
        /// No DataMember here sets Name, IsRequired or Order. The property name is therefore the
        /// element name, so renaming a property changes the XML it reads and writes. On reading, a
        /// missing element leaves the property at its default (0, 0.0 or null) instead of failing.
        /// </summary>
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal string DESCRIZIONE { get; set; }
        [DataMember]
        internal string GEOM { get; set; }
        [DataMember]
        internal string COIL_USE { get; set; }
        [DataMember]
        internal string MA_TU_TB_MT { get; set; }
        [DataMember]
        internal string MA_HP_ST { get; set; }
        [DataMember]
        internal string MA_HP_PT { get; set; }
        [DataMember]
        internal string MA_TUBI { get; set; }
        [DataMember]
        internal double DM_FL_MIN { get; set; }
        [DataMember]
        internal double DM_FL_MAX { get; set; }
        [DataMember]
        internal string MA_TU_PY { get; set; }
        [DataMember]
        internal string MA_TU_TB_SP { get; set; }
        [DataMember]
        internal double CTC { get; set; }
        [DataMember]
        internal string BICCH_YN { get; set; }
        [DataMember]
        internal int MA_TU_VIE { get; set; }
        [DataMember]
        internal double MA_TU_SCA { get; set; }
        [DataMember]
        internal double BICCHIERE_MM { get; set; }
        [DataMember]
        internal double T_TU_AVANZ { get; set; }
        [DataMember]
        internal double T_TU_TAGLIO { get; set; }
        [DataMember]
        internal double T_TU_BICCH { get; set; }
        [DataMember]
        internal double T_TU_PIEGA { get; set; }
        [DataMember]
        internal double T_TU_ESTRAZ { get; set; }
        [DataMember]
        internal double T_TU_SCAR { get; set; }
        [DataMember]
        internal double SETUP_COEFF { get; set; }
        [DataMember]
        internal double T_TU_PM_SETUP { get; set; }
        [DataMember]
        internal double T_TU_PM_ARM { get; set; }
        [DataMember]
        internal double T_TU_PM_COIL { get; set; }
        [DataMember]
        internal double K_TU_OP { get; set; }
        [DataMember]
        internal double K_TU { get; set; }
        [DataMember]
        internal string FLAG_UT { get; set; }
        [DataMember]
        internal string X_SERIAL_NUMBER { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }

        /// <summary>
        /// Used to build new rows in code. A DataContractSerializer does not run constructors when
        /// it reads a row, so initialisation added here would not apply to deserialized rows.
        /// </summary>
        internal XML_T_LAV_TUBO()
        {
        }

        /// <summary>
        /// Copy of another row; a null row gives an empty one.
        /// </summary>
        internal XML_T_LAV_TUBO(XML_T_LAV_TUBO source)
        {
            // With a null source every property keeps its default: ID, MA_TU_VIE and IDPLANT are
            // 0, every double is 0.0 and every string is null.
            if (source != null)
            {
                // The copy shares nothing mutable, since every member is an int, a double or an
                // immutable string. A property added to the class must also be added to this list,
                // or its copies will hold the default.
                ID = source.ID;
                DESCRIZIONE = source.DESCRIZIONE;
                GEOM = source.GEOM;
                COIL_USE = source.COIL_USE;
                MA_TU_TB_MT = source.MA_TU_TB_MT;
                MA_HP_ST = source.MA_HP_ST;
                MA_HP_PT = source.MA_HP_PT;
                MA_TUBI = source.MA_TUBI;
                DM_FL_MIN = source.DM_FL_MIN;
                DM_FL_MAX = source.DM_FL_MAX;
                MA_TU_PY = source.MA_TU_PY;
                MA_TU_TB_SP = source.MA_TU_TB_SP;
                CTC = source.CTC;
                BICCH_YN = source.BICCH_YN;
                MA_TU_VIE = source.MA_TU_VIE;
                MA_TU_SCA = source.MA_TU_SCA;
                BICCHIERE_MM = source.BICCHIERE_MM;
                T_TU_AVANZ = source.T_TU_AVANZ;
                T_TU_TAGLIO = source.T_TU_TAGLIO;
                T_TU_BICCH = source.T_TU_BICCH;
                T_TU_PIEGA = source.T_TU_PIEGA;
                T_TU_ESTRAZ = source.T_TU_ESTRAZ;
                T_TU_SCAR = source.T_TU_SCAR;
                SETUP_COEFF = source.SETUP_COEFF;
                T_TU_PM_SETUP = source.T_TU_PM_SETUP;
                T_TU_PM_ARM = source.T_TU_PM_ARM;
                T_TU_PM_COIL = source.T_TU_PM_COIL;
                K_TU_OP = source.K_TU_OP;
                K_TU = source.K_TU;
                FLAG_UT = source.FLAG_UT;
                X_SERIAL_NUMBER = source.X_SERIAL_NUMBER;
                IDPLANT = source.IDPLANT;
            }
        }
    }
}
