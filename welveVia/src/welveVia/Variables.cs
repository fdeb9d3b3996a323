/*
 * Builds a holder for the numbers, labels and component objects that describe one coil case, and
 * gives every member a known starting value when it is created. A field that is never written
 * later keeps its starting value instead of the default zero. Numeric members mostly start at
 * -999999, and a few start at fixed numbers. Text members start empty. Each object-typed member
 * gets its own new instance, so none of them is null right after construction.
 */
namespace welveVia
{
    using System;

    using System.Runtime.Serialization;

    [ DataContractAttribute() ]
    internal partial class Variables
    {
        /// <summary>
        /// Every double field declared here is set to -999999 in the constructor, so readers of a
        /// new instance see that value and not 0.0 for any double not assigned since.
        /// </summary>
        private double dmDiaC1;

        private double dmDiaC3;

        private double dmDiaCg;

        private double dmDiaCm;

        private double dmDiaCp;

        private double dmFh;

        private double dmFhMax;

        private double dmFl;

        private double dmHft;

        private double dmLgTot;

        private double dmPgCi;

        private double tubeDiameter;

        /// <summary>
        /// The int fields also start at -999999, which lies well inside the int range, so the
        /// assignment does not overflow. A fresh instance therefore holds a negative count rather
        /// than zero.
        /// </summary>
        private int tubeCountPerRow;

        private int rowCount;

        private int circuitCount;
        private double fluidDensity;

        private double fluidViscosity;

        private double fluidConductivity;

        private int nv;

        private int opHdrSzId;

        private double finPitch;

        private double thAirSpd;

        private double thEatDb;

        private double thEatWb;

        private double thEauAbs;

        private double thEauRel;

        private double thEft;

        private double thLft;

        private double thMasFFl;

        private double thMasDaFl;

        private double thMasMaFl;

        private double thLatDbRq;

        private double thRefAp;

        private double thRefSlm;

        private double thTotPwRq;

        private double thVolAFl;

        private double thVolFFl;

        private double thFpdRq;

        private double saturationTempCondenser;

        private double saturationPressure;

        private double superheatDelta;

        private double subcoolDelta;

        /// <summary>
        /// solverMode is the only numeric field declared here whose constructor value is not
        /// -999999; it starts at 1.
        /// </summary>
        private int solverMode;

        /// <summary>
        /// fluidLabel, codiceBatteria, codiceBatteriaCoil, dnColl3, tubeLabel and circuitLabel have
        /// no initializer but are set to "" in the constructor, so on a new instance they are
        /// empty, not null.
        /// </summary>
        private string fluidLabel;

        private double massFlowRate;

        private double dmXSpC1;

        private double coilCapacity;

        private int thExchTyp;

        private double thRefAdDen;

        private double thRefAdDenD;

        private double thLatWb;

        private double evaporatorTempDrop;

        private double condenserTempRise;

        private double thTotPwNom;

        private double qyMaSup;

        private double qyMaInf;

        private double sensibleHeatRatio;

        private double nuTuSalt;

        private double qwb;

        private double airOutletTemp;

        private double airDensity;

        private string circuitLabel;

        private double refrigerantCharge;

        private double thStartSuctionSg;

        private double dmDmxDist;

        private string tubeLabel;

        private double dmPgCik;

        private double dmPgCsk;

        private double dmPgluSak;

        private double dmPgluSpk;

        private double thpAirSpeed;

        private double thpEvapAirTempWb;

        private double thpEauAbs;

        private double thpMassAirFlow;

        private double thpVolumeAirFlow;

        private double thpRefAp;

        private string codiceBatteria;

        private string codiceBatteriaCoil;

        private string dnColl3;

        private double thCalFre;

        private double thpTotPwNom;

        private double thpLatDbRq;

        /// <summary>
        /// preliminary and heating are assigned false in the constructor, the same as the bool
        /// default, so a new instance starts with both off.
        /// </summary>
        private bool preliminary;

        /// <summary>
        /// geometry and every XML_T_ typed field are filled with new objects in the constructor, so
        /// code can use their members on a fresh instance without a null check.
        /// </summary>
        private Geometry geometry;

        /// <summary>
        /// These eleven collector fields each get a separate XML_T_TUBO_COLLETT instance, so a
        /// change made through one collector does not show up in the others.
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

        private bool heating;

        /// <summary>
        /// Field initializers run before the constructor body, so each of these strings is "" by
        /// the time the constructor starts, and none of them is null on a new instance.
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

