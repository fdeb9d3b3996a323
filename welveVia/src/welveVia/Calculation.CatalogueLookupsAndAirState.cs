/*
 * Wraps shared catalogue singletons (geometries, refrigerants, tubes, fins, mandrelling, presses,
 * fans, fin spacing) in string-keyed lookups, converting plant and operation codes from strings
 * with Convert.ToInt32, which throws on non-numeric text. GetTH_TFR converts between two fluid
 * parameters with polynomial fits and has CoilCorrelations write its results into static fields of
 * ResultsLANBENOR. AddPsychrometricState fills in the missing air-state values on a Variables
 * record from whichever inputs are given, with -999999 meaning "not given", then appends the
 * record to coilStore. Because the results of GetTH_TFR live in static fields, every caller shares
 * them.
 */
using System.Collections.Generic;
using OemBatReportDll;
using CoilDesign;

namespace welveVia
{
    public partial class Calculation
    {
        public List<string> GetSURF(string geometry)
        {
            return Geometries.GetInstance().GetSurfacesForGeometry(geometry);
        }

        /// <summary>
        /// Returns 0 when the description names no known refrigerant, the matching stored value for
        /// the three recognised calculation types, and 16 for any other calc_type.
        /// </summary>
        public double GetPS(string description, string calc_type)
        {
            var rs = XML_T_FREON_REFRIG.GetInstance().FindFreon(description);
            if (rs == null)
                return 0;
            if (calc_type == Defines.CALC_VEVAP)
                return rs.PS_EV;
            if (calc_type == Defines.CALC_VAX)
                return rs.PS_HP;
            if (calc_type == Defines.CALC_VCND)
                return rs.PS_CD;
            return 16;
        }

        public List<string> GetOP_01(string geom, string plant, string coil_use)
        {
            return XML_T_TUBI_SCAMBIO.GetInstance().ListOp01Codes(geom, System.Convert.ToInt32(plant), coil_use);
        }

        public List<string> GetOP_09(string geom, string plant, string coil_use, double op_press, string op_01)
        {
            return XML_T_TUBI_SCAMBIO.GetInstance().ListOp09Codes(geom, System.Convert.ToInt32(plant), coil_use, op_press, System.Convert.ToInt32(op_01));
        }

        public List<string> GetOP_02(string geom, string plant, string surf)
        {
            return XML_T_ALETTE.GetInstance().ListOperationIds(geom, System.Convert.ToInt32(plant), surf);
        }

        public List<string> GetOP_03(string geom, string plant, string surf, string op_02)
        {
            return XML_T_ALETTE.GetInstance().ListSubOperationIds(geom, System.Convert.ToInt32(plant), surf, System.Convert.ToInt32(op_02));
        }

        public void GetDM_FL_MIN_MAX(string geom, string plant, out double DM_FL_MIN, out double DM_FL_MAX)
        {
            DM_FL_MIN = 0; DM_FL_MAX = 0;
            XML_T_LAV_TUBI.GetInstance().GetDiameterRange(geom, System.Convert.ToInt32(plant), out DM_FL_MIN, out DM_FL_MAX);
        }

        public void GetMA_EX_MIN_MAX(string geom, string plant, string coil_use, string op_09, out double MA_EX_MNL, out double MA_EX_MXL)
        {
            MA_EX_MXL = 0; MA_EX_MNL = 0;
            XML_T_MANDRINATURE.GetInstance().GetLimitRange(geom, System.Convert.ToInt32(plant), coil_use, op_09, out MA_EX_MNL, out MA_EX_MXL);
        }

        public double GetMA_EX_MXT(string geom, string plant)
        {
            return XML_T_MANDRINATURE.GetInstance().GetMaxTemperature(geom, System.Convert.ToInt32(plant));
        }

        public void GetMA_PR_NTMN_MX(string geom, string surf, string plant, out double MA_PR_NTMN, out double MA_PR_NTMX)
        {
            MA_PR_NTMN = XML_T_PRESSE.GetInstance().GetMinThickness(geom, surf, System.Convert.ToInt32(plant));
            MA_PR_NTMX = Geometries.GetInstance().GetMaxNominalThickness(geom, System.Convert.ToInt32(plant));
        }

