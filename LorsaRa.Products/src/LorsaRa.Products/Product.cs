using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products.Specifications;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products
{
    /// <summary>
    /// A catalogue or project item: a type, a number, dynamic properties (ports, dimensions, power
    /// ...) and a specification that sets the ports, appearances and dimensions of the product.
    /// A product may sit in a container (a unit) and hold content (its components).
    /// </summary>
    public class Product : ItemWithNameDescription, IDeserializable
    {
        #region Definitions

        public static readonly IProperty SpecificationProperty;

        public static readonly IProperty TypeProperty;

        public static readonly IProperty NumberProperty;

        public static readonly IProperty ContainerProperty;

        public static readonly IProperty ContentProperty;

        public static readonly IProperty AppearancesProperty;

        /// <summary>
        /// Set to true on a product whose clones refer to the source's specification (without
        /// owning it) instead of a copy of it.
        /// </summary>
        public static readonly DynamicProperty DoNotCloneSpecificationProperty = DynamicProperty.Register<bool>("DoNotCloneSpecification", typeof(Product), false);

        static Product()
        {
            SpecificationProperty = PropertyHelper.PropertyOf<Product>(nameof(Specification), true, false, new ResourceValue<string>("Product_Specification"));
            TypeProperty = PropertyHelper.PropertyOf<Product>(nameof(Type), true, false, new ResourceValue<string>("Product_Type"));
            NumberProperty = PropertyHelper.PropertyOf<Product>(nameof(Number), true, false, new ResourceValue<string>("Product_Number"));
            ContainerProperty = PropertyHelper.PropertyOf<Product>(nameof(Container), false, false, new ResourceValue<string>("Product_Container"));
            ContentProperty = PropertyHelper.PropertyOf<Product>(nameof(Content), false, false, new ResourceValue<string>("Product_Content"));
            AppearancesProperty = PropertyHelper.PropertyOf<Product>(nameof(Appearances), false, false, new ResourceValue<string>("Product_Appearances"));
        }

        #endregion

        #region Fields

        private ISpecification _specification;
        private IMultiCulture<string> _type;
        private string _number;
        private Product _container;
        private ContentList _content;
        private AppearanceList<IAppearance> _appearances;

        #endregion

        #region Constructors

        public Product()
        {
            _content = new ContentList();
            _appearances = new AppearanceList<IAppearance>();
            RegisterSubChange(true, _content, nameof(Content));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The specification; setting one makes it set itself to this product (ports,
        /// appearances, dimensions) and detaches the previous one.
        /// </summary>
        public ISpecification Specification
        {
            get => _specification;
            set
            {
                if (ReferenceEquals(value, _specification))
                {
                    return;
                }
                var old = _specification;
                SetValue(nameof(Specification), true, value, ref _specification, true);
                if (old != null && ReferenceEquals(old.Owner, this))
                {
                    old.Set(null);
                }
                value?.Set(this);
            }
        }

        /// <summary>The type of the product (e.g. "MSK 100").</summary>
        public IMultiCulture<string> Type
        {
            get => _type;
            set => SetValue(nameof(Type), !Equals(_type, value), value, ref _type);
        }

        /// <summary>Catalogue number.</summary>
        public string Number
        {
            get => _number;
            set => SetValue(nameof(Number), _number != value, value, ref _number, false);
        }

        /// <summary>The product (unit) whose content this product is, or null.</summary>
        public Product Container
        {
            get => _container;
            set => SetValue(nameof(Container), !ReferenceEquals(_container, value), value, ref _container, false);
        }

        /// <summary>The components of the product with their quantities.</summary>
        public ContentList Content => _content;

        /// <summary>The appearances (3D model, schema symbol, images) of the product.</summary>
        public AppearanceList<IAppearance> Appearances => _appearances;

        public override IEnumerable<IProperty> AvailableProperties =>
            base.AvailableProperties.Concat(new[] { TypeProperty, NumberProperty, SpecificationProperty });

        #endregion

        #region Methods

        /// <summary>The catalogue groups the product belongs to; null when none are set.</summary>
        public IEnumerable<Group> Groups => DP.GetValue(Helper.GroupsProperty, false) as IEnumerable<Group>;

        /// <summary>The value of <paramref name="property"/>; null (or an exception with <paramref name="throwIfNotSet"/>) when the product holds none.</summary>
        public object GetValue(DynamicProperty property, bool throwIfNotSet) => DP.GetValue(property, throwIfNotSet);

        /// <summary>The value of <paramref name="property"/>, typed as the stored value; null when the product holds none.</summary>
        public dynamic GetDynamicPropertyValue(DynamicProperty property) => DP.GetValue(property, false);

        /// <summary>
        /// True when the specification is a <typeparamref name="T"/> (the type of
        /// <paramref name="typeSample"/>, e.g. <c>default(T)</c>) and a
        /// <typeparamref name="TSpecification"/>; <paramref name="specification"/> is then the
        /// specification, else null.
        /// </summary>
        public bool TypeIs<T, TSpecification>(T typeSample, out TSpecification specification)
            where TSpecification : class
        {
            specification = Specification is T ? Specification as TSpecification : null;
            return specification != null;
        }

        /// <summary>Removes the value of <paramref name="property"/> and reports the change.</summary>
        public bool ClearValue(DynamicProperty property) => DP.ClearValue(property);

        /// <summary>Removes the value of <paramref name="property"/> without reporting the change.</summary>
        public bool ClearValueFast(DynamicProperty property) => DP.ClearValueFast(property);

        /// <summary>True when the product holds a value of <paramref name="property"/>.</summary>
        public bool Contains(DynamicProperty property) => DP.Contains(property);

        /// <summary>The value of <paramref name="property"/>, typed as the stored value.</summary>
        public dynamic Value(DynamicProperty property) => DP.GetValue(property);

        /// <summary>The operating state of the product in the context: its specification's, where regulators keep it.</summary>
        public double State(string context = null) => LorsaRa.Physics.Flows.Helper.State(Specification, context);

        /// <summary>Sets the operating state of the product's specification in the context.</summary>
        public void SetState(string context, double state) => LorsaRa.Physics.Flows.Helper.SetState(Specification, context, state);

        /// <summary>
        /// A copy of the product made within <paramref name="context"/> (a
        /// <see cref="CloningContext"/>): a product reached twice in one context is copied once.
        /// </summary>
        public Product CloneWithContext(object context) => (Product)DoClone(context);

        /// <summary>A copy of the product (see <see cref="CloneWithContext"/>).</summary>
        public new Product Clone() => CloneWithContext(null);

        /// <summary>A copy of the product without its specification (and so without content, ports and appearances).</summary>
        public Product CloneWithoutSpecification()
        {
            var clone = (Product)base.DoClone(null);
            clone.InitializeClone(this, null, false);
            return clone;
        }

        protected override object DoClone(object context)
        {
            context ??= new CloningContext();
            if (context is CloningContext cloningContext && cloningContext.CloneOf(this) is Product existing)
            {
                return existing;
            }
            var clone = (Product)base.DoClone(context);
            (context as CloningContext)?.Register(this, clone);
            clone.InitializeClone(this, context, true);
            return clone;
        }

        private void InitializeClone(Product source, object context, bool withSpecification)
        {
            _specification = null;
            _container = null;
            _appearances = new AppearanceList<IAppearance>();
            _content = new ContentList();
            RegisterSubChange(true, _content, nameof(Content));
            // The ports and appearances belong to the source; the clone's specification makes its own.
            DP.ClearValueFast(Helper.PortsProperty);
            if (!withSpecification)
            {
                // The content comes from the specification the copy gets later.
                return;
            }
            var specification = source._specification;
            bool shared = specification != null && this.Value<bool>(DoNotCloneSpecificationProperty);
            // A specification that makes the owner's content makes the copy's from its own copy.
            if (shared || !(specification is Specifications.Specification { GeneratesOwnerContent: true }))
            {
                foreach (var item in source._content)
                {
                    _content.Add(new ItemQuantity<Product, double>(item.Item?.CloneWithContext(context), item.Quantity));
                }
            }
            if (specification == null)
            {
                return;
            }
            if (shared)
            {
                // The specification stays the source's: the copy refers to it without owning it.
                SetSpecificationFast(specification);
            }
            else
            {
                Specification = (ISpecification)LorsaRa.Common.Helper.CloneWithContext(specification, context);
            }
        }

        /// <summary>
        /// Sets the specification without making it set itself to this product: used while
        /// reading, where <see cref="OnActivated"/> sets it once the document is complete.
        /// </summary>
        protected void SetSpecificationFast(ISpecification specification)
        {
            RegisterSubChange(false, _specification, nameof(Specification));
            _specification = specification;
            RegisterSubChange(true, _specification, nameof(Specification));
        }

        public virtual void OnActivated(IReader reader)
        {
            _specification?.Set(this);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(_type, nameof(Type));
            data.Add(_number, nameof(Number));
            data.AddReferenceType(_specification, nameof(Specification));
            if (_content.Count > 0)
            {
                data.AddArray(_content.Select(i => i.Item).ToArray(), "ContentItems", true, SerializationType.Reference);
                data.AddArray(_content.Select(i => i.Quantity).ToArray(), "ContentQuantities", true);
            }
        }

        public override string ToString() => Type?.Current ?? base.ToString();

        /// <summary>
        /// Orders products by their type (the catalogue model), then by number; 0 for the same
        /// model, as AlvoNor.Core compares a candidate regulator with the one it replaces.
        /// </summary>
        public int CompareTo(Product other)
        {
            if (other == null)
            {
                return 1;
            }
            int c = string.CompareOrdinal(Type?.Value, other.Type?.Value);
            return c != 0 ? c : string.CompareOrdinal(Number, other.Number);
        }

        #endregion

        #region Class ContentList

        /// <summary>The components of a product with their quantities.</summary>
        public class ContentList : NotifyChangeList<IItemQuantity<Product, double>>
        {
            /// <summary>Adds one piece of <paramref name="product"/>; nothing reads <paramref name="flag"/>, it is taken as callers pass it.</summary>
            public void Add(Product product, bool flag) => Add(new ItemQuantity<Product, double>(product, 1));
        }

        #endregion

        #region Class Activator

        public new class Activator : ItemWithNameDescription.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Product();

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var product = (Product)item;
                product.Type = data.GetPropertyValue<IMultiCulture<string>>(nameof(Type), null);
                product.Number = data.GetPropertyValue<string>(nameof(Number), null);
                product.SetSpecificationFast(data.GetPropertyValue(nameof(Specification), null) as ISpecification);
                var items = data.GetPropertyValue(nameof(ContentItems), null) as System.Collections.IEnumerable;
                var quantities = (data.GetPropertyValue("ContentQuantities", null) as System.Collections.IEnumerable)?.Cast<object>().ToArray();
                if (items != null)
                {
                    int i = 0;
                    foreach (var content in items.OfType<Product>())
                    {
                        double quantity = quantities != null && i < quantities.Length ? Convert.ToDouble(quantities[i]) : 1.0;
                        product._content.Add(new ItemQuantity<Product, double>(content, quantity));
                        i++;
                    }
                }
            }

            private const string ContentItems = "ContentItems";
        }

        #endregion
    }
}
