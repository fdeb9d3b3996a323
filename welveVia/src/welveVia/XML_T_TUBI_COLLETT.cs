/*
 * Loads a list of XML_T_TUBO_COLLETT entries once, by deserializing an XML text resource with
 * DataContractSerializer, and answers lookups over that list. GetInstance creates the single
 * instance on its first call and returns the same one afterwards, so every caller queries one
 * shared list. Every lookup but FindFirstTubeById keeps only entries whose IDPLANT equals the
 * plant held by ParameterCache, read again for each entry while filtering. Each lookup method
 * swallows exceptions and falls back to null, an empty list, -1 or 999999, so a failed load shows
 * up only as empty results.
 */
namespace welveVia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;

    [DataContract]
    internal class XML_T_TUBI_COLLETT
    {
        /// <summary>
        /// The single shared instance. It stays null until the first call to GetInstance.
        /// </summary>
        private static XML_T_TUBI_COLLETT _XML;
        private List<XML_T_TUBO_COLLETT> _T_TUBI_COLLETT;

        /// <summary>
        /// Private, so instances come only from GetInstance. The resource string is encoded as
        /// UTF-8 bytes and read through a text XmlDictionaryReader with default quotas. Any
        /// exception is swallowed and leaves TubiCollList null, which sends every later lookup into
        /// its own catch.
        /// </summary>
        private XML_T_TUBI_COLLETT()
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(List<XML_T_TUBO_COLLETT>));
                MemoryStream stream1 = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_TUBI_COLLETT));
                XmlDictionaryReader reader = System.Xml.XmlDictionaryReader.CreateTextReader(stream1, new System.Xml.XmlDictionaryReaderQuotas());
                this.TubiCollList = (List<XML_T_TUBO_COLLETT>)serializer.ReadObject(reader);
                stream1.Close();
            }
            catch { }
        }
        internal static XML_T_TUBI_COLLETT GetInstance()
        {
            
            // The instance is stored even when loading failed, so a failed load is not retried on
            // later calls.
            if (_XML == null)
            {
                _XML = new XML_T_TUBI_COLLETT();
            }
            return _XML;
        }
        [DataMember]
        internal List<XML_T_TUBO_COLLETT> TubiCollList
        {
            get { return _T_TUBI_COLLETT; }
            set { _T_TUBI_COLLETT = value; }
        }

        /// <summary>
        /// Returns the first entry, in list order, for the current plant whose PN_TU_COL equals
        /// CollName exactly. Returns null when nothing matches or the list is missing.
        /// </summary>
        internal XML_T_TUBO_COLLETT FindTubeByCollName(string CollName)
        {
            try
            {
                foreach (XML_T_TUBO_COLLETT item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.PN_TU_COL == CollName))
                {
                    return item;
                }
            }
            catch { return null; }
            return null;
        }
        /// <summary>
        /// Filtering runs lazily while items are added. If an entry throws partway, for example
        /// through a null COIL_USE, the entries already added are still returned and no error
        /// surfaces.
        /// </summary>
        internal ArrayList ListByOpSizeAndCoil(int OpCode08, int HeaderSizeId, string CoilName)
        {
            ArrayList ListaCollTubo = new ArrayList();
            try
            {
                foreach (XML_T_TUBO_COLLETT item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.OperationCode08 == OpCode08 && x.HeaderSizeId == HeaderSizeId && x.COIL_USE.Contains(CoilName)))
                {
                    ListaCollTubo.Add(item);
                }
            }
            catch { }
            return ListaCollTubo;
        }
        /// <summary>
        /// Keeps entries of the current plant whose OP_PRESS is at or above Pressure and whose
        /// HeaderSizeRef is positive. Coil use and tube use are not checked here.
        /// </summary>
        internal ArrayList ListByPressure(double Pressure)
        {
            ArrayList ListaCollTubo = new ArrayList();
            try
            {
                foreach (XML_T_TUBO_COLLETT item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.OP_PRESS >= Pressure && x.HeaderSizeRef > 0))
                {
                    ListaCollTubo.Add(item);
                }
            }
            catch { }
            return ListaCollTubo;
        }
        /// <summary>
        /// Applies the ListByPressure filters, caps NominalDiameter at MaxDn inclusive, and
        /// requires COIL_USE to contain CoilName and TB_USE to contain TubeName.
        /// </summary>
        internal ArrayList ListByPressureRangeTubes(double MinPressure, double MaxDn, string CoilName, string TubeName)
        {
            ArrayList ListaCollTubo = new ArrayList();
            try
            {
                foreach (XML_T_TUBO_COLLETT item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && MinPressure <= x.OP_PRESS && x.NominalDiameter <= MaxDn && x.HeaderSizeRef > 0 && x.COIL_USE.Contains(CoilName) && x.TB_USE.Contains(TubeName)))
                {
                    ListaCollTubo.Add(item);
                }
            }
            catch { }
            return ListaCollTubo;
        }

        /// <summary>
        /// Among entries of the current plant whose CoilDiameter exactly equals Diameter, picks the
        /// one with the smallest SP_COLL that also meets the pressure and tube filters. Diameter is
        /// compared with exact double equality, so it must match the stored value bit for bit.
        /// </summary>
        internal XML_T_TUBO_COLLETT FindLowestCostTube(double Diameter, double MinPressure, string CoilName, string TubeName)
        {
            try
            {
                var matches = TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.CoilDiameter == Diameter && x.COIL_USE.Contains(CoilName)).Select(B => new[] { B });
                // The count covers every entry of this plant with this coil diameter and coil use,
                // with no check on pressure or tube use. Only when more than one exists does the
                // search below apply MinPressure and TubeName. With exactly one, that entry is
                // returned only if it passes those filters.
                if (matches.Count() > 1)
                {
                    // The running minimum starts at 999999, so an entry is chosen only if its
                    // SP_COLL is below that. With SP_COLL values 5, 3, 3, the strict less-than
                    // keeps the first 3. If no entry passes the filters, outp stays null.
                    double solufinale = 999999; XML_T_TUBO_COLLETT outp = null;
                    foreach (var itme in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.CoilDiameter == Diameter && x.OP_PRESS >= MinPressure && x.COIL_USE.Contains(CoilName) && x.TB_USE.Contains(TubeName)).Select(B => new[] { B }))
                    {
                        if (itme[0].SP_COLL < solufinale)
                        {
                            outp = itme[0];
                            solufinale = itme[0].SP_COLL;
                        }
                    }
                    return outp;
                }
                else
                {
                    // matches holds zero or one entry here, so this loop either returns that entry
                    // or falls through to null.
                    foreach (var item in matches)
                    {
                        if (item[0].OP_PRESS >= MinPressure && item[0].TB_USE.Contains(TubeName))
                        {
                            return item[0];
                        }
                    }
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Works like FindLowestCostTube, but also filters on OperationCode08, applies the pressure
        /// filter in every case and does not check tube use.
        /// </summary>
        internal XML_T_TUBO_COLLETT FindCheapestTube(double MinPressure, string CoilName, int OpCode08, double Diameter)
        {
            double soluzione = 999999;
            try
            {
                XML_T_TUBO_COLLETT result = new XML_T_TUBO_COLLETT();
                result.SP_COLL = soluzione;
                // ToList builds the full set of matches before the loop runs. An exception while
                // filtering therefore yields null rather than a partial choice.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.OperationCode08 == OpCode08 && f.CoilDiameter == Diameter && f.OP_PRESS >= MinPressure
                                      && f.COIL_USE.Contains(CoilName) select new { FOOO = f }).ToList())
                {
                    // The strict less-than keeps the earliest of equal SP_COLL values. An entry
                    // whose SP_COLL is exactly 999999 can never be picked.
                    if (item.FOOO.SP_COLL < result.SP_COLL)
                    {
                        result = item.FOOO;
                    }
                }
                // result starts as a fresh entry whose SP_COLL is 999999, and only a lower SP_COLL
                // replaces it. When nothing matches, that fresh entry is still in place and null
                // comes back.
                if (result.SP_COLL != 999999)
                {
                    return result;
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Returns the first entry of the current plant with a matching OperationCode08, a
        /// NominalDiameter exactly equal to DnCo, a matching coil use and a positive HeaderSizeId.
        /// </summary>
        internal XML_T_TUBO_COLLETT FindTubeByDnAndCoil(string CoilName, int OpCode08, double DnCo)
        {
            try
            {
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.OperationCode08 == OpCode08 && f.NominalDiameter == DnCo && f.COIL_USE.Contains(CoilName)
                                      && f.HeaderSizeId > 0 select new { FOOO = f }).ToList())
                {
                    return item.FOOO;
                }
            }
            catch { }
            return null;
        }
        internal XML_T_TUBO_COLLETT FindTubeByIdAndOp32(int Id, int OpCode08, int Op32)
        {
            try
            {
                // OperationCode08, OperationCode32 and Id must all match together with the plant.
                // The first such entry in list order wins.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.OperationCode08 == OpCode08 && f.OperationCode32 == Op32 && f.Id == Id select new { FOOO = f }).ToList())
                {
                    return item.FOOO;
                }
            }
            catch { }
            return null;
        }
       
        internal XML_T_TUBO_COLLETT FindFirstTubeById(int Id)
        {
            try
            {
                // Unlike the other lookups, no plant filter is applied here, so an entry with this
                // Id from any plant may be returned.
                foreach (var item in (from f in TubiCollList where f.Id == Id select new { FOOO = f }).ToList())
                {
                    return item.FOOO;
                }

            }
            catch { }
            return null;
        }
        internal XML_T_TUBO_COLLETT FindTubeByHeaderAndCoil(string CoilName, int HeaderSizeId, int OpCode08)
        {
            try
            {
                // Uses the same matching as ListByOpSizeAndCoil, but returns only the first hit,
                // or null.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.OperationCode08 == OpCode08 && f.HeaderSizeId == HeaderSizeId && f.COIL_USE.Contains(CoilName) select new { FOOO = f }).ToList())
                {
                    return item.FOOO;
                }
            }
            catch { }
            return null;
        }
        internal ArrayList ListByPressureCoil(double MinPressure, string CoilName)
        {
            ArrayList ListaCollettoTubo = new ArrayList();
            try
            {
                // Unlike ListByPressure and ListByPressureRangeTubes, this query makes no
                // HeaderSizeRef or HeaderSizeId check.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && MinPressure <= f.OP_PRESS
                                      && f.COIL_USE.Contains(CoilName) select new { FOOO = f }).ToList())
                {
                    ListaCollettoTubo.Add(item.FOOO);
                }
            }
            catch { }
            return ListaCollettoTubo;
        }
        internal ArrayList ListByMaterialDiameter(string CoilName, string MaterialName, double Diameter)
        {
            ArrayList ListaCollettoTubo = new ArrayList();
            try
            {
                // HeadMaterial must match exactly and CoilDiameter must exactly equal Diameter,
                // limited to entries with a positive HeaderSizeId.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.HeadMaterial == MaterialName && f.CoilDiameter == Diameter
                                      && f.COIL_USE.Contains(CoilName) && f.HeaderSizeId > 0 select new { FOOO = f }).ToList())
                {
                    ListaCollettoTubo.Add(item.FOOO);
                }
            }
            catch { }
            return ListaCollettoTubo;
        }
        internal ArrayList ListByMaterialHeader(string MaterialName, int HeaderSizeId, string CoilName)
        {
            ArrayList ListaCollettoTubo = new ArrayList();
            try
            {
                // HeaderSizeId is matched exactly here with no positivity check, so a zero or
                // negative id passes if the entries carry one.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.HeadMaterial == MaterialName && f.HeaderSizeId == HeaderSizeId
                                      && f.COIL_USE.Contains(CoilName) select new { FOOO = f }).ToList())
                {
                    ListaCollettoTubo.Add(item.FOOO);
                }
            }
            catch { }
            return ListaCollettoTubo;
        }
        internal ArrayList ListByOpDnFil(int OpCode08, double DnCo, string FilCo, string CoilName)
        {
            ArrayList ListaCollettoTubo = new ArrayList();
            try
            {
                // Requires a positive HeaderSizeId plus exact matches on OperationCode08,
                // NominalDiameter and FilmCode.
                foreach (var item in (from f in TubiCollList where f.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && f.OperationCode08 == OpCode08 && f.HeaderSizeId > 0 && f.NominalDiameter == DnCo
                                      && f.FilmCode == FilCo && f.COIL_USE.Contains(CoilName) select new { FOOO = f }).ToList())
                {
                    ListaCollettoTubo.Add(item.FOOO);
                }
            }
            catch { }
            return ListaCollettoTubo;
        }

        /// <summary>
        /// Maps a nominal diameter to the HeaderSizeId of the first matching entry. Only positive
        /// ids qualify, so the -1 returned for no match or a failed query cannot be mistaken for a
        /// real id.
        /// </summary>
        internal int GetHeaderSizeId(double DnCo, string CoilName)
        {
            try
            {
                foreach (var item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.COIL_USE.Contains(CoilName)
                    && x.NominalDiameter == DnCo && x.HeaderSizeId > 0).Select(y => new { It = y }))
                {
                    return item.It.HeaderSizeId;
                }
            }
            catch { }
            return -1;
        }
        /// <summary>
        /// Returns the CoilDiameter, not the NominalDiameter, of the first entry with this header
        /// size id. Returns -1 when nothing matches.
        /// </summary>
        internal double GetDiameter(int HeaderSizeId, string CoilName)
        {
            try
            {
                foreach (var item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.COIL_USE.Contains(CoilName)
                    && x.HeaderSizeId == HeaderSizeId).Select(y => new { It = y }))
                {
                    return item.It.CoilDiameter;
                }
            }
            catch { }
            return -1;
        }
        internal double GetMinDiameter(string CoilName, string MaterialName)
        {
            // When no entry matches or the list is missing, 999999 comes back unchanged rather
            // than an error. With diameters 40, 25 and 60 the result is 25.
            double sol = 999999;
            try
            {
                foreach (var item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.COIL_USE.Contains(CoilName) && x.HeadMaterial == MaterialName && x.HeaderSizeId > 0))
                {
                    sol = Math.Min(item.CoilDiameter, sol);
                }
            }
            catch { }

            return sol;
        }
        /// <summary>
        /// Returns the first entry of the current plant with this OperationCode66, or null.
        /// </summary>
        internal XML_T_TUBO_COLLETT FindTubeByOp66(int Op66)
        {
            try
            {
                foreach (var item in TubiCollList.Where(x => x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.OperationCode66 == Op66).Select(y => new { Borgo = y }))
                {
                    return item.Borgo;
                }
            }
            catch { }
            return null;
        }
    }
}
