/*
 * Describes the EHR280 unit's own data: its fixed size, its port shapes, an inlet and an exhaust
 * filter kept in two component lists, and a controller product added to the unit's content. The
 * static constructor registers the four settings properties and their editor metadata before any
 * instance exists. Setting InletFilter replaces the inlet filter and puts a value derived from it
 * into the exhaust list, then raises one change notice. The UseRemoteControler flag picks the
 * controller kind. The controller is built lazily and dropped when the flag changes or the data is
 * cloned. The flag is written by Serialize and read back by the nested Activator.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using AlvoNor.Products.G3.EHR280.Filter;
using AlvoNor.Products.G3.EHR280.RemoteControler;
using AlvoNor.Products.G3.EHR280.WiredControler;
using System.Collections.Generic;
using System.Linq;
using Specification = AlvoNor.Products.G3.EHR280.Specification;

namespace AlvoNor.Products.G3.EHR280
{
    public class Data : ResidentialUnitSpecificationData
    {
        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        public static readonly IProperty ExhaustFilterProperty;
        public static readonly IProperty UseRemoteControlerProperty;

        /// <summary>
        /// Chooses between the remote and the wired controller in Controler, and is persisted under
        /// the key "UseRemoteControler".
        /// </summary>
        private bool _useRemoteControler;
        /// <summary>
        /// Cached controller product. While it is null, the next read of Controler builds a new
        /// one, which is what happens after a UseRemoteControler change and in a fresh clone.
        /// </summary>
        private Product _controler;

        /// <summary>
        /// Each property gets the settings group and a display name. The exhaust filter is only
        /// marked read-only, since its value follows the inlet filter. UseRemoteControler gets a
        /// read-only value on an editable property.
        /// </summary>
        static Data()
        {
            var heaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater");
            Metadata.Group[heaterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[heaterProperty.Metadata] = Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[heaterProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[heaterProperty.Metadata] = false;
            Metadata.IsReadOnly[heaterProperty.Metadata] = false;
            HeaterProperty = heaterProperty;

            var inletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter");
            Metadata.Group[inletFilterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[inletFilterProperty.Metadata] = Properties.Resources.InletFilter;
            Metadata.IsReadOnlyValueAccess[inletFilterProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[inletFilterProperty.Metadata] = false;
            Metadata.IsReadOnly[inletFilterProperty.Metadata] = false;
            InletFilterProperty = inletFilterProperty;

            var exhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter");
            Metadata.Group[exhaustFilterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[exhaustFilterProperty.Metadata] = Properties.Resources.ExhaustFilter;
            Metadata.IsReadOnly[exhaustFilterProperty.Metadata] = true;
            ExhaustFilterProperty = exhaustFilterProperty;

            var useRemoteControlerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("UseRemoteControler");
            Metadata.Group[useRemoteControlerProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[useRemoteControlerProperty.Metadata] = Properties.Resources.G3_EHR_RemoteControler_Name;
            Metadata.IsReadOnlyValueAccess[useRemoteControlerProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[useRemoteControlerProperty.Metadata] = true;
            Metadata.IsReadOnly[useRemoteControlerProperty.Metadata] = false;
            UseRemoteControlerProperty = useRemoteControlerProperty;
        }

        /// <summary>
        /// Filter inlet
        /// </summary>
        public Product InletFilter
        {
            // The inlet filter is the first filter component in the list selected by true. The
            // setters insert at index 0, so the newest filter is the one found here.
            get { return FindComponents<Filter.Specification>(true).FirstOrDefault(); }
            set
            {
                Product oldValue = InletFilter;
                if (value != oldValue)
                {
                    // Both list edits happen inside the SuppressSpecificationSet scope, and the
                    // change notice is raised only after the scope ends. The exhaust list receives
                    // value.CloneOrDefault(), so the exhaust filter follows the inlet choice.
                    using (Specification.SuppressSpecificationSet())
                    {
                        SetInletFilter(value, oldValue);
                        SetExhaustFilter(value.CloneOrDefault(), ExhaustFilter);
                    }

                    OnPropertyChanged("InletFilter", value, oldValue);
                }
            }
        }

        /// <summary>
        /// Exhaust filter
        /// </summary>
        public Product ExhaustFilter
        {
            // There is no setter, so the exhaust filter changes only through the InletFilter
            // setter; it is read from the component list selected by false.
            get { return FindComponents<Filter.Specification>(false).FirstOrDefault(); }
        }

        public new Specification Specification
        {
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }

        public bool UseRemoteControler
        {
            get { return _useRemoteControler; }
            // The changed flag is computed here from the old field value before SetValue stores
            // the new one.
            set { SetValue(nameof(UseRemoteControler), !Equals(_useRemoteControler, value), value, ref _useRemoteControler); }
        }

        
        public override IEnumerable<Product> ProductContent
        {
            // Appends the controller product after the base content, so reading this list may
            // create the controller.
            get { return base.ProductContent.Concat(Controler); }
        }

        public override double Width => 0.472; // m
        public override double Height => 0.848; // m
        public override double Depth => 0.73; // m

        public override void UpdatePortRegions()
        {
            // One Ellipse(0.15) instance is assigned to all four air ports, so they share a single
            // region object.
            var ellipse = new Ellipse(0.15);
            AirExhaustInputPortData.Region = ellipse;
            AirExhaustOutputPortData.Region = ellipse;
            AirInletInputPortData.Region = ellipse;
            AirInletOutputPortData.Region = ellipse;
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // This key must match the one read in Activator.FillProperties.
            data.AddValueType(_useRemoteControler, "UseRemoteControler");
        }

        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            // Returns false for every property name, so property changes never lead to a
            // port-region update through this check.
            return false;
        }

        protected override object DoClone(object context)
        {
            var data = base.DoClone(context) as Data;
            // Clears the cached controller on the clone, so the clone builds its own product on
            // first access.
            data._controler = null;
            return data;
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            // Dropping the cache here makes the next Controler read build the remote or wired
            // controller that matches the new flag.
            if (propertyName == nameof(UseRemoteControler))
            {
                _controler = null;
            }
        }

        private Product Controler
        {
            get
            {
                // Example: with UseRemoteControler false, the first read creates a wired
                // controller typed and priced under "SA 0-3V". Later reads return that same
                // product until the cache is cleared.
                if (_controler == null)
                {
                    _controler = new Product();
                    if (UseRemoteControler)
                    {
                        _controler.Specification = new RemoteControler.Specification();
                        _controler.Name = new ResourceValue<string>(nameof(Properties.Resources.G3_EHR_RemoteControler_Name));
                    }
                    else
                    {
                        _controler.Specification = new WiredControler.Specification();
                        _controler.Type = "SA 0-3V".Invariant();
                        Helper.SetPriceListKey(_controler, "SA 0-3V");
                        _controler.Name = new ResourceValue<string>("G3_EHR_WiredControler_Name");
                    }
                }
                return _controler;
            }
        }

        private void SetInletFilter(Product newValue, Product oldValue)
        {
            // Removes the old inlet filter if present, then inserts the new one at index 0. A null
            // new value just leaves the old one removed.
            IList<Product> components = EnsureEditableComponents(true);
            if (oldValue != null)
            {
                components.Remove(oldValue);
            }

            if (newValue != null)
            {
                components.Insert(0, newValue);
            }
        }

        private void SetExhaustFilter(Product newValue, Product oldValue)
        {
            // Same steps as SetInletFilter, applied to the component list selected by false.
            IList<Product> components = EnsureEditableComponents(false);
            if (oldValue != null)
            {
                components.Remove(oldValue);
            }

            if (newValue != null)
            {
                components.Insert(0, newValue);
            }
        }

        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first, then the flag is read, defaulting to false
                // when the key is absent.
                base.FillProperties(data, item);

                (item as Data)._useRemoteControler = data.GetPropertyValue("UseRemoteControler", false);
            }
        }
    }
}
