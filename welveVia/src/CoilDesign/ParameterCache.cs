/*
 * Holds the unit label constants and a single lazily created instance that loads plant parameter
 * records from the embedded T_PARAMETERS XML text with DataContractSerializer. The first call to
 * GetInstance builds the instance with empty paths, so the constructor swaps both paths for new
 * temp-file paths, passes each to MessageLog.AppendLine and sets the plant id to 5. It then loads
 * the records. GetParameterValue filters the loaded list by that plant id and a code and returns
 * the first match's value, or -1. The static instance and its ParametersList are the state these
 * calls share.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Xml;
using welveVia;

namespace CoilDesign
{
    internal partial class ParameterCache
    {
        // constants for all the code dll
        internal const string UnitMm = "mm";
        internal const string UnitFt = "ft";
        internal const string UnitM = "m";
        internal const string UnitInch = "inc";
        internal const string UnitCelsius = "°C";
        internal const string UnitFahrenheit = "°F";
        internal const string UnitKg = "kg";
        internal const string UnitLiter = "l";
        internal const string UnitGramPerKg = "gr/kg"; //gram of water per kg of air
        internal const string UnitKgPerKg = "kg/kg";//kg of water per kg of air
        internal const string UnitGrPerGr = "gr/gr";
        internal const string UnitOzPerLb = "oz/lb"; //once(water) per lb of air
        internal const string UnitKgVapourPerKg = "kgv/kg"; //kg of water vapour per kg of air
        internal const string UnitKw = "kW";
        internal const string UnitKcalPerHour = "kcal/h";
        internal const string UnitBtuPerHour = "BTU/h";
        internal const string UnitM3PerHour = "m3/h";
        internal const string UnitM3PerMin = "m3/min";
        internal const string UnitM3PerSec = "m3/sec";
        internal const string UnitCfm = "cfm";
        internal const string UnitFt3PerHour = "ft3/h";
        internal const string UnitFt3PerSec = "ft3/s";
        internal const string UnitLiterPerHour = "l/h";
        internal const string UnitLiterPerSec = "l/s";
        internal const string UnitGpm = "GPM";
        internal const string UnitFt3PerMin = "ft3/m";
        internal const string UnitKgPerSec = "kg/s";
        internal const string UnitKgPerHour = "kg/h";
        internal const string UnitKgPerMin = "kg/min";
        internal const string UnitLbPerSec = "lb/s";
        internal const string UnitLbPerMin = "lb/min";
        internal const string UnitLbPerHour = "lb/h";
        internal const string UnitMPerSec = "m/s";
        internal const string UnitFtPerSec = "ft/s";
        internal const string UnitPa = "Pa";
        internal const string UnitMbar = "mbar";
        internal const string UnitBar = "bar";
        internal const string UnitPsi = "PSI";
        internal const string UnitMmH2O = "mm H2O";
        internal const string UnitInchH2O = "inch H2O";
        internal const string UnitKpa = "kPa";
        internal const string UnitMH2O = "m H2O";
        internal const string UnitFtH2O = "ft H2O";
        internal const string UnitFoulingSI = "m2 °K / W";
        internal const string UnitFoulingImperial = "ft2 °F hr / BTU";
        internal const string UnitKgPerM3 = "kg/m3";
        internal const string UnitLbmPerFt3 = "lbm/ft3";
        internal const double MinLimit = -999999;
        internal const double MaxLimit = 999999;

        /// <summary>
        /// Stays null until the first GetInstance call, which creates the one instance and keeps it
        /// for all later calls.
        /// </summary>
        private static ParameterCache instance = null;

        /// <summary>
        /// Set to an empty list first and then replaced by the deserialized list, so a failed load
        /// still leaves an empty list for lookups.
        /// </summary>
        internal System.Collections.Generic.List<XML_T_PARAMETER> ParametersList { get => parametersList; set => parametersList = value; }
        System.Collections.Generic.List<XML_T_PARAMETER> parametersList;

        /// <summary>
        /// Private, so callers get the object only through GetInstance. If the first block throws,
        /// the exception is logged and the constructor returns before the XML load, and
        /// ParametersList keeps whatever it held by then.
        /// </summary>
        private ParameterCache(string dataFilePath, string configFilePath)
        {
            this.ConfigFilePath = configFilePath;
            this.DataFilePath = dataFilePath;

            try
            {
                MessageLog cFile = new MessageLog();

                // first setup the dll paths ( need to be here before usage )
                if (this.ConfigFilePath == "")
                {
                    // Each TempFilePath call makes a new GUID name, so the config and data paths
                    // always differ.
                    this.ConfigFilePath = TempFilePath();
                    cFile.AppendLine(PropertyResources.config, this.ConfigFilePath);
                }


                if (this.DataFilePath == "")
                {
                    //temporary name in temp folder
                    this.DataFilePath = TempFilePath();
                    int res = cFile.AppendLine(PropertyResources.Data, this.DataFilePath);
                }
              
                // Fixed plant id that GetParameterValue compares with each record's IDPLANT.
                this.IDPLANT = 5;
                ParametersList = new System.Collections.Generic.List<XML_T_PARAMETER>();
                           
            }
            catch (Exception Ex)
            {
                MessageLog.LogException(Ex, this.LogFilePath);
                return;
            }

            try
            {//load the xml string
                // The resource text is turned into UTF-8 bytes so the dictionary text reader can
                // parse it, with default reader quotas. The result replaces the empty list only if
                // ReadObject succeeds.
                var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(System.Collections.Generic.List<XML_T_PARAMETER>));
                var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(PropertyResources.T_PARAMETERS));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
               
                ParametersList = (System.Collections.Generic.List<XML_T_PARAMETER>)serializer.ReadObject(reader);

                stream.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Computed on each read as a file in the folder of the executing assembly, so logging does
        /// not depend on ConfigFilePath or DataFilePath.
        /// </summary>
        internal string LogFilePath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + System.IO.Path.DirectorySeparatorChar + "cFLDLL.log";
            }
        }

        internal string ConfigFilePath
        {
            get { return configFilePath; }
            set { configFilePath = value; }
        }string configFilePath = "";

        internal string ExtraData
        {
            get { return extraData; }
            set { extraData = value; }
        }string extraData = "";

        internal string ConfigJson
        {
            get { return configJson; }
            set { configJson = value; }
        }string configJson = "";

        internal string DataFilePath
        {
            get { return dataFilePath; }
            set { dataFilePath = value; }
        }string dataFilePath = "";

        internal string AssemblyFolder
        {
            get { return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location); }
        }

        internal int IDPLANT
        {
            get { return idPlant; }
            set { idPlant = value; }

        }int idPlant = 0;

        /// <summary>
        /// Passes empty paths, so the first call always takes the temp-path branches in the
        /// constructor.
        /// </summary>
        internal static ParameterCache GetInstance()
        {
            if (instance == null) { instance = new ParameterCache("", ""); }
            return ParameterCache.instance;
        }

        /// Returns the full path of a temporary file in the system temp folder
        public static string TempFilePath(string prefix = "", string suffix = "")
        {
            // For example, prefix "a" and suffix ".tmp" give the temp folder joined with "a", then
            // a new GUID, then ".tmp".
            string systempath = System.IO.Path.GetTempPath();
            string fill = prefix + System.Guid.NewGuid().ToString() + suffix;

            // Combines two strings into a path.
            return System.IO.Path.Combine(systempath, fill);
        }

        internal double GetParameterValue(string code)
        {
            try
            {

                // Reads the plant id through GetInstance rather than from this object. CODE is
                // compared with ==, which is an exact, case-sensitive ordinal match.
                var q = ParametersList.Where(p => p.IDPLANT == GetInstance().IDPLANT && p.CODE == code).Select(t => t);

                // Returns on the first match in list order, so later records with the same plant
                // and code are never read.
                foreach (var re in q)
                {
                    return re.VALUE;
                }

            }
            catch
            {
            }
            // Also reached when the query throws, for example when ParametersList is null and
            // Where rejects it.
            return -1;
        }
    }
}
