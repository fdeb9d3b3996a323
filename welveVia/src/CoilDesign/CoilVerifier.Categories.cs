/*
 * Assigns a coil a category from 1 to 6 using two threshold ladders. One ladder uses the collector
 * inner diameter and the pressure OP_68, and the other uses a volume and the same pressure. The
 * diameter result is kept unless the volume result is strictly higher; in that case a volume
 * ladder is run again on a second volume. TryCalculateCoilCategory reads the Variables passed by
 * reference, works out its own collector volume, and writes OptionCode52 and CatalogPed back into
 * it. TryCalculatePedCategory instead reads and writes the static ResultsLANBENOR and picks a
 * threshold set by fluid group. ComputeCoilGeometry calls it only after it has set VOL_CO1 and
 * VOL_CIRC1, which this method reads.
 */
using System;
using System.Text;
using welveVia;

namespace CoilDesign
{
    partial class CoilVerifier
    {
        /// <summary>
        /// Reads DM_DIA_C1, TUBO_COLLETTORE_1, GEOMETRIA, SezCo, TurnsNt, DimensionLgTuM1, OP_68
        /// and VOL_COIL from variables, and reads SUDDCIRC_COLL only when OptionCode64 is 1. The
        /// result goes into OptionCode52 and CatalogPed, and errorMessage is written only when an
        /// exception is caught.
        /// </summary>
        internal static bool TryCalculateCoilCategory(ref Variables variables, ref string errorMessage)
        {
            try
            {
                double collectorVolume = 0;

                // When OptionCode64 is 1 the pass length is also multiplied by SPLIT1; otherwise
                // the tube length is DM_PAS_TU times TurnsNt plus DimensionLgTuM1. Dividing by 1e6
                // scales the product of SezCo and length, e.g. 2000 * (100 * 10 + 500) / 1e6 = 3.
                if (variables.OptionCode64 == 1)
                {
                    // With SPLIT1 of 2 and the same figures as the other branch, this gives 2000 *
                    // (100 * 10 * 2 + 500) / 1e6 = 5.
                    collectorVolume = variables.SezCo * ((variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt * variables.SUDDCIRC_COLL.SPLIT1) + variables.DimensionLgTuM1) / 1e6;
                }
                else
                {
                    collectorVolume = variables.SezCo * ((variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt) + variables.DimensionLgTuM1) / 1e6;
                }

                // Inner diameter is the outer diameter less two wall thicknesses, e.g. 40 - 2 * 2
                // = 36.
                double innerDiameter = variables.DM_DIA_C1 - (2 * variables.TUBO_COLLETTORE_1.SP_COLL);

                int diameterCategory = -1;
                // Both ladders below end in an unconditional else, so neither -1 survives to the
                // comparison in this method.
                int volumeCategory = -1;
                // Branch order matters: each test assumes every earlier one failed, so the
                // size-only tests (innerDiameter < 32, <= 100, <= 250) act as fallbacks after the
                // product test of the band before them. A pressure of 0.5 or less always gives
                // category 1, whatever the size.
                if (variables.OP_68 <= 0.5)
                {
                    diameterCategory = 1;
                }
                else if (innerDiameter < 32)
                {
                    // This test is strict, so an inner diameter of exactly 32 falls through to the
                    // product test. The group 2 ladder in TryCalculatePedCategory uses <= 32
                    // instead.
                    diameterCategory = 2;
                }
                else if (innerDiameter <= 2000 && variables.OP_68 * innerDiameter <= 1000)
                {
                    // With a pressure of 20 and an inner diameter of 36, the product is 720, which
                    // is 1000 or less, so the category is 2.
                    diameterCategory = 2;
                }
                else if (innerDiameter <= 100)
                {
                    // With a pressure of 40 and an inner diameter of 36, the product is 1440, so
                    // the previous test fails. The diameter is still 100 or less, so the category
                    // is 3.
                    diameterCategory = 3;
                }
                else if (innerDiameter <= 7000 && variables.OP_68 * innerDiameter <= 3500)
                {
                    // With a pressure of 10 and an inner diameter of 200, the product is 2000,
                    // which is within 3500, so the category is 3.
                    diameterCategory = 3;
                }
                else if (innerDiameter <= 250)
                {
                    // With a pressure of 20 and an inner diameter of 200, the product is 4000,
                    // above 3500. The diameter is still 250 or less, so the category is 4.
                    diameterCategory = 4;
                }
                else if (innerDiameter <= 10000 && variables.OP_68 * innerDiameter <= 5000)
                {
                    // With a pressure of 10 and an inner diameter of 400, the product is 4000,
                    // which is within 5000, so the category is 4.
                    diameterCategory = 4;
                }
                else
                {
                    // The diameter ladder stops at 5, while the volume ladder can reach 6. Only
                    // the volume side can therefore produce category 6.
                    diameterCategory = 5;
                }


                // The three tests for a volume of 1 or less cover every pressure above 0.5, so the
                // product tests further down only ever see volumes above 1.
                if (variables.OP_68 <= 0.5)
                {
                    volumeCategory = 1;
                }
                else if (collectorVolume <= 1 && variables.OP_68 <= 1000)
                {
                    // With a volume of 0.8 and a pressure of 25, the result is category 2.
                    volumeCategory = 2;
                }
                else if (collectorVolume <= 1 && variables.OP_68 <= 3000)
                {
                    volumeCategory = 5;
                }
                else if (collectorVolume <= 1 && variables.OP_68 > 3000)
                {
                    volumeCategory = 6;
                }
                else if (collectorVolume <= 100 && variables.OP_68 * collectorVolume <= 50)
                {
                    // With a volume of 3 and a pressure of 15, the product is 45, which is within
                    // 50, so the category is 2.
                    volumeCategory = 2;
                }
                else if (collectorVolume <= 400 && variables.OP_68 * collectorVolume <= 200)
                {
                    // With a volume of 3 and a pressure of 60, the product is 180, which is within
                    // 200, so the category is 3.
                    volumeCategory = 3;
                }
                else if (collectorVolume <= 2000 && variables.OP_68 * collectorVolume <= 1000)
                {
                    // With a volume of 3 and a pressure of 300, the product is 900, which is
                    // within 1000, so the category is 4.
                    volumeCategory = 4;
                }
                else if (collectorVolume <= 750 && variables.OP_68 * collectorVolume <= 3000)
                {
                    // The volume ceiling here is 750, lower than the 2000 above. With a volume of
                    // 3 and a pressure of 900, the product is 2700, so the category is 5.
                    volumeCategory = 5;
                }
                else if (collectorVolume > 750 && variables.OP_68 <= 4)
                {
                    // Volumes above 750 with a pressure of 4 or less land in category 5 whatever
                    // their product.
                    volumeCategory = 5;
                }
                else
                {
                    // With a volume of 3 and a pressure of 1100, the product is 3300, above every
                    // band, so the category is 6.
                    volumeCategory = 6;
                }


                // The diameter category wins ties; only when the volume category is strictly
                // higher is the category recomputed, and that recomputation uses VOL_COIL rather
                // than the collectorVolume that produced volumeCategory, so the stored result can
                // differ from both intermediate categories.
                if (diameterCategory >= volumeCategory)
                {
                    variables.OptionCode52 = diameterCategory;
                }
                else
                {
                    // Suppose diameterCategory is 2 and volumeCategory is 4. If VOL_COIL equals
                    // collectorVolume, this ladder gives 4 again. A different VOL_COIL can give
                    // any value from 1 to 6.
                    if (variables.OP_68 <= 0.5)
                    {
                        variables.OptionCode52 = 1;
                    }
                    else if (variables.VOL_COIL <= 1 && variables.OP_68 <= 1000)
                    {
                        variables.OptionCode52 = 2;
                    }
                    else if (variables.VOL_COIL <= 1 && variables.OP_68 <= 3000)
                    {
                        variables.OptionCode52 = 5;
                    }
                    else if (variables.VOL_COIL <= 1 && variables.OP_68 > 3000)
                    {
                        variables.OptionCode52 = 6;
                    }
                    else if (variables.VOL_COIL <= 100 && variables.OP_68 * variables.VOL_COIL <= 50)
                    {
                        variables.OptionCode52 = 2;
                    }
                    else if (variables.VOL_COIL <= 400 && variables.OP_68 * variables.VOL_COIL <= 200)
                    {
                        variables.OptionCode52 = 3;
                    }
                    else if (variables.VOL_COIL <= 2000 && variables.OP_68 * variables.VOL_COIL <= 1000)
                    {
                        variables.OptionCode52 = 4;
                    }
                    else if (variables.VOL_COIL <= 750 && variables.OP_68 * variables.VOL_COIL <= 3000)
                    {
                        variables.OptionCode52 = 5;
                    }
                    else if (variables.VOL_COIL > 750 && variables.OP_68 <= 4)
                    {
                        variables.OptionCode52 = 5;
                    }
                    else
                    {
                        variables.OptionCode52 = 6;
                    }
                }
                // The description is looked up by the numeric category, so the option list under
                // this key must contain entries for each value 1 to 6 that the tests above can
                // produce.
                variables.CatalogPed = XML_T_OPTIONS.GetInstance().FindOptionDescription(StringTable.GetString(2923), variables.OptionCode52);

                // A true return leaves errorMessage exactly as the caller passed it.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the lookup, leaves only its message in
                // errorMessage and yields false; OptionCode52 may already have been overwritten by
                // then.
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Any fluidGroup other than 1 or 2 skips both branches, leaves pedCategory at -1, raises
        /// no warning and still looks up a description for -1 and returns true.
        /// </summary>
        internal static bool TryCalculatePedCategory(int fluidGroup, ref string errorMessage)
        {
            try
            {
                // The same wall-thickness subtraction as in TryCalculateCoilCategory, here taken
                // from ResultsLANBENOR instead of the passed-in variables.
                double innerDiameter = ResultsLANBENOR.DM_DIA_C1 - 2 * ResultsLANBENOR.CollectorTubeOne.SP_COLL;

                int diameterCategory = -1;
                int volumeCategory = -1;
                // pedCategory is set only inside the fluid group 1 and group 2 branches below.
                int pedCategory = -1;

                // Group 2 uses the same diameter and volume bands as TryCalculateCoilCategory. The
                // volumes come from VOL_CO1 and VOL_CIRC1 rather than from a value computed here.
                if (fluidGroup == 2)
                {
                    if (ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        diameterCategory = 1;
                    }
                    else if (innerDiameter <= 32)
                    {
                        // Inclusive here, so an inner diameter of exactly 32 gives category 2
                        // without the product test.
                        diameterCategory = 2;
                    }
                    else if (innerDiameter <= 2000 && ResultsLANBENOR.OP_68 * innerDiameter <= 1000)
                    {
                        diameterCategory = 2;
                    }
                    else if (innerDiameter <= 100)
                    {
                        diameterCategory = 3;
                    }
                    else if (innerDiameter <= 7000 && ResultsLANBENOR.OP_68 * innerDiameter <= 3500)
                    {
                        diameterCategory = 3;
                    }
                    else if (innerDiameter <= 250)
                    {
                        diameterCategory = 4;
                    }
                    else if (innerDiameter <= 10000 && ResultsLANBENOR.OP_68 * innerDiameter <= 5000)
                    {
                        diameterCategory = 4;
                    }
                    else
                    {
                        diameterCategory = 5;
                    }


                    if (ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        volumeCategory = 1;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 1 && ResultsLANBENOR.OP_68 <= 1000)
                    {
                        volumeCategory = 2;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 1 && ResultsLANBENOR.OP_68 <= 3000)
                    {
                        volumeCategory = 5;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 1 && ResultsLANBENOR.OP_68 > 3000)
                    {
                        volumeCategory = 6;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 100 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 50)
                    {
                        volumeCategory = 2;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 400 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 200)
                    {
                        volumeCategory = 3;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 2000 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 1000)
                    {
                        volumeCategory = 4;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 750 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 3000)
                    {
                        volumeCategory = 5;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 > 750 && ResultsLANBENOR.OP_68 <= 4)
                    {
                        volumeCategory = 5;
                    }
                    else
                    {
                        volumeCategory = 6;
                    }


                    // Ties keep the diameter category; when the volume category is higher the
                    // category is recomputed from VOL_CIRC1, not from VOL_CO1 which produced
                    // volumeCategory, so the two volumes must stay consistent for the result to
                    // match.
                    if (diameterCategory >= volumeCategory)
                    {
                        pedCategory = diameterCategory;
                    }
                    else
                    {
                        // Suppose diameterCategory is 3 and volumeCategory is 5. A VOL_CIRC1 of 3
                        // at a pressure of 60 has a product of 180, which gives a result of 3
                        // here.
                        if (ResultsLANBENOR.OP_68 <= 0.5)
                        {
                            pedCategory = 1;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 1 && ResultsLANBENOR.OP_68 <= 1000)
                        {
                            pedCategory = 2;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 1 && ResultsLANBENOR.OP_68 <= 3000)
                        {
                            pedCategory = 5;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 1 && ResultsLANBENOR.OP_68 > 3000)
                        {
                            pedCategory = 6;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 100 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 50)
                        {
                            pedCategory = 2;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 400 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 200)
                        {
                            pedCategory = 3;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 2000 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 1000)
                        {
                            pedCategory = 4;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 750 && ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 3000)
                        {
                            pedCategory = 5;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 > 750 && ResultsLANBENOR.OP_68 <= 4)
                        {
                            pedCategory = 5;
                        }
                        else
                        {
                            pedCategory = 6;
                        }
                    }
                }
                else if (fluidGroup == 1)
                {
                    // Fluid group 1 uses tighter limits than group 2: category 2 ends at an inner
                    // diameter of 25, and a diameter of 100 or less with a product above 1000 goes
                    // straight to category 4.
                    if (ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        diameterCategory = 1;
                    }
                    else if (innerDiameter <= 25)
                    {
                        // Up to 25 the inner diameter alone gives category 2, whatever the
                        // pressure above 0.5.
                        diameterCategory = 2;
                    }
                    else if (innerDiameter <= 100 && ResultsLANBENOR.OP_68 * innerDiameter <= 1000)
                    {
                        // With an inner diameter of 80 and a pressure of 10, the product is 800,
                        // so the category is 3. At a pressure of 20 the product is 1600, so the
                        // next test gives 4.
                        diameterCategory = 3;
                    }
                    else if (innerDiameter <= 100)
                    {
                        diameterCategory = 4;
                    }
                    else if (innerDiameter <= 350 && ResultsLANBENOR.OP_68 * innerDiameter <= 3500)
                    {
                        // With an inner diameter of 300 and a pressure of 10, the product is 3000,
                        // so the category is 4. Any diameter above 350 gives 5.
                        diameterCategory = 4;
                    }
                    else
                    {
                        diameterCategory = 5;
                    }

                    // For volumes of 1 or less, the pressure cut-offs are 200 and 1000 instead of
                    // 1000 and 3000.
                    if (ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        volumeCategory = 1;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 1 && ResultsLANBENOR.OP_68 <= 200)
                    {
                        volumeCategory = 2;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 1 && ResultsLANBENOR.OP_68 <= 1000)
                    {
                        volumeCategory = 5;
                    }
                    else if (ResultsLANBENOR.VOL_CO1 <= 1 && ResultsLANBENOR.OP_68 > 1000)
                    {
                        volumeCategory = 6;
                    }
                    else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 25)
                    {
                        volumeCategory = 2;
                    }
                    else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 50)
                    {
                        // A volume of 5 at a pressure of 8 gives 40, which is category 3.
                        volumeCategory = 3;
                    }
                    else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 200)
                    {
                        // A volume of 5 at a pressure of 30 gives 150, which is category 4.
                        volumeCategory = 4;
                    }
                    else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CO1 <= 1000)
                    {
                        // A volume of 5 at a pressure of 150 gives 750, which is category 5. Above
                        // 1000 the category is 6.
                        volumeCategory = 5;
                    }
                    else
                    {
                        volumeCategory = 6;
                    }


                    // As in group 2, ties keep the diameter category, and a higher volume category
                    // is recomputed from VOL_CIRC1 using the group 1 bands.
                    if (diameterCategory >= volumeCategory)
                    {
                        pedCategory = diameterCategory;
                    }
                    else
                    {
                        if (ResultsLANBENOR.OP_68 <= 0.5)
                        {
                            pedCategory = 1;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 1 && ResultsLANBENOR.OP_68 <= 200)
                        {
                            pedCategory = 2;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 1 && ResultsLANBENOR.OP_68 <= 1000)
                        {
                            pedCategory = 5;
                        }
                        else if (ResultsLANBENOR.VOL_CIRC1 <= 1 && ResultsLANBENOR.OP_68 > 1000)
                        {
                            pedCategory = 6;
                        }
                        else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 25)
                        {
                            pedCategory = 2;
                        }
                        else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 50)
                        {
                            pedCategory = 3;
                        }
                        else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 200)
                        {
                            pedCategory = 4;
                        }
                        else if (ResultsLANBENOR.OP_68 * ResultsLANBENOR.VOL_CIRC1 <= 1000)
                        {
                            pedCategory = 5;
                        }
                        else
                        {
                            pedCategory = 6;
                        }
                    }
                }

                // Categories 4 to 6 add a warning keyed by its own text, so repeated calls
                // overwrite one entry instead of adding duplicates.
                if (pedCategory > 3)
                {
                    // The same localized string serves as both key and value, so this entry can be
                    // found by its own text.
                    ResultsLANBENOR.dicWarning[StringTable.GetString(1617)] = StringTable.GetString(1617);
                }

                // The description is stored even when the warning is not raised; the same option
                // key as the coil method is used, so both methods share one table of category
                // descriptions.
                ResultsLANBENOR.CAT_PED = XML_T_OPTIONS.GetInstance().FindOptionDescription(StringTable.GetString(2923), pedCategory);

                return true;
            }
            catch (Exception ex)
            {
                // On failure CAT_PED and the warning dictionary keep whatever they already held,
                // and the caller gets only the exception message.
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
