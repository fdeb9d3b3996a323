/*
 * Loads a list of XML_T_MANDRINATURA rows once from the PropertyResources.T_MANDRINATURE XML text
 * and answers lookups against it. The private constructor deserializes the list, and GetInstance
 * caches the single instance so every caller shares one list. SelectBestMatch filters rows by
 * plant, coil use, geometry, dimension ranges, heat process and tube fields, then keeps the
 * lowest-priority row. GetLimitRange and GetMaxTemperature scan the same list for range bounds and
 * a temperature. Every lookup catches all exceptions and falls back to its default result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using CoilDesign;

#pragma warning disable CS0168 // The variable is declared but never used

namespace welveVia
{

    [DataContract]
    internal class XML_T_MANDRINATURE
    {
        /// <summary>
        /// Created on the first GetInstance call and returned by every later call.
        /// </summary>
        private static XML_T_MANDRINATURE XML_T_MANDRINATURA_DATA = null;

        /// <summary>
        /// Private Default CTORs
        /// </summary>
        private XML_T_MANDRINATURE()
        {

            //
            // Read the Mandrinatura content
            //

            try
            {

                //
                // Deserialize the content...
                //

                DataContractSerializer ser = new DataContractSerializer(typeof(List<XML_T_MANDRINATURA>));

                // Any failure here or in ReadObject is swallowed by the empty catch, leaving
                // MandrinatureList null; each later query then throws inside its own try and
                // returns its default.
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_MANDRINATURE));

                // Default quotas apply, so the reader's size limits are the library defaults.
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader
                        (ms, new XmlDictionaryReaderQuotas());
                
                MandrinatureList = (List<XML_T_MANDRINATURA>) ser.ReadObject(reader);

                ms.Close();

            }
            catch
            {
            }

        }

        static XML_T_MANDRINATURE()

        {
        }

        [DataMember()]
        internal List<XML_T_MANDRINATURA> MandrinatureList
        {
            get;
            set;
        }

        /// <summary>
        ///   Read the content XML Deserialize
        /// </summary>
        internal static XML_T_MANDRINATURE GetInstance()
        {
            
            if (XML_T_MANDRINATURA_DATA == null)

            {

                // Init new...
                XML_T_MANDRINATURA_DATA = new XML_T_MANDRINATURE();

            }

            // Return...
            return XML_T_MANDRINATURA_DATA;

        }

        /// <summary>
        /// Returns an ArrayList holding at most one row: the matching row with the smallest
        /// MA_EX_PTY, or an empty list when nothing matches or an exception occurs.
        /// </summary>
        internal ArrayList SelectBestMatch
                    (String T_COIL_USE, String T_GEOM, double T_HIN_TN, double T_HIN_WT, double T_HIN_TH,
                    int T_MA_T_MDL, int T_MA_R_MDL, string T_MA_T_HP, string T_MA_R_HP)
        {

            ArrayList FoundIDs = new ArrayList();

            string tbMaterial = "";
            string tbSpec = "";

            // Only a nonzero model number is turned into the filter text; zero keeps the initial
            // value.
            if (T_MA_T_MDL != 0)
            {
                tbMaterial = T_MA_T_MDL.ToString();
            }

            if (T_MA_R_MDL != 0)
            {
                tbSpec = T_MA_R_MDL.ToString();
            }

            // The heat process defaults to string-table entry 906 and becomes entry 1705 when
            // either heat-process argument equals that entry.
            string heatProcess = StringTable.GetString(906);

            if (T_MA_T_HP == StringTable.GetString(1705) || T_MA_R_HP == StringTable.GetString(1705))
            {
                heatProcess = StringTable.GetString(1705);
            }

            try
            {

                // The query is deferred and runs during enumeration below. IDPLANT comes from
                // ParameterCache, COIL_USE and GEOM match by substring, T_HIN_TN must lie in
                // [MA_EX_MNR, MA_EX_MXR], T_HIN_WT in [MA_EX_MNL, MA_EX_MXL], and T_HIN_TH must
                // not exceed MA_EX_MXT.
                var QvarRec_1 =
                        from ma in MandrinatureList
                        where
                            ma.IDPLANT == ParameterCache.GetInstance().IDPLANT
                            && ma.COIL_USE.Contains(T_COIL_USE) // Non Equals...
                            && ma.GEOM.Contains(T_GEOM)
                            && T_HIN_TN >= ma.MA_EX_MNR
                            && T_HIN_TN <= ma.MA_EX_MXR
                            && T_HIN_WT >= ma.MA_EX_MNL
                            && T_HIN_WT <= ma.MA_EX_MXL
                            && T_HIN_TH <= ma.MA_EX_MXT

                            && heatProcess == ma.MA_EX_HP

                            && ma.MA_EX_TB_MT.Contains(tbMaterial)
                            && ma.MA_EX_TB_SP.Contains(tbSpec)

                        select ma;

                //
                // "Real" Query Execution...
                //

                XML_T_MANDRINATURA xMandrino = new XML_T_MANDRINATURA();

                //
                // Set the Unbound value for comparison...
                //

                xMandrino.MA_EX_PTY = 999999;

                using (var enumerator = QvarRec_1.GetEnumerator())
                {

                    while (enumerator.MoveNext())
                    {

                        var data = enumerator.Current;

                        // Strict less-than keeps the earliest row among equal priorities. For
                        // priorities 5, 3, 3 the first 3 wins. A row with priority 999999 or more
                        // is never chosen.
                        if (data.MA_EX_PTY < xMandrino.MA_EX_PTY)
                        {
                            xMandrino = data;
                        }
                    }
                }

                

                // The priority is still 999999 only when no row replaced the placeholder.
                if (xMandrino.MA_EX_PTY != 999999)
                {
                    FoundIDs.Add(xMandrino);
                }

            }
            catch { }

            return FoundIDs;

        }

        /// <summary>
        /// The plant is compared with T_HIN_TN__F and MA_EX_TB_SP must equal T_MA_R_MDL exactly.
        /// The outputs are the smallest MA_EX_MNL and largest MA_EX_MXL over the matching rows. For
        /// rows (10, 50) and (20, 80) the result is 10 and 80.
        /// </summary>
        internal void GetLimitRange(
            string T_GEOM,
            Int32 T_HIN_TN__F,
            string T_COIL_USE,
            string T_MA_R_MDL, 
            out double xMinMand, out double xMaxMand)
        {

            // Set default...
            xMinMand =  999999;
            // If nothing matches, the outputs stay at 999999 and -999999, so min greater than max
            // signals an empty result.
            xMaxMand = -999999;

            try
            {

                //
                // The WHERE Condition...
                //

                var QvarRec_2 =
                           from ma in MandrinatureList
                           where
                               ma.IDPLANT == T_HIN_TN__F
                               && ma.GEOM.Contains(T_GEOM)
                               && ma.MA_EX_TB_SP == T_MA_R_MDL
                               && ma.COIL_USE.Contains(T_COIL_USE)

                           select ma;

                using (var enumerator = QvarRec_2.GetEnumerator())
                {

                    while (enumerator.MoveNext())
                    {

                        var data = enumerator.Current;

                        xMinMand = Math.Min(data.MA_EX_MNL, xMinMand);
                        xMaxMand = Math.Max(data.MA_EX_MXL, xMaxMand);

                    }
                }


            }
            catch { }

        }

        /// <summary>
        /// Returns MA_EX_MXT of the first row, in list order, whose plant equals T_HIN_TN__F and
        /// whose GEOM contains T_GEOM, without looking at later rows.
        /// </summary>
        internal double GetMaxTemperature(
            string T_GEOM,
            Int32 T_HIN_TN__F)
        {
            
            try
            {

                //
                // The WHERE Condition...
                //

                var QvarRec_2 =
                           from ma in MandrinatureList
                           where
                               ma.IDPLANT == T_HIN_TN__F
                               && ma.GEOM.Contains(T_GEOM)

                           select ma;

                using (var enumerator = QvarRec_2.GetEnumerator())
                {

                    while (enumerator.MoveNext())
                    {

                        var data = enumerator.Current;
                        return data.MA_EX_MXT;

                    }
                }

            }
            catch { }

            // Reached when no row matches or an exception was caught.
            return 0;

        }

    }

    }
