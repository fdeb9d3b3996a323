/*
 * Part of the Variables partial class. It copies the display text of each active unit of measure
 * from a UnitConfiguration into string fields, and exposes backing fields as properties marked
 * with DataMember for data-contract serialization. Most properties read and write their field
 * directly. The collector-tube properties are different: on every set they store a new
 * XML_T_TUBO_COLLETT constructed from the assigned value. The unit-text fields reflect the
 * configuration only as of the last call to LoadUnitTexts; nothing here refreshes them when the
 * configuration changes.
 */
using CoilDesign;
using System.Runtime.Serialization;

#pragma warning disable IDE1006

namespace welveVia {
    internal partial class Variables {
        /// <summary>
        /// Fills one string field per active measure by passing the enum value to
        /// EnumExtensions.GetStringValue, in a fixed sequence with no checks. Go by the right-hand
        /// side to learn what a field holds, not by the field's name: coilDescription, for example,
        /// receives the text of the DM_FL linear measure. A null units argument throws on the first
        /// access. If any call throws partway through, the fields assigned before it keep their new
        /// text and the later ones keep their old text.
        /// </summary>
        internal void LoadUnitTexts(UnitConfiguration units) {
            // The linear measure is configured separately per quantity (DM_FL, DM_FH_MAX, PA,
            // DM_LG_CAP), so these four fields can hold different unit texts.
            coilDescription = EnumExtensions.GetStringValue(units.ActiveLinearMeasure_DM_FL);
            fluidDescription = EnumExtensions.GetStringValue(units.ActiveLinearMeasure_DM_FH_MAX);
            designNote = EnumExtensions.GetStringValue(units.ActiveLinearMeasure_PA);
            serialNumber = EnumExtensions.GetStringValue(units.ActiveLinearMeasure_DM_LG_CAP);
            // Altitude has one measure, unlike linear and temperature, which are split per
            // quantity.
            modelCode = EnumExtensions.GetStringValue(units.ActiveAltitudeMeasure);
            // Eleven temperature fields follow, each read from its own per-quantity temperature
            // setting (entering air dry and wet bulb, fluid, leaving values, and so on), so they
            // need not share a unit.
            revisionCode = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_EAT_DB);
            drawingNumber = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_EAT_WB);
            customerName = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_EFT);
            projectName = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_LAT_DB_RQ);
            orderNumber = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_LFT);
            operatorName = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_ST_SG);
            materialGrade = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_ST_HG);
            surfaceFinish = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_SUP_HTG);
            tubeMaterial = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_TC);
            finMaterial = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_DT_SUB);
            headerMaterial = EnumExtensions.GetStringValue(units.ActiveTemperatureMeasure_TH_DT_SUR);
            // From here on, each field maps to a single measure for its quantity (weight, power,
            // flow, velocity, the air mass-flow variants, pressure, humidity, densities and fluid
            // flows).
            gasketMaterial = EnumExtensions.GetStringValue(units.ActiveWeightMeasure);
            insulationType = EnumExtensions.GetStringValue(units.ActivePowerMeasure);
            testPressureUnit = EnumExtensions.GetStringValue(units.ActiveFlowMeasure);
            unitLabel = EnumExtensions.GetStringValue(units.ActiveVelocityMeasure);
            ratingStandard = EnumExtensions.GetStringValue(units.ActiveAirMassFlowMeasure);
            coatingType = EnumExtensions.GetStringValue(units.ActiveAirMassMaFlowMeasure);
            flowArrangement = EnumExtensions.GetStringValue(units.ActiveAirMassDaFlowMeasure);
            connectionType = EnumExtensions.GetStringValue(units.ActivePressureMeasure);
            inletConnection = EnumExtensions.GetStringValue(units.ActiveAirUmidityMeasure);
            outletConnection = EnumExtensions.GetStringValue(units.ActiveAirDensityMaMeasure);
            auxiliaryNote = EnumExtensions.GetStringValue(units.ActiveAirDensityDaMeasure);
            checkedBy = EnumExtensions.GetStringValue(units.ActiveFluidMassFlowMeasure);
            approvedBy = EnumExtensions.GetStringValue(units.ActiveFluidFlowMeasure);
        }

        /// <summary>
        /// Like most properties below, this is a plain pass-through to its backing field, with no
        /// validation or conversion. A null or out-of-range value is stored exactly as given.
        /// </summary>
        [DataMember]
        internal string USER_ID { get => userId; set => userId = value; }

        [DataMember]
        internal string COIL_USE { get => coilUse; set => coilUse = value; }

        [DataMember]
        internal double DM_DIA_C1 { get => dmDiaC1; set => dmDiaC1 = value; }

        [DataMember]
        internal double DM_DIA_C_TMP { get => dmDiaCTmp; set => dmDiaCTmp = value; }

        [DataMember]
        internal double DM_DIA_C2 { get => dmDiaC2; set => dmDiaC2 = value; }

        [DataMember]
        internal double DM_DIA_C3 { get => dmDiaC3; set => dmDiaC3 = value; }

        [DataMember]
        internal double DM_DIA_C4 { get => dmDiaC4; set => dmDiaC4 = value; }

        [DataMember]
        internal double DM_DIA_CG { get => dmDiaCg; set => dmDiaCg = value; }

        [DataMember]
        internal double DM_DIA_CM { get => dmDiaCm; set => dmDiaCm = value; }

        [DataMember]
        internal double DM_DIA_CP { get => dmDiaCp; set => dmDiaCp = value; }

        [DataMember]
        internal double DM_FH { get => dmFh; set => dmFh = value; }

        [DataMember]
        internal double DM_Y { get => dmY; set => dmY = value; }

        [DataMember]
        internal double DM_C { get => dmC; set => dmC = value; }

        [DataMember]
        internal double DM_E { get => dmE; set => dmE = value; }

        [DataMember]
        internal double DM_PK1 { get => dmPk1; set => dmPk1 = value; }

        [DataMember]
        internal double DM_PK2 { get => dmPk2; set => dmPk2 = value; }

        [DataMember]
        internal double DM_PK3 { get => dmPk3; set => dmPk3 = value; }

        /// <summary>
        /// Unlike the rest of the DM_PK series, DM_PK4 is a string, so callers cannot treat the
        /// series as uniformly numeric.
        /// </summary>
        [DataMember]
        internal string DM_PK4 { get => dmPk4; set => dmPk4 = value; }

        [DataMember]
        internal double DM_PK5 { get => dmPk5; set => dmPk5 = value; }

        [DataMember]
        internal double DM_PK6 { get => dmPk6; set => dmPk6 = value; }

        [DataMember]
        internal double DM_PK7 { get => dmPk7; set => dmPk7 = value; }

        [DataMember]
        internal double DM_FH_MAX { get => dmFhMax; set => dmFhMax = value; }

        [DataMember]
        internal double DM_FL { get => dmFl; set => dmFl = value; }

        [DataMember]
        internal double DM_FL1 { get => dmFl1; set => dmFl1 = value; }

        [DataMember]
        internal double DM_FL2 { get => dmFl2; set => dmFl2 = value; }

        [DataMember]
        internal double DM_FL3 { get => dmFl3; set => dmFl3 = value; }

        [DataMember]
        internal double DM_PG_CI { get => dmPgCi; set => dmPgCi = value; }

        [DataMember]
        internal double DM_LG_TOT { get => dmLgTot; set => dmLgTot = value; }

        [DataMember]
        internal double DM_HFT { get => dmHft; set => dmHft = value;}

        [DataMember]
        internal double VOL_CO1 { get => volCo1; set => volCo1 = value;}

        [DataMember]
        internal double VOL_COIL { get => volCoil; set => volCoil = value; }

        [DataMember]
        internal double TH_F_VEL { get => thFVel; set => thFVel = value;}

        /// <summary>
        /// The fin object is stored by reference as assigned. The collector properties further down
        /// do not behave this way.
        /// </summary>
        [DataMember]
        internal XML_T_ALETTA ALETTA { get => aletta; set => aletta = value; }

        /// <summary>
        /// Like ALETTA, the exchange-tube object is kept as the same instance the caller assigns.
        /// </summary>
        [DataMember]
        internal XML_T_TUBO_SCAMBIO TUBO_SCAMBIO { get => tuboScambio; set => tuboScambio = value; }

        /// <summary>
        /// The setter stores a newly constructed XML_T_TUBO_COLLETT built from the value, not the
        /// value itself. The getter therefore returns a different reference from the one assigned,
        /// so reference equality between the two is false.
        /// </summary>
        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE { get => inletCollector; set => inletCollector = new XML_T_TUBO_COLLETT(value); }

        /// <summary>
        /// Same construct-on-set rule as TUBO_COLLETTORE. The suffix-named collectors each have
        /// their own backing field, whose name does not follow the suffix.
        /// </summary>
        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_P { get => outletCollector; set => outletCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_M { get => headerCollector; set => headerCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_G { get => returnCollector; set => returnCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_1 { get => supplyCollector; set => supplyCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_2 { get => distributionCollector; set => distributionCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_3 { get => bypassCollector; set => bypassCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_4 { get => balanceCollector; set => balanceCollector = new XML_T_TUBO_COLLETT(value); }

        /// <summary>
        /// Both DM_D_AT_DIST variants follow the same construct-on-set rule as the other collector
        /// properties.
        /// </summary>
        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_DM_D_AT_DIST_1 { get => sealCollector; set => sealCollector = new XML_T_TUBO_COLLETT(value); }

        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_DM_D_AT_DIST_2 { get => drainCollector; set => drainCollector = new XML_T_TUBO_COLLETT(value); }

        /// <summary>
        /// This is the last collector with the construct-on-set behaviour. Any new collector
        /// property should follow the same setter pattern if it needs to behave like its siblings.
        /// </summary>
        [DataMember]
        internal XML_T_TUBO_COLLETT TUBO_COLLETTORE_CAP { get => ventCollector; set => ventCollector = new XML_T_TUBO_COLLETT(value); }

        /// <summary>
        /// The TH_REF properties are separate doubles with independent fields. Nothing here keeps
        /// them consistent with one another.
        /// </summary>
        [DataMember]
        internal double TH_REF_SLM { get => thRefSlm; set => thRefSlm = value; }

        [DataMember]
        internal double TH_REF_AP { get => thRefAp; set => thRefAp = value; }

        [DataMember]
        internal double TH_REF_AD { get => thRefAd; set => thRefAd = value; }

        [DataMember]
        internal double TH_REF_AD_DEN { get => thRefAdDen; set => thRefAdDen = value; }

        [DataMember]
        internal double TH_REF_AD_DEN_D { get => thRefAdDenD; set => thRefAdDenD = value; }

        [DataMember]
        internal double TH_DL { get => thDl; set => thDl = value; }

        [DataMember]
        internal double TH_FP { get => thFp; set => thFp = value; }

        [DataMember]
        internal double TH_LAD { get => thLad; set => thLad = value; }

        [DataMember]
        internal double TH_VOL_LA_FL { get => thVolLaFl; set => thVolLaFl = value; }

        /// <summary>
        /// VH is an unprefixed double among the TH_ properties and is stored the same way.
        /// </summary>
        [DataMember]
        internal double VH { get => vh; set => vh = value; }

        [DataMember]
        internal double TH_OVR_PW_RQ { get => thOvrPwRq; set => thOvrPwRq = value; }

        [DataMember]
        internal double TH_MAS_F_FL { get => thMasFFl; set => thMasFFl = value; }

        /// <summary>
        /// The pressure-drop values (total, tube, header, required and the H and C variants) are
        /// stored independently. TH_FPD_TOT is not computed from the parts here, so any total must
        /// be set explicitly.
        /// </summary>
        [DataMember]
        internal double TH_FPD_TOT { get => thFpdTot; set => thFpdTot = value; }

        [DataMember]
        internal double TH_FPD_TUB { get => thFpdTub; set => thFpdTub = value; }

        /// <summary>
        /// TH_FPD_OK is a double, not a boolean, so any pass/fail meaning comes from whatever
        /// numeric convention the callers use.
        /// </summary>
        [DataMember]
        internal double TH_FPD_OK { get => thFpdOk; set => thFpdOk = value; }

        [DataMember]
        internal double TH_FPD_RQ { get => thFpdRq; set => thFpdRq = value; }

        [DataMember]
        internal double TH_FPD_HDR { get => thFpdHdr; set => thFpdHdr = value; }

        [DataMember]
        internal double TH_FPD_RQ_H { get => thFpdRqH; set => thFpdRqH = value; }

        [DataMember]
        internal double TH_FPD_RQ_C { get => thFpdRqC; set => thFpdRqC = value; }

        /// <summary>
        /// The OPT_FS options are stored as free strings without validation, so an empty or
        /// unexpected code passes through unchanged.
        /// </summary>
        [DataMember]
        internal string OPT_FS_CD { get => optFsCd; set => optFsCd = value; }

        [DataMember]
        internal string OPT_FS_DX { get => optFsDx; set => optFsDx = value; }

        [DataMember]
        internal string OPT_FS_FH { get => optFsFh; set => optFsFh = value; }

        [DataMember]
        internal string OPT_FS_FC { get => optFsFc; set => optFsFc = value; }
    }
}
