using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products
{
    /// <summary>
    /// The well-known dynamic properties of products (ports, dimensions, electrical values) with
    /// their accessors, the appearances of products, the joining of products in sequence and the
    /// XML registrations of this assembly.
    /// </summary>
    public static partial class Helper
    {
        #region Appearance tags

        /// <summary>Tag of the 3D model appearance of a product.</summary>
        public const string AppearanceTag3DModel = "AppearanceTag_3DModel";

        /// <summary>Tag of the schema symbol appearance of a product.</summary>
        public const string AppearanceTagSchemaSymbol = "AppearanceTag_SchemaSymbol";

        #endregion

        #region Properties

        /// <summary>The connection ports of a product, set by its specification.</summary>
        public static readonly DynamicProperty PortsProperty = Register<IList<IConnectionPort>>("Ports", null, false, "Product_Ports");

        /// <summary>Where a port sits on the 3D model (a <see cref="PortOrientation{T}"/> of <see cref="Vector3"/>).</summary>
        public static readonly DynamicProperty Appearance3DModelPortDataProperty = DynamicProperty.Register<PortOrientation<Vector3>>("Appearance3DModelPortData", typeof(IConnectionPort), null, true);

        /// <summary>Where a port sits on the schema symbol (a <see cref="PortOrientation{T}"/> of <see cref="Vector2"/>).</summary>
        public static readonly DynamicProperty AppearanceSchemaSymbolPortDataProperty = DynamicProperty.Register<PortOrientation<Vector2>>("AppearanceSchemaSymbolPortData", typeof(IConnectionPort), null, true);

        public static readonly DynamicProperty WidthProperty = Register("Width", 0.0, true, "Product_Width");
        public static readonly DynamicProperty HeightProperty = Register("Height", 0.0, true, "Product_Height");
        public static readonly DynamicProperty DepthProperty = Register("Depth", 0.0, true, "Product_Depth");
        public static readonly DynamicProperty WeightProperty = Register("Weight", 0.0, true, "Product_Weight");
        public static readonly DynamicProperty InputPowerProperty = Register("InputPower", 0.0, true, "Product_InputPower");
        public static readonly DynamicProperty ImmediateInputPowerProperty = Register("ImmediateInputPower", 0.0, false, "Product_ImmediateInputPower", typeof(DynamicProperties));
        public static readonly DynamicProperty RatedVoltageProperty = Register("RatedVoltage", 0.0, true, "Product_RatedVoltage");
        public static readonly DynamicProperty RatedCurrentProperty = Register("RatedCurrent", 0.0, true, "Product_RatedCurrent");
        public static readonly DynamicProperty VoltageFrequencyProperty = Register("VoltageFrequency", 50.0, true, "Product_VoltageFrequency");
        public static readonly DynamicProperty RevolutionsProperty = Register("Revolutions", 0.0, true, "Product_Revolutions");
        public static readonly DynamicProperty ImmediateRevolutionsProperty = Register("ImmediateRevolutions", 0.0, false, "Product_ImmediateRevolutions", typeof(DynamicProperties));
        public static readonly DynamicProperty TorqueProperty = Register("Torque", 0.0, true, "Product_Torque");
        public static readonly DynamicProperty PoleCountProperty = Register("PoleCount", 0, true, "Product_PoleCount");
        public static readonly DynamicProperty IPCodeProperty = Register<string>("IPCode", null, true, "Product_IPCode");
        public static readonly DynamicProperty ProducerProperty = Register<string>("Producer", null, true, "Product_Producer");
        public static readonly DynamicProperty MemoProperty = Register<IMultiCulture<string>>("Memo", null, true, "Product_Memo");
        public static readonly DynamicProperty GroupsProperty = Register<Group[]>("Groups", null, true, "Product_Groups");
        public static readonly DynamicProperty DataSheetsUrisProperty = Register<IMultiCulture<INamedUri>[]>("DataSheetsUris", null, true, "Product_DataSheetsUris");

        /// <summary>Registers a property of products; the per-context values the flow computation
        /// gives the owners (e.g. the immediate input power) are found under <see cref="DynamicProperties"/>.</summary>
        private static DynamicProperty Register<T>(string name, T defaultValue, bool isSerializable, string resourceKey, Type ownerType = null)
        {
            var property = DynamicProperty.Register<T>(name, ownerType ?? typeof(Product), defaultValue, isSerializable);
            Metadata.Name[property.Metadata] = new ResourceValue<string>(resourceKey);
            return property;
        }

        /// <summary>Runs the registration of the properties of this class.</summary>
        public static void InitProperties()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Helper).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Product).TypeHandle);
        }

        #endregion

        #region Properties of types

        /// <summary>The property <paramref name="name"/> of <typeparamref name="T"/> (see <see cref="LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf{T}(string, bool, bool, MetadataCollection)"/>).</summary>
        public static IProperty PropertyOf<T>(string name, bool canWrite = true, bool isDynamic = false, MetadataCollection metadata = null) =>
            LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<T>(name, canWrite, isDynamic, metadata);

        /// <summary>The property <paramref name="name"/> of <typeparamref name="T"/> with a display name.</summary>
        public static IProperty PropertyOf<T>(string name, bool canWrite, bool isDynamic, object displayName, MetadataCollection metadata = null) =>
            LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<T>(name, canWrite, isDynamic, displayName, metadata);

        #endregion

        #region Accessors

        public static double Width(this IHaveDynamicProperties owner) => owner.DP.Value<double>(WidthProperty);
        public static void SetWidth(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(WidthProperty, value);
        public static double Height(this IHaveDynamicProperties owner) => owner.DP.Value<double>(HeightProperty);
        public static void SetHeight(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(HeightProperty, value);
        public static double Depth(this IHaveDynamicProperties owner) => owner.DP.Value<double>(DepthProperty);
        public static void SetDepth(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(DepthProperty, value);
        public static double Weight(this IHaveDynamicProperties owner) => owner.DP.Value<double>(WeightProperty);
        public static void SetWeight(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(WeightProperty, value);
        public static double InputPower(this IHaveDynamicProperties owner) => owner.DP.Value<double>(InputPowerProperty);
        public static void SetInputPower(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(InputPowerProperty, value);
        public static double RatedVoltage(this IHaveDynamicProperties owner) => owner.DP.Value<double>(RatedVoltageProperty);
        public static void SetRatedVoltage(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(RatedVoltageProperty, value);
        public static double RatedCurrent(this IHaveDynamicProperties owner) => owner.DP.Value<double>(RatedCurrentProperty);
        public static void SetRatedCurrent(this IHaveDynamicProperties owner, double value) => owner.DP.SetValue(RatedCurrentProperty, value);
        public static double VoltageFrequency(this IHaveDynamicProperties owner) => owner.DP.Value<double>(VoltageFrequencyProperty);
        public static double Revolutions(this IHaveDynamicProperties owner) => owner.DP.Value<double>(RevolutionsProperty);
        public static double Torque(this IHaveDynamicProperties owner) => owner.DP.Value<double>(TorqueProperty);

        /// <summary>The input power in the context (the context-independent value for null).</summary>
        public static double ImmediateInputPower(this IHaveDynamicProperties owner, string context) => owner.DP.Value<double>(ImmediateInputPowerProperty.ForContext(context));
        public static void SetImmediateInputPower(this IHaveDynamicProperties owner, string context, double value) => owner.DP.SetValue(ImmediateInputPowerProperty.ForContext(context), value);

        /// <summary>The revolutions in the context (the context-independent value for null).</summary>
        public static double ImmediateRevolutions(this IHaveDynamicProperties owner, string context) => owner.DP.Value<double>(ImmediateRevolutionsProperty.ForContext(context));
        public static void SetImmediateRevolutions(this IHaveDynamicProperties owner, string context, double value) => owner.DP.SetValue(ImmediateRevolutionsProperty.ForContext(context), value);

        /// <summary>The addresses of the data sheets of the product; empty when it has none.</summary>
        public static IEnumerable<IMultiCulture<INamedUri>> DataSheetUris(this IHaveDynamicProperties owner) => owner.DP.Value<IMultiCulture<INamedUri>[]>(DataSheetsUrisProperty) ?? Enumerable.Empty<IMultiCulture<INamedUri>>();

        #endregion

        #region Ports

        /// <summary>The ports of the product; empty when its specification gave it none.</summary>
        public static IList<IConnectionPort> Ports(this Product product)
        {
            if (product == null)
            {
                return null;
            }
            return product.DP.Value<IList<IConnectionPort>>(PortsProperty) ?? Array.Empty<IConnectionPort>();
        }

        /// <summary>A new port of <paramref name="owner"/> for <paramref name="context"/> (its identifier and name).</summary>
        public static ConnectionPort CreatePort(object owner, LorsaRa.Common.Contexts.MultiCultureContext<Guid> context, int maxInputConnections = int.MaxValue, int maxOutputConnections = int.MaxValue)
        {
            return new ConnectionPort(owner, context.Id, context.Name, maxInputConnections, maxOutputConnections);
        }

        /// <summary>True when <paramref name="port"/> is the port made for <paramref name="context"/>.</summary>
        public static bool IsPortOf(IConnectionPort port, LorsaRa.Common.Contexts.IContext<Guid> context)
        {
            return port != null && context != null && port.Id == context.Id;
        }

        /// <summary>
        /// True when the flow enters <paramref name="product"/> at <paramref name="port"/>: a
        /// connection made inside the product (by its specification) starts at the port.
        /// </summary>
        public static bool IsInput(this Product product, IConnectionPort port)
        {
            if (product == null || port == null)
            {
                return false;
            }
            var specification = product.Specification;
            // The connections that start at the port.
            foreach (var connection in port.Connections.Where(c => ReferenceEquals(c.Input, port)))
            {
                if (IsInternal(product, specification, connection))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInternal(Product product, object specification, IConnection connection)
        {
            if (ReferenceEquals(connection.Owner, product) || (specification != null && ReferenceEquals(connection.Owner, specification)))
            {
                return true;
            }
            // Component ports of a unit are joined to the unit's ports by the unit's specification.
            var other = connection.Output.Owner as Product;
            return other != null && ReferenceEquals(other.Container, product) && ReferenceEquals(connection.Input.Owner, product);
        }

        /// <summary>The schema symbol position of the port, or null.</summary>
        public static PortOrientation<Vector2> AppearanceSchemaSymbolPortData(this IConnectionPort port) =>
            port?.DP.GetValue(AppearanceSchemaSymbolPortDataProperty, false) as PortOrientation<Vector2>;

        /// <summary>The 3D model position of the port, or null.</summary>
        public static PortOrientation<Vector3> Appearance3DModelPortData(this IConnectionPort port) =>
            port?.DP.GetValue(Appearance3DModelPortDataProperty, false) as PortOrientation<Vector3>;

        /// <summary>Sets up the ports of a flow (see <see cref="Specifications.Flows.Helper.SetupPorts"/>).</summary>
        public static void SetupPorts(SpecificationWithPorts specification, IConnectionPort input, IConnectionPort output, Specifications.ConnectionData data) =>
            Specifications.Flows.Helper.SetupPorts(specification, input, output, data);

        /// <summary>Sets up and connects the ports of a flow (see <see cref="Specifications.Flows.Helper.SetupAndConnectPorts"/>).</summary>
        public static Connection SetupAndConnectPorts(SpecificationWithPorts specification, IConnectionPort input, IConnectionPort output, Specifications.ConnectionData data, string flowConnectionTag = null) =>
            Specifications.Flows.Helper.SetupAndConnectPorts(specification, input, output, data, flowConnectionTag);

        /// <summary>Finds the paths through the ports (see <see cref="LorsaRa.Common.Connections.Helper.FindInputsAndOutputs"/>).</summary>
        public static void FindInputsAndOutputs(IEnumerable<IConnectionPort> ports, IList<ConnectionPath> paths, IList<IConnectionPort> otherPorts) =>
            LorsaRa.Common.Connections.Helper.FindInputsAndOutputs(ports, paths, otherPorts);

        /// <summary>
        /// Connects the products one after another: the output port of each (chosen among its
        /// ports by <paramref name="selectOutputPort"/>) to the input port of the next (chosen by
        /// <paramref name="selectInputPort"/>), with reactors from <paramref name="createReactor"/>.
        /// The new connections go to <paramref name="connections"/>; the input of the first
        /// product, the output of the last and the other ports of all products go to
        /// <paramref name="ports"/> in that order. Returns the input of the first product and the
        /// output of the last, or null when there is no product.
        /// </summary>
        public static Tuple<IConnectionPort, IConnectionPort> SequenceConnectProducts(IEnumerable<Product> products, object owner,
            IList<IConnection> connections, IList<IConnectionPort> ports,
            Func<IEnumerable<IConnectionPort>, IConnectionPort> selectInputPort, Func<IEnumerable<IConnectionPort>, IConnectionPort> selectOutputPort,
            Func<IConnectionReactor> createReactor)
        {
            var list = products?.Where(p => p != null).ToList();
            if (list == null || list.Count == 0)
            {
                return null;
            }
            IConnectionPort first = null;
            IConnectionPort previousOutput = null;
            var used = new List<IConnectionPort>();
            foreach (var product in list)
            {
                var productPorts = product.Ports();
                IConnectionPort input = selectInputPort(productPorts);
                IConnectionPort output = selectOutputPort(productPorts);
                used.Add(input);
                used.Add(output);
                if (previousOutput == null)
                {
                    first = input;
                }
                else
                {
                    var reactor = createReactor?.Invoke();
                    var connection = reactor == null ? owner.Connect(previousOutput, input) : owner.Connect(previousOutput, input, reactor);
                    connections?.Add(connection);
                }
                previousOutput = output;
            }
            if (ports != null)
            {
                ports.Add(first);
                ports.Add(previousOutput);
                foreach (var product in list)
                {
                    foreach (var port in product.Ports())
                    {
                        if (!used.Contains(port))
                        {
                            ports.Add(port);
                        }
                    }
                }
            }
            return Tuple.Create(first, previousOutput);
        }

        /// <summary>
        /// Joins the 3D model of <paramref name="product"/> to that of <paramref name="owner"/>:
        /// <paramref name="productPort"/> is connected to <paramref name="ownerPort"/> and the
        /// model of the product is moved so that its port sits on the owner's.
        /// </summary>
        public static IConnection ConnectModel3DNodes(Product owner, IConnectionPort ownerPort, Product product, IConnectionPort productPort)
        {
            if (owner == null || ownerPort == null || product == null || productPort == null)
            {
                return null;
            }
            foreach (var old in LorsaRa.Common.Connections.Helper.ConnectionsBetweenPorts(ownerPort, productPort))
            {
                old.Disconnect();
            }
            return owner.Connect(ownerPort, productPort, new Model3DConnectionReactor());
        }

        /// <summary>The product and, depth first, all products of its content.</summary>
        public static IEnumerable<Product> ThisAndAllContent(this Product product)
        {
            if (product == null)
            {
                yield break;
            }
            yield return product;
            foreach (var item in product.Content)
            {
                foreach (var content in ThisAndAllContent(item.Item))
                {
                    yield return content;
                }
            }
        }

        /// <summary>
        /// The content of the product and, depth first, of its components, each with its quantity
        /// multiplied by <paramref name="quantity"/> and by the quantities of the products above it.
        /// </summary>
        public static IEnumerable<IItemQuantity<Product, double>> AllContent(this Product product, double quantity = 1.0)
        {
            if (product == null)
            {
                yield break;
            }
            foreach (var item in product.Content)
            {
                double itemQuantity = item.Quantity * quantity;
                yield return new ItemQuantity<Product, double>(item.Item, itemQuantity);
                foreach (var content in AllContent(item.Item, itemQuantity))
                {
                    yield return content;
                }
            }
        }

        /// <summary>The property <paramref name="property"/> of a product's specification, reached from the product.</summary>
        public static IProperty SpecificationProperty(this IProperty property) =>
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty, property);

        /// <summary>
        /// The property <paramref name="property"/> of the specification of the product held by
        /// <paramref name="productProperty"/>, reached from the owner of that property.
        /// </summary>
        public static IProperty SpecificationProperty(this IProperty property, IProperty productProperty) =>
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(productProperty, property.SpecificationProperty());

        /// <summary>
        /// The products whose ports lie on the connections that lead, in the flow direction, from
        /// <paramref name="input"/> to <paramref name="output"/>, in flow order; the owners of the
        /// two end ports only with <paramref name="includeEnds"/>. Empty when no chain joins them.
        /// </summary>
        public static IEnumerable<Product> ProductsBetweenPorts(this IConnectionPort input, IConnectionPort output, bool includeEnds)
        {
            var connections = input.ConnectionsBetweenPorts(output);
            var products = new List<Product>();
            if (connections == null)
            {
                return products;
            }
            var ports = new List<IConnectionPort> { input };
            foreach (var connection in connections)
            {
                ports.Add(connection.Input);
                ports.Add(connection.Output);
            }
            ports.Add(output);
            foreach (var port in ports)
            {
                if (port?.Owner is Product product && !products.Contains(product)
                    && (includeEnds || (!ReferenceEquals(product, input.Owner) && !ReferenceEquals(product, output.Owner))))
                {
                    products.Add(product);
                }
            }
            return products;
        }

        /// <summary>Clears the regulated product of the regulator <paramref name="regulator"/>.</summary>
        public static void UnsetRegulatedProduct(this Product regulator)
        {
            if (regulator?.Specification is Regulators.ISpecificationBase specification && specification.RegulatedProduct != null)
            {
                specification.RegulatedProduct = null;
            }
        }

        #endregion

        #region Appearances

        /// <summary>The 3D model appearance among the appearances, or null.</summary>
        public static SceneNodeAppearance<Vector3> Model3DAppearance(this IEnumerable<IAppearance> appearances) =>
            appearances?.OfType<SceneNodeAppearance<Vector3>>().FirstOrDefault(a => Equals(a.Tag, AppearanceTag3DModel));

        /// <summary>The schema symbol appearance among the appearances, or null.</summary>
        public static SceneNodeAppearance<Vector2> SchemaSymbolAppearance(this IEnumerable<IAppearance> appearances) =>
            appearances?.OfType<SceneNodeAppearance<Vector2>>().FirstOrDefault(a => Equals(a.Tag, AppearanceTagSchemaSymbol));

        /// <summary>The 3D model appearance of the product, or null.</summary>
        public static SceneNodeAppearance<Vector3> Model3DAppearance(this Product product) => Model3DAppearance(product?.Appearances);

        /// <summary>The schema symbol appearance of the product, or null.</summary>
        public static SceneNodeAppearance<Vector2> SchemaSymbolAppearance(this Product product) => SchemaSymbolAppearance(product?.Appearances);

        /// <summary>The scene of the 3D model among the appearances, or null.</summary>
        public static ISceneNode<Vector3> Model3DNode(this IEnumerable<IAppearance> appearances) => Model3DAppearance(appearances)?.SceneNode;

        /// <summary>The scene of the schema symbol among the appearances, or null.</summary>
        public static ISceneNode<Vector2> SchemaSymbolNode(this IEnumerable<IAppearance> appearances) => SchemaSymbolAppearance(appearances)?.SceneNode;

        /// <summary>The scene of the 3D model of the product, or null.</summary>
        public static ISceneNode<Vector3> Model3DNode(this Product product) => Model3DNode(product?.Appearances);

        /// <summary>The scene of the schema symbol of the product, or null.</summary>
        public static ISceneNode<Vector2> SchemaSymbolNode(this Product product) => SchemaSymbolNode(product?.Appearances);

        #endregion

        #region XML

        /// <summary>Registers the activators of this assembly's types with a reader.</summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            activators[typeof(Product).ToString()] = new Product.Activator();
            activators[typeof(PortData).ToString()] = new PortData.Activator();
            activators[typeof(PortOrientation<Vector3>).ToString()] = new PortOrientation<Vector3>.Activator();
            activators[typeof(PortOrientation<Vector2>).ToString()] = new PortOrientation<Vector2>.Activator();
            activators[typeof(Specifications.Flows.PortData).ToString()] = new Specifications.Flows.PortData.Activator();
            activators[typeof(Specifications.ConnectionData).ToString()] = new Specifications.ConnectionData.Activator();
            activators[typeof(Specifications.Flows.PressureData).ToString()] = new Specifications.Flows.PressureData.Activator();
            activators[typeof(UniversalCompoundSpecification).ToString()] = new UniversalCompoundSpecification.Activator();
            activators[typeof(UniversalCompoundSpecificationData).ToString()] = new UniversalCompoundSpecificationData.Activator();
            activators[typeof(UniversalCompoundSpecificationData.ConnectionData).ToString()] = new UniversalCompoundSpecificationData.ConnectionData.Activator();
            activators[typeof(Conditions.ProductSpecificationCondition).ToString()] = new Conditions.ProductSpecificationCondition.Activator();
            activators[typeof(Conditions.ProductContainerCondition).ToString()] = new Conditions.ProductContainerCondition.Activator();
        }

        /// <summary>Registers the writers of this assembly's types with a writer.</summary>
        public static void AddXMLSerializators(IWriter writer)
        {
        }

        #endregion
    }
}
