/*
 * Sizes the collectors of a refrigerant coil and builds a code string that describes a battery.
 * ComputeCoilGeometry reads its inputs from, and writes its results to, the static
 * ResultsLANBENOR, using the refrigerant row and a list of collector tubes filtered by pressure.
 * It fills in defaults, picks the collector tubes, and may raise the circuit count NC until the
 * hot-gas collector is large enough. It then derives velocities, internal volumes and refrigerant
 * charge from the chosen tubes. BuildBatteryCode joins fields of a Variables object into
 * CODICE_BATTERIA and appends that object to a list. Both methods catch any exception and return
 * false with its message in strMessage.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using welveVia;

namespace CoilDesign
{
  internal partial class CoilVerifier
  {
    /// <summary>
    /// Returns true on success, including the early exit for the case NV / NC == 1, which skips all
    /// hot-gas and liquid sizing. Because it changes NC and RMF1 in place, calling it twice on the
    /// same state gives a different result.
    /// </summary>
    internal static bool ComputeCoilGeometry(ref string strMessage)
    {
      XML_T_FREON freonRow;

      try
      {

        // An empty SURF is derived from GEOM, where 1 gives Finned, 3 or 4 give Microfin and 2, 5
        // or 6 give Plain; any other GEOM leaves SURF empty.
        if (ResultsLANBENOR.SURF == "")
        {
          switch (ResultsLANBENOR.GEOM)
          {
            case 1:
              ResultsLANBENOR.SURF = "Finned";
              break;
            case 2:
              ResultsLANBENOR.SURF = "Plain";
              break;
            case 3:
              ResultsLANBENOR.SURF = "Microfin";
              break;
            case 4:
              ResultsLANBENOR.SURF = "Microfin";
              break;
            case 5:
              ResultsLANBENOR.SURF = "Plain";
              break;
            case 6:
              ResultsLANBENOR.SURF = "Plain";
              break;
          }
        }

        // The refrigerant row for NAMGAS supplies the defaults below, including OP_68 when it is
        // negative and DPS_HG, VMAX_HG and VMAX_LQ when they are zero.
        freonRow = XML_T_FREON_REFRIG.GetInstance().FindFreon(ResultsLANBENOR.NAMGAS);

        // se la pressione è negativa inizializzo la pressione di progetto
        if (ResultsLANBENOR.OP_68 < 0)
        {
          ResultsLANBENOR.OP_68 = freonRow.PS_CD;
        }

        double VMAX;

        VMAX = 0;

        // VMAX is the second range argument of the tube lookup. With OP_55 == 0 it depends on the
        // PED group, so OP_68 = 25 gives 1000 / 25 = 40 for group 1 and 3500 / 25 = 140 for group
        // 2. Any OP_55 > 0 gives 200, and a negative OP_55 or another group leaves 0.
        if (ResultsLANBENOR.OP_55 == 0)
        {
          if (freonRow.PED_GROUP == 1)
          {
            VMAX = 1000.0 / ResultsLANBENOR.OP_68;
          }
          else if (freonRow.PED_GROUP == 2)
          {
            VMAX = 3500.0 / ResultsLANBENOR.OP_68;
          }

        }
        else if (ResultsLANBENOR.OP_55 > 0)
        {
          VMAX = 200;
        }

        int index;
        string tipoCambio;
        double DM_DIA_TU = Geometries.GetInstance().GetTubeDiameter(ResultsLANBENOR.GEOM_ZENLETIX, "3/8");

        tipoCambio = "Plain";

        // When the ratio is 1, the tube list is requested as Finned rather than Plain, and the
        // first collector diameter is set to the tube diameter.
        if (ResultsLANBENOR.NV / ResultsLANBENOR.NC == 1)
        {
          tipoCambio = "Finned";
          ResultsLANBENOR.DM_DIA_C1 = DM_DIA_TU;  
        }

        ArrayList collettoriEss = XML_T_TUBI_COLLETT.GetInstance().ListByPressureRangeTubes(
          ResultsLANBENOR.OP_68, VMAX, "3", tipoCambio);

        // Keeps the largest CoilDiameter and breaks ties with the thinner wall. The search starts
        // from whatever CollectorTubeOne already holds, so an earlier larger tube survives.
        for (int i = 0; i < collettoriEss.Count; ++i)
        {
          Double config = ((XML_T_TUBO_COLLETT)collettoriEss[i]).CoilDiameter;
          Double spessore = ((XML_T_TUBO_COLLETT)collettoriEss[i]).SP_COLL;
          if (config > ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
          {
            ResultsLANBENOR.CollectorTubeOne = (XML_T_TUBO_COLLETT)collettoriEss[i];
          }
          else if (config == ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
          {
            if (spessore < ResultsLANBENOR.CollectorTubeOne.SP_COLL)
            {
              ResultsLANBENOR.CollectorTubeOne = (XML_T_TUBO_COLLETT)collettoriEss[i];
            }
          }
        }

        ResultsLANBENOR.DM_LG_TU_M1 = ParameterCache.GetInstance().GetConfig("DM_LG_TU_M1");

        // For this ratio, collector counts are fixed and the method returns with CollectorTubeOne
        // from the loop above as the only collector.
        if (ResultsLANBENOR.NV / ResultsLANBENOR.NC == 1)
        {
          ResultsLANBENOR.NU_CAP = 0;
          ResultsLANBENOR.NU_MAN1 = 2;
          ResultsLANBENOR.NU_COLL1 = 0;
          ResultsLANBENOR.DN_COLL1 = ResultsLANBENOR.CollectorTubeOne.Id.ToString();
          ResultsLANBENOR.NU_DI_NVI = 0;
          ResultsLANBENOR.SP_COLL1 = ResultsLANBENOR.CollectorTubeOne.SP_COLL;
          ResultsLANBENOR.DM_LG_TU_M1 = ParameterCache.GetInstance().GetConfig("DM_LG_TU_M1");
          return true;
        }
        if (ResultsLANBENOR.DPS_HG == 0)
        {
          ResultsLANBENOR.DPS_HG = freonRow.DPS_HG;
        }

        if (ResultsLANBENOR.VMAX_HG == 0)
        {
          ResultsLANBENOR.VMAX_HG = freonRow.VMAX_HG;
        }

        if (ResultsLANBENOR.VMAX_LQ == 0)
        {
          ResultsLANBENOR.VMAX_LQ = freonRow.VMAX_LQ;
        }

        double DT_DIA_CM;

        // 1.128 is about sqrt(4/π), so this is the diameter of a circle whose area is RMF1 /
        // TH_CD_LQ / VMAX_LQ. For example, 0.1 / 1000 / 1 gives an area of 1e-4 and a diameter of
        // 0.01128, which is scaled by 1000 to compare with CoilDiameter.
        DT_DIA_CM = 1.128 * Math.Pow((ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_CD_LQ / ResultsLANBENOR.VMAX_LQ), (1.0 / 2.0));

        // Picks the smallest tube whose bore (diameter minus two walls) exceeds the liquid
        // requirement, treating a CoilDiameter of 0 as no choice yet. Ties go to the thicker wall.
        // If no tube qualifies, CollectorTubeTwo keeps its previous value.
        for (int i = 0; i < collettoriEss.Count; ++i)
        {
          Double config = ((XML_T_TUBO_COLLETT)collettoriEss[i]).CoilDiameter;
          Double spessore = ((XML_T_TUBO_COLLETT)collettoriEss[i]).SP_COLL;
          if (config - (2 * spessore) > DT_DIA_CM * 1000)
          {
            if (config < ResultsLANBENOR.CollectorTubeTwo.CoilDiameter || ResultsLANBENOR.CollectorTubeTwo.CoilDiameter == 0)
            {
              ResultsLANBENOR.CollectorTubeTwo = (XML_T_TUBO_COLLETT)collettoriEss[i];
            }
            else if (config == ResultsLANBENOR.CollectorTubeTwo.CoilDiameter)
            {
              if (ResultsLANBENOR.CollectorTubeTwo.SP_COLL < ((XML_T_TUBO_COLLETT)collettoriEss[i]).SP_COLL)
              {
                ResultsLANBENOR.CollectorTubeTwo = (XML_T_TUBO_COLLETT)collettoriEss[i];
              }
            }
          }
          ResultsLANBENOR.DM_DIA_C3 = ResultsLANBENOR.CollectorTubeTwo.CoilDiameter;
          ResultsLANBENOR.SP_COLL3 = ResultsLANBENOR.CollectorTubeTwo.SP_COLL;
        }

        ResultsLANBENOR.DN_COLL3 = ResultsLANBENOR.CollectorTubeTwo.Id.ToString();

        // Two interpolations run, in mode 6 and then mode 1. Each overwrites strMessage, and only
        // TITOLO_VAP and Helpers.LiquidDensity after the second call are used below.
        double PERDITA_CORRENTE = 45.0 - ResultsLANBENOR.absoluteZero;
        double ENTALPIA_VAP = 0;
        double TITOLO_VAP = 0;
        double ENTROPIA_VAP = 0;

        int NU_TIP_OUTPUT;

        index = 6;
        NU_TIP_OUTPUT = 0;

        ResultsLANBENOR.Helpers.InterpolateRefrigerantState(index, ref PERDITA_CORRENTE, ref ENTALPIA_VAP, ref TITOLO_VAP, ref ENTROPIA_VAP,
          out NU_TIP_OUTPUT, out strMessage);

        index = 1;

        PERDITA_CORRENTE = 75.0 - ResultsLANBENOR.absoluteZero;

        ResultsLANBENOR.Helpers.InterpolateRefrigerantState(index, ref PERDITA_CORRENTE, ref ENTALPIA_VAP, ref TITOLO_VAP, ref ENTROPIA_VAP,
          out NU_TIP_OUTPUT, out strMessage);

        double HUM_SPEC_LQ_LIST_CIBUS_2 = TITOLO_VAP;
        double HUM_SPEC_LQ_LIST_CIBUS_4 = ResultsLANBENOR.Helpers.LiquidDensity;
        // The hot-gas sizing uses the smaller of the interpolated value and TH_CD_HG as its
        // divisor.
        double Hsp2 = Math.Min(HUM_SPEC_LQ_LIST_CIBUS_2, ResultsLANBENOR.TH_CD_HG);
        double Hsp3 = Math.Max(HUM_SPEC_LQ_LIST_CIBUS_4, ResultsLANBENOR.TH_CM_HG);

        double DT_DIA_HG = 1.128 * Math.Pow((ResultsLANBENOR.RMF1 / Hsp2 / ResultsLANBENOR.VMAX_HG), (1.0 / 2.0));

        // The collector must satisfy both the liquid requirement and the hot-gas requirement, so
        // the larger required diameter is kept.
        double configTDICCuscinetto = Math.Max(DT_DIA_CM, DT_DIA_HG);
        // Processo iterativo. Se non ho un collettore con DN sufficiente per alimentare
        // un circuito raddoppio il numero dei circuiti e riscelgo il collettore
        if (!(configTDICCuscinetto * 1000 <= ResultsLANBENOR.CollectorTubeOne.CoilDiameter - (2.0 * ResultsLANBENOR.CollectorTubeOne.SP_COLL)))
        {
          // Extra circuits are allowed only when OP_55 is zero; otherwise an undersized collector
          // fails with a message key.
          if (ResultsLANBENOR.OP_55 != 0)
          {
            strMessage = "CALCOLO_DN_NON_VALIDO_VELOCITA_BATTERIA";
            return false;
          }

          // Flow area grows with the square of the diameter, so the circuit count is multiplied by
          // the squared ratio, rounded up. A required bore of 30 against an available 20 gives
          // ceil(2.25) = 3, so NC triples, RMF1 is redivided and the diameter is recomputed with
          // TH_CD_HG.
          double DT_FUNZIONE = Math.Ceiling(Math.Pow((configTDICCuscinetto * 1000 / (ResultsLANBENOR.CollectorTubeOne.CoilDiameter - (2.0 * ResultsLANBENOR.CollectorTubeOne.SP_COLL))), 2.0));

          ResultsLANBENOR.NC = ResultsLANBENOR.NC * DT_FUNZIONE;
          ResultsLANBENOR.RMF1 = ResultsLANBENOR.RMF_TOT / ResultsLANBENOR.NC;
          configTDICCuscinetto = 1.128 * Math.Pow((ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_CD_HG / ResultsLANBENOR.VMAX_HG), (1.0 / 2.0));
          if (DT_FUNZIONE > 1)
          {
            ResultsLANBENOR.dicWarning["WarningCollettorHGIncreased"] = "WarningCollettorHGIncreased";
          }
        }

        // Scelta collettore Idraulico per HG
        for (int i = 0; i < collettoriEss.Count; ++i)
        {
          // The search starts from the tube the first loop chose, so only a smaller qualifying
          // tube or an equal one with a thicker wall replaces it. If none qualifies, the first
          // pick stays.
          double config = ((XML_T_TUBO_COLLETT)collettoriEss[i]).CoilDiameter;
          double spessore = ((XML_T_TUBO_COLLETT)collettoriEss[i]).SP_COLL;
          if (config - (2.0 * spessore) > configTDICCuscinetto * 1000)
          {
            if (config < ResultsLANBENOR.CollectorTubeOne.CoilDiameter || ResultsLANBENOR.CollectorTubeOne.CoilDiameter == 0)
            {
              ResultsLANBENOR.CollectorTubeOne = (XML_T_TUBO_COLLETT)collettoriEss[i];
            }
            else if (config == ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
            {
              if (ResultsLANBENOR.CollectorTubeOne.SP_COLL < ((XML_T_TUBO_COLLETT)collettoriEss[i]).SP_COLL)
              {
                ResultsLANBENOR.CollectorTubeOne = (XML_T_TUBO_COLLETT)collettoriEss[i];
              }
            }
          }
          ResultsLANBENOR.DM_DIA_C1 = ResultsLANBENOR.CollectorTubeOne.CoilDiameter;
          ResultsLANBENOR.SP_COLL1 = ResultsLANBENOR.CollectorTubeOne.SP_COLL;
        }

        ResultsLANBENOR.DN_COLL1 = ResultsLANBENOR.CollectorTubeOne.Id.ToString();

        // NU_COLL1 takes the circuit count, which may have been raised above. The velocities that
        // follow divide the flow per circuit by the density and by the bore area π·d²/4, with d
        // converted by /1000.
        ResultsLANBENOR.NU_COLL1 = ResultsLANBENOR.NC;

        // CALCOLO DELLA VELOCITA

        //VELOCITA' NEL COLLETTORE HG
        ResultsLANBENOR.VEL_HG = ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_CD_HG / ((Math.Pow(((ResultsLANBENOR.CollectorTubeOne.CoilDiameter - (2.0 * ResultsLANBENOR.CollectorTubeOne.SP_COLL)) / 1000.0), 2.0)) * Math.PI / 4);

        // VELOCITA COLLETTORE LIQUIDO
        ResultsLANBENOR.VEL_LQ = ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_CD_LQ / ((Math.Pow(((ResultsLANBENOR.DM_DIA_C3 - (2.0 * ResultsLANBENOR.CollectorTubeTwo.SP_COLL)) / 1000.0), 2.0)) * Math.PI / 4);

        double DA, DZ, MM, DV;

        ParameterCache configCodice = ParameterCache.GetInstance();
        double VV = configCodice.GetConfig("DI_STANDARD_USCITA_COLLETTORE");
        DA = configCodice.GetConfig("DM_LG_TU_M1") / 100;
        // DZ is the nip length for the F.D. type, and DA is the configured DM_LG_TU_M1 divided by
        // 100.
        DZ = Geometries.GetInstance().GetNipLength(ResultsLANBENOR.GEOM_ZENLETIX, "F.D.", ResultsLANBENOR.SURF);

        MM = 1.0;

        // With OP_64 == 1 the collector length spans only the tubes of one circuit. NT = 24, NC =
        // 4 and pitch 25 give (6 − 1) · 25 / 100 = 1.25, against (24 − 1) · 25 / 100 = 5.75
        // otherwise.
        if (ResultsLANBENOR.OP_64 == 1)
        {
          MM = ((ResultsLANBENOR.NT / ResultsLANBENOR.NC) - 1) * ResultsLANBENOR.DM_PAS_TU / 100;
        }
        else
        {
          MM = (ResultsLANBENOR.NT - 1) * ResultsLANBENOR.DM_PAS_TU / 100;
        }

        // Each volume is a circular area times a length. Tube volumes use the diameter TDI·10 with
        // lengths DM_FL + 3, DM_PAS_TU + 3 or DZ. Collector volumes use the bore of collector 1 or
        // 3 with length MM or DA.
        DV = (Math.Pow(ResultsLANBENOR.TDI * 10, 2.0) * Math.PI / 4 * (ResultsLANBENOR.DM_FL + 3) / 100);
        double DEQ = (Math.Pow(ResultsLANBENOR.TDI * 10, 2.0) * Math.PI / 4 * (ResultsLANBENOR.DM_PAS_TU + 3) / 100);
        double DAL = (Math.Pow(ResultsLANBENOR.TDI * 10, 2.0) * Math.PI / 4 * DZ / 100);
        double DVV = (Math.Pow((ResultsLANBENOR.DM_DIA_C1 / 100 - 2 * ResultsLANBENOR.SP_COLL1 / 100), 2.0) * Math.PI / 4 * MM);
        double DVN = (Math.Pow((ResultsLANBENOR.DM_DIA_C1 / 100 - 2 * ResultsLANBENOR.SP_COLL1 / 100), 2.0) * Math.PI / 4 * DA);
        double DVV1 = (Math.Pow((ResultsLANBENOR.DM_DIA_C3 / 100 - 2 * ResultsLANBENOR.SP_COLL3 / 100), 2.0) * Math.PI / 4 * MM);
        double DVN1 = (Math.Pow((ResultsLANBENOR.DM_DIA_C3 / 100 - 2 * ResultsLANBENOR.SP_COLL3 / 100), 2.0) * Math.PI / 4 * DA);
        // NM counts tubes per circuit excluding NU_TU_SALT, NM1 also excludes NV, and NLLU counts
        // two bends for each NV per circuit.
        double NM = (ResultsLANBENOR.NT * ResultsLANBENOR.NR - ResultsLANBENOR.NU_TU_SALT) / ResultsLANBENOR.NC;
        double NM1 = (ResultsLANBENOR.NT * ResultsLANBENOR.NR - ResultsLANBENOR.NU_TU_SALT - ResultsLANBENOR.NV) / ResultsLANBENOR.NC;
        double NLLU = 2 * ResultsLANBENOR.NV / ResultsLANBENOR.NC;
        // All collector multipliers are 1, so each circuit counts exactly one of each collector
        // section.
        double NCC = 1;
        double NCC2 = 1;
        double NVV = 1;
        double NVV1 = 1;

        double V3 = NM * DV;
        double V4 = NM1 * DEQ;
        double V51 = NLLU * DAL;
        double V6 = NCC * DVV;
        double V6curva = NCC2 * DVN;
        double V61 = NVV * DVV1;
        double V61curva = NVV1 * DVN1;
        // The volume of one circuit is both collectors plus its tubes, and the total multiplies
        // that by NC.
        ResultsLANBENOR.VOL_CO1 = DVV + V6curva;
        double VOL_CO2 = DVV1 + V61curva;
        double VOL_CIRC = V3 + V4 + V51;
        ResultsLANBENOR.VOL_CIRC1 = ResultsLANBENOR.VOL_CO1 + VOL_CO2 + VOL_CIRC;
        ResultsLANBENOR.VOL_TOT = ResultsLANBENOR.VOL_CIRC1 * ResultsLANBENOR.NC;

        // The charge per circuit adds the collector volumes times the hot-gas and liquid
        // densities, divided by 1000, to the share of CHARGETOT for one circuit.
        double CHARGE_COIL1 = ResultsLANBENOR.CHARGETOT / ResultsLANBENOR.NC;
        double V6ch = (V6 + V6curva) * ResultsLANBENOR.TH_CD_HG / 1000;
        double V6ch2 = (V61 + V61curva) * ResultsLANBENOR.TH_CD_LQ / 1000;
        double V61ch = 0;
        double V61ch2 = 0;
        ResultsLANBENOR.CHARGE_CIRC = CHARGE_COIL1 + V6ch + V6ch2 + V61ch + V61ch2;
        ResultsLANBENOR.CHARGE_COIL = ResultsLANBENOR.CHARGE_CIRC * ResultsLANBENOR.NC;

        // Warning se PED GROUP è 1
        bool controlloPED = TryCalculatePedCategory(freonRow.PED_GROUP, ref strMessage);
        // A PED group 1 refrigerant only adds a warning; the method still returns true, and
        // strMessage may hold text from the category check.
        if (freonRow.PED_GROUP == 1)
        {
          ResultsLANBENOR.dicWarning["warningGroup1"] = "warningGroup1";
        }

      }
      catch (Exception e)
      {
        strMessage = e.Message;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Thicknesses are copied from the tube and the fin, DESCR_BATT is cleared, and the code string
    /// is stored before variables is appended to objBattery.
    /// </summary>
    internal static bool BuildBatteryCode(
    ref VariableList objBattery,
      ref Variables variables, ref string strMessage)
    {
      try
      {
        variables.SP_TUBO = variables.TUBO_SCAMBIO.SP_TUBI;
        variables.SP_NASTRO = variables.ALETTA.SP_NASTRO;
        variables.DESCR_BATT = "";

        string dString;
        // The code starts with a double-quote character and joins its fields with '+'. "0.#"
        // prints at most one decimal, so 4.0 gives 4 and 2.5 gives 2.5, while DM_FL is rounded to
        // a whole number.
        dString = "\""
          + variables.GEOM + "+"
          + variables.SURF + "+"
          + variables.NumberR.ToString("0.#") + "+"
          + variables.TurnsNt.ToString("0.#") + "+"
          + Math.Round(variables.DM_FL, 0).ToString("0") + "+"
          + variables.PA * 100.0 + "+"
          + variables.NV.ToString() + "+"
          + variables.CoilCount.ToString();

        // Values 1 to 4 add a layout suffix, and any other value adds nothing.
        if (variables.OperationOption02 == 1) dString += "+ONE";
        else if (variables.OperationOption02 == 2) dString += "+MULTI";
        else if (variables.OperationOption02 == 3) dString += "+TWIN";
        else if (variables.OperationOption02 == 4) dString += "+TRIPLE";
        // Values 1 and 2 both map to HEADER, and values outside 1 to 6 add no suffix.
        if (variables.OperationOption09 == 1 || variables.OperationOption09 == 2) dString += "+HEADER";
        else if (variables.OperationOption09 == 3) dString += "+INLET";
        else if (variables.OperationOption09 == 4) dString += "+OUTLET";
        else if (variables.OperationOption09 == 5) dString += "+RETURN";
        else if (variables.OperationOption09 == 6) dString += "+DRAIN";

        variables.CODICE_BATTERIA = dString;

        objBattery.Add(variables);

        return true;
      }
      catch (Exception e)
      {
        strMessage = e.Message;
        return false;
      }
    }
  }
}
