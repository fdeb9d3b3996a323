/*
 * Fills the activator table that a reader uses to build stored items back, one entry per item type
 * of this library, keyed by the type's full name. Setting through the indexer replaces any
 * activator already registered under the same name, so calling this again, or after other
 * registrations, does not throw.
 */
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// Registers what reads the items of this library back.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Adds the activators of the stored items of LorsaRa.Data, keyed by their type names.
        /// </summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> xmlParsers)
        {
            // The keys come from Type.ToString, which gives the namespace-qualified name, so
            // moving or renaming a type changes its key.
            activators[typeof(Group).ToString()] = new Group.Activator();
            activators[typeof(Data).ToString()] = new Data.Activator();
            activators[typeof(ImageAppearance).ToString()] = new ImageAppearance.Activator();
            activators[typeof(Person).ToString()] = new Person.Activator();
            activators[typeof(Company).ToString()] = new Company.Activator();
            // The contact types share the generic StringContact activator, closed over each
            // contact class.
            activators[typeof(Address).ToString()] = new StringContact.Activator<Address>();
            activators[typeof(Email).ToString()] = new StringContact.Activator<Email>();
            activators[typeof(PhoneNumber).ToString()] = new StringContact.Activator<PhoneNumber>();
            activators[typeof(WebSite).ToString()] = new StringContact.Activator<WebSite>();
            activators[typeof(CompanyRegistrationNumber).ToString()] = new StringContact.Activator<CompanyRegistrationNumber>();
            activators[typeof(VATRegistrationNumber).ToString()] = new StringContact.Activator<VATRegistrationNumber>();
            activators[typeof(Project.Project).ToString()] = new Project.Project.Activator();
        }
    }
}