        /// <summary>
        /// Returns two codes in every case, and two more when the smaller of the two catalogue
        /// limits is strictly greater than nt.
        /// </summary>
        public List<string> GetOP_44(string geom, string plant, string coil_use, string surf, double nt, double dm_fh_max)
        {
            List<string> op_44 = new List<string>();

            // The surface flag is true only for the code "2".
            var g = Geometries.GetInstance().FindGeometryBySurfaceState(geom, surf, (surf == "2") ? true : false, coil_use);

            // A zero nt is derived from the geometry. For example, dm_fh_max 500 and DM_PAS_TU 25
            // give Truncate(20.0) = 20.
            if (nt == 0) nt = System.Math.Truncate(dm_fh_max / g.DM_PAS_TU);

            double Mass = XML_T_PRESSE.GetInstance().GetMaxThickness(geom, surf, System.Convert.ToInt32(plant));
            double Mandri = XML_T_MANDRINATURE.GetInstance().GetMaxTemperature(geom, System.Convert.ToInt32(plant));

            // The comparison is strict, so a limit equal to nt yields only the two-code list.
            if (System.Math.Min(Mass, Mandri) > nt)
            {
                op_44.Add(Defines.MAN_PRES);
                op_44.Add(Defines.COLL);
                op_44.Add(Defines.CALC_VEVAP);
                op_44.Add(Defines.CALC_VCND);
            }
            else
            {
                op_44.Add(Defines.MAN_PRES);
                op_44.Add(Defines.COLL);
            }

            return op_44;
        }

        public Dictionary<int, string> GetFANS_LIST()
        {
            // Dictionary.Add throws ArgumentException if the catalogue holds two entries with the
            // same ID.
            Dictionary<int, string> li = new Dictionary<int, string>();

            foreach (var i in XML_T_FANS.GetInstance().GetFans())
                li.Add(i.ID, i.DESCRIPTION);

            return li;
        }

        public Dictionary<int, string> GetREFRIG_LIST()
        {
            Dictionary<int, string> li = new Dictionary<int, string>();

            foreach (var i in XML_T_FREON_REFRIG.GetInstance().Freon_RefrigList)
                li.Add(i.ID, i.DESCR);

            return li;
        }

        public Dictionary<double, string> GetFinsSpace(string geom, string plant, string surf, string op_02, string op_03)
        {
            Dictionary<double, string> li = new Dictionary<double, string>();
            double RE_SP_MN = 0;
            double RE_SP_MX = 0;

            // Both bounds start at 0, so if the lookup leaves them unchanged, only entries whose
            // value is exactly 0 pass the filter below.
            XML_T_ALETTE.GetInstance().GetThicknessRange(geom, System.Convert.ToInt32(plant), surf, System.Convert.ToInt32(op_02), System.Convert.ToInt32(op_03), ref RE_SP_MN, ref RE_SP_MX);

            // Keeps entries inside the inclusive range [RE_SP_MN, RE_SP_MX], keyed by real value.
            // A repeated value throws on Add.
            foreach (var i in XML_T_FINSSPACE.GetInstance().FinsSpaceList)
                if (i.VALORE_REALE >= RE_SP_MN)
                    if (i.VALORE_REALE <= RE_SP_MX)
                        li.Add(i.VALORE_REALE, i.Val);

            return li;
        }


