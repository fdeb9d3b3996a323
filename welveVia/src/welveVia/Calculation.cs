/*
 * Builds a calculation object whose constructor calls a series of GetInstance accessors in a fixed
 * order, then uses Json.NET to deserialize a Variables object from a string table entry. Both
 * fields start as new instances when the object is created.
 */
using Newtonsoft.Json;
using CoilDesign;

namespace welveVia
{
    public partial class Calculation
    {
        private VariableList coilStore = new VariableList();
        private UnitConfiguration valueCache = new UnitConfiguration();

        public Calculation()
        {
            // Each GetInstance call is made only for its effect, and the returned instance is
            // discarded.
            XML_T_ALETTE.GetInstance();
            XML_T_DISTRIBUZIONI.GetInstance();
            XML_T_FINSSPACE.GetInstance();
            XML_T_FREON_REFRIG.GetInstance();
            XML_T_GEOMETRIES.GetInstance();
            XML_T_LAV_TUBI.GetInstance();
            XML_T_MANDRINATURE.GetInstance();
            XML_T_OPTIONS.GetInstance();
            ParameterCache.GetInstance();
            XML_T_PLANTS.GetInstance();
            XML_T_PRESSE.GetInstance();
            XML_T_SUDD_CIRCUITI.GetInstance();
            XML_TIPO_TUBI.GetInstance();
            XML_T_TUBI_COLLETT.GetInstance();
            XML_T_TUBI_SCAMBIO.GetInstance();
            XML_T_UM.GetInstance();
            Geometries.GetInstance();
            XML_T_HDRS_SELECT.GetInstance();
            XML_T_FLUID_TYPES.GetInstance();
            XML_T_NOZZLES.GetInstance();
            XML_T_FANS.GetInstance();

            // The JSON text is fetched from the string table by a numeric key and turned into a
            // Variables object held in a local.
            Variables var = JsonConvert.DeserializeObject<Variables>(StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(20252));
        }
    }
}
