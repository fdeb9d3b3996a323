/*
 * Exposes a block of numeric and text results, plus one RefrigerantHeatExchanger reference, as
 * internal properties of the Variables partial class. Each property is a plain get and set over a
 * backing field, with no checks, rounding or unit conversion, so values are returned exactly as
 * they were stored. The setters only assign, so the properties can be set in any order. Any value,
 * including NaN, infinity or null text, is kept as given. Every property except REFRIG is marked
 * with DataMember, so only REFRIG stays out of data contract serialization.
 */
using System;
using System.Runtime.Serialization;
using CoilDesign;

namespace welveVia
{
    internal partial class Variables
    {
        /// <summary>
        /// DataMember is given no Name here, so the serialized member name is the property name,
        /// COEFF2_E1, not the field name. Renaming any of these properties changes the shape of the
        /// serialized data and breaks reading data saved earlier.
        /// </summary>
        [DataMember]
        internal Double COEFF2_E1 { get { return coeff2E1; } set { coeff2E1 = value; } }
        [DataMember]
        internal Double EXP_E1 { get { return expE1; } set { expE1 = value; } }
        [DataMember]
        internal Double TH_OVERSURF { get { return thOversurf; } set { thOversurf = value; } }
        /// <summary>
        /// The text property TH_F_DRESCR reads and writes thFDescr, and the two spellings differ.
        /// Serialization uses the property spelling, so code that matches serialized names must use
        /// TH_F_DRESCR.
        /// </summary>
        [DataMember]
        internal String TH_F_DRESCR { get { return thFDescr; } set { thFDescr = value; } }
        [DataMember]
        internal Double TH_RMUL { get { return thRmul; } set { thRmul = value; } }
        [DataMember]
        internal Double TH_CTL { get { return thCtl; } set { thCtl = value; } }
        [DataMember]
        internal Double TH_CPL { get { return thCpl; } set { thCpl = value; } }
        [DataMember]
        internal Double TH_ELH { get { return thElh; } set { thElh = value; } }
        [DataMember]
        internal Double TH_EGT { get { return thEgt; } set { thEgt = value; } }
        [DataMember]
        internal Double TH_EGP { get { return thEgp; } set { thEgp = value; } }
        [DataMember]
        internal Double TH_LGT { get { return thLgt; } set { thLgt = value; } }
        [DataMember]
        internal Double TH_EGD { get { return thEgd; } set { thEgd = value; } }
        [DataMember]
        internal Double TH_EGH { get { return thEgh; } set { thEgh = value; } }
        [DataMember]
        internal Double TH_EGV { get { return thEgv; } set { thEgv = value; } }
        [DataMember]
        internal Double TH_LGP { get { return thLgp; } set { thLgp = value; } }
        [DataMember]
        internal Double TH_LGD { get { return thLgd; } set { thLgd = value; } }
        [DataMember]
        internal Double TH_LGH { get { return thLgh; } set { thLgh = value; } }
        [DataMember]
        internal Double TH_LGV { get { return thLgv; } set { thLgv = value; } }
        [DataMember]
        internal Double TH_EGM { get { return thEgm; } set { thEgm = value; } }
        [DataMember]
        internal Double TH_LGM { get { return thLgm; } set { thLgm = value; } }
        [DataMember]
        internal Double TH_TFR { get { return thTfr; } set { thTfr = value; } }
        [DataMember]
        internal Double TH_GLIDE { get { return thGlide; } set { thGlide = value; } }
        [DataMember]
        internal Double TH_RT_MP { get { return thRtMp; } set { thRtMp = value; } }
        [DataMember]
        internal Double TH_ES_SG { get { return thEsSg; } set { thEsSg = value; } }
        /// <summary>
        /// QSUR, QCOND and QSOT each read and write a field of their own. Setting one leaves the
        /// others as they were, because no property here recomputes or checks another.
        /// </summary>
        [DataMember]
        internal Double QSUR { get { return qsur; } set { qsur = value; } }
        [DataMember]
        internal Double QCOND { get { return qcond; } set { qcond = value; } }
        [DataMember]
        internal Double QSOT { get { return qsot; } set { qsot = value; } }
        /// <summary>
        /// ATOT and ASUR are independent stored values, and nothing here keeps them consistent with
        /// each other. Any required relation between them has to be kept by the code that assigns
        /// them.
        /// </summary>
        [DataMember]
        internal Double ATOT { get { return atot; } set { atot = value; } }
        [DataMember]
        internal Double ASUR { get { return asur; } set { asur = value; } }
        [DataMember]
        internal Double TH_AT_DW { get { return thAtDw; } set { thAtDw = value; } }
        [DataMember]
        internal Double TH_AT_BB { get { return thAtBb; } set { thAtBb = value; } }
        [DataMember]
        internal Double ALFAS { get { return alfas; } set { alfas = value; } }
        [DataMember]
        internal Double ALFAC { get { return alfac; } set { alfac = value; } }
        [DataMember]
        internal Double ALFASOT { get { return alfasot; } set { alfasot = value; } }
        [DataMember]
        internal Double CHARGEEV { get { return chargeEv; } set { chargeEv = value; } }
        [DataMember]
        internal Double SHR { get { return shr; } set { shr = value; } }
        [DataMember]
        internal Double DPCAP { get { return dpcap; } set { dpcap = value; } }
        [DataMember]
        internal Double DCAP { get { return dcap; } set { dcap = value; } }
        [DataMember]
        internal Double DPNZ_I { get { return dpnzI; } set { dpnzI = value; } }
        [DataMember]
        internal Double DPNZ_S { get { return dpnzS; } set { dpnzS = value; } }
        [DataMember]
        internal Double DPS_SG { get { return dpsSg; } set { dpsSg = value; } }
        [DataMember]
        internal Double DPS_HG { get { return dpsHg; } set { dpsHg = value; } }
        [DataMember]
        internal Double VMAX_SG { get { return vmaxSg; } set { vmaxSg = value; } }
        [DataMember]
        internal Double VMAX_HG { get { return vmaxHg; } set { vmaxHg = value; } }
        [DataMember]
        internal Double RDP_C { get { return rdpC; } set { rdpC = value; } }
        [DataMember]
        internal Double VMAX_LQ { get { return vmaxLq; } set { vmaxLq = value; } }
        [DataMember]
        internal Double VEL_SG { get { return velSg; } set { velSg = value; } }
        [DataMember]
        internal Double VOL_SG_HD1 { get { return volSgHd1; } set { volSgHd1 = value; } }
        [DataMember]
        internal Double CHARGE_SG_HD1 { get { return chargeSgHd1; } set { chargeSgHd1 = value; } }
        /// <summary>
        /// The four DESCR_ string properties accept null or empty text unchanged. Readers must
        /// handle null themselves if nothing has assigned these properties.
        /// </summary>
        [DataMember]
        internal String DESCR_DISTR_I { get { return descrDistrI; } set { descrDistrI = value; } }
        [DataMember]
        internal String DESCR_DISTR_S { get { return descrDistrS; } set { descrDistrS = value; } }
        [DataMember]
        internal String DESCR_NOZZLE_I { get { return descrNozzleI; } set { descrNozzleI = value; } }
        [DataMember]
        internal String DESCR_NOZZLE_S { get { return descrNozzleS; } set { descrNozzleS = value; } }
        [DataMember]
        internal Double NU_COLL1 { get { return nuColl1; } set { nuColl1 = value; } }
        [DataMember]
        internal Double VEL_CAP { get { return velCap; } set { velCap = value; } }
        [DataMember]
        internal Double VOL_CAP { get { return volCap; } set { volCap = value; } }
        [DataMember]
        internal Double CHARGE_CAP { get { return chargeCap; } set { chargeCap = value; } }
        [DataMember]
        internal Double DM_D_AT_DIST1 { get { return dmDAtDist1; } set { dmDAtDist1 = value; } }
        [DataMember]
        internal Double VOL_AT_DIST { get { return volAtDist; } set { volAtDist = value; } }
        [DataMember]
        internal Double CHARGE_ATT_DIST { get { return chargeAttDist; } set { chargeAttDist = value; } }
        [DataMember]
        internal Double VOL_CIRC { get { return volCirc; } set { volCirc = value; } }
        [DataMember]
        internal Double VOL_TOT { get { return volTot; } set { volTot = value; } }
        [DataMember]
        internal Double CHARGE_CIRC { get { return chargeCirc; } set { chargeCirc = value; } }
        [DataMember]
        internal Double OP_VENT { get { return opVent; } set { opVent = value; } }
        /// <summary>
        /// NAMER is stored as text and is not tied to REFRIG in any way. Changing one property does
        /// not update the other.
        /// </summary>
        [DataMember]
        internal String NAMER { get { return namer; } set { namer = value; } }
        /// <summary>
        /// T, P, H and S read and write the fields temperature, pressure, enthalpy and entropy. A
        /// search for those field names therefore finds them behind these one-letter property
        /// names, and the serialized names are the one-letter forms.
        /// </summary>
        [DataMember]
        internal Double T { get { return temperature; } set { temperature = value; } }
        [DataMember]
        internal Double TBB { get { return tbb; } set { tbb = value; } }
        [DataMember]
        internal Double TMP { get { return tmp; } set { tmp = value; } }
        [DataMember]
        internal Double TDW { get { return tdw; } set { tdw = value; } }
        [DataMember]
        internal Double P { get { return pressure; } set { pressure = value; } }
        [DataMember]
        internal Double H { get { return enthalpy; } set { enthalpy = value; } }
        [DataMember]
        internal Double HBB { get { return hbb; } set { hbb = value; } }
        [DataMember]
        internal Double S { get { return entropy; } set { entropy = value; } }
        [DataMember]
        internal Double X { get { return x; } set { x = value; } }
        /// <summary>
        /// REFRIG is the only property here without DataMember, so it is not marked for data
        /// contract serialization. After a round trip through such a serializer it is not restored
        /// and must be assigned again.
        /// </summary>
        internal RefrigerantHeatExchanger REFRIG { get { return refrig; } set { refrig = value; } }
    }
}
