/*
 * Holds a flat set of number, text, flag and code values for the Variables class, grouped by the
 * region comments into fixed tree-reading values, fluids, coil use, Q values and optimization
 * parameters. Every property is an internal pass-through getter and setter over a private backing
 * field, with no checks, conversion or side effects, so what a caller assigns is exactly what
 * later readers get. No property reads or updates another, so they can be set in any order and
 * nothing keeps related pairs consistent. Each carries DataMemberAttribute with no Name or Order,
 * so with DataContractSerializer it is written under the property name, in alphabetical rather
 * than declaration order.
 */
namespace welveVia
{
    internal partial class Variables
    {
        #region LETTURA ALBERO
        //Variabili parte fissa
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int NV { get { return nv; } set { nv = value; } } //Numero variabili in lettura albero
        /// <summary>
        /// Holds only whole numbers. Because the attribute sets no Name, the serialized element is
        /// named after the property, so renaming OP_HDR_SZ_ID would no longer match data written
        /// under the old name. The same holds for every property in this class.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_HDR_SZ_ID { get { return opHdrSzId; } set { opHdrSzId = value; } }
        /// <summary>
        /// Both percentage thresholds are plain doubles that the setters never clamp, so 5 and 0.05
        /// are both accepted as given. Callers must supply whatever scale the reading code expects.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_PERC_RPD_OK { get { return thPercRpdOk; } set { thPercRpdOk = value; } } //% scarto delta RPD
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_PERC_FPD_OK { get { return thPercFpdOk; } set { thPercFpdOk = value; } } //% scarto delta FPD
        /// <summary>
        /// No null or empty check is made, so any code that reads FAN_DESCR must cope with null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string FAN_DESCR { get { return fanDescr; } set { fanDescr = value; } } // descrizione del ventilatore      
        /// <summary>
        /// Q_MIN and Q_MAX are stored independently of each other and of K0, K1 and K2. Nothing
        /// here checks that Q_MIN is not above Q_MAX or evaluates anything from the coefficients,
        /// so range and coefficient consistency rests with the code that reads them.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double Q_MIN { get { return qMin; } set { qMin = value; } }  //   COEFFICIENTI POLINOMIO
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double Q_MAX { get { return qMax; } set { qMax = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double K0 { get { return k0; } set { k0 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double K1 { get { return k1; } set { k1 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double K2 { get { return k2; } set { k2 = value; } }
        /// <summary>
        /// TH_VOL_F_FL, TH_VOL_A_FL, TH_MAS_DA_FL and TH_MAS_MA_FL are four separate fields.
        /// Setting one never recomputes another, so a caller that changes one of them must update
        /// any related value itself.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_VOL_F_FL { get { return thVolFFl; } set { thVolFFl = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_VOL_A_FL { get { return thVolAFl; } set { thVolAFl = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_MAS_DA_FL { get { return thMasDaFl; } set { thMasDaFl = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_MAS_MA_FL { get { return thMasMaFl; } set { thMasMaFl = value; } }
        /// <summary>
        /// TH_TOT_PW_RQ, TH_TOT_PW_NOM, TH_TOT_PW, TH_TOT_PW_MX and TH_TOT_PW_MN are five
        /// independent doubles. No ordering, such as the minimum staying below the maximum, is
        /// enforced, and a NaN or negative value is stored unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_TOT_PW_RQ { get { return thTotPwRq; } set { thTotPwRq = value; } } //Potenza richiesta //PPT
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_TOT_PW_NOM { get { return thTotPwNom; } set { thTotPwNom = value; } } // Potenza nominale
        //SELEZIONE MODALITÀ (RANGE) 1:COIL 2:RANGE 3:CBS 4:DIN
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string SURF { get { return surf; } set { surf = value; } }
        /// <summary>
        /// SP_LAM_SP and SP_LAM_CO differ only in their suffix and share the same type, so swapping
        /// them compiles without any warning.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double SP_LAM_SP { get { return spLamSp; } set { spLamSp = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double SP_LAM_CO { get { return spLamCo; } set { spLamCo = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string RIF_COIL { get { return rifCoil; } set { rifCoil = value; } } // Riferimento coil
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_TOT_PW { get { return thTotPw; } set { thTotPw = value; } } //Potenza totale //Ptt
        /// <summary>
        /// RANGE is a plain int whose setter does not restrict it to the four modes listed above
        /// SURF. A value such as 0 or 5 is stored unchanged, so any branching on it must handle
        /// values outside that list.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int RANGE { get { return range; } set { range = value; } }
        /// <summary>
        /// QY_MA_SUP and QY_MA_INF are set separately, and nothing keeps the INF value at or below
        /// the SUP value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QY_MA_SUP { get { return qyMaSup; } set { qyMaSup = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QY_MA_INF { get { return qyMaInf; } set { qyMaInf = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QWB { get { return qwb; } set { qwb = value; } } //Qwb
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string PLANT { get { return plant; } set { plant = value; } } //nome impianto/CATALOGO
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_TOT_PW_MX { get { return thTotPwMx; } set { thTotPwMx = value; } } // Potenza Max
        /// <summary>
        /// TH_LOW_PW_OK here and TH_HIG_PW_OK further down are independent doubles. Neither is
        /// checked for sign or against the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_LOW_PW_OK { get { return thLowPwOk; } set { thLowPwOk = value; } } // Scostamento acettabile in difetto
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_LFT { get { return thLft; } set { thLft = value; } } //LFT
        /// <summary>
        /// TH_LAU_REL and TH_LAU_ABS, like TH_EAU_REL and TH_EAU_ABS in the coil group, are stored
        /// side by side, and neither value is derived from the other. Changing one leaves its
        /// partner as it was.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_LAU_REL { get { return thLauRel; } set { thLauRel = value; } } //LOV
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_LAU_ABS { get { return thLauAbs; } set { thLauAbs = value; } } //LLL
        /// <summary>
        /// TH_LAT_DB_RQ and TH_LAT_DB are distinct fields. Writing one does not copy into or
        /// compare against the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_LAT_DB_RQ { get { return thLatDbRq; } set { thLatDbRq = value; } } //LDH
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_LAT_DB { get { return thLatDb; } set { thLatDb = value; } } //LT
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_TOT_PW_MN { get { return thTotPwMn; } set { thTotPwMn = value; } } //Potenza minima resa // PPTL
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_HIG_PW_OK { get { return thHigPwOk; } set { thHigPwOk = value; } } //Scostamento acettabile in eccesso su PPT     
        //FLUIDI
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int ILIQ { get { return iliq; } set { iliq = value; } } //Tipo liquido
        /// <summary>
        /// The path is stored as given. No file access, existence check or normalization happens
        /// when PATH_JSON is set.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string PATH_JSON { get { return pathJson; } set { pathJson = value; } } //percorso json
        /// <summary>
        /// TH_FLUID is a string while ILIQ is an int, and TH_FL_PERC and TH_FL_PERC_V are two
        /// separate doubles. None of these is computed from another, so changing the fluid does not
        /// reset or convert either percentage.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string TH_FLUID { get { return thFluid; } set { thFluid = value; } } //Tipo del fluido //FLID
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_FL_PERC { get { return thFlPerc; } set { thFlPerc = value; } } // Percentuale di glicole 
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_FL_PERC_V { get { return thFlPercV; } set { thFlPercV = value; } } // percento di glicole in volume
        /// <summary>
        /// TH_EXCH_TYP is an int that accepts any value. No set of allowed exchanger codes is
        /// enforced here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int TH_EXCH_TYP { get { return thExchTyp; } set { thExchTyp = value; } }
        /// <summary>
        /// TH_EAT_DB and TH_EAT_WB are stored independently, and nothing compares one against the
        /// other on assignment.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_EAT_DB { get { return thEatDb; } set { thEatDb = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_EAT_WB { get { return thEatWb; } set { thEatWb = value; } }
        //OTTIMIZZAZIONE + UTILIZZO COIL
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_EAU_ABS { get { return thEauAbs; } set { thEauAbs = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_EAU_REL { get { return thEauRel; } set { thEauRel = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_EFT { get { return thEft; } set { thEft = value; } }
        /// <summary>
        /// TH_APD_WET, TH_APD_DRY and TH_APD_WET3 are three unrelated doubles as far as this class
        /// goes. Updating one leaves the others untouched.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_APD_WET { get { return thApdWet; } set { thApdWet = value; } } //ApW
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_AIR_SPD { get { return thAirSpd; } set { thAirSpd = value; } }
        //Q
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QMB { get { return qmb; } set { qmb = value; } }
        /// <summary>
        /// QMB through QLB form eight independent doubles. No sums, ratios or limits are computed
        /// between them here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QBS { get { return qbs; } set { qbs = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QBL { get { return qbl; } set { qbl = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QBR { get { return qbr; } set { qbr = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QBP { get { return qbp; } set { qbp = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QBA { get { return qba; } set { qba = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QHB { get { return qhb; } set { qhb = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double QLB { get { return qlb; } set { qlb = value; } }
        //PARAMETRI OTTIMIZZAZIONE
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_APD_OK { get { return thApdOk; } set { thApdOk = value; } }
        /// <summary>
        /// PREZZO1 to PREZZO4 and their _NO_MARKUP counterparts are eight independent doubles.
        /// Storing a price applies no markup and does not update its partner, so callers must set
        /// both values of each pair.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO1 { get { return prezzo1; } set { prezzo1 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO2 { get { return prezzo2; } set { prezzo2 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO3 { get { return prezzo3; } set { prezzo3 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO4 { get { return prezzo4; } set { prezzo4 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO1_NO_MARKUP { get { return prezzo1NoMarkup; } set { prezzo1NoMarkup = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO2_NO_MARKUP { get { return prezzo2NoMarkup; } set { prezzo2NoMarkup = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO3_NO_MARKUP { get { return prezzo3NoMarkup; } set { prezzo3NoMarkup = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PREZZO4_NO_MARKUP { get { return prezzo4NoMarkup; } set { prezzo4NoMarkup = value; } }
        /// <summary>
        /// PA reads and writes finPitch, whose name differs from the property. The serialized name
        /// comes from the property, so renaming the field alone leaves stored data unaffected, but
        /// renaming PA changes it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double PA { get { return finPitch; } set { finPitch = value; } }
        /// <summary>
        /// PA_MIN is a flag stored beside PA. Neither setter changes the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool PA_MIN { get { return paMin; } set { paMin = value; } }
        /// <summary>
        /// OTTIM is a free string with no check against a list of allowed values.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string OTTIM { get { return ottim; } set { ottim = value; } }
        /// <summary>
        /// Most OP_ properties are int, but OP_36, OP_38 and OP_68 are double. Assigning a double
        /// to an int OP_ property needs an explicit cast in C#, which truncates toward zero: for
        /// example, (int)2.9 gives 2 and (int)-2.9 gives -2.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_12 { get { return op12; } set { op12 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_34 { get { return op34; } set { op34 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_63 { get { return op63; } set { op63 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_51 { get { return op51; } set { op51 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_32 { get { return op32; } set { op32 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_61 { get { return op61; } set { op61 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_33 { get { return op33; } set { op33 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_11 { get { return op11; } set { op11 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_10 { get { return op10; } set { op10 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_40 { get { return op40; } set { op40 = value; } }
        /// <summary>
        /// OP_36 stores fractions, unlike its int neighbours. Code that treats every OP_ value as
        /// an int must convert this one explicitly.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double OP_36 { get { return op36; } set { op36 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double OP_38 { get { return op38; } set { op38 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double OP_68 { get { return op68; } set { op68 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_31 { get { return op31; } set { op31 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_50 { get { return op50; } set { op50 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_22 { get { return op22; } set { op22 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_35 { get { return op35; } set { op35 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_24 { get { return op24; } set { op24 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_20 { get { return op20; } set { op20 = value; } }
        /// <summary>
        /// TH_APD_DRY and TH_APD_WET3 sit among the option codes but are doubles, and they are set
        /// independently of TH_APD_WET.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_APD_DRY { get { return thApdDry; } set { thApdDry = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double TH_APD_WET3 { get { return thApdWet3; } set { thApdWet3 = value; } }
        /// <summary>
        /// The int OP_ codes from OP_42 to OP_43 accept any int, including negatives. No range or
        /// allowed set is enforced by these setters.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_42 { get { return op42; } set { op42 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_48 { get { return op48; } set { op48 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_41 { get { return op41; } set { op41 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_21 { get { return op21; } set { op21 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_23 { get { return op23; } set { op23 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_30 { get { return op30; } set { op30 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_13 { get { return op13; } set { op13 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_44 { get { return op44; } set { op44 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_45 { get { return op45; } set { op45 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_07 { get { return op07; } set { op07 = value; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int OP_43 { get { return op43; } set { op43 = value; } }
        /// <summary>
        /// NU_TU_SALT is a double, unlike the int OP_ codes before it, so its setter accepts
        /// fractional values. Readers that need a whole number must round it themselves.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal double NU_TU_SALT { get { return nuTuSalt; } set { nuTuSalt = value; } }
        #endregion
    }
}
