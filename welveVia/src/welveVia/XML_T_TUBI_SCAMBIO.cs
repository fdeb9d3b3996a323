/*
 * Loads a list of tube records from an embedded XML resource once, through a lazily created single
 * instance, and answers lookups over that list. The private constructor deserializes the resource
 * with DataContractSerializer into TubiScambioList, so callers reach the data only through
 * GetInstance, and each query method filters the list with LINQ. The two FindLowestPressureTube
 * overloads pick the matching record with the smallest SP_TUBI whose OP_PRESS is at least the
 * requested value. FindTubeSurface returns the first match's OP_TUB_SUR, and the two List methods
 * collect distinct codes as strings. Each query method returns null when anything inside its try
 * block throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization; //This namespace defines the classes and interfaces that are used to serialize and deserialize objects.
using System.IO;
using System.Xml;

namespace welveVia
{
    #region "-- Class"

    [DataContract]
    class XML_T_TUBI_SCAMBIO
    { 
        /// <summary>
        /// Holds the single instance created by GetInstance; it stays null until the first call.
        /// </summary>
        private static XML_T_TUBI_SCAMBIO _InstanceTubiScambio;

        #region Private Constructor
        /// <summary>
        /// Any failure while reading or parsing is swallowed and leaves TubiScambioList null. Later
        /// queries then throw inside their own try blocks and return null instead of a result.
        /// </summary>
        private XML_T_TUBI_SCAMBIO() 
        {   
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(List<XML_T_TUBO_SCAMBIO>));
                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_TUBI_SCAMBIO));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
                this.TubiScambioList = (List<XML_T_TUBO_SCAMBIO>)serializer.ReadObject(reader);
                stream.Close();                 
            }
            catch 
            {
            }
        }
        #endregion Private Constructor

        [DataMember]
        internal List<XML_T_TUBO_SCAMBIO> TubiScambioList
        {
            get; set;
        }

        /// <summary>
        /// The first call parses the resource, and later calls return the same object. The XML is
        /// therefore read only once for as long as the static field holds it.
        /// </summary>
        internal static XML_T_TUBI_SCAMBIO GetInstance()
        {
            if (XML_T_TUBI_SCAMBIO._InstanceTubiScambio == null)
            {
                XML_T_TUBI_SCAMBIO._InstanceTubiScambio = new XML_T_TUBI_SCAMBIO();
            }
            return XML_T_TUBI_SCAMBIO._InstanceTubiScambio;
        }

        /// <summary>
        /// The filter uses the current plant from ParameterCache and a substring match of CoilUse
        /// inside COIL_USE. All other fields must match exactly, and OP_PRESS must be at least the
        /// requested pressure. Example: matches with SP_TUBI 1.2, 0.8 and 1.0 give the 0.8 record.
        /// </summary>
        internal XML_T_TUBO_SCAMBIO FindLowestPressureTube(string CoilUse, string GEOM, int OP_01, int OP_09, string OP_TUB_SUR, double OP_PRESS)
        {
            double CurrSPTube = 999999;
            try
            {
                var Elems = from c in TubiScambioList
                            where c.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT
                            && c.COIL_USE.Contains(CoilUse)
                            && c.GEOM == GEOM
                            && c.OP_01 == OP_01
                            && c.OP_09 == OP_09
                            && c.OP_TUB_SUR == OP_TUB_SUR
                            && c.OP_PRESS >= OP_PRESS //Take tubes with Op_Press values >= OP_PRESS value!...
                            select new
                            {
                                TubeData = c,
                                Currsptub = c.SP_TUBI
                            };
                
                // The search starts at 999999, so the first candidate below that value replaces
                // the placeholder. Because the comparison is strict, the earliest of several equal
                // SP_TUBI values is kept.
                XML_T_TUBO_SCAMBIO TubeMinSPTube = new XML_T_TUBO_SCAMBIO { SP_TUBI = CurrSPTube }; //Initialize Tube w/ Default Sp
                foreach (var el in Elems)
                {
                    if (el.Currsptub < TubeMinSPTube.SP_TUBI) //Choose the tube with minimum SP!...
                    {
                        TubeMinSPTube = el.TubeData;
                    }
                }

                // If no candidate beat the start value, the method returns null. A matching record
                // whose SP_TUBI is 999999 or higher is never returned either.
                if (TubeMinSPTube.SP_TUBI != CurrSPTube) //Tube found on Tubes Matrix - If not found SP_TUBI keeps the default value
                {
                    return TubeMinSPTube;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// This overload works like the one above but does not filter on OP_TUB_SUR.
        /// </summary>
        internal XML_T_TUBO_SCAMBIO FindLowestPressureTube(string CoilUse, string GEOM, int OP_01, int OP_09, double OP_PRESS)
        {
            double CurrSPTube = 999999;
            try
            {
                var Elems = from c in TubiScambioList
                            where c.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT
                            && c.COIL_USE.Contains(CoilUse)
                            && c.GEOM == GEOM
                            && c.OP_01 == OP_01
                            && c.OP_09 == OP_09
                            && c.OP_PRESS >= OP_PRESS //Take tubes with Op_Press values >= OP_PRESS value!...
                            select new
                            {
                                TubeData = c,
                                Currsptub = c.SP_TUBI
                            };

                // When OP_09 is 1, this query replaces the first one and accepts records whose
                // OP_09 is 2, 3 or 4, and no longer 1. The queries are deferred, so only this one
                // is enumerated. Example: with a request of OP_09 1 and records having OP_09 1 and
                // 3, only the record with 3 can be chosen.
                if (OP_09 == 1)
                {
                    Elems = from c in TubiScambioList
                            where c.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT
                            && c.COIL_USE.Contains(CoilUse)
                            && c.GEOM == GEOM
                            && c.OP_01 == OP_01
                            && (c.OP_09 == 2 || c.OP_09 == 3 || c.OP_09 == 4)
                            && c.OP_PRESS >= OP_PRESS //Take tubes with Op_Press values >= OP_PRESS value!...
                            select new
                            {
                                TubeData = c,
                                Currsptub = c.SP_TUBI
                            };
                }

                XML_T_TUBO_SCAMBIO TubeMinSPTube = new XML_T_TUBO_SCAMBIO { SP_TUBI = CurrSPTube }; //Initialize Tube w/ Default Sp
                foreach (var el in Elems)
                {
                    if (el.Currsptub < TubeMinSPTube.SP_TUBI) //Choose the tube with minimum SP!...
                    {
                        TubeMinSPTube = el.TubeData;
                    }
                }

                if (TubeMinSPTube.SP_TUBI != CurrSPTube) //Tube found on Tubes Matrix - If not found SP_TUBI keeps the default value
                {
                    return TubeMinSPTube;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// This method does not filter by plant and does not use SP_TUBI to choose. It returns
        /// OP_TUB_SUR of the first matching record in list order, or string-table entry 1720 when
        /// nothing matches.
        /// </summary>
        internal string FindTubeSurface(string CoilUse, string GEOM, int OP_09)
        {
            double CurrSPTube = 999999;
            try
            {
                var Elems = from c in TubiScambioList
                            where c.COIL_USE.Contains(CoilUse)
                            && c.GEOM == GEOM
                            && c.OP_09 == OP_09
                            select new
                            {
                                TubeData = c,
                                Currsptub = c.SP_TUBI
                            };

                XML_T_TUBO_SCAMBIO PReturnTube = new XML_T_TUBO_SCAMBIO { SP_TUBI = CurrSPTube }; //Initialize Tube w/ Default Sp
                foreach (var el in Elems)
                {
                    // The return on the first iteration makes the loop act as a first-or-default.
                    return el.TubeData.OP_TUB_SUR; //Return operating tube surface info!...
                }
                return CoilDesign.StringTable.Get(1720);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Collects the OP_01 values of the records that match plant, geometry and coil use,
        /// without duplicates and in order of first appearance. Example: matches with OP_01 5, 3, 5
        /// give "5", "3". When nothing matches, the result is an empty list, not null.
        /// </summary>
        internal List<string> ListOp01Codes(string GEOM, int IDPLANT, string CoilUse)
        {
            List<string> OP_01Values = new List<string>();
            try
            {
                var Elems = from c in TubiScambioList
                            where c.COIL_USE.Contains(CoilUse)
                            && c.GEOM == GEOM
                            && c.IDPLANT == IDPLANT
                            select new
                            {
                                TubeData = c,
                                Currsptub = c.SP_TUBI
                            };

                //Take only once 
                foreach (var el in Elems)
                {
                    // Codes are compared in their string form, so each value appears once.
                    if (!OP_01Values.Contains(el.TubeData.OP_01.ToString()))
                    {
                        OP_01Values.Add(el.TubeData.OP_01.ToString());
                    }
                }
                return OP_01Values;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Like ListOp01Codes, but records must also have OP_PRESS at least minOPPRESSVALUE and an
        /// OP_01 equal to the given value. The result is the distinct OP_09 codes of those records.
        /// </summary>
        internal List<string> ListOp09Codes(string GEOM, int IDPLANT, string CoilUse, double minOPPRESSVALUE, double OP_01)
        {
            //An empty list means no tube found!...
            List<string> OP_09Values = new List<string>();
            try
            {
                var Elems = from c in TubiScambioList
                            where c.COIL_USE.Contains(CoilUse)
                            && c.GEOM == GEOM
                            && c.OP_PRESS >= minOPPRESSVALUE
                            && c.OP_01 == OP_01
                            && c.IDPLANT == IDPLANT
                            select new
                            {
                                TubeData = c,
                                Currsptub = c.SP_TUBI
                            };

                //Take only once 
                foreach (var el in Elems)
                {
                    // A code already in the list is skipped, so the list keeps the order in which
                    // codes first appear in TubiScambioList.
                    if (!OP_09Values.Contains(el.TubeData.OP_09.ToString()))
                    {
                        OP_09Values.Add(el.TubeData.OP_09.ToString());
                    }
                }

                return OP_09Values;
            }
            catch
            {
            }
            return null;
        }
    }

    #endregion "-- Class"

}
