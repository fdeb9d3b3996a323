/*
 * Parses a list of fin records once from an XML resource string and answers queries against it in
 * memory. Callers get the single instance from GetInstance; the first call runs the constructor,
 * which deserializes the list that every query filters. Each query filters by geometry, plant,
 * surface and operation codes, then returns matching records, the one with the smallest SP_NASTRO,
 * distinct operation codes, or a thickness span. Every method catches all exceptions and returns
 * whatever fallback it has built instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace welveVia
{
    [DataContract()]
    internal class XML_T_ALETTE
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static XML_T_ALETTE __instance = null;

        private List<XML_T_ALETTA> __AletteList;

        internal List<XML_T_ALETTA> AletteList
        {
            get { return __AletteList; }
            set { __AletteList = value; }
        }

        /// <summary>
        /// No access modifier, so this constructor is private and instances come only from
        /// GetInstance. If deserialization fails, the exception is swallowed and AletteList stays
        /// null, so each query later throws inside its own try and returns its fallback.
        /// </summary>
        XML_T_ALETTE()
        {
            try
            {
                var ser = new DataContractSerializer(typeof(List<XML_T_ALETTA>));
                MemoryStream aMemoryStream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_ALETTE));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(aMemoryStream, new XmlDictionaryReaderQuotas());
                AletteList = (List<XML_T_ALETTA>)ser.ReadObject(reader);
                aMemoryStream.Close();
            }
            catch { }
        }

        internal static XML_T_ALETTE GetInstance()
        {
            if (__instance == null)
                __instance = new XML_T_ALETTE();
            return __instance;
        }

        internal ArrayList FindMatchingFins(string code, string geometry, int operation, string surface)
        {
            ArrayList aReturn = new ArrayList();
            try
            {
                // Plant comes from ParameterCache, not from a parameter, and SURF uses a substring
                // match rather than equality.
                var FilteredAlletteList = AletteList.Where(al => al.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && al.GEOM == geometry &&
                                                        al.OP_02 == operation && al.SURF.Contains(surface));

                // Records are sorted by material, then SP_NASTRO, then type, wrapped in
                // ValueHolder and unwrapped again in the loop below.
                var OrderedAlletteList = FilteredAlletteList.OrderBy(al => al.MTL_ST_FIN).ThenBy(al => al.SP_NASTRO).ThenBy(al => al.TY_NR_CONT).Select(al => new CoilDesign.ValueHolder<XML_T_ALETTA>(al));

                foreach (var item in OrderedAlletteList)
                {
                    aReturn.Add(item.Value);
                }
            }
            catch { }
            return aReturn;
        }

        internal ArrayList FindLowestFin(string geometry, int operation, string surface, string material, string typeName, int subOperation, int calcType, double nuLimit, double thickness)
        {
            ArrayList aReturn = new ArrayList();
            // With this sentinel the NU_RA_NAS condition passes for almost any record, so that
            // limit only takes effect when calcType is 1 or 4.
            double d = -999999;

            switch (calcType)
            {
                case 1:
                    d = nuLimit;
                    break;

                case 4:
                    d = nuLimit;
                    break;
            }
            try
            {
                var FilteredAlletteList = AletteList.Where(al => al.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && al.GEOM == geometry &&
                                                           al.OP_02 == operation && al.SURF.Contains(surface) &&
                                                           al.PA_NA_MN <= thickness && al.PA_NA_MX >= thickness &&
                                                           d <= al.NU_RA_NAS && al.MTL_ST_FIN.Contains(material) &&
                                                           al.TY_NR_CONT.Contains(typeName));

                var o = FilteredAlletteList.OrderBy(al => al.MTL_ST_FIN).ThenBy(al => al.SP_NASTRO).ThenBy(al => al.TY_NR_CONT).Select(al => new CoilDesign.ValueHolder<XML_T_ALETTA>(al));

                // A subOperation of 1 accepts any OP_03; any other value replaces the query with
                // one that also requires OP_03 to equal it.
                if (subOperation != 1)
                {
                    o = AletteList.Where(al => al.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && al.GEOM == geometry && al.SURF.Contains(surface) &&
                    al.PA_NA_MN <= thickness && al.PA_NA_MX >= thickness && d <= al.NU_RA_NAS && al.MTL_ST_FIN.Contains(material) &&
                    al.TY_NR_CONT.Contains(typeName) && al.OP_02 == operation && al.OP_03 == subOperation).OrderBy(al => al.MTL_ST_FIN).ThenBy(al => al.SP_NASTRO).ThenBy(al => al.TY_NR_CONT).Select(al => new CoilDesign.ValueHolder<XML_T_ALETTA>(al));
                }
                // The loop takes the first record while res.ID is 0, then switches only on a
                // strictly smaller SP_NASTRO, so ties keep the earlier one in sort order; for
                // SP_NASTRO 0.12, 0.10, 0.10 it picks the second.
                XML_T_ALETTA res = new XML_T_ALETTA();

                foreach (var item in o)
                {
                    if (item.Value.SP_NASTRO < res.SP_NASTRO || res.ID == 0)
                        res = item.Value;
                }
                // When nothing matched, the freshly constructed record is still added, so the list
                // is not empty on that path.
                aReturn.Add(res);
            }
            catch { }
            return aReturn;
        }

        internal List<string> ListOperationIds(string geometry, int plantId, string surface)
        {
            List<string> aReturn = new List<string>();
            try
            {
                var FilteredAlletteList = AletteList.Where(al => al.SURF.Contains(surface) &&
                                                          al.GEOM == geometry && al.IDPLANT == plantId).Select(al => new CoilDesign.ValueHolder<XML_T_ALETTA>(al));

                foreach (var item in FilteredAlletteList)
                {
                    // Keeps distinct OP_02 values as strings in first-seen order; the Contains
                    // check makes this quadratic in the number of matches.
                    if (!aReturn.Contains(item.Value.OP_02.ToString()))
                        aReturn.Add(item.Value.OP_02.ToString());
                }
                return aReturn;
            }
            catch { }
            // Null is returned only when an exception was caught; no matches gives an empty list.
            return null;
        }

        internal List<string> ListSubOperationIds(string geometry, int plantId, string surface, int operation)
        {
            List<string> aReturn = new List<string>();
            try
            {
                var FilteredAlletteList = AletteList.Where(al => al.SURF.Contains(surface) &&
                                                          al.GEOM == geometry && al.IDPLANT == plantId &&
                                                          al.OP_02 == operation).Select(al => new CoilDesign.ValueHolder<XML_T_ALETTA>(al));
                foreach (var item in FilteredAlletteList)
                {
                    if (!aReturn.Contains(item.Value.OP_03.ToString()))
                        aReturn.Add(item.Value.OP_03.ToString());
                }
                return aReturn;
            }
            catch { }
            return null;
        }

        internal void GetThicknessRange(string geometry, int plantId, string surface, int operation, int subOperation, ref double minThickness, ref double maxThickness)
        {
            // These sentinels survive when nothing matches, leaving min greater than max as the
            // sign of an empty result.
            minThickness = 999999;
            maxThickness = -999999;
            try
            {
                var FilteredAlletteList = AletteList.Where(al => al.SURF.Contains(surface) &&
                                                          al.GEOM == geometry && al.IDPLANT == plantId &&
                                                          al.OP_02 == operation && al.OP_03 == subOperation).Select(al =>
                             new CoilDesign.ValueHolder<XML_T_ALETTA>(al));

                // As in FindLowestFin, subOperation 1 means OP_03 is not filtered, so the narrower
                // query is discarded.
                if (subOperation == 1)
                {
                    FilteredAlletteList = AletteList.Where(al => al.SURF.Contains(surface) &&
                                                          al.GEOM == geometry && al.IDPLANT == plantId &&
                                                          al.OP_02 == operation).Select(al =>
                             new CoilDesign.ValueHolder<XML_T_ALETTA>(al));
                }
                // The result spans all matches: ranges 0.10–0.20 and 0.15–0.30 give 0.10 and 0.30.
                // An exception mid-loop leaves the values reached so far.
                foreach (var item in FilteredAlletteList)
                {
                    minThickness = Math.Min(minThickness, item.Value.PA_NA_MN);
                    maxThickness = Math.Max(maxThickness, item.Value.PA_NA_MX);
                }
            }
            catch { }
        }
    }
}
