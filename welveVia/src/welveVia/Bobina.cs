/*
 * Loads plant and geometry tables from XML text in PropertyResources through
 * DataContractSerializer, each into a single lazily created holder. XML_T_PLANTS looks plants up
 * by ID, and the XML_T_PLANT constructor uses those lookups to copy K_OVH_MA from the stored plant
 * with the same ID. If parsing throws, the holder is still created but its list stays null.
 */
using CoilDesign;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace welveVia
{
    [DataContract]
    class XML_T_PLANTS
    {
        /// <summary>
        /// Set on the first GetInstance call and returned on every later call.
        /// </summary>
        static XML_T_PLANTS _instance;
        List<XML_T_PLANT> _plantList = null;

        private XML_T_PLANTS()
        {
            try
            {
                // The resource string is encoded as UTF-8 and read with default reader quotas.
                DataContractSerializer dcs = new DataContractSerializer(typeof(List<XML_T_PLANT>));
                MemoryStream f = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_PLANTS));
                XmlDictionaryReader dataReader = XmlDictionaryReader.CreateTextReader(f, new XmlDictionaryReaderQuotas());
                this.PlantList = (List<XML_T_PLANT>)dcs.ReadObject(dataReader);
                f.Close();
            }
            catch
            {
                // Any parse error leaves PlantList null, and GetInstance still caches this
                // instance, so no later call retries the load.
                return;
            }
        }

        internal static XML_T_PLANTS GetInstance()
        {
            if (_instance == null)
                _instance = new XML_T_PLANTS();
            return _instance;
        }

        internal List<XML_T_PLANT> PlantList
        {
            get { return _plantList; }
            set { _plantList = value; }
        }

        internal string GetPlantCode(int IdP)
        {
            // Returns the code of the first plant whose ID matches; with no match the loop never
            // runs and "" is returned.
            foreach (var p in this.PlantList.Where(c => c.ID == IdP).Select(c => new { c.PlantCode }))
            {
                return p.PlantCode;
            }
            return "";
        }

        internal XML_T_PLANT FindPlant(int IdP)
        {
            // Same search as GetPlantCode, but it returns the whole stored plant, or null when no
            // ID matches.
            foreach (var p in this.PlantList.Where(c => c.ID == IdP).Select(c => new { Payload = c }))
            {
                return p.Payload;
            }
            return null;
        }
    }

    [DataContract]
    class XML_T_PLANT
    {
        int _ID = 0;
        string _plantCode = "";
        bool _default = false;
        int _K_OVH_MA = 0;

        internal XML_T_PLANT(int IDP, string plantC)
        {

            // Only positive IDs are looked up, which also triggers the one-time table load. For
            // example, IDP 0, or an ID absent from the table, gives K_OVH_MA 0, and Default always
            // stays false.
            if (IDP > 0)
            {
                XML_T_PLANT p = XML_T_PLANTS.GetInstance().FindPlant(IDP);
                if (p != null)
                    SetInfo(IDP, plantC, "", p.K_OVH_MA);
                else
                    SetInfo(IDP, plantC, "", 0);
            }
            else
                SetInfo(IDP, plantC, "", 0);

        }

        [DataMember]
        internal int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [DataMember]
        internal string PlantCode
        {
            get { return _plantCode; }
            set { _plantCode = value; }
        }

        [DataMember]
        internal bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        [DataMember]
        internal int K_OVH_MA
        {
            get { return _K_OVH_MA; }
            set { _K_OVH_MA = value; }
        }

        /// <summary>
        /// A non-empty sapPlant replaces plant as PlantCode. The constructor always passes "", so
        /// PlantCode ends up as plant.
        /// </summary>
        void SetInfo(int id, string plant, string sapPlant, int MA_OVH_K)
        {
            this.ID = id;
            this.PlantCode = plant;
            this.K_OVH_MA = MA_OVH_K;

            if (sapPlant != "")
                this.PlantCode = sapPlant;
            else
                this.PlantCode = plant;
        }
    }

    [DataContract]
    class XML_T_GEOMETRIES
    {
        static XML_T_GEOMETRIES _instance;
        List<XML_GEOMETRY> _geoList = null;

        /// <summary>
        /// Same load pattern as XML_T_PLANTS, using the T_GEOMETRIES resource and a list of
        /// XML_GEOMETRY.
        /// </summary>
        private XML_T_GEOMETRIES()
        {
            try
            {
                DataContractSerializer dcs = new DataContractSerializer(typeof(List<XML_GEOMETRY>));
                MemoryStream f = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_GEOMETRIES));
                XmlDictionaryReader dataReader = XmlDictionaryReader.CreateTextReader(f, new XmlDictionaryReaderQuotas());
                this.GeometriesList = (List<XML_GEOMETRY>)dcs.ReadObject(dataReader);
                f.Close();
            }
            catch
            {
                // On failure GeometriesList stays null, and this instance is still the one cached.
                return;
            }
        }

        internal static XML_T_GEOMETRIES GetInstance()
        {
            if (_instance == null)
                _instance = new XML_T_GEOMETRIES();
            return _instance;
        }

        internal List<XML_GEOMETRY> GeometriesList
        {
            get { return _geoList; }
            set { _geoList = value; }
        }
    }
}
