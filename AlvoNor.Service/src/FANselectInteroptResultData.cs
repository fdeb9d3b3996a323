/*
 * Holds the numeric values and the ERP_CLASS string read back from a selection call; every member
 * is a plain settable property, with ZA_SFP_CLASS the only integer.
 */
namespace AlvoNor.Service
{
    public class FANselectInteroptResultData
    {
        public double ZA_ETAF_SYS { get; set; }

        public double ZA_I { get; set; }

        public double ZA_PF { get; set; }

        public double ZA_PSYS { get; set; }

        public double ZA_SFP { get; set; }

        public double ZA_N { get; set; }

        public double ZA_UN { get; set; }

        public int ZA_SFP_CLASS { get; set; }

        public double ERP_N_STAT { get; set; }

        public string ERP_CLASS { get; set; }
    }
}