        /// <summary>
        /// Sets the starting value of both the fields above and other members of the class, such as
        /// OperationOption08, DM_DIA_C_TMP and OP_40. With the DataContract attribute,
        /// DataContractSerializer builds instances without calling this constructor, so a
        /// deserialized object does not get these starting values from here.
        /// </summary>
        internal Variables()
        {
            this.coilCapacity = -999999;
            this.evaporatorTempDrop = -999999;
            this.condenserTempRise = -999999;
            this.airOutletTemp = -999999;
            this.massFlowRate = -999999;
            this.nuTuSalt = -999999;
            this.fluidViscosity = -999999;
            this.nv = -999999;
            this.solverMode = 1;
            this.thLft = -999999;
            this.dmFl = -999999;
            this.dmLgTot = -999999;
            this.dmFh = -999999;
            this.dmHft = -999999;
            this.saturationTempCondenser = -999999;
            this.dmFhMax = -999999;
            this.fluidConductivity = -999999;
            this.dmPgCik = -999999;
            this.dmPgCsk = -999999;
            this.tubeDiameter = -999999;
            this.dmPgCi = -999999;
            this.OperationOption08 = -999999;
            this.thTotPwNom = -999999;
            this.dmDiaC1 = -999999;
            this.dmDiaC3 = -999999;
            this.DM_DIA_C_TMP = -999999;
            this.fluidDensity = -999999;
            this.dmPgluSpk = -999999;
            this.dmPgluSak = -999999;
            this.thEatDb = -999999;
            this.thEauRel = -999999;
            this.thEatWb = -999999;
            this.thEauAbs = -999999;
            this.thVolAFl = -999999;
            this.thAirSpd = -999999;
            this.thRefSlm = -999999;
            this.thRefAp = -999999;
            this.thEft = -999999;
            this.thVolFFl = -999999;
            this.thMasFFl = -999999;
            this.thMasDaFl = -999999;
            this.thMasMaFl = -999999;
            this.thFpdRq = -999999;
            this.finPitch = -999999;
            this.dmDiaCp = -999999;
            this.dmDiaCm = -999999;
            this.dmDiaCg = -999999;
            this.circuitCount = -999999;
            this.rowCount = -999999;
            this.tubeCountPerRow = -999999;
            this.thAirSpd = -999999;
            this.thTotPwRq = -999999;
            this.thLatDbRq = -999999;
            this.thEatDb = -999999;
            this.thLatWb = -999999;
            this.thCalFre = -999999;
            this.thpTotPwNom = -999999;
            this.thpLatDbRq = -999999;
            this.heating = false;
            this.thStartSuctionSg = -999999;
            this.dmDmxDist = -999999;
            this.thpEauAbs = -999999;
            this.thpVolumeAirFlow = -999999;
            this.thpMassAirFlow = -999999;
            this.thpAirSpeed = -999999;
            this.thpRefAp = -999999;
            this.thpEvapAirTempWb = -999999;
            this.OP_40 = -999999;
            this.subcoolDelta = -999999;
            this.qwb = -999999;
            this.dmXSpC1 = -999999;
            this.airDensity = -999999;
            this.refrigerantCharge = -999999;
            this.opHdrSzId = -999999;
            this.qyMaInf = -999999;
            this.qyMaSup = -999999;
            this.codiceBatteria = "";
            this.codiceBatteriaCoil = "";
            this.fluidLabel = "";
            this.saturationPressure = -999999;
            this.superheatDelta = -999999;
            this.sensibleHeatRatio = -999999;
            this.OperationOption14 = -999999;
            this.thRefAdDen = -999999;
            this.thRefAdDenD = -999999;
            this.thExchTyp = -999999;

            // This second block uses the same -999999 starting value for thermal members that are
            // not declared as fields above. It covers ThStartSuctionHg through ThRpdRequired.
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
            this.heating = false;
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
            this.dnColl3 = "";
            this.preliminary = false;
            // The sensible, latent and total thermal members, along with DisplacementArea, TH_ACON
            // and AlphaA, also start at -999999.
            this.ThermalSensitivityPw = -999999;
            this.TH_LAT_PW = -999999;
            this.ThermalSensitivityHta = -999999;
            this.TH_LAT_HTA = -999999;
            this.ThermalTotalHta = -999999;
            this.DisplacementArea = -999999;
            this.TH_ACON = -999999;
            this.AlphaA = -999999;
            // These six members start at fixed numbers rather than the common value: Coefficient1
            // and Coefficient2 at 0.1, PhaseCount at 20, COEFF1_E1 at 0.2, COEFF2_E1 at 0.05 and
            // EXP_E1 at 1. Code that reads them before anything assigns them gets these numbers.
            this.Coefficient1 = 0.1;
            this.Coefficient2 = 0.1;
            this.PhaseCount = 20;
            this.COEFF1_E1 = 0.2;
            this.COEFF2_E1 = 0.05;
            this.EXP_E1 = 1;
            // CatalogPed starts empty.
            this.CatalogPed = "";
            // TH_OVERSURF, OP_VENT, ID_FAN and NU_VENT start at 0, not -999999. A check for
            // -999999 on these four members will not match on a new instance.
            this.TH_OVERSURF = 0;
            this.OP_VENT = 0;
            this.ID_FAN = 0;
            this.NU_VENT = 0;
            // USER_ID is set to the application domain's base directory path, as read from
            // SetupInformation when this instance is created. It is not a user value.
            this.USER_ID = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // T, TBB, TMP, TDW, P, H, HBB, S and X all start at -999999.
            this.T = -999999;
            this.TBB = -999999;
            this.TMP = -999999;
            this.TDW = -999999;
            this.P = -999999;
            this.H = -999999;
            this.HBB = -999999;
            this.S = -999999;
            this.X = -999999;
            // NAMER starts as an empty string.
            this.NAMER = "";
            // Each instance gets its own RefrigerantHeatExchanger, so two Variables objects never
            // share one through this constructor.
            this.REFRIG = new CoilDesign.RefrigerantHeatExchanger();
            // TH_FLUID and DM_PK4 start empty, while the two TH_FL_PERC members start at -999999.
            this.TH_FLUID = ""; 
            this.TH_FL_PERC_V = -999999;
            this.TH_FL_PERC = -999999;
            this.DM_PK4 = ""; 
        }
    }
}
