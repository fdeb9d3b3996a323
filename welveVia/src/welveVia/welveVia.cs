/*
 * Holds data-contract row records for tables read from XML, plus two holders that deserialize
 * lists of those rows from string resources in CoilDesign.PropertyResources. The first GetInstance
 * call on a holder reads its resource text as UTF-8, parses it with DataContractSerializer and
 * keeps the result for the rest of the process. XML_T_OPTIONS answers lookups that match rows on a
 * code, on an id or a description, and on the plant id that CoilDesign.ParameterCache holds at
 * call time. XML_T_ALETTA is a plain row with a copy constructor, and XML_TIPO_TUBO is the row
 * type that XML_TIPO_TUBI loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Data;
using System.Collections;
using Newtonsoft.Json;
using System.Text;
using Newtonsoft.Json.Linq;
using OemBatReportDll;
using System.Reflection.Emit;
using System.ComponentModel.Design;

namespace welveVia
{
    [DataContract]
    class XML_T_ALETTA
    {
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }
        [DataMember]
        internal string PN_FIN { get; set; }
        [DataMember]
        internal string GEOM { get; set; }
        [DataMember]
        internal string SURF { get; set; }
        [DataMember]
        internal int OP_02 { get; set; }
        [DataMember]
        internal int OP_03 { get; set; }
        [DataMember]
        internal int TY_SP_FIN { get; set; }
        [DataMember]
        internal double SP_NASTRO { get; set; }
        [DataMember]
        internal double PA_NA_MN { get; set; }
        [DataMember]
        internal double PA_NA_MX { get; set; }
        [DataMember]
        internal double KG_M2_FIN { get; set; }
        [DataMember]
        internal string DESCRIZIONE { get; set; }
        [DataMember]
        internal double DM_LAR_NAS { get; set; }
        [DataMember]
        internal double NU_RA_NAS { get; set; }
        [DataMember]
        internal string TY_NR_CONT { get; set; }
        [DataMember]
        internal string MTL_ST_FIN { get; set; }
        [DataMember]
        internal double DM_SPV { get; set; }
        [DataMember]
        internal double TH_VCON { get; set; }
        [DataMember]
        internal double TH_ACON { get; set; }
        [DataMember]
        internal string Description { get; set; }

        /// <summary>
        /// Sets every field that init covers to zero or an empty string, while DM_SPV and TH_VCON
        /// keep their default of 0.0. DataContractSerializer does not run this constructor when it
        /// deserializes, so string members absent from the XML come back null rather than empty.
        /// </summary>
        internal XML_T_ALETTA()
        {
            init(
                    //--------
                    0,       
                    0,       
                    "",      
                    "",      
                    "",      
                    0,       
                    0,       
                    0,       
                    0, //double
                    0, //double
                    0, //double
                    0, //double
                    "",      
                    0, //double
                    0, //double
                    "",      
                    "",      
                    "",      
                    0  //double
                    //--------
                );
        }
        /// <summary>
        /// Copies p field by field through init, then copies DM_SPV and TH_VCON, which init does not assign.
        /// </summary>
        internal XML_T_ALETTA(XML_T_ALETTA p)
        {
            init(
                    //--------
                    p.ID,
                    p.IDPLANT,
                    p.PN_FIN,
                    p.GEOM,
                    p.SURF,
                    p.OP_02,
                    p.OP_03,
                    p.TY_SP_FIN,
                    p.SP_NASTRO,
                    p.PA_NA_MN,
                    p.PA_NA_MX,
                    p.KG_M2_FIN,
                    p.DESCRIZIONE,
                    p.DM_LAR_NAS,
                    p.NU_RA_NAS,
                    p.TY_NR_CONT,
                    p.MTL_ST_FIN,
                    p.Description,
                    p.TH_ACON
                //--------
                );
            DM_SPV = p.DM_SPV;
            TH_VCON = p.TH_VCON;
        }

        /// <summary>
        /// Assigns 19 fields by position, so swapping two arguments of the same type at a call site
        /// compiles silently. DM_SPV and TH_VCON are the only DataMember properties it leaves out,
        /// so the default constructor leaves them at 0 and the copy constructor sets them
        /// afterwards.
        /// </summary>
        void init(
                //--------
                int ID,
                int IDPLANT,
                string PN_FIN,
                string GEOM,
                string SURF,
                int OP_02,
                int OP_03,
                int TY_SP_FIN,
                double SP_NASTRO,
                double PA_NA_MN,
                double PA_NA_MX,
                double KG_M2_FIN,
                string DESCRIZIONE,
                double DM_LAR_NAS,
                double NU_RA_NAS,
                string TY_NR_CONT,
                string MTL_ST_FIN,
                string Description,
                double TH_ACON
                //--------
                )
        {
            this.ID = ID;
            this.IDPLANT = IDPLANT;
            this.PN_FIN = PN_FIN;
            this.GEOM = GEOM;
            this.SURF = SURF;
            this.OP_02 = OP_02;
            this.OP_03 = OP_03;
            this.TY_SP_FIN = TY_SP_FIN;
            this.SP_NASTRO = SP_NASTRO;
            this.PA_NA_MN = PA_NA_MN;
            this.PA_NA_MX = PA_NA_MX;
            this.KG_M2_FIN = KG_M2_FIN;
            this.DESCRIZIONE = DESCRIZIONE;
            this.DM_LAR_NAS = DM_LAR_NAS;
            this.NU_RA_NAS = NU_RA_NAS;
            this.TY_NR_CONT = TY_NR_CONT;
            this.MTL_ST_FIN = MTL_ST_FIN;
            this.Description = Description;
            this.TH_ACON = TH_ACON;
        }
    }

    [DataContract]
    class XML_T_OPTIONS
    {
        [DataMember]
        internal List<XML_T_OPTION> OptionsList { get; set; }

        /// <summary>
        /// Created by the first GetInstance call and then reused for every later lookup.
        /// </summary>
        private static XML_T_OPTIONS instance = null;

        private XML_T_OPTIONS()
        {
            // Any failure in reading or parsing is swallowed and leaves OptionsList null. The
            // lookups below then throw ArgumentNullException from Where instead of returning -1 or
            // an empty string.
            try
            {
                DataContractSerializer ds = new DataContractSerializer(typeof(List<XML_T_OPTION>));

                // The resource is XML text held as a string, and it is encoded to UTF-8 bytes
                // because CreateTextReader reads from a byte stream.
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_OPTIONS));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
                OptionsList = (List<XML_T_OPTION>)ds.ReadObject(reader);
                stream.Close();
            }
            catch (Exception)
            {
            }
        }

        internal static XML_T_OPTIONS GetInstance()
        {
            if (instance == null)
                instance = new XML_T_OPTIONS();

            return instance;
        }

        /// <summary>
        /// Returns the ID of the first row in list order whose plant, code and description all
        /// match exactly, or -1 when none does. For example, if two rows share the same plant, code
        /// and description, the ID of the earlier row is returned. The plant id comes from
        /// ParameterCache on each call, so results follow whichever plant is current.
        /// </summary>
        internal int FindOptionId(string code, string description)
        {
            IEnumerable<XML_T_OPTION> x = OptionsList.Where(o => o.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT
             && o.CODICE == code
             && o.DESCRIZIONE == description);

            // Returning inside the loop takes the first match and stops the lazy Where from
            // scanning further rows.
            foreach (var item in x.Select(o => o.ID))
            {
                return item;
            }
            return -1;
        }

        /// <summary>
        /// Works like FindOptionId in reverse: it matches on plant, code and ID, and returns the
        /// first matching row's description. It returns an empty string when nothing matches, which
        /// looks the same as a matching row whose description is empty.
        /// </summary>
        internal string FindOptionDescription(string code, int id)
        {
            IEnumerable<XML_T_OPTION> x = OptionsList.Where(o => o.IDPLANT == CoilDesign.ParameterCache.GetInstance().IDPLANT
             && o.CODICE == code
             && o.ID == id);

            foreach (var item in x.Select(o => o.DESCRIZIONE))
            {
                return item;
            }
            return "";
        }
    }

    /// <summary>
    /// One options row. XML_T_OPTIONS filters these on IDPLANT and CODICE together with either ID
    /// or DESCRIZIONE, and the string comparisons are ordinal and case-sensitive.
    /// </summary>
    [DataContract]
    class XML_T_OPTION
    {
        [DataMember]
        internal string CODICE { get; set; }
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }
        [DataMember]
        internal string DESCRIZIONE { get; set; }
    }

    [DataContract]
    class XML_TIPO_TUBI
    {
        /// <summary>
        /// Has no DataMember attribute, so it is not part of this class's data contract; the
        /// constructor fills it directly from the T_TIPO_TUBO resource.
        /// </summary>
        internal List<XML_TIPO_TUBO> TipoTubo { get; set; }

        private XML_TIPO_TUBI()
        {
            // Uses the same loading path as XML_T_OPTIONS, so a failed parse is swallowed and
            // TipoTubo stays null.
            try
            {
                DataContractSerializer ds = new DataContractSerializer(typeof(List<XML_TIPO_TUBO>));

                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_TIPO_TUBO));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
                TipoTubo = (List<XML_TIPO_TUBO>)ds.ReadObject(reader);
                stream.Close();
            }
            catch (Exception)
            {
            }
        }

        internal static XML_TIPO_TUBI GetInstance()
        {
            if (TipoTubi == null)
                TipoTubi = new XML_TIPO_TUBI();
            return TipoTubi;
        }

        private static XML_TIPO_TUBI TipoTubi = null;
    }

    [DataContract]
    class XML_TIPO_TUBO
    {
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal string OP_TUB_SUR { get; set; }
        [DataMember]
        internal int IDGEOMETRY { get; set; }

        /// <summary>
        /// Gives objects created in code an empty OP_TUB_SUR. Deserialized rows skip this
        /// constructor, so a missing OP_TUB_SUR element leaves the property null.
        /// </summary>
        internal XML_TIPO_TUBO()
        {
            ID = 0;
            IDGEOMETRY = 0;
            OP_TUB_SUR = "";
        }
    }
}
