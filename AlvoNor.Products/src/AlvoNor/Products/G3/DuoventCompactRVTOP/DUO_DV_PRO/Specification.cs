/*
 * Specification for a reversible two-port air piece. It exposes the air data, keeps a pressure
 * state for each context and creates the 3D and schema factories. Reverse toggles the swap flag
 * and calls SetToOwner, which refreshes the price-list key before the base push. SetupPorts either
 * only prepares the owner's ports, or connects its own ports and copies the stored pressure states
 * onto the connection.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.DUO_DV_PRO
{
    [Serializable()]
    public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecification, IReversibleSpecification
    {
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        /// <summary>
        /// Fixed GUID identifiers and resource name keys for the two air ports, shared by all
        /// instances.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new ResourceValue<string>("AirOutputPort_Name"));

        /// <summary>
        /// Returns null when the base data is not this namespace's Data type.
        /// </summary>
        public Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public double PressureState
        {
            // Reads only the state stored under the null context.
            get { return LorsaRa.Physics.Flows.Helper.State(this, null); }

            set
            {
                // Writes the value under every context id, then under the null context, which the
                // getter reads; when Contexts is null, only the null-context write happens.
                if (Contexts != null)
                {
                    foreach (IContext<string> context in Contexts)
                    {
                        LorsaRa.Physics.Flows.Helper.SetState(this, context.Id, value);
                    }
                }
                LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
            }
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            // Yields the input port context first, then the output port context.
            get
            {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
            }
        }

        public override string Name
        {
            // A fixed resource text; unlike the other specifications here, it is not prefixed with
            // the base name.
            get { return Resources.TransformationPiece; }
        }

        /// <summary>
        /// Toggles the swapped flag, then pushes the change to the owner, which also
        /// refreshes the price-list key.
        /// </summary>
        public void Reverse()
        {
            Data.InputOutputSwapped = !Data.InputOutputSwapped;
            SetToOwner();
        }


        /// <summary>
        /// Derives the price-list key from the type through the helper; SetToOwner calls this
        /// before every push to the owner.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);

        }


        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Any property path ending in DP.State, e.g. Air.DP.State, always requires a set; a
            // null name falls through to the base rule.
            if (propertyName != null && propertyName.EndsWith("DP.State"))
            {
                return true;
            }

            return base.IsSetRequired(args, propertyName);
        }

        protected override bool SetToOwner(bool updateAppearances = true)
        {
            // Runs before the base call so that the owner receives the refreshed key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            // The owner's ports are only set up; this product's own ports are also connected and
            // given the pressure state.
            if (ownerPorts)
            {
                // Needs at least two ports; ports[0] and ports[1] are passed in that order
                // together with the air data.
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
            }
            else
            {
                Connection connection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                // With contexts, each context's stored state is copied onto the connection and the
                // method returns, so the null-context state is not copied. Without contexts, only
                // the null-context state is copied.
                if (Contexts != null)
                {
                    foreach (IContext<string> context in Contexts)
                    {
                        LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(connection, context.Id, LorsaRa.Physics.Flows.Helper.State(this, context.Id));
                    }

                    return;
                };
                LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(connection, null, LorsaRa.Physics.Flows.Helper.State(this, null));
            }

        }
    }
}
