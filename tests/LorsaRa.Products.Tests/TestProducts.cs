/*
 * Defines a test product made of three parts: a duct specification with two fixed port contexts,
 * its data holding a width and one air flow, and two appearance factories. The specification
 * passes Data.Air to the port setup and Data.Width to its owner. When asked for a node, each
 * factory writes the port positions into that same air port data and returns an empty node.
 * DuctData serializes and clones both values, and its Activator reads them back under the same
 * names.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace LorsaRa.Products.Tests
{
    /// <summary>
    /// A duct section: one air flow from port 0 to port 1, set up as the HVAC components do; its
    /// width goes to its owner.
    /// </summary>
    public class DuctSpecification : SpecificationWithOwnPorts
    {
        /// <summary>
        /// Fixed id and invariant label for the inlet port. PortContexts yields it first, so it
        /// lines up with ports[0] in SetupPorts.
        /// </summary>
        public static readonly MultiCultureContext<Guid> InputPortContext =
            new MultiCultureContext<Guid>(new Guid("{6F1C2E7A-0A41-4C8E-9B1E-2D7A5F0C1A01}"), new InvariantValue<string>("In"));

        /// <summary>
        /// Outlet port context. It is yielded second, so it matches ports[1].
        /// </summary>
        public static readonly MultiCultureContext<Guid> OutputPortContext =
            new MultiCultureContext<Guid>(new Guid("{6F1C2E7A-0A41-4C8E-9B1E-2D7A5F0C1A02}"), new InvariantValue<string>("Out"));

        public new DuctData Data
        {
            // The base data is cast with as, so data of any other type reads as null.
            get => base.Data as DuctData;
            set => base.Data = value;
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return InputPortContext;
                yield return OutputPortContext;
            }
        }

        /// <summary>
        /// Both branches pass the inlet port, the outlet port and Data.Air. Only the non-owner
        /// branch also connects the ports and tags the flow with AirInletFlowConditionTag.
        /// </summary>
        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            if (ownerPorts)
            {
                this.SetupPorts(ports[0], ports[1], Data.Air);
            }
            else
            {
                this.SetupAndConnectPorts(ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
            }
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            bool changed = base.SetToOwner(updateAppearances);
            // The width is pushed after the base call. The returned flag comes from
            // base.SetToOwner alone, so it does not reflect this change.
            Owner.SetWidth(Data.Width);
            return changed;
        }

        /// <summary>
        /// A new pair of factories is built on every read. Each holds this specification and reads
        /// its Data only when CreateNode runs.
        /// </summary>
        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories => new IProductAppearanceFactory[] { new DuctModel3DFactory(this), new DuctSchemaSymbolFactory(this) };

        public new class Activator : ContextualSpecification.Activator
        {
            /// <summary>
            /// Returns a bare specification; no data is created here.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new DuctSpecification();
        }
    }

    /// <summary>
    /// The model of a duct: empty, its ports at the ends of its width along the third axis, written
    /// into the data as the HVAC factories do.
    /// </summary>
    public class DuctModel3DFactory : Model3DFactory
    {
        public DuctModel3DFactory(DuctSpecification specification) : base(specification) { }

        /// <summary>
        /// Creating the node also writes the port orientations into the air data, so those entries
        /// exist only after CreateNode has run.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = ((DuctSpecification)Specification).Data;
            // The ports sit at minus and plus half the width on the third axis, both facing along
            // E3. For example, Width 0.4 gives z = -0.2 and z = 0.2.
            data.Air.InputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -data.Width / 2), Vector3.E3);
            data.Air.OutputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, data.Width / 2), Vector3.E3);
            return new SceneNode<Vector3>();
        }
    }

    /// <summary>
    /// The symbol of a duct: empty, its ports one unit apart along the first axis.
    /// </summary>
    public class DuctSchemaSymbolFactory : SchemaSymbolFactory
    {
        public DuctSchemaSymbolFactory(DuctSpecification specification) : base(specification) { }

        protected override ISceneNode<Vector2> CreateNode()
        {
            var data = ((DuctSpecification)Specification).Data;
            // These positions do not depend on the width: inlet at x = -0.5, outlet at x = 0.5,
            // both facing E1. They are stored under the schema-symbol key, so they sit beside the
            // 3D entries rather than replacing them.
            data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(new Vector2(-0.5, 0), Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(new Vector2(0.5, 0), Vector2.E1);
            return new SceneNode<Vector2>();
        }
    }

    /// <summary>
    /// The data of a duct section: its width and its air flow.
    /// </summary>
    public class DuctData : Specifications.Data
    {
        private double _width;
        private PressureData _air;

        public DuctData()
        {
            // Every new instance starts with an air flow that holds fresh inlet and outlet port
            // data, which the factories later write into.
            Air = new PressureData { InputPortData = new Specifications.PortData(), OutputPortData = new Specifications.PortData() };
        }

        public double Width
        {
            get => _width;
            // Width goes through SetValue with an extra false argument. Air's setter leaves that
            // argument at its default.
            set => SetValue(nameof(Width), value, ref _width, false);
        }

        public PressureData Air
        {
            get => _air;
            set => SetValue(nameof(Air), value, ref _air);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // The names written here must match the ones read in Activator.FillProperties.
            data.AddValueType(_width, nameof(Width));
            data.AddReferenceType(_air, nameof(Air));
        }

        protected override object DoClone(object context)
        {
            var clone = (DuctData)base.DoClone(context);
            // The field is cleared before the property is set, so the clone's air comes only from
            // CloneWithContext and is assigned through SetValue.
            clone._air = null;
            clone.Air = LorsaRa.Common.Helper.CloneWithContext(_air, context);
            return clone;
        }

        public new class Activator : Specifications.Data.Activator
        {
            public override object CreateObject(IDeserializationData data) => new DuctData();

            public override void FillProperties(IDeserializationData data, object item)
            {
                var target = (DuctData)item;
                // Missing values fall back to 0.0 for the width and null for the air. A null Air
                // replaces the one the constructor made.
                target.Width = data.GetPropertyValue(nameof(Width), 0.0);
                target.Air = data.GetPropertyValue<PressureData>(nameof(Air), null);
            }
        }
    }
}
