/*
 * Defines the contact records: abstract bases, StringContact subtypes that each hold one text,
 * Person, and Company, which links one of each of those records. Each type builds its IProperty
 * descriptors in a static constructor and attaches a resource key as the display name. Serialize
 * writes the base values and then each own value under a name. The nested Activator rebuilds an
 * object in two steps: CreateObject makes an empty instance and FillProperties reads the same
 * names back, so every name must match in both places.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// A contact record: a company, a person or one contact value.
    /// </summary>
    public interface IContact
    {
    }

    /// <summary>
    /// Base of the contact records.
    /// </summary>
    public abstract class Contact : ItemWithNameDescription, IContact
    {
    }

    /// <summary>
    /// A contact given by one text, such as an e-mail address.
    /// </summary>
    public abstract class StringContact : Contact
    {
        #region Definitions

        /// <summary>
        /// Descriptor of Value, built once in the static constructor and shared by every subtype.
        /// </summary>
        public static readonly IProperty ValueProperty;

        static StringContact()
        {
            // The property is found by name through reflection; nameof keeps the name in step with
            // a rename.
            ValueProperty = new ReflectionProperty(typeof(StringContact), nameof(Value));
            // The display name is the resource key StringContact_Value, the same for every
            // subtype.
            Metadata.Name[ValueProperty.Metadata] = new ResourceValue<string>("StringContact_Value");
        }

        #endregion

        private string _value;

        public string Value
        {
            get => _value;
            // The change test is ordinal string equality, so assigning an equal string counts as
            // no change.
            set => SetValue(nameof(Value), _value != value, value, ref _value, false);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            // Only Value is listed; unlike in Company, the base class's properties are not
            // included.
            get { yield return ValueProperty; }
        }

        public override void Serialize(ISerializationData data)
        {
            // Base values are written first, then Value as a child named Value, the name
            // FillProperties reads back.
            base.Serialize(data);
            data.Add(Value, nameof(Value));
        }

        public override string ToString()
        {
            // A null Value gives an empty string rather than null.
            return Value ?? string.Empty;
        }

        /// <summary>
        /// Builds a string contact of type <typeparamref name="T"/> back.
        /// </summary>
        public class Activator<T> : ItemWithNameDescription.Activator
            where T : StringContact, new()
        {
            /// <summary>
            /// One activator class serves every subtype: T fixes which subtype is created, and the
            /// new() constraint lets it be made without arguments before FillProperties sets its
            /// values.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new T();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // The base fills the inherited values first; Value is read by the name Serialize
                // used and is null when absent.
                base.FillProperties(data, item);
                ((StringContact)item).Value = data.GetPropertyValue<string>(nameof(Value), null);
            }
        }
    }

    /// <summary>A postal address.</summary>
    public class Address : StringContact
    {
    }

    /// <summary>An e-mail address.</summary>
    public class Email : StringContact
    {
    }

    /// <summary>A phone number.</summary>
    public class PhoneNumber : StringContact
    {
    }

    /// <summary>The address of a web site.</summary>
    public class WebSite : StringContact
    {
    }

    /// <summary>The registration number of a company.</summary>
    public class CompanyRegistrationNumber : StringContact
    {
    }

    /// <summary>The VAT registration number of a company.</summary>
    public class VATRegistrationNumber : StringContact
    {
    }

    /// <summary>
    /// A person.
    /// </summary>
    public class Person : Contact
    {
        #region Definitions

        public static readonly IProperty GivenNameProperty;

        /// <summary>
        /// Same pattern as StringContact: one reflection descriptor with the resource key
        /// Person_GivenName.
        /// </summary>
        static Person()
        {
            GivenNameProperty = new ReflectionProperty(typeof(Person), nameof(GivenName));
            Metadata.Name[GivenNameProperty.Metadata] = new ResourceValue<string>("Person_GivenName");
        }

        #endregion

        private string _givenName;

        public string GivenName
        {
            get => _givenName;
            // Ordinal string comparison decides whether the assignment counts as a change.
            set => SetValue(nameof(GivenName), _givenName != value, value, ref _givenName, false);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            get { yield return GivenNameProperty; }
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(GivenName, nameof(GivenName));
        }

        public override string ToString()
        {
            // A null GivenName gives an empty string rather than null.
            return GivenName ?? string.Empty;
        }

        /// <summary>
        /// Declared new so that Person.Activator names this class and not the inherited one.
        /// </summary>
        public new class Activator : ItemWithNameDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Person();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                ((Person)item).GivenName = data.GetPropertyValue<string>(nameof(GivenName), null);
            }
        }
    }

    /// <summary>
    /// A company with its address, contact person and contact values.
    /// </summary>
    public class Company : Contact
    {
        #region Definitions

        /// <summary>
        /// Descriptors for the linked records, all built by Create in the static constructor.
        /// </summary>
        public static readonly IProperty AddressProperty;

        public static readonly IProperty ContactPersonProperty;

        public static readonly IProperty EmailProperty;

        public static readonly IProperty PhoneNumberProperty;

        public static readonly IProperty WebSiteProperty;

        public static readonly IProperty CompanyRegistrationNumberProperty;

        public static readonly IProperty VATRegistrationNumberProperty;

        static Company()
        {
            AddressProperty = Create(nameof(Address));
            ContactPersonProperty = Create(nameof(ContactPerson));
            EmailProperty = Create(nameof(Email));
            PhoneNumberProperty = Create(nameof(PhoneNumber));
            WebSiteProperty = Create(nameof(WebSite));
            CompanyRegistrationNumberProperty = Create(nameof(CompanyRegistrationNumber));
            VATRegistrationNumberProperty = Create(nameof(VATRegistrationNumber));
        }

        /// <summary>
        /// Builds a descriptor with the resource key "Company_" plus the name; for example,
        /// Create("Email") gives the key Company_Email.
        /// </summary>
        private static IProperty Create(string name)
        {
            IProperty property = new ReflectionProperty(typeof(Company), name);
            Metadata.Name[property.Metadata] = new ResourceValue<string>("Company_" + name);
            return property;
        }

        #endregion

        #region Fields

        private Address _address;
        private Person _contactPerson;
        private Email _email;
        private PhoneNumber _phoneNumber;
        private WebSite _webSite;
        private CompanyRegistrationNumber _companyRegistrationNumber;
        private VATRegistrationNumber _vatRegistrationNumber;

        #endregion

        #region Properties

        public Address Address
        {
            get => _address;
            // The change test is by reference, so a different instance with the same text counts
            // as a change, while assigning the same instance again does not.
            set => SetValue(nameof(Address), !ReferenceEquals(_address, value), value, ref _address);
        }

        public Person ContactPerson
        {
            get => _contactPerson;
            set => SetValue(nameof(ContactPerson), !ReferenceEquals(_contactPerson, value), value, ref _contactPerson);
        }

        public Email Email
        {
            get => _email;
            set => SetValue(nameof(Email), !ReferenceEquals(_email, value), value, ref _email);
        }

        public PhoneNumber PhoneNumber
        {
            get => _phoneNumber;
            set => SetValue(nameof(PhoneNumber), !ReferenceEquals(_phoneNumber, value), value, ref _phoneNumber);
        }

        public WebSite WebSite
        {
            get => _webSite;
            set => SetValue(nameof(WebSite), !ReferenceEquals(_webSite, value), value, ref _webSite);
        }

        public CompanyRegistrationNumber CompanyRegistrationNumber
        {
            get => _companyRegistrationNumber;
            set => SetValue(nameof(CompanyRegistrationNumber), !ReferenceEquals(_companyRegistrationNumber, value), value, ref _companyRegistrationNumber);
        }

        public VATRegistrationNumber VATRegistrationNumber
        {
            get => _vatRegistrationNumber;
            set => SetValue(nameof(VATRegistrationNumber), !ReferenceEquals(_vatRegistrationNumber, value), value, ref _vatRegistrationNumber);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // A new array is built on each read; NameProperty is listed first.
                return new[]
                {
                    NameProperty, AddressProperty, ContactPersonProperty, EmailProperty, PhoneNumberProperty,
                    WebSiteProperty, CompanyRegistrationNumberProperty, VATRegistrationNumberProperty
                };
            }
        }

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Added without the Value flag, so within one Write a record shared by several
            // companies is written in full once and then as a reference to its id. A null record
            // is written as a null element.
            data.AddReferenceType(Address, nameof(Address));
            data.AddReferenceType(ContactPerson, nameof(ContactPerson));
            data.AddReferenceType(Email, nameof(Email));
            data.AddReferenceType(PhoneNumber, nameof(PhoneNumber));
            data.AddReferenceType(WebSite, nameof(WebSite));
            data.AddReferenceType(CompanyRegistrationNumber, nameof(CompanyRegistrationNumber));
            data.AddReferenceType(VATRegistrationNumber, nameof(VATRegistrationNumber));
        }

        #endregion

        #region Class Activator

        public new class Activator : ItemWithNameDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Company();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                Company company = (Company)item;
                // Each link is read by the name Serialize used and is null when absent; assigning
                // through the property runs its setter and change test.
                company.Address = data.GetPropertyValue<Address>(nameof(Address), null);
                company.ContactPerson = data.GetPropertyValue<Person>(nameof(ContactPerson), null);
                company.Email = data.GetPropertyValue<Email>(nameof(Email), null);
                company.PhoneNumber = data.GetPropertyValue<PhoneNumber>(nameof(PhoneNumber), null);
                company.WebSite = data.GetPropertyValue<WebSite>(nameof(WebSite), null);
                company.CompanyRegistrationNumber = data.GetPropertyValue<CompanyRegistrationNumber>(nameof(CompanyRegistrationNumber), null);
                company.VATRegistrationNumber = data.GetPropertyValue<VATRegistrationNumber>(nameof(VATRegistrationNumber), null);
            }
        }

        #endregion
    }
}
