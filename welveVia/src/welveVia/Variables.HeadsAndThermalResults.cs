/*
 * Holds named numeric values (head levels and perimeters, bezel levels, lengths, distances,
 * coefficients, thermal and charge figures, and two integer counts) as internal properties, each
 * reading and writing one field of the same partial class with no checks or conversions. Every
 * property carries DataMember, so each value takes part in data-contract serialization under the
 * property's own name rather than its field's name. The setters can be called in any order,
 * because no property reads or changes any other value.
 */
using System.Runtime.Serialization;
namespace welveVia
{
    partial class Variables
    {
        /// <summary>
        /// DataMember is honoured on non-public members, so internal visibility does not keep these
        /// values out of a serialized object. With no Name given, the serialized element is named
        /// after the property, so renaming a property here changes the stored format even though
        /// the field is untouched.
        /// </summary>
        [DataMember]
        internal double TubeCoefficient4
        {
            get { return this.tubeCoefficient4; }
            set { this.tubeCoefficient4 = value; }
        }
        /// <summary>
        /// A paired value is not kept consistent by this code: setting TubeAttenuation1 leaves
        /// TubeAttenuation2 as it was, and any relation between the two has to be kept by whatever
        /// assigns them.
        /// </summary>
        [DataMember]
        internal double TubeAttenuation1
        {
            get { return this.tubeAttenuation1; }
            set { this.tubeAttenuation1 = value; }
        }
        [DataMember]
        internal double TubeAttenuation2
        {
            get { return this.tubeAttenuation2; }
            set { this.tubeAttenuation2 = value; }
        }
        [DataMember]
        internal double AtdRatio
        {
            get { return this.atdRatio; }
            set { this.atdRatio = value; }
        }
        /// <summary>
        /// No Order is given, so members are written in ordinal name order, not in declaration
        /// order. For example, HeadLevel36 is declared before HeadLevel34 and HeadLevel40 before
        /// HeadLevel37, but all the head levels serialize as HeadLevel33, HeadLevel34, up through
        /// HeadLevel41. HeadOpeningCoefficient13 follows them, and the HeadPerimeter values come
        /// after that.
        /// </summary>
        [DataMember]
        internal double HeadLevel33
        {
            get { return this.headLevel33; }
            set { this.headLevel33 = value; }
        }
        [DataMember]
        internal double HeadPerimeter33
        {
            get { return this.headPerimeter33; }
            set { this.headPerimeter33 = value; }
        }
        [DataMember]
        internal double HeadLevel35
        {
            get { return this.headLevel35; }
            set { this.headLevel35 = value; }
        }
        [DataMember]
        internal double HeadPerimeter35
        {
            get { return this.headPerimeter35; }
            set { this.headPerimeter35 = value; }
        }
        [DataMember]
        internal double HeadLevel36
        {
            get { return this.headLevel36; }
            set { this.headLevel36 = value; }
        }
        /// <summary>
        /// On reading, elements are expected in that ordinal order. A value written under an old
        /// name, or placed out of sequence, is not assigned, and its field keeps the default left
        /// by deserialization, which is 0.0 for a double.
        /// </summary>
        [DataMember]
        internal double HeadLevel34
        {
            get { return this.headLevel34; }
            set { this.headLevel34 = value; }
        }
        [DataMember]
        internal double HeadPerimeter34
        {
            get { return this.headPerimeter34; }
            set { this.headPerimeter34 = value; }
        }
        [DataMember]
        internal double HeadLevel40
        {
            get { return this.headLevel40; }
            set { this.headLevel40 = value; }
        }
        [DataMember]
        internal double HeadLevel41
        {
            get { return this.headLevel41; }
            set { this.headLevel41 = value; }
        }
        [DataMember]
        internal double HeadPerimeter40
        {
            get { return this.headPerimeter40; }
            set { this.headPerimeter40 = value; }
        }
        [DataMember]
        internal double HeadPerimeter41
        {
            get { return this.headPerimeter41; }
            set { this.headPerimeter41 = value; }
        }
        /// <summary>
        /// This property is a plain pass-through like the head levels and perimeters around it. A
        /// NaN or infinity passes the setter unchanged and is written as NaN or INF in XML output.
        /// </summary>
        [DataMember]
        internal double HeadOpeningCoefficient13
        {
            get { return this.headOpeningCoefficient13; }
            set { this.headOpeningCoefficient13 = value; }
        }
        [DataMember]
        internal double HeadLevel37
        {
            get { return this.headLevel37; }
            set { this.headLevel37 = value; }
        }
        [DataMember]
        internal double HeadLevel38
        {
            get { return this.headLevel38; }
            set { this.headLevel38 = value; }
        }
        [DataMember]
        internal double HeadLevel39
        {
            get { return this.headLevel39; }
            set { this.headLevel39 = value; }
        }
        [DataMember]
        internal double HeadPerimeter37
        {
            get { return this.headPerimeter37; }
            set { this.headPerimeter37 = value; }
        }
        [DataMember]
        internal double HeadPerimeter38
        {
            get { return this.headPerimeter38; }
            set { this.headPerimeter38 = value; }
        }
        [DataMember]
        internal double HeadPerimeter39
        {
            get { return this.headPerimeter39; }
            set { this.headPerimeter39 = value; }
        }
        /// <summary>
        /// The serialized name is LEAK4, taken from the property, while the field is leakage4.
        /// Renaming either one alone changes a different thing: the property name alters the data
        /// format, and the field name alters only the code.
        /// </summary>
        [DataMember]
        internal double LEAK4
        {
            get { return this.leakage4; }
            set { this.leakage4 = value; }
        }
        /// <summary>
        /// The three bezel levels are independent setters. Nothing here enforces an order among
        /// BezelLevel12, BezelLevel13 and BezelLevel14, so equal or decreasing values are stored as
        /// given.
        /// </summary>
        [DataMember]
        internal double BezelLevel12
        {
            get { return this.bezelLevel12; }
            set { this.bezelLevel12 = value; }
        }
        [DataMember]
        internal double BezelLevel13
        {
            get { return this.bezelLevel13; }
            set { this.bezelLevel13 = value; }
        }
        [DataMember]
        internal double BezelLevel14
        {
            get { return this.bezelLevel14; }
            set { this.bezelLevel14 = value; }
        }
        /// <summary>
        /// KG_DIST1 and KG_DIST2 serialize under these upper-case names but store into
        /// distanceCoefficient1 and distanceCoefficient2. Ordinal sorting puts them among the other
        /// upper-case names, before any name whose second letter is lower-case.
        /// </summary>
        [DataMember]
        internal double KG_DIST1
        {
            get { return this.distanceCoefficient1; }
            set { this.distanceCoefficient1 = value; }
        }
        [DataMember]
        internal double KG_DIST2
        {
            get { return this.distanceCoefficient2; }
            set { this.distanceCoefficient2 = value; }
        }
        [DataMember]
        internal double NvDistance1
        {
            get { return this.nvDistance1; }
            set { this.nvDistance1 = value; }
        }
        [DataMember]
        internal double NvDistance2
        {
            get { return this.nvDistance2; }
            set { this.nvDistance2 = value; }
        }
        /// <summary>
        /// The Length1 and Length2 variants are separate fields. Setting Length1 does not update
        /// Length1Plus, Length1Minus or Length1Ground, and no Length2 base property exists among
        /// these members.
        /// </summary>
        [DataMember]
        internal double Length1
        {
            get { return this.length1; }
            set { this.length1 = value; }
        }
        [DataMember]
        internal double Length1Plus
        {
            get { return this.length1Plus; }
            set { this.length1Plus = value; }
        }
        [DataMember]
        internal double Length1Minus
        {
            get { return this.length1Minus; }
            set { this.length1Minus = value; }
        }
        [DataMember]
        internal double Length1Ground
        {
            get { return this.length1Ground; }
            set { this.length1Ground = value; }
        }
        [DataMember]
        internal double Length2Plus
        {
            get { return this.length2Plus; }
            set { this.length2Plus = value; }
        }
        [DataMember]
        internal double Length2Minus
        {
            get { return this.length2Minus; }
            set { this.length2Minus = value; }
        }
        [DataMember]
        internal double Length2Ground
        {
            get { return this.length2Ground; }
            set { this.length2Ground = value; }
        }
        [DataMember]
        internal double AxialRadialDiameter
        {
            get { return this.axialRadialDiameter; }
            set { this.axialRadialDiameter = value; }
        }
        /// <summary>
        /// DM_IAX_SLAB_MX maps to slabMaxDiameter, and nothing checks it against
        /// AxialRadialDiameter. A value smaller than AxialRadialDiameter is accepted and stored
        /// unchanged.
        /// </summary>
        [DataMember]
        internal double DM_IAX_SLAB_MX
        {
            get { return this.slabMaxDiameter; }
            set { this.slabMaxDiameter = value; }
        }
        [DataMember]
        internal double StackPressureMa
        {
            get { return this.stackPressureMa; }
            set { this.stackPressureMa = value; }
        }
        [DataMember]
        internal double ThermalSensitivityPw
        {
            get { return this.thermalSensitivityPw; }
            set { this.thermalSensitivityPw = value; }
        }
        /// <summary>
        /// TH_LAT_PW and TH_LAT_HTA use upper-case serialized names, while the matching sensitivity
        /// values use mixed case. Ordinal order therefore places them apart in output: TH_ names
        /// sort before ThermalSensitivity names because 'H' is lower in value than 'h'.
        /// </summary>
        [DataMember]
        internal double TH_LAT_PW
        {
            get { return this.thermalLatentPw; }
            set { this.thermalLatentPw = value; }
        }
        [DataMember]
        internal double ThermalSensitivityHta
        {
            get { return this.thermalSensitivityHta; }
            set { this.thermalSensitivityHta = value; }
        }
        [DataMember]
        internal double TH_LAT_HTA
        {
            get { return this.thermalLatentHta; }
            set { this.thermalLatentHta = value; }
        }
        /// <summary>
        /// ThermalTotalHta is stored on its own rather than computed from the sensitivity and
        /// latent values. Changing either of those leaves this total stale until something assigns
        /// it again.
        /// </summary>
        [DataMember]
        internal double ThermalTotalHta
        {
            get { return this.thermalTotalHta; }
            set { this.thermalTotalHta = value; }
        }
        [DataMember]
        internal double DisplacementArea
        {
            get { return this.displacementArea; }
            set { this.displacementArea = value; }
        }
        [DataMember]
        internal double TH_ACON
        {
            get { return this.thermalAcon; }
            set { this.thermalAcon = value; }
        }
        [DataMember]
        internal double AlphaA
        {
            get { return this.alphaA; }
            set { this.alphaA = value; }
        }
        /// <summary>
        /// This is one of only two int properties here. Any int is accepted, including zero and
        /// negatives, so code that uses IMICRO as a count or divisor has to check it. A serialized
        /// value with a fraction fails to read as int rather than being rounded.
        /// </summary>
        [DataMember]
        internal int IMICRO
        {
            get { return this.microCount; }
            set { this.microCount = value; }
        }
        [DataMember]
        internal double RINCEV
        {
            get { return this.rincEv; }
            set { this.rincEv = value; }
        }
        [DataMember]
        internal double AlphaEvU
        {
            get { return this.alphaEvU; }
            set { this.alphaEvU = value; }
        }
        [DataMember]
        internal double AlphaEvI
        {
            get { return this.alphaEvI; }
            set { this.alphaEvI = value; }
        }
        /// <summary>
        /// Like ThermalTotalHta, ThermalEvpdTotal is stored rather than computed. No part of this
        /// code adds up the other thermal values into it.
        /// </summary>
        [DataMember]
        internal double ThermalEvpdTotal
        {
            get { return this.thermalEvpdTotal; }
            set { this.thermalEvpdTotal = value; }
        }
        [DataMember]
        internal double ThermalSurgeHta
        {
            get { return this.thermalSurgeHta; }
            set { this.thermalSurgeHta = value; }
        }
        [DataMember]
        internal double ThermalEev
        {
            get { return this.thermalEev; }
            set { this.thermalEev = value; }
        }
        [DataMember]
        internal double ThermalTc
        {
            get { return this.thermalTc; }
            set { this.thermalTc = value; }
        }
        /// <summary>
        /// The trailing whitespace after this block and the next two has no effect on compilation
        /// or serialization.
        /// </summary>
        [DataMember]
        internal double TH_DT_SUB
        {
            get { return this.thermalDtSub; }
            set { this.thermalDtSub = value; }
        }       
        [DataMember]
        internal double ThermalStSc
        {
            get { return this.thermalStSc; }
            set { this.thermalStSc = value; }
        }                       
        [DataMember]
        internal double ThermalLiquid
        {
            get { return this.thermalLiquid; }
            set { this.thermalLiquid = value; }
        }                       
        [DataMember]
        internal double ThermalCdpdTotal
        {
            get { return this.thermalCdpdTotal; }
            set { this.thermalCdpdTotal = value; }
        }
        [DataMember]
        internal double ThermalDts
        {
            get { return this.thermalDts; }
            set { this.thermalDts = value; }
        }
        [DataMember]
        internal double ACOND
        {
            get { return this.conductorAcond; }
            set { this.conductorAcond = value; }
        }
        [DataMember]
        internal double ThermalDtSurge
        {
            get { return this.thermalDtSurge; }
            set { this.thermalDtSurge = value; }
        }
        /// <summary>
        /// The CHARGE values are separate stored fields. CHARGETOT is not computed from CHARGECOIL,
        /// CHARGESOT, CHARGEC, CHARGESUR or CHARGECC here, so any total relationship depends on the
        /// code that sets them.
        /// </summary>
        [DataMember]
        internal double CHARGETOT			       // Perdite di carico totali
        {
            get { return this.chargeTotal; }
            set { this.chargeTotal = value; }
        }
        [DataMember]
        internal double CHARGECOIL				   // Perdite di carico serpentina
        {
            get { return this.chargeCoil; }
            set { this.chargeCoil = value; }
        }
        [DataMember]
        internal double CHARGESOT
        {
            get { return this.chargeSot; }
            set { this.chargeSot = value; }
        }
        [DataMember]
        internal double CHARGEC
        {
            get { return this.chargeC; }
            set { this.chargeC = value; }
        }
        [DataMember]
        internal double CHARGESUR
        {
            get { return this.chargeSurge; }
            set { this.chargeSurge = value; }
        }
        [DataMember]
        internal double CHARGECC
        {
            get { return this.chargeCc; }
            set { this.chargeCc = value; }
        }
        /// <summary>
        /// OP_OTT_CIRC_DX reads and writes opOttCircDx directly. Its ordinal position in serialized
        /// output falls between the CHARGE names and the TH_ names.
        /// </summary>
        [DataMember]
        internal double OP_OTT_CIRC_DX
        {
            get { return this.opOttCircDx; }
            set { this.opOttCircDx = value; }
        }
        [DataMember]
        internal double ThermalChDw
        {
            get { return this.thermalChDw; }
            set { this.thermalChDw = value; }
        }
        [DataMember]
        internal double ThermalCdDw
        {
            get { return this.thermalCdDw; }
            set { this.thermalCdDw = value; }
        }
        /// <summary>
        /// The ThermalC properties form a grid of suffix pairs, such as Cp, Ct, Ch and Cd combined
        /// with Hg, Lq, Sc and Dw. Each cell is an independent field, so filling one row or column
        /// sets no other cell, and cells never assigned stay at the value the object was created or
        /// deserialized with.
        /// </summary>
        [DataMember]
        internal double ThermalCpHg
        {
            get { return this.thermalCpHg; }
            set { this.thermalCpHg = value; }
        }
        [DataMember]
        internal double ThermalCtHg
        {
            get { return this.thermalCtHg; }
            set { this.thermalCtHg = value; }
        }
        [DataMember]
        internal double ThermalChHg
        {
            get { return this.thermalChHg; }
            set { this.thermalChHg = value; }
        }
        [DataMember]
        internal double ThermalCdHg
        {
            get { return this.thermalCdHg; }
            set { this.thermalCdHg = value; }
        }
        [DataMember]
        internal double ThermalCpLq
        {
            get { return this.thermalCpLq; }
            set { this.thermalCpLq = value; }
        }
        [DataMember]
        internal double ThermalCtLq
        {
            get { return this.thermalCtLq; }
            set { this.thermalCtLq = value; }
        }
        [DataMember]
        internal double ThermalChLq
        {
            get { return this.thermalChLq; }
            set { this.thermalChLq = value; }
        }
        [DataMember]
        internal double ThermalCdLq
        {
            get { return this.thermalCdLq; }
            set { this.thermalCdLq = value; }
        }
        [DataMember]
        internal double ThermalCpSc
        {
            get { return this.thermalCpSc; }
            set { this.thermalCpSc = value; }
        }
        [DataMember]
        internal double ThermalCtSc
        {
            get { return this.thermalCtSc; }
            set { this.thermalCtSc = value; }
        }
        [DataMember]
        internal double ThermalCsHg
        {
            get { return this.thermalCsHg; }
            set { this.thermalCsHg = value; }
        }
        [DataMember]
        internal double ThermalChSc
        {
            get { return this.thermalChSc; }
            set { this.thermalChSc = value; }
        }
        [DataMember]
        internal double ThermalCdSc
        {
            get { return this.thermalCdSc; }
            set { this.thermalCdSc = value; }
        }
        /// <summary>
        /// The three ThermalDpf values are independent as well. Nothing here requires them to sum
        /// to, or be bounded by, any of the charge or total values.
        /// </summary>
        [DataMember]
        internal double ThermalDpfCd
        {
            get { return this.thermalDpfCd; }
            set { this.thermalDpfCd = value; }
        }
        [DataMember]
        internal double ThermalDpfDs
        {
            get { return this.thermalDpfDs; }
            set { this.thermalDpfDs = value; }
        }
        [DataMember]
        internal double ThermalDpfSc
        {
            get { return this.thermalDpfSc; }
            set { this.thermalDpfSc = value; }
        }
        [DataMember]
        internal double ThermalCtDw
        {
            get { return this.thermalCtDw; }
            set { this.thermalCtDw = value; }
        }
        /// <summary>
        /// No range is imposed on TH_PERC_FPD_MIN. A value outside zero to one hundred, or a
        /// negative value, is stored as given.
        /// </summary>
        [DataMember]
        internal double TH_PERC_FPD_MIN
        {
            get { return this.thermalPercFpdMin; }
            set { this.thermalPercFpdMin = value; }
        }
        [DataMember]
        internal double TH_FPD_MIN_EV
        {
            get { return this.thermalFpdMinEv; }
            set { this.thermalFpdMinEv = value; }
        }
        [DataMember]
        internal double Coefficient1
        {
            get { return this.coefficient1; }
            set { this.coefficient1 = value; }
        }
        [DataMember]
        internal double Coefficient2
        {
            get { return this.coefficient2; }
            set { this.coefficient2 = value; }
        }
        /// <summary>
        /// PhaseCount is the second int property and has the same rules as IMICRO: any int is
        /// stored, including zero or negative values, with no check against the coefficients around
        /// it.
        /// </summary>
        [DataMember]
        internal int PhaseCount
        {
            get { return this.phaseCount; }
            set { this.phaseCount = value; }
        }
        /// <summary>
        /// COEFF1_E1 maps to coefficient1E1 and is separate from Coefficient1. In ordinal order
        /// COEFF1_E1 serializes before Coefficient1, because 'O' is lower in value than 'o'.
        /// </summary>
        [DataMember]
        internal double COEFF1_E1
        {
            get { return this.coefficient1E1; }
            set { this.coefficient1E1 = value; }
        }

    }

}
