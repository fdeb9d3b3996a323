namespace welveVia
{
    using System;

    using System.Runtime.Serialization;

    /// <summary>
    /// DataContractSerializer writes only members marked with DataMemberAttribute. No field or
    /// property here carries that mark, so a value added to this class is not persisted until it is
    /// marked.
    /// </summary>
    [ DataContractAttribute() ]
    internal partial class Variables
    {
        private double pressureDropLiquid;

        private double pressureDropVapor;

        private double heatFluxEvaporator;

        private double heatFluxCondenser;

        private double superheatOutlet;

        private double subcoolInlet;

        private double wallTempEvaporator;

        private double wallTempCondenser;

        private double airFlowRate;

        private double airSpecificHeat;

        private double tubeLength;

        private double tubeDiameter;

        private int tubeCountPerRow;

        private int rowCount;

        private int circuitCount;
        private double fluidDensity;

        private double fluidViscosity;

        private double fluidConductivity;

        private int nv;

        private int feedCount;

        private double finPitch;

        private double finThickness;

        private double finEfficiency;

        private double headerDiameter;

        private double nozzleDiameter;

        private double distributorLoss;

        private double inletQuality;

        private double outletQuality;

        private double heatCapacityFluid;

        private double densityVapor;

        private double densityLiquid;

        private double enthalpyInlet;

        private double enthalpyOutlet;

        private double enthalpyRefrigerantIn;

        private double enthalpyRefrigerantOut;

        private double pressureInlet;

        private double pressureOutlet;

        private double saturationTempEvaporator;

        private double saturationTempCondenser;

        private double saturationPressure;

        private double superheatDelta;

        private double subcoolDelta;

        private int solverMode;

        private string fluidLabel;

        private double massFlowRate;

        private double massFlowRateAir;

        private double coilCapacity;

        private int stageIndex;

        private double dischargeTemp;

        private double suctionTemp;

        private double oilFlowRate;

        private double evaporatorTempDrop;

        private double condenserTempRise;

        private double ambientTemp;

        private double approachTemp;

        private double coolingCapacityTotal;

        private double sensibleHeatRatio;

        private double latentHeatRatio;

        private double airInletTemp;

        private double airOutletTemp;

        private double airDensity;

        private string circuitLabel;

        private double refrigerantCharge;

        private double oilCharge;

        private double heatLossFactor;

        private string tubeLabel;

        private double wetBulbTemp;

        private double dryBulbTemp;

        private double tubeWallThickness;

        private double tubeOuterDiameter;

        private double tubeInnerDiameter;

        private double fanPower;

        private double fanSpeed;

        private double coilWidth;

        private double coilHeight;

        private double coilDepth;

        private string materialCodeA;

        private string materialCodeB;

        private string materialCodeC;

        private double resistanceLiquid;

        private double resistanceVapor;

        private double resistanceWall;

        private bool isDesignValid;

        private Geometry geometry;

        /// <summary>
        /// The eleven collector references share one type but are separate objects. Each one is
        /// filled on its own.
        /// </summary>
        private XML_T_TUBO_COLLETT inletCollector;
        private XML_T_TUBO_COLLETT outletCollector;
        private XML_T_TUBO_COLLETT headerCollector;
        private XML_T_TUBO_COLLETT returnCollector;
        private XML_T_TUBO_COLLETT supplyCollector;
        private XML_T_TUBO_COLLETT distributionCollector;
        private XML_T_TUBO_COLLETT bypassCollector;
        private XML_T_TUBO_COLLETT balanceCollector;
        private XML_T_TUBO_COLLETT sealCollector;
        private XML_T_TUBO_COLLETT drainCollector;
        private XML_T_TUBO_COLLETT ventCollector;

        private XML_T_MANDRINATURA tubeExpander;

        private XML_T_LAV_TUBO tubeWashPrimary;

        private XML_T_LAV_TUBO tubeWashSecondary;

        private XML_T_LAV_TUBO tubeWashTertiary;

        private XML_T_PRESSA pressPlate;

        private XML_T_DISTRIBUZIONE distributionUnit;

        private XML_T_DISTRIBUZIONE distributionUnitSecondary;

        private XML_T_SUDD_CIRCUITO circuitSplitter;

        private XML_T_SUDD_CIRCUITO circuitSplitterSecondary;

        private bool isCalculated;

        /// <summary>
        /// These texts start empty through their initializers, before the constructor body runs. An
        /// empty string, not null, means "not entered".
        /// </summary>
        private string coilDescription = "";

        private string fluidDescription = "";

        private string designNote = "";

        private string serialNumber = "";

        private string modelCode = "";

        private string revisionCode = "";

        private string drawingNumber = "";

        private string customerName = "";

        private string projectName = "";

        private string orderNumber = "";

        private string operatorName = "";

        private string materialGrade = "";

        private string surfaceFinish = "";

        private string tubeMaterial = "";

        private string finMaterial = "";

        private string headerMaterial = "";

        private string gasketMaterial = "";

        private string insulationType = "";

        private string testPressureUnit = "";

        private string unitLabel = "";

        private string ratingStandard = "";

        private string coatingType = "";

        private string flowArrangement = "";

        private string connectionType = "";

        private string inletConnection = "";

        private string outletConnection = "";

        private string auxiliaryNote = "";

        private string checkedBy = "";

        private string approvedBy = "";

        internal Variables()
        {
            // -999999 means "not yet set" for every number. It is used instead of zero because
            // zero is a real value for temperatures, pressure drops and ratios. Checks must
            // compare against exactly -999999, and a calculation that needs a marked value has to
            // treat it as missing input, not as a figure.
            this.coilCapacity = -999999;
            this.evaporatorTempDrop = -999999;
            this.condenserTempRise = -999999;
            this.airOutletTemp = -999999;
            this.massFlowRate = -999999;
            this.latentHeatRatio = -999999;
            this.fluidViscosity = -999999;
            // Integer counts take the same -999999 marker, which fits in an int. A count can
            // therefore read as negative until it is assigned, so code must never use it as a loop
            // bound or array size before checking it.
            this.nv = -999999;
            // The solver mode starts at 1, not at the marker, so a fresh instance already has a
            // usable mode.
            this.solverMode = 1;
            this.outletQuality = -999999;
            this.wallTempCondenser = -999999;
            this.airSpecificHeat = -999999;
            this.subcoolInlet = -999999;
            this.airFlowRate = -999999;
            this.saturationTempCondenser = -999999;
            this.wallTempEvaporator = -999999;
            this.fluidConductivity = -999999;
            this.wetBulbTemp = -999999;
            this.dryBulbTemp = -999999;
            this.tubeDiameter = -999999;
            this.tubeLength = -999999;
            // OperationOption08, OperationOption14 and OP_40 are integers carrying the -999999
            // marker. Code must not read them as options before they are assigned.
            this.OperationOption08 = -999999;
            this.ambientTemp = -999999;
            this.pressureDropLiquid = -999999;
            this.pressureDropVapor = -999999;
            // DM_DIA_C_TMP starts at the marker, while DM_PK4 starts empty.
            this.DM_DIA_C_TMP = -999999;
            this.fluidDensity = -999999;
            this.tubeOuterDiameter = -999999;
            this.tubeWallThickness = -999999;
            this.finEfficiency = -999999;
            this.distributorLoss = -999999;
            this.headerDiameter = -999999;
            this.nozzleDiameter = -999999;
            this.pressureInlet = -999999;
            this.finThickness = -999999;
            this.enthalpyRefrigerantIn = -999999;
            this.enthalpyOutlet = -999999;
            this.inletQuality = -999999;
            this.pressureOutlet = -999999;
            this.heatCapacityFluid = -999999;
            this.densityVapor = -999999;
            this.densityLiquid = -999999;
            this.saturationTempEvaporator = -999999;
            this.finPitch = -999999;
            this.superheatOutlet = -999999;
            this.heatFluxCondenser = -999999;
            this.heatFluxEvaporator = -999999;
            this.circuitCount = -999999;
            this.rowCount = -999999;
            this.tubeCountPerRow = -999999;
            this.finThickness = -999999;
            this.enthalpyRefrigerantOut = -999999;
            this.enthalpyInlet = -999999;
            this.finEfficiency = -999999;
            this.oilFlowRate = -999999;
            this.resistanceLiquid = -999999;
            this.resistanceVapor = -999999;
            this.resistanceWall = -999999;
            // Both flags start false, so a new instance reads as neither calculated nor validated
            // until a later step sets them.
            this.isCalculated = false;
            this.oilCharge = -999999;
            this.heatLossFactor = -999999;
            this.fanSpeed = -999999;
            this.coilHeight = -999999;
            this.coilWidth = -999999;
            this.tubeInnerDiameter = -999999;
            this.coilDepth = -999999;
            this.fanPower = -999999;
            this.OP_40 = -999999;
            this.subcoolDelta = -999999;
            this.airInletTemp = -999999;
            this.massFlowRateAir = -999999;
            this.airDensity = -999999;
            this.refrigerantCharge = -999999;
            this.feedCount = -999999;
            this.coolingCapacityTotal = -999999;
            this.approachTemp = -999999;
            // Label and material-code texts start empty like the other texts, so string operations
            // on them do not need a null check.
            this.materialCodeA = "";
            this.materialCodeB = "";
            this.fluidLabel = "";
            this.saturationPressure = -999999;
            this.superheatDelta = -999999;
            this.sensibleHeatRatio = -999999;
            this.OperationOption14 = -999999;
            this.dischargeTemp = -999999;
            this.suctionTemp = -999999;
            this.stageIndex = -999999;

            this.ThStartSuctionHg = -999999;
            this.TH_CD_T_MID = -999999;
            this.ThEvapPressureDown = -999999;
            this.ThEvapPressureSg = -999999;
            this.ThStartSuctionSg = -999999;
            this.TH_EV_T_MID = -999999;
            this.ThSuperheatHtg = -999999;
            this.ThCpDownstream = -999999;
            this.ThermalCpHg = -999999;
            this.THP_COND_T = -999999;
            this.TH_DESUP_HTG = -999999;
            this.THP_SUBCOOL = -999999;
            this.ThRpdRequired = -999999;
            this.tubeLabel = "";
            this.circuitLabel = "";
            this.isCalculated = false;
            // Every part object is created here, so none of these references is null after
            // construction. Code reading them skips null checks, and assigning null later breaks
            // that.
            this.geometry = new Geometry();
            this.inletCollector = new XML_T_TUBO_COLLETT();
            this.outletCollector = new XML_T_TUBO_COLLETT();
            this.headerCollector = new XML_T_TUBO_COLLETT();
            this.returnCollector = new XML_T_TUBO_COLLETT();
            this.supplyCollector = new XML_T_TUBO_COLLETT();
            this.distributionCollector = new XML_T_TUBO_COLLETT();
            this.bypassCollector = new XML_T_TUBO_COLLETT();
            this.balanceCollector = new XML_T_TUBO_COLLETT();
            this.sealCollector = new XML_T_TUBO_COLLETT();
            this.drainCollector = new XML_T_TUBO_COLLETT();
            this.ventCollector = new XML_T_TUBO_COLLETT();
            this.tubeExpander = new XML_T_MANDRINATURA();
            this.tubeWashPrimary = new XML_T_LAV_TUBO();
            this.tubeWashSecondary = new XML_T_LAV_TUBO();
            this.tubeWashTertiary = new XML_T_LAV_TUBO();
            this.TUBO_SCAMBIO = new XML_T_TUBO_SCAMBIO();
            this.ALETTA = new XML_T_ALETTA();
            this.pressPlate = new XML_T_PRESSA();
            this.distributionUnit = new XML_T_DISTRIBUZIONE();
            this.distributionUnitSecondary = new XML_T_DISTRIBUZIONE();
            this.circuitSplitter = new XML_T_SUDD_CIRCUITO();
            this.circuitSplitterSecondary = new XML_T_SUDD_CIRCUITO();
            this.materialCodeC = "";
            this.isDesignValid = false;
            this.ThermalSensitivityPw = -999999;
            this.TH_LAT_PW = -999999;
            this.ThermalSensitivityHta = -999999;
            this.TH_LAT_HTA = -999999;
            this.ThermalTotalHta = -999999;
            this.DisplacementArea = -999999;
            this.TH_ACON = -999999;
            this.AlphaA = -999999;
            // These coefficients, the phase count of 20 and the exponent of 1 are working defaults
            // rather than markers. They are never -999999, so a missing-value check will never
            // flag them.
            this.Coefficient1 = 0.1;
            this.Coefficient2 = 0.1;
            this.PhaseCount = 20;
            this.COEFF1_E1 = 0.2;
            this.COEFF2_E1 = 0.05;
            this.EXP_E1 = 1;
            this.CatalogPed = "";
            // These four start at zero rather than the marker. Code testing them for "unset" has
            // to compare with 0.
            this.TH_OVERSURF = 0;
            this.OP_VENT = 0;
            this.ID_FAN = 0;
            this.NU_VENT = 0;
            // USER_ID starts as the application base directory of the current AppDomain, read once
            // at construction, not a user name. An instance built in another AppDomain gets that
            // domain's path.
            this.USER_ID = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // T, TBB, TMP, TDW, P, H, HBB, S and X all start at the marker, so a state point is
            // incomplete until each one is assigned.
            this.T = -999999;
            this.TBB = -999999;
            this.TMP = -999999;
            this.TDW = -999999;
            this.P = -999999;
            this.H = -999999;
            this.HBB = -999999;
            this.S = -999999;
            this.X = -999999;
            this.NAMER = "";
            // Each instance gets its own REFRIG object, so changes to one calculation's
            // refrigerant data do not reach another instance.
            this.REFRIG = new CoilDesign.RefrigerantHeatExchanger();
            // The fluid name starts empty while its two percentages start at the marker. An unset
            // fluid therefore shows up both ways.
            this.TH_FLUID = ""; 
            this.TH_FL_PERC_V = -999999;
            this.TH_FL_PERC = -999999;
            this.DM_PK4 = ""; 
        }
    }
}
