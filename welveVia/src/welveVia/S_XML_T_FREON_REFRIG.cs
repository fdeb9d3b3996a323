/*
 * Loads a list of XML_T_FREON records once from an XML string resource and answers lookups on it
 * by DESCR. GetInstance builds the single shared XML_T_FREON_REFRIG on its first call, and the
 * private constructor deserializes the resource with DataContractSerializer into Freon_RefrigList.
 * FindFreon and GetCoeffCt each scan that list for the first record whose DESCR equals the given
 * name. Failures while loading or searching are swallowed, so callers get null or 0 instead of an
 * exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;

namespace welveVia
 { 
	[DataContract]
    internal class XML_T_FREON_REFRIG
    { 
		/// <summary>
		/// Set by the first GetInstance call and then shared by every caller, together with its
		/// list.
		/// </summary>
		private static XML_T_FREON_REFRIG _instance;
        private XML_T_FREON_REFRIG()
		{
			try
			{
				// The resource's root element must match the data contract of List<XML_T_FREON>,
				// an array of XML_T_FREON elements. Any other root makes ReadObject throw, which
				// leaves Freon_RefrigList null.
				DataContractSerializer fre = new DataContractSerializer(typeof(List<XML_T_FREON>));
				MemoryStream fret = new MemoryStream(Encoding.UTF8.GetBytes(CoilDesign.PropertyResources.T_FREON));
				// The reader uses default quotas, so a resource that exceeds them throws and ends
				// up in the same empty catch as any other load error.
				XmlDictionaryReader frereader = XmlDictionaryReader.CreateTextReader(fret, new XmlDictionaryReaderQuotas());
                Freon_RefrigList = (List<XML_T_FREON>)fre.ReadObject(frereader);
				fret.Close();
			}
			catch {}
         }

        private List<XML_T_FREON> __freonreflist;

        [DataMember]
        internal List<XML_T_FREON> Freon_RefrigList
        {
            get { return __freonreflist; }
            set { __freonreflist = value; }
        }

        internal static XML_T_FREON_REFRIG GetInstance()
        {
            if (_instance == null)
            {
                // Construction runs only once, even when loading failed. In that case the kept
                // instance has a null list, and every later lookup returns null or 0.
                _instance = new XML_T_FREON_REFRIG();
            }
            return _instance;
        }
        /// <summary>
        /// Finds a record by DESCR using string ==, an ordinal, case-sensitive match. A null name
        /// matches a record whose DESCR is null. If names repeat, the first record in list order is
        /// returned because the loop exits on its first item.
        /// </summary>
        internal XML_T_FREON FindFreon(string NameFREON)
        {
            try
            {
                // If Freon_RefrigList is null, the query throws. The catch below absorbs that, so
                // the method returns null.
                var eventRecords = from eve_obj in Freon_RefrigList 
                                   where eve_obj.DESCR == NameFREON
                                   select new { fre = eve_obj };
                foreach (var eve_rec in eventRecords)
                {
                    {
                        return eve_rec.fre;
                    }
                }
            }
            catch {}
            return null;
        }
        /// <summary>
        /// Runs the same lookup as FindFreon but returns COEFF_CT. A result of 0 can mean no match,
        /// a failed load or a record whose COEFF_CT is really 0, and callers cannot tell these
        /// apart.
        /// </summary>
        internal double GetCoeffCt(string NameFREON)
        {
            try
            {
                var eventRecords = from eve_obj in Freon_RefrigList 
                                   where eve_obj.DESCR == NameFREON 
                                   select new { fre = eve_obj };
                foreach (var eve_rec in eventRecords)
                {
                    {
                        return eve_rec.fre.COEFF_CT;
                    }
                }
            }
            catch {}
            return 0;
        }
    }

    /// <summary>
    /// Holds one record of the list. DataContractSerializer fills each DataMember property from an
    /// element of the same name. Members without an Order are expected in ordinal name order, and
    /// an element that is missing, or that the serializer does not read, leaves its property at 0
    /// or null.
    /// </summary>
    [DataContract]
    internal class XML_T_FREON
    {
        /// <summary>
        /// These are backing fields. The attributes sit on the properties below, so the serializer
        /// reads and writes values through the properties.
        /// </summary>
        private int _ID;
        private double _RM;
        private string _DESCR;
        private double _PS_EV;
        private double _PS_CD;
        private double _PS_HP;
        private double _DPR_OK;
        private double _DPR_OK_EV;
        private int _IMIX;
        private double _COEFF_CT;
        private double _G_CD;
        private double _G_EV;
        private double _DPR_MIN;
        private double _KCR_CD_HG;
        private double _KCR_CD_CD;
        private double _KCR_EV_SH;
        private double _KCR_EV_EV;
        private double _KPR_CD_HG;
        private double _KPR_CD_CD;
        private double _KPR_EV_SH;
        private double _KPR_EV_EV;
        private double _DPS_HG;
        private double _DPS_SG;
        private double _RDP_C;
        private double _VMAX_HG;
        private double _VMAX_LQ;
        private double _VMAX_SG;
        private int _PED_GROUP;
        private double _DPR_NOZZLE;
        private string _SOURCE;
        [DataMember]
        internal int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        [DataMember]
        internal double RM
        {
            get { return _RM; }
            set { _RM = value; }
        }
        /// <summary>
        /// This is the lookup key that FindFreon and GetCoeffCt compare exactly against the
        /// requested name.
        /// </summary>
        [DataMember]
        internal string DESCR
        {
            get { return _DESCR; }
            set { _DESCR = value; }
        }
        [DataMember]
        internal double PS_EV
        {
            get { return _PS_EV; }
            set { _PS_EV = value; }
        }
        [DataMember]
        internal double PS_CD
        {
            get { return _PS_CD; }
            set { _PS_CD = value; }
        }
        [DataMember]
        internal double PS_HP
        {
            get { return _PS_HP; }
            set { _PS_HP = value; }
        }
        [DataMember]
        internal double DPR_OK
        {
            get { return _DPR_OK; }
            set { _DPR_OK = value; }
        }
        [DataMember]
        internal double DPR_OK_EV
        {
            get { return _DPR_OK_EV; }
            set { _DPR_OK_EV = value; }
        }
        [DataMember]
        internal int IMIX
        {
            get { return _IMIX; }
            set { _IMIX = value; }
        }
        /// <summary>
        /// GetCoeffCt returns this value from the first record whose DESCR matches.
        /// </summary>
        [DataMember]
        internal double COEFF_CT
        {
            get { return _COEFF_CT; }
            set { _COEFF_CT = value; }
        }
        [DataMember]
        internal double G_CD
        {
            get { return _G_CD; }
            set { _G_CD = value; }
        }
        [DataMember]
        internal double G_EV
        {
            get { return _G_EV; }
            set { _G_EV = value; }
        }
        [DataMember]
        internal double DPR_MIN
        {
            get { return _DPR_MIN; }
            set { _DPR_MIN = value; }
        }
        [DataMember]
        internal double KCR_CD_HG
        {
            get { return _KCR_CD_HG; }
            set { _KCR_CD_HG = value; }
        }
        [DataMember]
        internal double KCR_CD_CD
        {
            get { return _KCR_CD_CD; }
            set { _KCR_CD_CD = value; }
        }
        [DataMember]
        internal double KCR_EV_SH
        {
            get { return _KCR_EV_SH; }
            set { _KCR_EV_SH = value; }
        }
        [DataMember]
        internal double KCR_EV_EV
        {
            get { return _KCR_EV_EV; }
            set { _KCR_EV_EV = value; }
        }
        [DataMember]
        internal double KPR_CD_HG
        {
            get { return _KPR_CD_HG; }
            set { _KPR_CD_HG = value; }
        }
        [DataMember]
        internal double KPR_CD_CD
        {
            get { return _KPR_CD_CD; }
            set { _KPR_CD_CD = value; }
        }
        [DataMember]
        internal double KPR_EV_SH
        {
            get { return _KPR_EV_SH; }
            set { _KPR_EV_SH = value; }
        }
        [DataMember]
        internal double KPR_EV_EV
        {
            get { return _KPR_EV_EV; }
            set { _KPR_EV_EV = value; }
        }
        [DataMember]
        internal double DPS_HG
        {
            get { return _DPS_HG; }
            set { _DPS_HG = value; }
        }
        [DataMember]
        internal double DPS_SG
        {
            get { return _DPS_SG; }
            set { _DPS_SG = value; }
        }
        [DataMember]
        internal double RDP_C
        {
            get { return _RDP_C; }
            set { _RDP_C = value; }
        }
        [DataMember]
        internal double VMAX_HG
        {
            get { return _VMAX_HG; }
            set { _VMAX_HG = value; }
        }
        [DataMember]
        internal double VMAX_LQ
        {
            get { return _VMAX_LQ; }
            set { _VMAX_LQ = value; }
        }
        [DataMember]
        internal double VMAX_SG
        {
            get { return _VMAX_SG; }
            set { _VMAX_SG = value; }
        }
        /// <summary>
        /// Like ID and IMIX, this is an int member, so its element must hold an integer.
        /// Non-integer text makes ReadObject throw, and the whole list stays null.
        /// </summary>
        [DataMember]
        internal int PED_GROUP
        {
            get { return _PED_GROUP; }
            set { _PED_GROUP = value; }
        }
        [DataMember]
        internal double DPR_NOZZLE
        {
            get { return _DPR_NOZZLE; }
            set { _DPR_NOZZLE = value; }
        }
        /// <summary>
        /// Like DESCR, this is a string member, so it stays null rather than empty when its element
        /// is absent.
        /// </summary>
        [DataMember]
        internal string SOURCE
        {
            get { return _SOURCE; }
            set { _SOURCE = value; }
        }
    }
 }
