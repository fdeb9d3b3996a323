/*
 * Specification of the DuoVent PRO piece with one air inlet and one air outlet. Each port is
 * identified by a fixed GUID context. SetupPorts wires both ports to the Air flow and passes the
 * stored pressure state, per context or without one, to the resulting air connection. Reverse
 * flips InputOutputSwapped, which the 3D and schema factories read when they build appearances.
 * Every SetToOwner first refreshes the type and price list key.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.HVAC;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventCompact2018.DUO_DV_PRO
{
    /// <summary>
    /// Specification for component DuoVent PRO
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecification, IReversibleSpecification
    {
        /// <summary>
        /// Input air port context
        /// </summary>
        public static readonly LorsaRa.Common.Contexts.MultiCultureContext<Guid> AirInputPortContext = new LorsaRa.Common.Contexts.MultiCultureContext<Guid>(
            new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new LorsaRa.Common.Collections.ResourceValue<string>("AirInputPort_Name"));

        /// <summary>
        /// Output air port context
        /// </summary>
        public static readonly LorsaRa.Common.Contexts.MultiCultureContext<Guid> AirOutputPortContext = new LorsaRa.Common.Contexts.MultiCultureContext<Guid>(
            new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new LorsaRa.Common.Collections.ResourceValue<string>("AirOutputPort_Name"));

        /// <summary>
        /// Access to Data
        /// </summary>
        public new Data Data
        {
            // Because of the as-cast, this returns null when the base holds a Data of another
            // type.
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Pressure state of specification
        /// </summary>
        public double PressureState
        {
            get => this.State();
            // The value is written to every context and also to the context-free state, so both
            // kinds of read in SetupPorts see it.
            set
            {
                if (this.Contexts != null)
                {
                    foreach (var context in this.Contexts)
                    {
                        this.SetState(context.Id, value);
                    }
                }

                this.SetState(null, value);
            }
        }

        /// <summary>
        /// Class of activator for specification
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            /// <summary>
            /// Create object for auto-generated of specification
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            public override object CreateObject(IDeserializationData data) => new Specification();
        }

        public override string Name => AlvoNor.Products.Properties.Resources.TransformationPiece;

        /// <summary>
        /// Implement for IReversibleSpecification
        /// </summary>
        public void Reverse()
        {
            // A reversal toggles the flag, so calling it a second time restores the original
            // direction.
            this.Data.InputOutputSwapped = !this.Data.InputOutputSwapped;
            // SetToOwner refreshes the type and price list key and, with its default argument, the
            // appearances that depend on the swapped flag.
            SetToOwner();
        }

        public void UpdateTypeAndPriceListKey()
        {
            AlvoNor.Products.Helper.SetPriceListKeyFromType(this);
        }

        /// <inheritdoc />
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

        /// <inheritdoc />
        protected override IEnumerable<LorsaRa.Common.Contexts.MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                // The input context is yielded before the output context.
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
            }
        }

        /// <inheritdoc />
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // A property name ending in "DP.State" forces a set even when the base would skip it.
            // A null name falls through to the base check.
            if (propertyName?.EndsWith("DP.State") == true)
            {
                // Architecture needs to know if pressure state changed
                return true;
            }

            return base.IsSetRequired(args, propertyName);
        }

        /// <inheritdoc />
        protected override bool SetToOwner(bool updateAppearances = true)
        {
            // The type and price list key are updated before the base pushes the specification to
            // its owner.
            this.UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        /// <inheritdoc />
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateSchemaSymbolFactory() => new SchemaSymbolFactory(this);

        /// <inheritdoc />
        protected override void SetupPorts(LorsaRa.Common.Connections.IConnectionPort[] ports, bool ownerPorts)
        {
            // For owner ports the ports are only set up; no connection is made and no pressure
            // state is applied.
            if (ownerPorts)
            {
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], this.Data.Air);
                return;
            }

            // ports[0] and ports[1] are tied to the Air flow, with the air inlet flow-condition
            // tag.
            var airConnection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], this.Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

            // With contexts present, only per-context states are applied. Otherwise, the single
            // context-free state is applied.
            if (this.Contexts != null)
            {
                foreach (var context in this.Contexts)
                {
                    LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(airConnection, context.Id, this.State(context.Id));
                }
            }
            else
            {
                LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(airConnection, null, this.State());
            }

        }
    }

}
