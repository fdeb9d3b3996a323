/*
 * Loads a table of tube records once from an embedded XML resource and answers lookups against it.
 * GetInstance builds the single shared object, whose constructor deserializes the list; FindTubes
 * and GetDiameterRange then filter that list by plant, geometry and diameter. FindTubes reads the
 * plant from ParameterCache, while GetDiameterRange takes it as an argument. Exceptions are
 * caught, so callers get an empty list or the starting bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace welveVia
{
    [System.Runtime.Serialization.DataContractAttribute()]
    class XML_T_LAV_TUBI
    {
        static XML_T_LAV_TUBI instance;
        List<XML_T_LAV_TUBO> lavTubiList;
        private XML_T_LAV_TUBI()
        {
            try
            {
                DataContractSerializer sReader = new DataContractSerializer(typeof(List<XML_T_LAV_TUBO>));
                var TinXmlMs = new MemoryStream(Encoding.UTF8.GetBytes( CoilDesign.PropertyResources.T_LAV_TUBI));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(TinXmlMs, new XmlDictionaryReaderQuotas());
                LavTubiList = (List<XML_T_LAV_TUBO>)sReader.ReadObject(reader);
                TinXmlMs.Close();
            }
            catch
            {

            }

        }

        [DataMember()]
        internal List<XML_T_LAV_TUBO> LavTubiList { get => lavTubiList; set => lavTubiList = value; }

        /// <summary>
        /// The first call parses the resource; later calls return the same object and list.
        /// </summary>
        internal static XML_T_LAV_TUBI GetInstance()
        {
            if (instance == null)
            {
                instance = new XML_T_LAV_TUBI();
            }
            return instance;
        }

        internal ArrayList FindTubes(string USE, string MA_GEO, int MT, int SP, double SX_DIA)
        {
            var coilUse = USE;
            var GEOM = MA_GEO;
            string MA_TU_TB_MT = "", MA_TU_TB_SP = "";
            var DM_FL_SX = SX_DIA;
            var AR_NU = new ArrayList();

            // A zero MT or SP leaves its filter as "", and Contains("") is true for every string,
            // so that criterion then matches all rows.
            if (MT != 0)
            {
                MA_TU_TB_MT = MT.ToString();
            }
            if (SP != 0)
            {
                MA_TU_TB_SP = SP.ToString();
            }

            try
            {
                var ALL = LavTubiList.Where(x => (x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.COIL_USE.Contains(coilUse) && x.GEOM.Contains(GEOM) &&  x.MA_TU_TB_MT.Contains(MA_TU_TB_MT) && x.MA_TU_TB_SP.Contains(MA_TU_TB_SP)) && (DM_FL_SX >= x.DM_FL_MIN) && (DM_FL_SX <= x.DM_FL_MAX)).Select(e => new { e });
                // When SP is 1 the query is replaced: the SP column must hold any of three fixed
                // markers instead of the text "1", while the inclusive diameter window still
                // applies.
                if (SP == 1)
                {
                   ALL = LavTubiList.Where(x => (x.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT && x.COIL_USE.Contains(coilUse) && x.GEOM.Contains(GEOM) &&  x.MA_TU_TB_MT.Contains(MA_TU_TB_MT) && ((x.MA_TU_TB_SP.Contains("后管图")) || ((x.MA_TU_TB_SP.Contains("描述1")) || (x.MA_TU_TB_SP.Contains("描述2"))))) && (DM_FL_SX >= x.DM_FL_MIN) && (DM_FL_SX <= x.DM_FL_MAX)).Select(e => new { e });
                }
                foreach (var tem in ALL)
                {
                    var i = AR_NU.Add(tem.e);
                }
            }
            catch
            {
            }

            return AR_NU;
        }    

        internal void GetDiameterRange(string GEOM, int IDPLANT, out double MIN, out double MAX)
        {
            // These bounds come back unchanged when no row matches, so MIN above MAX means no
            // range. For rows spanning 10–20 and 15–30, the result is MIN 10, MAX 30.
            MIN = 999999;
            MAX = -999999;
            try
            {
                var ALL = LavTubiList.Where(x=>(x.IDPLANT==IDPLANT && x.GEOM.Contains(GEOM))).Select(e => new { e });

                foreach (var tem in ALL)
                {
                    MIN = (Math.Min(tem.e.DM_FL_MIN, MIN));
                    MAX = (Math.Max(tem.e.DM_FL_MAX, MAX));
                }
            }
            catch
            {

            }
        }
    }
}
