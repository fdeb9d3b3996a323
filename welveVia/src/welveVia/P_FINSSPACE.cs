/*
 * Parses a list of records once from the embedded XML string PropertyResources.T_FINSSPACE with
 * DataContractSerializer and keeps it in a lazily created shared instance. Each lookup joins the
 * records with the unit table from XML_T_UM on IDUM equals ID. It keeps only records whose IDPLANT
 * equals the plant id from ParameterCache, then filters by unit name, and by value or id where the
 * lookup takes one. XML_T_FINSPACE is the record shape the serializer fills.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Text;
using System.Linq;

using CoilDesign;

namespace welveVia
{
    [DataContract]
    internal class XML_T_FINSSPACE
    {
        /// <summary>
        /// Set by the first GetInstance call and reused after that, so the resource string is
        /// parsed at most once per successful construction.
        /// </summary>
        private static XML_T_FINSSPACE _istanza;

        private List<XML_T_FINSPACE> _FinsSpaceList;

        private XML_T_FINSSPACE()
        {
            
            // Any failure here is swallowed and FinsSpaceList stays null. The lookups then throw
            // inside their own try blocks, so they return an empty list or null instead of
            // failing.
            try{
                // Ottieni un oggetto DataContractSerialier di tipo List<XML_T_FINSPACE>
                DataContractSerializer ser = new DataContractSerializer(typeof(List<XML_T_FINSPACE>));

                // Prepara la stringa che verrà deserializzata
                MemoryStream s = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_FINSSPACE));

                // Prepara l'oggetto XmlDictionaryReader per gestire la stringa serializzata
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(s, new XmlDictionaryReaderQuotas());

                
                // Leggi e deserializza la lista
                FinsSpaceList = (List<XML_T_FINSPACE>)ser.ReadObject(reader);


                // ReadObject has already built the whole list by this point, so the stream is no
                // longer needed.
                s.Close();
            }
            catch
            {
            }
        }

        [DataMemberAttribute()]
        internal List<XML_T_FINSPACE> FinsSpaceList
        {
            get { return _FinsSpaceList; }
            set { _FinsSpaceList = value; }
        }


        internal static XML_T_FINSSPACE GetInstance()
        {
            // Only the first call constructs the instance and parses the XML; every later call
            // returns the same object.
            if (_istanza == null)
            {
                _istanza = new XML_T_FINSSPACE();
            }
            return _istanza;
        }


        /// <summary>
        /// Collects every record for the current plant whose joined unit name equals um, in list
        /// order. Returns an empty ArrayList when nothing matches or any error occurs.
        /// </summary>
        internal ArrayList FindEntriesByUnit(string um)
        {
            ArrayList listFinsUMPlant = new ArrayList();
            try
            {
                XML_T_UM tabellaUM = XML_T_UM.GetInstance();
                foreach (var x in
                    from fins in FinsSpaceList
                    join uM in tabellaUM.UnitsMList on fins.IDUM equals uM.ID
                    where fins.IDPLANT == ParameterCache.GetInstance().IDPLANT
                        && uM.UM == um
                    select fins)
                {
                    listFinsUMPlant.Add(x);
                }
            }
            catch { }
            return listFinsUMPlant;
        }

        /// <summary>
        /// Returns the first record for the current plant and unit whose VALORE_REALE equals val by
        /// exact double comparison. For example, 2.1 matches only if the stored value parses to the
        /// identical double. Returns null when nothing matches or on error.
        /// </summary>
        internal XML_T_FINSPACE FindByUnitAndValue(double val, string um)
        {
            try
            {
                XML_T_UM tabellaUM = XML_T_UM.GetInstance();
                foreach (var x in
                    from fins in FinsSpaceList
                    join uM in tabellaUM.UnitsMList on fins.IDUM equals uM.ID
                    where fins.IDPLANT == ParameterCache.GetInstance().IDPLANT
                        && uM.UM == um
                        && fins.VALORE_REALE == val
                    select fins)
                {
                    return x;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same join and plant filter as the other lookups, but matches on ID. Returns the first
        /// hit, or null when nothing matches or on error.
        /// </summary>
        internal XML_T_FINSPACE FindByUnitAndId(int id, string um)
        {
            try
            {
                XML_T_UM tabellaUM = XML_T_UM.GetInstance();
                foreach (var x in
                    from fins in FinsSpaceList
                    join uM in tabellaUM.UnitsMList on fins.IDUM equals uM.ID
                    where fins.IDPLANT == ParameterCache.GetInstance().IDPLANT
                        && uM.UM == um
                        && fins.ID == id
                    select fins)
                {
                    return x;
                }
            }
            catch { }
            return null;
        }
    }

    /// <summary>
    /// Each property carries DataMember, so the serializer fills it from the XML element of the
    /// same name.
    /// </summary>
    [DataContract]
    internal class XML_T_FINSPACE
    {
        private int _ID;
        private int _IDUM;
        /// <summary>
        /// Val holds the text form, while the lookups compare only VALORE_REALE.
        /// </summary>
        private string _Val;
        private double _VALORE_REALE;
        private int _IDPLANT;

        public XML_T_FINSPACE()
        {
        }

        [DataMemberAttribute()]
        internal int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [DataMemberAttribute()]
        internal int IDUM
        {
            get { return _IDUM; }
            set { _IDUM = value; }
        }

        [DataMemberAttribute()]
        internal string Val
        {
            get { return _Val; }
            set { _Val = value; }
        }

        [DataMemberAttribute()]
        internal double VALORE_REALE
        {
            get { return _VALORE_REALE; }
            set { _VALORE_REALE = value; }
        }

        [DataMemberAttribute()]
        internal int IDPLANT
        {
            get { return _IDPLANT; }
            set { _IDPLANT = value; }
        }

    }
}
