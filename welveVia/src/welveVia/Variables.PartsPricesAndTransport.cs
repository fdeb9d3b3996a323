/*
 * Declares one part of the Variables class as a flat set of serializable values: doubles, ints,
 * strings, one bool, and five nested objects of XML_T_ types. Every property carries DataMember,
 * so a data contract serializer reads and writes it even though it is internal. Where a Name is
 * given, that string and not the C# property name is the XML element name, so such a property can
 * be renamed without breaking stored files. The nested objects go through wrapper properties whose
 * getters return a backing field and whose setters store a new instance built from the assigned
 * value. No member here computes or checks a value.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    internal partial class Variables
    {
        /// <summary>
        /// Name maps the element TM_PK_LV onto this property. XML names are case-sensitive, so an
        /// element spelled differently, even only in case, does not bind here.
        /// </summary>
        [DataMember(Name = "TM_PK_LV")]
        internal double MaxPeakTorqueLevel { get; set; }

        [DataMember(Name = "T_PK_PM")]
        internal double PeakTorquePm { get; set; }

        [DataMember(Name = "T_PK_LV2")]
        internal double PeakTorqueLevel2 { get; set; }

        [DataMember(Name = "T_PK_LV3")]
        internal double PeakTorqueLevel3 { get; set; }

        [DataMember(Name = "T_PK_LV4")]
        internal double PeakTorqueLevel4 { get; set; }

        [DataMember(Name = "T_PK_LV5")]
        internal double PeakTorqueLevel5 { get; set; }

        [DataMember(Name = "T_PK_LV6")]
        internal double PeakTorqueLevel6 { get; set; }

        [DataMember(Name = "T_PK_LV7")]
        internal double PeakTorqueLevel7 { get; set; }

        /// <summary>
        /// Declared after levels 2 to 7, but with no Order set a data contract serializer sorts
        /// members by name, so T_PK_LV1 is still written before T_PK_LV2. Declaration order in this
        /// file has no effect on the XML, and on read, elements out of that sorted order are
        /// skipped.
        /// </summary>
        [DataMember(Name = "T_PK_LV1")]
        internal double PeakTorqueLevel1 { get; set; }

        /// <summary>
        /// With no Name, the element is OP_MONO exactly as the property is spelled, so renaming
        /// this property also renames the XML element and stops existing data from binding to it.
        /// </summary>
        [DataMember]
        internal double OP_MONO { get; set; }

        [DataMember(Name = "DM_LG_TU_MC")]
        internal double TubeLengthMc { get; set; }

        [DataMember(Name = "DM_LG_TU_ML")]
        internal double TubeLengthMl { get; set; }

        [DataMember(Name = "NU_M014")]
        internal double NumberM014 { get; set; }

        [DataMember(Name = "NU_M015")]
        internal double NumberM015 { get; set; }

        [DataMember(Name = "NU_M016")]
        internal double NumberM016 { get; set; }

        [DataMember(Name = "NU_M017")]
        internal double NumberM017 { get; set; }

        [DataMember(Name = "GR_M010")]
        internal double GradeM010 { get; set; }

        [DataMember(Name = "GR_M014")]
        internal double GradeM014 { get; set; }

        /// <summary>
        /// The element is MANDRINATURA and the value lives in tubeExpander. The getter hands out
        /// that stored object itself, so a caller who changes its members changes what is
        /// serialized later.
        /// </summary>
        [DataMember]
        internal XML_T_MANDRINATURA MANDRINATURA
        {
            get
            {
                return tubeExpander;
            }
            set
            {
                // Assigning stores a fresh object made by the XML_T_MANDRINATURA constructor from
                // value, so the stored reference is never the object the caller passed in. What
                // happens on a null value depends on that constructor.
                tubeExpander = new XML_T_MANDRINATURA(value);
            }
        }

        [DataMember]
        internal XML_T_LAV_TUBO LAV_TUBO_MA_TUBI_Y
        {
            get
            {
                return tubeWashPrimary;
            }
            set
            {
                tubeWashPrimary = new XML_T_LAV_TUBO(value);
            }
        }

        /// <summary>
        /// Uses the same XML_T_LAV_TUBO type as its two neighbours but has its own field. Assigning
        /// one object to all three properties yields three distinct stored instances, one per
        /// constructor call.
        /// </summary>
        [DataMember]
        internal XML_T_LAV_TUBO LAV_TUBO_MA_HP_PT_Y
        {
            get
            {
                return tubeWashSecondary;
            }
            set
            {
                tubeWashSecondary = new XML_T_LAV_TUBO(value);
            }
        }

        [DataMember]
        internal XML_T_LAV_TUBO LAV_TUBO_MA_HP_ST_Y
        {
            get
            {
                return tubeWashTertiary;
            }
            set
            {
                tubeWashTertiary = new XML_T_LAV_TUBO(value);
            }
        }

        /// <summary>
        /// Follows the same wrap-on-set pattern as MANDRINATURA, backed by pressPlate.
        /// </summary>
        [DataMember]
        internal XML_T_PRESSA PRESSA
        {
            get
            {
                return pressPlate;
            }
            set
            {
                pressPlate = new XML_T_PRESSA(value);
            }
        }

        /// <summary>
        /// The three TOTALE_ values are plain stored doubles. Nothing here sums the price members
        /// below into them, so each must be set on its own.
        /// </summary>
        [DataMember]
        internal double TOTALE_STD { get; set; }

        [DataMember]
        internal double TOTALE_PO { get; set; }

        [DataMember]
        internal double TOTALE_SP { get; set; }

        [DataMember]
        internal double MAX_INTERAX_CURVA_CORTA { get; set; }

        [DataMember]
        internal double MAX_INTERAX_CURVA_LUNGA { get; set; }

        /// <summary>
        /// The element name NTE differs from the property name, so anything that reads the XML
        /// directly must look for NTE and not NteValue.
        /// </summary>
        [DataMember(Name = "NTE")]
        internal double NteValue { get; set; }

        [DataMember(Name = "FO_STD")]
        internal double FoStd { get; set; }

        [DataMember(Name = "FO_PO")]
        internal double FoPo { get; set; }

        [DataMember]
        internal double TUBO_DRITTO { get; set; }

        [DataMember]
        internal double CONSUMO_NASTRO_X_RANGO { get; set; }

        [DataMember(Name = "NU_RIV1")]
        internal double RivetNumber1 { get; set; }

        [DataMember(Name = "NU_RIV2")]
        internal double RivetNumber2 { get; set; }

        [DataMember(Name = "NU_RIV3")]
        internal double RivetNumber3 { get; set; }

        [DataMember(Name = "NU_RIV4")]
        internal double RivetNumber4 { get; set; }

        [DataMember(Name = "NU_RIV5")]
        internal double RivetNumber5 { get; set; }

        [DataMember(Name = "NU_RIV6")]
        internal double RivetNumber6 { get; set; }

        [DataMember(Name = "NU_RIV7")]
        internal double RivetNumber7 { get; set; }

        [DataMember(Name = "NU_RIV8")]
        internal double RivetNumber8 { get; set; }

        [DataMember(Name = "K_FM")]
        internal double KFm { get; set; }

        [DataMember(Name = "NU_MAN_FF")]
        internal double MandrelFfNumber { get; set; }

        [DataMember(Name = "NU_FL_16")]
        internal double FlangeNumber16 { get; set; }

        [DataMember]
        internal double NU_VICT { get; set; }

        [DataMember(Name = "NU_BO_OT")]
        internal double BoOtNumber { get; set; }

        [DataMember(Name = "NU_VT_OT")]
        internal double VtOtNumber { get; set; }

        [DataMember(Name = "NU_TB_MZ")]
        internal double TubeMzNumber { get; set; }

        [DataMember(Name = "DM_Z_IAX_SL_ST")]
        internal double DiameterZIaxSlSt { get; set; }

        [DataMember(Name = "DM_ZAX_M")]
        internal double DiameterZaxM { get; set; }

        /// <summary>
        /// Kept as text rather than numbers, so leading zeros or letters in the stored value pass
        /// through unchanged.
        /// </summary>
        [DataMember(Name = "PN_OTH_JT")]
        internal string PartNumberOtherJt { get; set; }

        [DataMember]
        internal string PN_STR_JT { get; set; }

        [DataMember]
        internal string PN_DADO_M6 { get; set; }

        [DataMember]
        internal string PN_VITE_M6 { get; set; }

        [DataMember]
        internal string PN_VITE_M8 { get; set; }

        [DataMember]
        internal string PN_DADO_M8 { get; set; }

        [DataMember(Name = "MA_TU_SCA")]
        internal double MandrelTubeScale { get; set; }

        /// <summary>
        /// The four PREZZO1 values and LISTINO are independent doubles. This class keeps no
        /// relation among them, so setting one never updates another.
        /// </summary>
        [DataMember]
        internal double PREZZO1A { get; set; }

        [DataMember]
        internal double PREZZO1B { get; set; }

        [DataMember]
        internal double PREZZO1C { get; set; }

        [DataMember]
        internal double PREZZO1D { get; set; }

        [DataMember]
        internal double LISTINO { get; set; }

        [DataMember(Name = "NU_GOLF6")]
        internal double GolfNumber6 { get; set; }

        [DataMember]
        internal double CO_TRASP { get; set; }

        [DataMember]
        internal double NU_IMB_TRUCK { get; set; }

        [DataMember]
        internal double CO_TRUCK { get; set; }

        [DataMember]
        internal double MAGG_PERC { get; set; }

        [DataMember(Name = "ORE_UT")]
        internal double UsefulHours { get; set; }

        [DataMember(Name = "SP_LAM_DP")]
        internal double RollingSpDp { get; set; }

        [DataMember(Name = "PN_LAM_DP")]
        internal string RollingPartNumberDp { get; set; }

        [DataMember(Name = "SP_LAM_PG")]
        internal double RollingSpPg { get; set; }

        [DataMember]
        internal double NU_IMB_BATCH { get; set; }

        /// <summary>
        /// Read from the XML boolean forms true, false, 1 or 0. Other text, such as yes, makes
        /// deserialization fail.
        /// </summary>
        [DataMember]
        internal bool LANCIO_PREL_OK { get; set; }

        [DataMember]
        internal double NALIM_PREL { get; set; }

        [DataMember]
        internal double DPCOLL_PREL { get; set; }

        [DataMember]
        internal double DPR_PREL { get; set; }

        [DataMember]
        internal double DCOLLINT_PREL { get; set; }

        [DataMember]
        internal double OP_PRESSP { get; set; }

        [DataMember]
        internal double OP_PRESSM { get; set; }

        [DataMember]
        internal double OP_PRESSG { get; set; }

        /// <summary>
        /// Typed int, unlike most numeric members here, so the stored text must be a whole number.
        /// A value like 2.5 fails to read rather than being truncated.
        /// </summary>
        [DataMember(Name = "OP_H_L")]
        internal int HorizontalLevel { get; set; }

        [DataMember]
        internal string ID_OFFSET_DR { get; set; }

        [DataMember]
        internal string ID_OFFSET_PG1 { get; set; }

        [DataMember]
        internal string ID_OFFSET_PG2 { get; set; }

        [DataMember]
        internal string ID_OFFSET_PG3 { get; set; }

        [DataMember]
        internal string ID_OFFSET_PG4 { get; set; }

        /// <summary>
        /// The NIP_ ints share the DR and PG1 to PG4 suffixes with the ID_OFFSET_ strings above,
        /// but no code here ties one to the other.
        /// </summary>
        [DataMember(Name = "NIP_DR")]
        internal int NipDr { get; set; }

        [DataMember(Name = "NIP_PG1")]
        internal int NipPg1 { get; set; }

        [DataMember(Name = "NIP_PG2")]
        internal int NipPg2 { get; set; }

        [DataMember(Name = "NIP_PG3")]
        internal int NipPg3 { get; set; }

        [DataMember(Name = "NIP_PG4")]
        internal int NipPg4 { get; set; }

        [DataMember(Name = "NU_DI_NV1")]
        internal int DiNvNumber1 { get; set; }

        [DataMember(Name = "NU_DI_NV2")]
        internal int DiNvNumber2 { get; set; }

        /// <summary>
        /// The serialized element is DM_DMX_DIST, the property name, not the dmDmxDist field;
        /// renaming either side independently changes nothing in the XML, but renaming the property
        /// without a Name would break reading existing files.
        /// </summary>
        [DataMember]
        internal double DM_DMX_DIST
        {
            // Unlike the wrapper properties above, get and set pass the double through unchanged,
            // so this behaves like an auto-property with a named field.
            get
            {
                return dmDmxDist;
            }
            set
            {
                dmDmxDist = value;
            }
        }

        [DataMember(Name = "TH_PW1")]
        internal double ThicknessPw1 { get; set; }

        [DataMember(Name = "TH_PW2")]
        internal double ThicknessPw2 { get; set; }

        [DataMember(Name = "DM_ZL_AX_C2")]
        internal double DiameterZlAxC2 { get; set; }

        [DataMember(Name = "DM_ZL_AX_C3")]
        internal double DiameterZlAxC3 { get; set; }

        [DataMember(Name = "DM_ZL_AX_C4")]
        internal double DiameterZlAxC4 { get; set; }

        [DataMember(Name = "DM_ZR_AX_C2")]
        internal double DiameterZrAxC2 { get; set; }

        [DataMember(Name = "DM_ZR_AX_C3")]
        internal double DiameterZrAxC3 { get; set; }

        [DataMember(Name = "DM_ZR_AX_C4")]
        internal double DiameterZrAxC4 { get; set; }

        [DataMember]
        internal double NU_CAP { get; set; }

        [DataMember]
        internal double DM_LG_CAP { get; set; }

        [DataMember]
        internal double DM_LG_TU_CAP { get; set; }

        [DataMember]
        internal double KG_TU_CAP { get; set; }

        [DataMember(Name = "GR_M040")]
        internal double GradeM040 { get; set; }

        [DataMember(Name = "GR_M041")]
        internal double GradeM041 { get; set; }

        /// <summary>
        /// These four NU_MAN counts are int, while similar NU_ members such as NU_CAP are double,
        /// so their XML must hold whole numbers.
        /// </summary>
        [DataMember(Name = "NU_MAN1")]
        internal int MandrelNumber1 { get; set; }

        [DataMember(Name = "NU_MAN2")]
        internal int MandrelNumber2 { get; set; }

        [DataMember(Name = "NU_MAN3")]
        internal int MandrelNumber3 { get; set; }

        [DataMember(Name = "NU_MAN4")]
        internal int MandrelNumber4 { get; set; }

        [DataMember(Name = "DM_LG_TU_A1")]
        internal double TubeLengthA1 { get; set; }

        [DataMember(Name = "DM_LG_TU_A2")]
        internal double TubeLengthA2 { get; set; }

        /// <summary>
        /// Like every double here, these are read in invariant XML number format. A decimal point
        /// is required: 1.5 reads, but 1,5 is rejected.
        /// </summary>
        [DataMember(Name = "KG_TU_CO1")]
        internal double TubeKgCo1 { get; set; }

        [DataMember(Name = "KG_TU_CO2")]
        internal double TubeKgCo2 { get; set; }

        [DataMember(Name = "KG_TU_CO3")]
        internal double TubeKgCo3 { get; set; }
    }
}
