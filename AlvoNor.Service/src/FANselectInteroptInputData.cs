/*
 * Carries the command, article number, language, credentials, the psf and qv numbers and product
 * filters for a selection request as plain settable properties.
 */
namespace AlvoNor.Service
{
    public class FANselectInteroptInputData
    {
        public string cmd { get; set; }
        public string article_no { get; set; }
        public string language { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public double psf { get; set; }
        public double qv { get; set; }
        public string product_range { get; set; }
        public string spec_products { get; set; }
    }
}
