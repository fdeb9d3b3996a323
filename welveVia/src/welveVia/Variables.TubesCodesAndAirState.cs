/*
 * Declares a block of internal properties on the partial Variables class, each a pass-through over
 * its own backing field of type int, double, bool or string. No getter computes anything, and no
 * setter validates a value or derives another member from it. Every member therefore stands alone,
 * and any relation between members holds only if the code that assigns them keeps it. Each
 * property carries DataMember, so the values take part in data-contract serialization under their
 * property names. With no Order given, the serializer writes them in alphabetical order of name
 * rather than in the order they are declared here.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    partial class Variables
    {
        /// <summary>
        /// Every member in this file is internal and carries DataMember. The data-contract
        /// serializer includes non-public members marked this way. Renaming a property changes its
        /// serialized name and breaks loading of data saved under the old name, unless DataMember
        /// is given an explicit Name.
        /// </summary>
        [DataMember]
        internal int NV2
        {
            // Setters store the value as given, with no range check or rounding. Zero, negative or
            // out-of-range numbers pass straight through, so any validation has to happen before
            // assignment.
            set { _nV2 = value; }
            // The getter returns the stored field as is, so reading has no side effects and can be
            // repeated or reordered freely. A value read right after a set is exactly the value
            // that was assigned.
            get
            {
                return _nV2;
            }
        }
        /// <summary>
        /// NV2, NV3 and NV4 are separate values: assigning one never touches the others, so any
        /// relation among them holds only if the assigning code keeps it.
        /// </summary>
        [DataMember]
        internal int NV3
        {
            set { _nV3 = value; }
            get
            {
                return _nV3;
            }
        }
        [DataMember]
        internal int NV4
        {
            set { _nV4 = value; }
            get
            {
                return _nV4;
            }
        }
        /// <summary>
        /// As an int, NU_UN_DISC accepts a computed double only through an explicit cast, which
        /// truncates toward zero: (int)3.7 stores 3 and (int)-3.7 stores -3. Rounding has to be
        /// applied before the cast if the nearest whole number is wanted.
        /// </summary>
        [DataMember]
        internal int NU_UN_DISC
        {
            set { _nU_UN_DISC = value; }
            get
            {
                return _nU_UN_DISC;
            }
        }
        [DataMember]
        internal int NU_UN_45
        {
            set { _nU_UN_45 = value; }
            get
            {
                return _nU_UN_45;
            }
        }
        /// <summary>
        /// NU_UN_FORM is a double while the neighbouring NU_UN_* counts are ints. Changing its type
        /// changes both the serialized form and the arithmetic callers perform with it.
        /// </summary>
        [DataMember]
        internal double NU_UN_FORM
        {
            set { _nU_UN_FORM = value; }
            get
            {
                return _nU_UN_FORM;
            }
        }

        /// <summary>
        /// A double accepts NaN and the infinities without complaint. A NaN stored here makes every
        /// &lt;, &gt; or == comparison on it false, and the data-contract serializer writes it as
        /// NaN, so it comes back unchanged on load.
        /// </summary>
        [DataMember]
        internal double DM_LG_M1
        {
            set { _DM_LG_M1 = value; }
            get
            {
                return _DM_LG_M1;
            }
        }
        /// <summary>
        /// NU_DISC is an int while NU_VE_DR below is a double, so arithmetic on them differs:
        /// dividing NU_DISC = 7 by the int 2 gives 3, while 7 divided by 2.0 gives 3.5.
        /// </summary>
        [DataMember]
        internal int NU_DISC
        {
            set { _NU_DISC = value; }
            get
            {
                return _NU_DISC;
            }
        }
        [DataMember]
        internal double NU_VE_DR
        {
            set { _NU_VE_DR = value; }
            get
            {
                return _NU_VE_DR;
            }
        }
        [DataMember]
        internal double DM_LG_TU_C1
        {
            set { _DM_LG_TU_C1 = value; }
            get
            {
                return _DM_LG_TU_C1;
            }
        }
        /// <summary>
        /// DM_ZR_AX_RDX, DM_ZR_AX_RSX and DM_ZL_AX_RSX differ by one letter each and share a type,
        /// so a mistyped name still compiles and silently reads or writes a different value.
        /// </summary>
        [DataMember]
        internal double DM_ZR_AX_RDX
        {
            set { _DM_ZR_AX_RDX = value; }
            get
            {
                return _DM_ZR_AX_RDX;
            }
        }
        [DataMember]
        internal double DM_ZR_AX_RSX
        {
            set { _DM_ZR_AX_RSX = value; }
            get
            {
                return _DM_ZR_AX_RSX;
            }
        }
        [DataMember]
        internal double DM_ZL_AX_RSX
        {
            // On load, the data-contract serializer matches element names exactly and with case
            // sensitivity. An element whose name differs from DM_ZL_AX_RSX by one letter or by
            // case is not applied here, and this property stays at 0.
            set { _DM_ZL_AX_RSX = value; }
            get
            {
                return _DM_ZL_AX_RSX;
            }
        }
        /// <summary>
        /// On deserialization, a bool member that is missing from the stream keeps the default
        /// false, as do missing numbers, which stay 0.
        /// </summary>
        [DataMember]
        internal bool INPUT_NP
        {
            set { _INPUT_NP = value; }
            get
            {
                return _INPUT_NP;
            }
        }

         [DataMember]
        internal bool INPUT_NV
        {
            // INPUT_NP and INPUT_NV are separate flags. Nothing here stops both from being true at
            // once or ensures that exactly one of them is set.
            set { _INPUT_NV = value; }
            get
            {
                return _INPUT_NV;
            }
        }
        /// <summary>
        /// Strings default to null, and the setter accepts null, empty and whitespace text alike.
        /// Code reading CODICE_BATTERIA has to allow for null before using members such as Trim or
        /// Length on it.
        /// </summary>
        [DataMember]
        internal string CODICE_BATTERIA
        {
            // The backing field uses a different naming style from the property. Only the property
            // carries DataMember here, so the serialized element is named CODICE_BATTERIA
            // regardless of the field's name.
            set { codiceBatteria = value; }
            get
            {
                return codiceBatteria;
            }
        }
        [DataMember]
        internal string DESCR_BATT
        {
            set { _DESCR_BATT = value; }
            get
            {
                return _DESCR_BATT;
            }
        }
        [DataMember]
        internal string CUSTOMER_ORDER
        {
            // Strings are immutable, so the value stored here cannot be altered later through the
            // caller's variable. Reassigning that variable afterwards leaves CUSTOMER_ORDER as it
            // was.
            set { _CUSTOMER_ORDER = value; }
            get
            {
                return _CUSTOMER_ORDER;
            }
        }

        /// <summary>
        /// CODICE_BATTERIA_COIL is kept apart from CODICE_BATTERIA: assigning either one leaves the
        /// other unchanged, and neither is derived from the other here.
        /// </summary>
        [DataMember]
        internal string CODICE_BATTERIA_COIL
        {
            set { codiceBatteriaCoil = value; }
            get
            {
                return codiceBatteriaCoil;
            }
        }
        /// <summary>
        /// DN_COLL3 and DN_COLL1 hold text, so they compare character by character: "10" orders
        /// before "9", and "1" and "1.0" count as different values.
        /// </summary>
        [DataMember]
        internal string DN_COLL3
        {
            set { dnColl3 = value; }
            get
            {
                return dnColl3;
            }
        }
        [DataMember]
        internal string DN_COLL1
        {
            set { _DN_COLL1 = value; }
            get
            {
                return _DN_COLL1;
            }
        }
        /// <summary>
        /// The H1, H2 and H3 variants of each TU_ and TM_ group are separate properties with no
        /// array or indexer behind them. Code that handles all three has to name each one.
        /// </summary>
        [DataMember]
        internal double TU_H1_PM
        {
            set { _TU_H1_PM = value; }
            get
            {
                return _TU_H1_PM;
            }
        }
        [DataMember]
        internal double TU_H2_PM
        {
            set { _TU_H2_PM = value; }
            get
            {
                return _TU_H2_PM;
            }
        }

        [DataMember]
        internal double TU_H3_PM
        {
            set { _TU_H3_PM = value; }
            get
            {
                return _TU_H3_PM;
            }
        }

        [DataMember]
        internal double TU_H1_LV
        {
            set { _TU_H1_LV = value; }
            get
            {
                return _TU_H1_LV;
            }
        }

        [DataMember]
        internal double TU_H2_LV
        {
            set { _TU_H2_LV = value; }
            get
            {
                return _TU_H2_LV;
            }
        }

        [DataMember]
        internal double TU_H3_LV
        {
            set { _TU_H3_LV = value; }
            get
            {
                return _TU_H3_LV;
            }
        }

        /// <summary>
        /// The C-suffixed properties have their own fields: writing TU_H1_LV leaves TU_H1C_LV
        /// untouched, and the reverse also holds.
        /// </summary>
        [DataMember]
        internal double TU_H1C_LV
        {
            set { _TU_H1C_LV = value; }
            get
            {
                return _TU_H1C_LV;
            }
        }
        [DataMember]
        internal double TU_H2C_LV
        {
            set { _TU_H2C_LV = value; }
            get
            {
                return _TU_H2C_LV;
            }
        }
        [DataMember]
        internal double TU_H3C_LV
        {
            set { _TU_H3C_LV = value; }
            get
            {
                return _TU_H3C_LV;
            }
        }
        [DataMember]
        internal double TU_H1C_PM
        {
            set { _TU_H1C_PM = value; }
            get
            {
                return _TU_H1C_PM;
            }
        }

        [DataMember]
        internal double TU_H2C_PM
        {
            set { _TU_H2C_PM = value; }
            get
            {
                return _TU_H2C_PM;
            }
        }

        [DataMember]
        internal double TU_H3C_PM
        {
            set { _TU_H3C_PM = value; }
            get
            {
                return _TU_H3C_PM;
            }
        }
        /// <summary>
        /// TM_ and TU_ names differ by a single letter and have the same type. Swapping one for the
        /// other compiles and silently uses the wrong stored value.
        /// </summary>
        [DataMember]
        internal double TM_H1C_LV
        {
            set { _TM_H1C_LV = value; }
            get
            {
                return _TM_H1C_LV;
            }
        }
        [DataMember]
        internal double TM_H2C_LV
        {
            set { _TM_H2C_LV = value; }
            get
            {
                return _TM_H2C_LV;
            }
        }
        [DataMember]
        internal double TM_H3C_LV
        {
            set { _TM_H3C_LV = value; }
            get
            {
                return _TM_H3C_LV;
            }
        }

        [DataMember]
        internal double TM_H1C_PM
        {
            set { _TM_H1C_PM = value; }
            get
            {
                return _TM_H1C_PM;
            }
        }
        [DataMember]
        internal double TM_H2C_PM
        {
            set { _TM_H2C_PM = value; }
            get
            {
                return _TM_H2C_PM;
            }
        }
        [DataMember]
        internal double TM_H3C_PM
        {
            set { _TM_H3C_PM = value; }
            get
            {
                return _TM_H3C_PM;
            }
        }
        #region Vecchie aggiunte
        /// <summary>
        /// The members in this region are still DataMember and take part in serialization. Removing
        /// them changes the contract for data already saved.
        /// </summary>
        [DataMember]
        internal double GR_M006
        {
            set { _GR_M006 = value; }
            get
            {
                return _GR_M006;
            }
        }
        /// <summary>
        /// With no Order on DataMember, serialized output follows the alphabetical order of names.
        /// GR_M005 is therefore written before GR_M006, even though it is declared after it here,
        /// and reordering these declarations changes nothing in the output.
        /// </summary>
        [DataMember]
        internal double GR_M008
        {
            set { _GR_M008 = value; }
            get
            {
                return _GR_M008;
            }
        }
        [DataMember]
        internal double GR_M005
        {
            set { _GR_M005 = value; }
            get
            {
                return _GR_M005;
            }
        }
        [DataMember]
        internal double GR_M007
        {
            set { _GR_M007 = value; }
            get
            {
                return _GR_M007;
            }
        }
        [DataMember]
        internal double GR_M009
        {
            set { _GR_M009 = value; }
            get
            {
                return _GR_M009;
            }
        }
        [DataMember]
        internal double GR_M011
        {
            set { _GR_M011 = value; }
            get
            {
                return _GR_M011;
            }
        }
        [DataMember]
        internal double GR_M012
        {
            set { _GR_M012 = value; }
            get
            {
                return _GR_M012;
            }
        }
        [DataMember]
        internal double GR_M013
        {
            set { _GR_M013 = value; }
            get
            {
                return _GR_M013;
            }
        }
        /// <summary>
        /// DataMember leaves EmitDefaultValue at true. A member that was never assigned is still
        /// written out with its default, 0 here, rather than left out of the serialized data.
        /// </summary>
        [DataMember]
        internal double GR_ANELLI
        {
            set { _GR_ANELLI = value; }
            get
            {
                return _GR_ANELLI;
            }
        }
        #endregion
        /// <summary>
        /// Regions only fold code in the editor. Moving a property into or out of one changes
        /// neither compilation nor serialization, so DM_Z_CO_DI behaves the same whether or not it
        /// sits inside a region.
        /// </summary>
        [DataMember]
        internal double DM_Z_CO_DI
        {
            set { _DM_Z_CO_DI = value; }
            get
            {
                return _DM_Z_CO_DI;
            }
        }
        [DataMember]
        internal bool HEATING
        {
            // Setting HEATING changes no other member. Values that depend on it are not recomputed
            // by this setter, so they keep what was last assigned until they are updated
            // separately.
            set { heating = value; }
            get
            {
                return heating;
            }
        }
        [DataMember]
        internal double TH_CAL_FRE
        {
            // The setter adds no logic, so assigning thCalFre directly inside the class has
            // exactly the same effect as going through TH_CAL_FRE.
            set { thCalFre = value; }
            get
            {
                return thCalFre;
            }
        }
        [DataMember]
        internal double THP_TOT_PW_NOM
        {
            set { thpTotPwNom = value; }
            get
            {
                return thpTotPwNom;
            }
        }
        [DataMember]
        internal double THP_LAT_DB_RQ
        {
            set { thpLatDbRq = value; }
            get
            {
                return thpLatDbRq;
            }
        }
        [DataMember]
        internal bool GAS_SIDE
        {
            set { _GAS_SIDE = value; }
            get
            {
                return _GAS_SIDE;
            }
        }
        /// <summary>
        /// No accessor here compares any value against DP0MAX or VRMAX. Storing them enforces no
        /// limit on other members, and a larger value elsewhere is accepted as is.
        /// </summary>
        [DataMember]
        internal double DP0MAX
        {
            set { _DP0MAX = value; }
            get
            {
                return _DP0MAX;
            }
        }
        [DataMember]
        internal double FFOD
        {
            set { _FFOD = value; }
            get
            {
                return _FFOD;
            }
        }
        [DataMember]
        internal double QQLAT
        {
            set { _QQLAT = value; }
            get
            {
                return _QQLAT;
            }
        }
        [DataMember]
        internal double VRMAX
        {
            set { _VRMAX = value; }
            get
            {
                return _VRMAX;
            }
        }
        [DataMember]
        internal double TH_TEMP_EFF_REQ
        {
            set { _TH_TEMP_EFF_REQ = value; }
            get
            {
                return _TH_TEMP_EFF_REQ;
            }
        }
        /// <summary>
        /// MESSAGGIO is a single string. Each assignment replaces the previous text rather than
        /// appending to it.
        /// </summary>
        [DataMember]
        internal string MESSAGGIO
        {
            // Assigning null clears the text, and a reader then gets null rather than an empty
            // string.
            set { _MESSAGGIO = value; }
            get
            {
                return _MESSAGGIO;
            }
        }

        #region Vecchie variabili
        /// <summary>
        /// The members in this region are still serialized like all others. Deleting or retyping
        /// one affects loading of any data that already contains it.
        /// </summary>
        [DataMember]
        internal double TH_DUM_AP
        {
            set { _TH_DUM_AP = value; }
            get
            {
                return _TH_DUM_AP;
            }
        }
        [DataMember]
        internal double THV_DUM_AP
        {
            // THV_DUM_AP and TH_DUM_AP differ only by the V and are independent fields. One is
            // never a copy of the other unless code assigns it so.
            set { _THV_DUM_AP = value; }
            get
            {
                return _THV_DUM_AP;
            }
        }
        [DataMember]
        internal double DM_Z_CL
        {
            set { _DM_Z_CL = value; }
            get
            {
                return _DM_Z_CL;
            }
        }
        [DataMember]
        internal double DM_Z_CG
        {
            set { _DM_Z_CG = value; }
            get
            {
                return _DM_Z_CG;
            }
        }
        [DataMember]
        internal bool PRELIMINARY
        {
            // Like HEATING, PRELIMINARY is stored and returned as is, and flipping it triggers
            // nothing in its accessors.
            set { preliminary = value; }
            get
            {
                return preliminary;
            }
        }
        [DataMember]
        internal double TH_LAT_WB
        {
            set { thLatWb = value; }
            get
            {
                return thLatWb;
            }
        }
        [DataMember]
        internal double SP_TUBO
        {
            // SP_TUBO and SP_NASTRO are plain doubles whose type carries no unit or range. A value
            // in the wrong unit is stored without any sign of error.
            set { _SP_TUBO = value; }
            get
            {
                return _SP_TUBO;
            }
        }
        [DataMember]
        internal double SP_NASTRO
        {
            set { _SP_NASTRO = value; }
            get
            {
                return _SP_NASTRO;
            }
        }
        /// <summary>
        /// IDCLIENTE is an int, so it defaults to 0 when not set or not present in serialized data.
        /// </summary>
        [DataMember]
        internal int IDCLIENTE
        {
            set { _IDCLIENTE = value; }
            get
            {
                return _IDCLIENTE;
            }
        }
        [DataMember]
        internal double NU_RB_ST
        {
            // NU_RB_ST, NU_RB_PT and NU_RB_SP are doubles, so values built by arithmetic may miss
            // an exact figure: 0.1 + 0.2 gives 0.30000000000000004, which fails an == test against
            // 0.3.
            set { _NU_RB_ST = value; }
            get
            {
                return _NU_RB_ST;
            }
        }
        [DataMember]
        internal double NU_RB_PT
        {
            set { _NU_RB_PT = value; }
            get
            {
                return _NU_RB_PT;
            }
        }
        [DataMember]
        internal double NU_RB_SP
        {
            set { _NU_RB_SP = value; }
            get
            {
                return _NU_RB_SP;
            }
        }
        [DataMember]
        internal bool MATCH_REQUEST
        {
            set { _MATCH_REQUEST = value; }
            get
            {
                return _MATCH_REQUEST;
            }
        }
        /// <summary>
        /// ID_FAN and NU_VENT are ints and default to 0 when unset. A zero here cannot be told
        /// apart from a value that was never assigned.
        /// </summary>
        [DataMember]
        internal int ID_FAN
        {
            set { _ID_FAN = value; }
            get
            {
                return _ID_FAN;
            }
        }
        [DataMember]
        internal int NU_VENT
        {
            set { _NU_VENT = value; }
            get
            {
                return _NU_VENT;
            }
        }
        [DataMember]
        internal double PV
        {
            // PV, W and HIA are plain doubles that are read and written directly. Nothing here
            // ties them to the TH_ values below, so each keeps whatever was last assigned to it.
            set { _PV = value; }
            get
            {
                return _PV;
            }
        }
        [DataMember]
        internal double W
        {
            set { _W = value; }
            get
            {
                return _W;
            }
        }
        [DataMember]
        internal double HIA
        {
            set { _HIA = value; }
            get
            {
                return _HIA;
            }
        }
        [DataMember]
        internal double TH_AT_DEW
        {
            // TH_AT_DEW, TH_AU_ABS, TH_AE_SAT, TH_AU_REL and the TH_ values that follow are stored
            // independently. Changing one does not recompute the others, so after a partial update
            // they can disagree with one another until all are set again.
            set { _TH_AT_DEW = value; }
            get
            {
                return _TH_AT_DEW;
            }
        }
        [DataMember]
        internal double TH_AU_ABS
        {
            set { _TH_AU_ABS = value; }
            get
            {
                return _TH_AU_ABS;
            }
        }
        [DataMember]
        internal double TH_AE_SAT
        {
            set { _TH_AE_SAT = value; }
            get
            {
                return _TH_AE_SAT;
            }
        }
        [DataMember]
        internal double TH_AU_REL
        {
            set { _TH_AU_REL = value; }
            get
            {
                return _TH_AU_REL;
            }
        }
        [DataMember]
        internal double TH_W_P
        {
            set { _TH_W_P = value; }
            get
            {
                return _TH_W_P;
            }
        }
        [DataMember]
        internal double TH_ACP
        {
            set { _TH_ACP = value; }
            get
            {
                return _TH_ACP;
            }
        }


        [DataMember]
        internal double TH_AVAS
        {
            set { _TH_AVAS = value; }
            get
            {
                return _TH_AVAS;
            }
        }
        [DataMember]
        internal double TH_AVAU
        {
            set { _TH_AVAU = value; }
            get
            {
                return _TH_AVAU;
            }
        }
        [DataMember]
        internal double TH_ACT
        {
            set { _TH_ACT = value; }
            get
            {
                return _TH_ACT;
            }
        }
        [DataMember]
        internal double TH_ARMU
        {
            set { _TH_ARMU = value; }
            get
            {
                return _TH_ARMU;
            }
        }
        [DataMember]
        internal double VEL_HG
        {
            // VEL_HG and VEL_LQ accept zero, negative and NaN values alike. Later division by
            // either gives infinity or NaN rather than an exception, because double division by
            // zero does not throw: 1.0 / 0.0 is positive infinity.
            set { _VEL_HG = value; }
            get
            {
                return _VEL_HG;
            }
        }
        [DataMember]
        internal double VEL_LQ
        {
            set { _VEL_LQ = value; }
            get
            {
                return _VEL_LQ;
            }
        }
        [DataMember]
        internal double DM_X_AF
        {
            set { _DM_X_AF = value; }
            get
            {
                return _DM_X_AF;
            }
        }
        [DataMember]
        internal double DM_LG_TU_C2
        {
            // DM_LG_TU_C2 to C4 are declared here, while DM_LG_TU_C1 sits near the top. Their
            // position in the source has no effect, and each is set and read on its own.
            set { _DM_LG_TU_C2 = value; }
            get
            {
                return _DM_LG_TU_C2;
            }
        }
        [DataMember]
        internal double DM_LG_TU_C3
        {
            set { _DM_LG_TU_C3 = value; }
            get
            {
                return _DM_LG_TU_C3;
            }
        }
        [DataMember]
        internal double DM_LG_TU_C4
        {
            set { _DM_LG_TU_C4 = value; }
            get
            {
                return _DM_LG_TU_C4;
            }
        }
        [DataMember]
        internal double DM_IAX_MAX_RB
        {
            set { _DM_IAX_MAX_RB = value; }
            get
            {
                return _DM_IAX_MAX_RB;
            }
        }
        [DataMember]
        internal double DM_LG_TU_SC
        {
            set { _DM_LG_TU_SC = value; }
            get
            {
                return _DM_LG_TU_SC;
            }
        }
        [DataMember]
        internal double DM_PG_MIN_CSI
        {
            set { _DM_PG_MIN_CSI = value; }
            get
            {
                return _DM_PG_MIN_CSI;
            }
        }
        [DataMember]
        internal double DM_SV_HP_PT
        {
            // DM_SV_HP_PT and DM_SV_HP_ST are separate from NU_HP_PT and NU_HP_ST further down. No
            // accessor here copies or scales values between the DM_ and NU_ forms.
            set { _DM_SV_HP_PT = value; }
            get
            {
                return _DM_SV_HP_PT;
            }
        }
        [DataMember]
        internal double DM_SV_HP_ST
        {
            set { _DM_SV_HP_ST = value; }
            get
            {
                return _DM_SV_HP_ST;
            }
        }
        [DataMember]
        internal double DM_SV_TU_DR
        {
            set { _DM_SV_TU_DR = value; }
            get
            {
                return _DM_SV_TU_DR;
            }
        }
        [DataMember]
        internal double KG_NASTRO
        {
            set { _KG_NASTRO = value; }
            get
            {
                return _KG_NASTRO;
            }
        }
        [DataMember]
        internal double KG_TUBO
        {
            set { _KG_TUBO = value; }
            get
            {
                return _KG_TUBO;
            }
        }
        [DataMember]
        internal double KG_TUBO_LORDO
        {
            // KG_TUBO_LORDO is not computed from KG_TUBO or SP_TUBO here; each is stored on its
            // own. After one changes, the others keep their previous values until they are set as
            // well.
            set { _KG_TUBO_LORDO = value; }
            get
            {
                return _KG_TUBO_LORDO;
            }
        }
        [DataMember]
        internal double NU_HP_PT
        {
            // NU_HP_PT, NU_HP_ST and NU_TU_DR are doubles, so a fractional value such as 2.5 is
            // kept as given. Code that needs a whole number has to round or cast it itself.
            set { _NU_HP_PT = value; }
            get
            {
                return _NU_HP_PT;
            }
        }
        [DataMember]
        internal double NU_HP_ST
        {
            set { _NU_HP_ST = value; }
            get
            {
                return _NU_HP_ST;
            }
        }
        [DataMember]
        internal double NU_TU_DR
        {
            set { _NU_TU_DR = value; }
            get
            {
                return _NU_TU_DR;
            }
        }
        [DataMember]
        internal double TH_REF_AT
        {
            set { _TH_REF_AT = value; }
            get
            {
                return _TH_REF_AT;
            }
        }
        /// <summary>
        /// TY_SP_FIN is stored as an int. Only the numeric value is kept, and nothing here limits
        /// which values are accepted.
        /// </summary>
        [DataMember]
        internal int TY_SP_FIN
        {
            set { _TY_SP_FIN = value; }
            get
            {
                return _TY_SP_FIN;
            }
        }
        [DataMember]
        internal double KG_LE_BZ
        {
            set { _KG_LE_BZ = value; }
            get
            {
                return _KG_LE_BZ;
            }
        }
        /// <summary>
        /// PN_CURVA is stored as a string and may be null when unset.
        /// </summary>
        [DataMember]
        internal string PN_CURVA
        {
            set { _PN_CURVA = value; }
            get
            {
                return _PN_CURVA;
            }
        }
        #endregion
    }
}
