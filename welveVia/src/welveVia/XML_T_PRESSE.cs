/*
 * Loads a list of press records once from an XML resource and answers lookups over it. A single
 * lazily created instance deserializes the list in its constructor. The query methods filter that
 * list by plant, surface and geometry. They then return the matching records, the record with the
 * lowest priority value, or a minimum or maximum thickness. Each query catches its exceptions and
 * returns its starting value, so a failure looks like an empty result or a sentinel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Collections;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using CoilDesign;

namespace welveVia
{
    [DataContract]
    internal class XML_T_PRESSE
    {

        static XML_T_PRESSE _mXML_T_PRESSE;
        List<XML_T_PRESSA> mPresseList;
        

        private XML_T_PRESSE()
        {
            try
            {

                // The resource text is encoded as UTF-8 and read as a list; if reading throws, the
                // empty catch leaves PresseList null, and later queries then fail inside their own
                // try blocks and return their defaults.
                DataContractSerializer ser = new DataContractSerializer(typeof(List<XML_T_PRESSA>));
                MemoryStream msdt = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_PRESSE));
                XmlDictionaryReader newReaderdt = XmlDictionaryReader.CreateTextReader(msdt, new XmlDictionaryReaderQuotas());
                
                PresseList = (List<XML_T_PRESSA>)ser.ReadObject(newReaderdt);
                msdt.Close();
            }
            catch
            {
            }
        }
        [DataMember]

        internal List<XML_T_PRESSA> PresseList
        {
            get { return mPresseList; }
            set { mPresseList = value; }
        }




        /// <summary>
        /// Creates the instance on the first call; every later call returns that same object and
        /// its already loaded list.
        /// </summary>
        internal static XML_T_PRESSE GetInstance()
        {
            if (_mXML_T_PRESSE == null)
                _mXML_T_PRESSE = new XML_T_PRESSE();
            return _mXML_T_PRESSE;
        }




        internal ArrayList FindPressesByGeomSurf(string GEOM, string SURF)
        {
            ArrayList Ltemp = new ArrayList();

            try
            {
                // The plant id comes from ParameterCache at query time rather than from a
                // parameter, and GEOM and SURF must match exactly.
                IEnumerable<XML_T_PRESSA> results =
                from myRow in PresseList
                where myRow.IDPLANT == ParameterCache.GetInstance().IDPLANT
                && myRow.GEOM == GEOM
                    && myRow.SURF == SURF
                select myRow;




                // Each match is wrapped and unwrapped again, so the list holds the records
                // themselves in list order.
                foreach (var nn in results.Select(ss => new { pr = ss }))
                {
                    int ret = Ltemp.Add(nn.pr);
                }

            }
            catch (Exception e)
            {

            }
            return Ltemp;
        }

        internal ArrayList FindBestPress(int IDGEOM, string SURF, int theTB_SPE_PR_TRAFILATO,  int theIDTIPOPARETE, double theMA_PR_PA, double theMA_PR_NTM, double theMA_PR_NR)
        {
            ArrayList Ltemp = new ArrayList();

            // Only drawing codes 3 and 4 check the nominal thickness, and only 1 and 4 check NR;
            // for other codes the value becomes -999999 so its <= test passes for any usual
            // maximum, e.g. code 2 disables both checks.
            if (theTB_SPE_PR_TRAFILATO != 3 && theTB_SPE_PR_TRAFILATO != 4)
            {
                theMA_PR_NTM = -999999;
            }
            if (theTB_SPE_PR_TRAFILATO != 1 && theTB_SPE_PR_TRAFILATO != 4)
            {
                theMA_PR_NR = -999999;
            }

            string theRIPPLEDEDGE = "";

            // For wall type 2 the press's RIPPLED_EDGE must contain the looked-up string;
            // otherwise the search text stays empty and the Contains test passes for any non-null
            // value.
            if (theIDTIPOPARETE == 2) //parete bozza
            {
                theRIPPLEDEDGE = StringTable.GetRGM_ELEMENTS(1705);
            }

            try
            {

                var results =
                    from myRow in PresseList
                    where myRow.IDPLANT == ParameterCache.GetInstance().IDPLANT
                    && myRow.IDGEOM == IDGEOM
                    && myRow.SURF == SURF
                    && theMA_PR_PA >= myRow.MA_PR_PAMN
                    && theMA_PR_PA <= myRow.MA_PR_PAMX
                    && myRow.RIPPLED_EDGE.Contains(theRIPPLEDEDGE)
                    && theMA_PR_NTM <= myRow.MA_PR_NTMX
                    && theMA_PR_NR <= myRow.MA_PR_NR
                    select myRow;

                XML_T_PRESSA PresseToAdd = new XML_T_PRESSA();

                // Keeps the match with the smallest PRIORITY, with ID == 0 taken as no match yet;
                // on ties the first one found stays.
                foreach (var nn in results)
                {
                    if (nn.PRIORITY < PresseToAdd.PRIORITY || PresseToAdd.ID == 0)
                    {
                        PresseToAdd = nn;
                    }
                }
                // Adds the chosen record once per match, so three matches give three entries that
                // are all the same press.
                foreach (var nn in results)
                {
                    int ret = Ltemp.Add(PresseToAdd);
                }

            }
            catch (Exception e)
            {

            }
            return Ltemp;
        }


        internal double GetMinThickness(string theGEOM, string theSURF, int IDPLANT)
        {

            // Returns 999999 when no row matches; GEOM is matched as a substring here, unlike in
            // FindPressesByGeomSurf.
            double theret = 999999;
            try
            {
                IEnumerable<XML_T_PRESSA> results =
                from myRow in PresseList
                where myRow.IDPLANT == IDPLANT
                && myRow.SURF == theSURF
                && myRow.GEOM.Contains(theGEOM)
                select myRow;


                foreach (var nn in results.Select(ss => new { pr = ss }))
                {
                    theret = Math.Min(nn.pr.MA_PR_NTMN, theret);
                }
            }
            catch (Exception e)
            {

            }
            return theret;
        }

        internal double GetMaxThickness(string theGEOM, string theSURF, int IDPLANT)
        {

            // Returns -999999 when no row matches, the mirror of GetMinThickness, taking the
            // largest MA_PR_NTMX.
            double theret = -999999;
            try
            {
                IEnumerable<XML_T_PRESSA> results =
                from myRow in PresseList
                where myRow.IDPLANT == IDPLANT
                && myRow.SURF == theSURF
                && myRow.GEOM.Contains(theGEOM)
                select myRow;
                foreach (var nn in results.Select(ss => new { pr = ss }))
                {
                    theret = Math.Max(nn.pr.MA_PR_NTMX, theret);
                }
            }
            catch (Exception e)
            {

            }
            return theret;
        }

    }
}
