/*
 * Holds a project item's date, memo, supplier and customer as change-notifying properties. Their
 * property descriptors are built once in the static constructor, with display names taken from
 * resource keys. Serialize writes these values under their property names, and the nested
 * Activator reads them back under the same names.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Data.Project
{
    /// <summary>
    /// Base of the projects: a named document with a date, a memo, a supplier and a customer.
    /// </summary>
    public class Project : ItemWithNameDescription
    {
        #region Definitions

        public static readonly IProperty DateProperty;

        public static readonly IProperty MemoProperty;

        public static readonly IProperty SupplierProperty;

        public static readonly IProperty CustomerProperty;

        /// <summary>
        /// Each descriptor is built from nameof, so renaming a property keeps the descriptor, the
        /// resource key and the serialized name in step.
        /// </summary>
        static Project()
        {
            DateProperty = Create(nameof(Date));
            MemoProperty = Create(nameof(Memo));
            SupplierProperty = Create(nameof(Supplier));
            CustomerProperty = Create(nameof(Customer));
        }

        private static IProperty Create(string name)
        {
            IProperty property = new ReflectionProperty(typeof(Project), name);
            // The resource key is the prefix plus the property name, e.g. "Project_Date" for Date.
            Metadata.Name[property.Metadata] = new ResourceValue<string>("Project_" + name);
            return property;
        }

        #endregion

        #region Fields

        private DateTime _date;
        private IMultiCulture<string> _memo;
        private IContact _supplier;
        private IContact _customer;

        #endregion

        #region Properties

        public DateTime Date
        {
            get => _date;
            // Date is compared by value, Memo by Equals, and Supplier and Customer by reference;
            // the second argument of SetValue is that change test.
            set => SetValue(nameof(Date), _date != value, value, ref _date, false);
        }

        public IMultiCulture<string> Memo
        {
            get => _memo;
            set => SetValue(nameof(Memo), !Equals(_memo, value), value, ref _memo);
        }

        public IContact Supplier
        {
            get => _supplier;
            // Assigning an equal but distinct contact instance counts as a change and is notified.
            set => SetValue(nameof(Supplier), !ReferenceEquals(_supplier, value), value, ref _supplier);
        }

        public IContact Customer
        {
            get => _customer;
            set => SetValue(nameof(Customer), !ReferenceEquals(_customer, value), value, ref _customer);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // Name and Description are listed here directly rather than taken from the base
                // list, and this order is the one exposed.
                return new[] { NameProperty, DescriptionProperty, MemoProperty, DateProperty, SupplierProperty, CustomerProperty };
            }
        }

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            // The keys written here must match those read in Activator.FillProperties.
            base.Serialize(data);
            data.AddValueType(Date, nameof(Date));
            data.AddReferenceType(Memo, nameof(Memo));
            data.AddReferenceType(Supplier, nameof(Supplier));
            data.AddReferenceType(Customer, nameof(Customer));
        }

        #endregion

        #region Class Activator

        public new class Activator : ItemWithNameDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // Returns an empty project; FillProperties sets its values afterwards.
                return new Project();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                Project project = (Project)item;
                // A missing entry yields default(DateTime) for Date and null for the references.
                project.Date = data.GetPropertyValue(nameof(Date), default(DateTime));
                project.Memo = data.GetPropertyValue<IMultiCulture<string>>(nameof(Memo), null);
                project.Supplier = data.GetPropertyValue<IContact>(nameof(Supplier), null);
                project.Customer = data.GetPropertyValue<IContact>(nameof(Customer), null);
            }
        }

        #endregion
    }
}
