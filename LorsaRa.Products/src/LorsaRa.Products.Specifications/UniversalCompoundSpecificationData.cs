using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// The data of a unit whose components are joined freely: each
    /// <see cref="ConnectionData"/> joins a port of one component to a port of another, or holds a
    /// component that is not joined (a singleton).
    /// </summary>
    public class UniversalCompoundSpecificationData : CompoundSpecificationData
    {
        #region Definitions

        public static readonly IProperty ProductConnectionsDataProperty = PropertyHelper.PropertyOf<UniversalCompoundSpecificationData>(nameof(ProductConnectionsData), false, false, new ResourceValue<string>("UniversalCompoundSpecificationData_ProductConnectionsData"));

        #endregion

        #region Fields

        private NotifyChangeList<ConnectionData> _productConnectionsData;

        #endregion

        #region Constructors

        public UniversalCompoundSpecificationData()
        {
            _productConnectionsData = new NotifyChangeList<ConnectionData>();
            RegisterSubChange(true, _productConnectionsData, nameof(ProductConnectionsData));
        }

        #endregion

        #region Properties

        /// <summary>The joins of the components.</summary>
        public NotifyChangeList<ConnectionData> ProductConnectionsData => _productConnectionsData;

        /// <summary>The components of all joins, each once, in the order they first appear.</summary>
        public override IEnumerable<Product> ProductContent =>
            _productConnectionsData.SelectMany(cd => cd.Products).Where(p => p != null).Distinct();

        public override IEnumerable<IProperty> AvailableProperties => base.AvailableProperties.Concat(new[] { ProductConnectionsDataProperty });

        #endregion

        #region Methods

        /// <summary>The joins that hold <paramref name="product"/>.</summary>
        public IEnumerable<ConnectionData> ProductConnectionData(Product product) =>
            _productConnectionsData.Where(cd => cd.Products.Contains(product));

        /// <summary>The joins that use <paramref name="port"/>.</summary>
        public IEnumerable<ConnectionData> ProductConnectionData(IConnectionPort port) =>
            _productConnectionsData.Where(cd => cd.ConnectionPorts.Contains(port));

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddArray(_productConnectionsData.ToArray(), nameof(ProductConnectionsData), false, SerializationType.Reference);
        }

        protected override object DoClone(object context)
        {
            var clone = (UniversalCompoundSpecificationData)base.DoClone(context);
            clone._productConnectionsData = new NotifyChangeList<ConnectionData>();
            foreach (var connectionData in _productConnectionsData)
            {
                clone._productConnectionsData.Add(connectionData.CloneWithContext(context));
            }
            clone.RegisterSubChange(true, clone._productConnectionsData, nameof(ProductConnectionsData));
            return clone;
        }

        #endregion

        #region Class Activator

        public new class Activator : CompoundSpecificationData.Activator
        {
            public override object CreateObject(IDeserializationData data) => new UniversalCompoundSpecificationData();

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var target = (UniversalCompoundSpecificationData)item;
                if (data.GetPropertyValue(nameof(ProductConnectionsData), null) is System.Collections.IEnumerable items)
                {
                    foreach (var connectionData in items.OfType<ConnectionData>())
                    {
                        target._productConnectionsData.Add(connectionData);
                    }
                }
            }
        }

        #endregion

        #region Class ConnectionData

        /// <summary>
        /// Joins the port <see cref="InputProductPort"/> of <see cref="InputProduct"/> (where the
        /// flow leaves it) to the port <see cref="OutputProductPort"/> of <see cref="OutputProduct"/>;
        /// a singleton holds one product that is not joined.
        /// </summary>
        public class ConnectionData : ISerializable
        {
            #region Fields

            private Product _inputProduct;
            private Product _outputProduct;
            private IConnectionPort _inputProductPort;
            private IConnectionPort _outputProductPort;
            private Guid _inputProductPortId;
            private Guid _outputProductPortId;

            #endregion

            #region Constructors

            /// <summary>A singleton: <paramref name="product"/>, not joined.</summary>
            public ConnectionData(Product product)
            {
                _inputProduct = product;
            }

            public ConnectionData(Product inputProduct, IConnectionPort inputProductPort, Product outputProduct, IConnectionPort outputProductPort)
            {
                _inputProduct = inputProduct;
                _outputProduct = outputProduct;
                _inputProductPort = inputProductPort;
                _outputProductPort = outputProductPort;
                _inputProductPortId = inputProductPort?.Id ?? Guid.Empty;
                _outputProductPortId = outputProductPort?.Id ?? Guid.Empty;
            }

            public ConnectionData(Product inputProduct, Guid inputProductPortId, Product outputProduct, Guid outputProductPortId)
            {
                _inputProduct = inputProduct;
                _outputProduct = outputProduct;
                _inputProductPortId = inputProductPortId;
                _outputProductPortId = outputProductPortId;
            }


            #endregion

            #region Properties

            /// <summary>True when the data holds one product that is not joined.</summary>
            public bool IsSingleton => _outputProduct == null;

            /// <summary>The product the flow leaves (the only product of a singleton).</summary>
            public Product InputProduct { get => _inputProduct; set { _inputProduct = value; _inputProductPort = null; } }

            /// <summary>The product the flow enters; null for a singleton.</summary>
            public Product OutputProduct { get => _outputProduct; set { _outputProduct = value; _outputProductPort = null; } }

            /// <summary>The port of <see cref="InputProduct"/>, found among its ports by identifier.</summary>
            public IConnectionPort InputProductPort => _inputProductPort = FindPort(_inputProduct, _inputProductPort, _inputProductPortId);

            /// <summary>The port of <see cref="OutputProduct"/>, found among its ports by identifier.</summary>
            public IConnectionPort OutputProductPort => _outputProductPort = FindPort(_outputProduct, _outputProductPort, _outputProductPortId);

            /// <summary>The identifier of <see cref="InputProductPort"/>.</summary>
            public Guid InputProductPortId { get => _inputProductPort?.Id ?? _inputProductPortId; set { _inputProductPortId = value; _inputProductPort = null; } }

            /// <summary>The identifier of <see cref="OutputProductPort"/>.</summary>
            public Guid OutputProductPortId { get => _outputProductPort?.Id ?? _outputProductPortId; set { _outputProductPortId = value; _outputProductPort = null; } }

            /// <summary>The products of the join.</summary>
            public IEnumerable<Product> Products
            {
                get
                {
                    if (_inputProduct != null)
                    {
                        yield return _inputProduct;
                    }
                    if (_outputProduct != null)
                    {
                        yield return _outputProduct;
                    }
                }
            }

            /// <summary>The ports of the join.</summary>
            public IEnumerable<IConnectionPort> ConnectionPorts
            {
                get
                {
                    if (InputProductPort != null)
                    {
                        yield return InputProductPort;
                    }
                    if (OutputProductPort != null)
                    {
                        yield return OutputProductPort;
                    }
                }
            }

            /// <summary>The flow tag the connection of the join gets; none by default.</summary>
            public virtual string FlowConnectionTag => null;

            #endregion

            #region Methods

            private static IConnectionPort FindPort(Product product, IConnectionPort port, Guid id)
            {
                if (product == null)
                {
                    return null;
                }
                var ports = product.Ports();
                if (port != null && ports.Contains(port))
                {
                    return port;
                }
                return ports.FirstOrDefault(p => p.Id == id) ?? port;
            }

            /// <summary>The other product of the join than <paramref name="product"/>.</summary>
            public Product OtherProduct(Product product) =>
                ReferenceEquals(product, _inputProduct) ? _outputProduct : ReferenceEquals(product, _outputProduct) ? _inputProduct : null;

            /// <summary>The other port of the join than <paramref name="port"/>.</summary>
            public IConnectionPort OtherPort(IConnectionPort port) =>
                ReferenceEquals(port, InputProductPort) ? OutputProductPort : ReferenceEquals(port, OutputProductPort) ? InputProductPort : null;

            /// <summary>Makes the join a singleton of <paramref name="product"/>.</summary>
            public void SetAsSingleton(Product product)
            {
                _inputProduct = product;
                _outputProduct = null;
                _inputProductPort = null;
                _outputProductPort = null;
                _inputProductPortId = Guid.Empty;
                _outputProductPortId = Guid.Empty;
            }

            /// <summary>
            /// A copy whose products are copies made within <paramref name="context"/>; its ports
            /// are those of the copies with the same identifiers.
            /// </summary>
            public ConnectionData CloneWithContext(object context)
            {
                var clone = (ConnectionData)MemberwiseClone();
                clone._inputProduct = _inputProduct?.CloneWithContext(context);
                clone._outputProduct = _outputProduct?.CloneWithContext(context);
                clone._inputProductPort = null;
                clone._outputProductPort = null;
                clone._inputProductPortId = InputProductPortId;
                clone._outputProductPortId = OutputProductPortId;
                return clone;
            }

            public virtual void Serialize(ISerializationData data)
            {
                data.AddReferenceType(_inputProduct, nameof(InputProduct));
                data.AddReferenceType(_outputProduct, nameof(OutputProduct));
                data.AddValueType(InputProductPortId, nameof(InputProductPortId));
                data.AddValueType(OutputProductPortId, nameof(OutputProductPortId));
            }

            public override string ToString() => IsSingleton ? $"{_inputProduct}" : $"{_inputProduct} → {_outputProduct}";

            #endregion

            #region Class Activator

            public class Activator : IObjectActivator
            {
                public virtual bool CanFillProperties => false;

                public virtual object CreateObject(IDeserializationData data)
                {
                    var input = data.GetPropertyValue(nameof(InputProduct), null) as Product;
                    var output = data.GetPropertyValue(nameof(OutputProduct), null) as Product;
                    if (output == null)
                    {
                        return new ConnectionData(input);
                    }
                    return new ConnectionData(input, data.GetPropertyValue<Guid>(nameof(InputProductPortId), Guid.Empty), output,
                                              data.GetPropertyValue<Guid>(nameof(OutputProductPortId), Guid.Empty));
                }

                public virtual void FillProperties(IDeserializationData data, object item)
                {
                }
            }

            #endregion
        }

        #endregion
    }
}