        /// <summary>
        /// param43 selects one of three fit regions; param42 and param59 use -999999 for "not
        /// given", and param42 wins when both are set. For any other param43 nothing is evaluated,
        /// and the method returns whatever TH_TFR already holds from an earlier call.
        /// </summary>
        public double GetTH_TFR(int param43, double param42, double param59)
        {
            CoilCorrelations cpc = new CoilCorrelations();

            // Fixed value passed as the second argument to every region evaluation.
            const double EBU_TFR = 20;

            if (param43 == 1)
            {
                if (param42 != -999999)
                    param59 = (-0.000000000097 * System.Math.Pow(param42, 6.0) + 0.000000025509 * System.Math.Pow(param42, 5.0) - 0.000002467526 * System.Math.Pow(param42, 4.0) + 0.000103685647 * System.Math.Pow(param42, 3.0) - 0.00037396472 * System.Math.Pow(param42, 2.0) + 0.890442436852 * param42 - 0.0179823705550);
                else if (param59 != -999999)
                    param42 = (0.00000000008 * System.Math.Pow(param59, 6.0) - 0.000000020332 * System.Math.Pow(param59, 5.0) + 0.00000186007 * System.Math.Pow(param59, 4.0) - 0.0000658824460 * System.Math.Pow(param59, 3.0) - 0.0009783185 * System.Math.Pow(param59, 2.0) + 1.130993024803 * param59 + 0.01613428627);

                // The outputs are written into shared static fields of ResultsLANBENOR, not returned
                // locally.
                cpc.EvaluateFluidFitRegionOne(param42, EBU_TFR, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
            }
            else if (param43 == 2)
            {
                // Region 2 uses the same sixth-order forward and inverse fit shape as region 1,
                // with different coefficients.
                if (param42 != -999999)
                    param59 = (-0.000000000085 * System.Math.Pow(param42, 6.0) + 0.000000027809 * System.Math.Pow(param42, 5.0) - 0.000003310513 * System.Math.Pow(param42, 4.0) + 0.000166640191 * System.Math.Pow(param42, 3.0) - 0.0025994219 * System.Math.Pow(param42, 2.0) + 0.977387767889 * param42 - 0.0171830718170);
                else if (param59 != -999999)
                    param42 = (0.000000000083 * System.Math.Pow(param59, 6.0) - 0.0000000268570 * System.Math.Pow(param59, 5.0) + 0.000003164866 * System.Math.Pow(param59, 4.0) - 0.000156198191 * System.Math.Pow(param59, 3.0) + 0.002255936975 * System.Math.Pow(param59, 2.0) + 1.026579816891 * param59 + 0.016256454852);

                // The evaluation uses param42 only, so when just param59 was given, the inverse
                // fit above must run first.
                cpc.EvaluateFluidFitRegionTwo(param42, EBU_TFR, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
            }
            else if (param43 == 3)
            {
                // Region 3 keeps the same structure. If both inputs are -999999, the evaluation
                // receives -999999 unchanged.
                if (param42 != -999999)
                    param59 = (-0.000000000043 * System.Math.Pow(param42, 6.0) + 0.000000009941 * System.Math.Pow(param42, 5.0) - 0.0000007060250 * System.Math.Pow(param42, 4.0) - 0.0000008928870 * System.Math.Pow(param42, 3.0) - 0.001005271483 * System.Math.Pow(param42, 2.0) + 1.248553157238 * param42 + 0.007761700697);
                else if (param59 != -999999)
                    param42 = (0.000000000134 * System.Math.Pow(param59, 6.0) - 0.0000000353530 * System.Math.Pow(param59, 5.0) + 0.000003535736 * System.Math.Pow(param59, 4.0) - 0.000147831488 * System.Math.Pow(param59, 3.0) + 0.003535380521 * System.Math.Pow(param59, 2.0) + 0.779082669324 * param59 + 0.009910944595);

                cpc.EvaluateFluidFitRegionThree(param42, EBU_TFR, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
            }

            // Reads back the value the region call just wrote, or the earlier value when no region
            // matched.
            return ResultsLANBENOR.TH_TFR;
        }

        /// <summary>
        /// Any exception is reported through errors, and the record is then not added to coilStore.
        /// Because dat is passed by ref, fields already filled before the failure stay changed for
        /// the caller.
        /// </summary>
        private void AddPsychrometricState(ref VariableList list, ref Variables dat, ref string errors)
        {
            try
            {
                PsychrometricCoil cpl = new PsychrometricCoil();
                double REF_AP = 0;

                // REF_AP is held in mmHg, while dat.TH_REF_AP is in Pa, using 760 mmHg = 101325
                // Pa. With neither input given, standard pressure is assumed.
                if (dat.TH_REF_AP == -999999 && dat.TH_REF_SLM == -999999)
                {
                    REF_AP = 760;
                    dat.TH_REF_AP = 101325;
                }
                else if (dat.TH_REF_SLM != -999999)
                {
                    // A quadratic fit normalised to 760 at an input of 0. For TH_REF_SLM = 1000 it
                    // gives 0.89908 * 760 / 1.0131 ≈ 674.5 mmHg, and TH_REF_AP ≈ 89921 Pa.
                    REF_AP = (0.00000000497929 * System.Math.Pow(dat.TH_REF_SLM, 2) - 0.000119002 * dat.TH_REF_SLM + 1.0131) * 760 / 1.0131;
                    dat.TH_REF_AP = (REF_AP / 760) * 101325;
                }
                else if (dat.TH_REF_AP != -999999)
                    REF_AP = dat.TH_REF_AP * 760 / 101325;

                // The first matching input pair wins, in this order: relative humidity, then
                // absolute humidity, then wet bulb, each together with dry bulb. If none matches,
                // the humidity fields keep their incoming values.
                if (dat.TH_EAU_REL != -999999 && dat.TH_EAT_DB != -999999 && REF_AP != -999999)
                {
                    // Vapour pressure is saturation pressure scaled by percent humidity, and W =
                    // 0.622·PV/(P−PV) is the humidity ratio at pressure REF_AP.
                    dat.PV = cpl.SaturationPressure(dat.TH_EAT_DB) * dat.TH_EAU_REL / 100;
                    dat.W = 0.622 * dat.PV / (REF_AP - dat.PV);
                    // Enthalpy in kcal/kg, (0.24 + 0.46W)·t + 595W, converted to J/kg by 4186.8.
                    dat.HIA = ((0.24 + 0.46 * dat.W) * dat.TH_EAT_DB + dat.W * 595.0) * 4186.8;
                    dat.TH_EAT_WB = cpl.WetBulbFromEnthalpy(dat.HIA, REF_AP);
                    dat.TH_EAU_ABS = dat.W;
                }
                else if (dat.TH_EAU_ABS != -999999 && dat.TH_EAT_DB != -999999 && REF_AP != -999999)
                {
                    dat.HIA = ((0.24 + 0.46 * dat.TH_EAU_ABS) * dat.TH_EAT_DB + dat.TH_EAU_ABS * 595.0) * 4186.8;
                    dat.TH_EAT_WB = cpl.WetBulbFromEnthalpy(dat.HIA, REF_AP);
                    // Relative humidity is rounded to a whole number before PV and W are rebuilt
                    // from it, so W can differ slightly from the given TH_EAU_ABS.
                    dat.TH_EAU_REL = System.Math.Round(cpl.SpecificVolume(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP) * 100, 0);
                    dat.PV = cpl.SaturationPressure(dat.TH_EAT_DB) * dat.TH_EAU_REL / 100;
                    dat.W = 0.622 * dat.PV / (REF_AP - dat.PV);
                }
                else if (dat.TH_EAT_WB != -999999 && dat.TH_EAT_DB != -999999 && REF_AP != -999999)
                {
                    dat.TH_EAU_ABS = cpl.HumidityRatio(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                    dat.TH_EAU_REL = System.Math.Round(cpl.SpecificVolume(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP) * 100.0, 0);
                    dat.PV = cpl.SaturationPressure(dat.TH_EAT_DB) * dat.TH_EAU_REL / 100;
                    dat.W = 0.622 * dat.PV / (REF_AP - dat.PV);
                    dat.HIA = ((0.24 + 0.46 * dat.W) * dat.TH_EAT_DB + dat.W * 595.0) * 4186.8;
                }

                cpl.DryAirDensity(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                // Computed before the density handling below, which uses it either to rescale
                // REF_AP or as the fallback density.
                double RHO_ARIA = cpl.MoistAirDensity(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);

                // Codes 2 and 3 set fixed densities, codes 4 and 5 keep the density already on
                // dat, and code 8 converts a given dry-air density to the moist value. Dry = moist
                // / (1 + W).
                if (dat.TH_REF_AD == 2 || dat.TH_REF_AD == 3 || dat.TH_REF_AD == 4 || dat.TH_REF_AD == 5)
                {
                    if (dat.TH_REF_AD == 2) dat.TH_REF_AD_DEN = 1.225;
                    if (dat.TH_REF_AD == 3) dat.TH_REF_AD_DEN = 1.203;

                    dat.TH_REF_AD_DEN_D = dat.TH_REF_AD_DEN / (1 + dat.W);
                }
                else if (dat.TH_REF_AD == 8)
                {
                    dat.TH_REF_AD_DEN = dat.TH_REF_AD_DEN_D * (1 + dat.W);
                }

                // A density that is set (including one supplied directly) rescales REF_AP.
                // Otherwise the density is taken as 1 / RHO_ARIA and REF_AP is left as it is.
                if (dat.TH_REF_AD_DEN != -999999)
                    REF_AP = REF_AP * RHO_ARIA * dat.TH_REF_AD_DEN;
                else
                {
                    dat.TH_REF_AD_DEN = 1 / RHO_ARIA;
                    dat.TH_REF_AD_DEN_D = dat.TH_REF_AD_DEN / (1 + dat.W);
                }

                // Every derived property below uses the possibly rescaled REF_AP.
                dat.TH_AT_DEW = cpl.DewPointOfMixture(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_AU_ABS = cpl.HumidityRatio(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_AE_SAT = cpl.SaturationEnthalpy(dat.TH_EAT_WB, REF_AP);
                dat.TH_AU_REL = cpl.SpecificVolume(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_W_P = cpl.VaporPressure(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_ACP = cpl.HumidAirSpecificHeat(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_AVAS = cpl.DryAirDensity(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_AVAU = cpl.MoistAirDensity(dat.TH_EAT_DB, dat.TH_EAT_WB, REF_AP);
                dat.TH_ACT = cpl.AirDensity(dat.TH_EAT_DB);
                // Linear fit in dry-bulb temperature. At 20 it gives (0.91 + 17.055)/1e6 ≈
                // 1.80e-5.
                dat.TH_ARMU = ((0.0455 * dat.TH_EAT_DB + 17.055) / 1000000);
                if (ResultsLANBENOR.TH_REF_SLM == -999999) dat.TH_REF_SLM = 0;

                // Volume flow (per hour) takes priority over moist mass flow, which takes priority
                // over dry mass flow. For example, 3600 with density 1.2 gives 1.2 moist, and with
                // TH_AU_ABS 0.01 that is 1.188 dry.
                if (dat.TH_VOL_A_FL != -999999)
                {
                    dat.TH_MAS_MA_FL = dat.TH_VOL_A_FL / 3600 * dat.TH_REF_AD_DEN;
                    dat.TH_MAS_DA_FL = dat.TH_MAS_MA_FL / (1 + dat.TH_AU_ABS);
                }
                else if (dat.TH_MAS_MA_FL != -999999)
                    dat.TH_MAS_DA_FL = dat.TH_MAS_MA_FL / (1 + dat.TH_AU_ABS);
                else if (dat.TH_MAS_DA_FL != -999999)
                    dat.TH_MAS_MA_FL = dat.TH_MAS_DA_FL * (1 + dat.TH_AU_ABS);

                // Volume is always recomputed from the moist mass flow, so it matches whichever
                // flow input was used. If no flow was given, the -999999 sentinel is scaled into
                // it.
                dat.TH_VOL_A_FL = dat.TH_MAS_MA_FL * 3600 / dat.TH_REF_AD_DEN;

                // The record is stored only after every step above has completed without throwing.
                coilStore.Items.Add(dat);
            }
            catch (System.Exception ex)
            {
                // Only the message is kept, and it overwrites any earlier text in errors.
                errors = ex.Message;
            }
        }
    }
}
