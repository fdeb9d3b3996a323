/*
 * Specifies the mount product: two air ports keyed by fixed GUID contexts, a pressure state
 * carried by every context, no rotation, and reversal through the Data's swap flag. Every
 * SetToOwner call first rewrites the owner's type suffix to IN or OUT from that flag. When
 * Owner.Container changes, IsSetRequired moves the subscription to the new container's
 * SpecificationSetCompleted. That handler sets this product again, then the container, if the type
 * string changed.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;

using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.DuoventModularRV.Mount
{
    public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecificationWithRotationRestriction, IReversibleSpecification
    {
        #region Fields

        /// <summary>
        /// Fixed GUIDs identify the two port contexts; PortContexts yields the input first, then
        /// the output.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"),
                                                                                             new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"),
                                                                                               new ResourceValue<string>("AirOutputPort_Name"));
        #endregion

        #region Properties

        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// The getter reads the state of the default (null) context. The setter writes each
        /// context's state first and the default one last, so all of them end up equal.
        /// </summary>
        public double PressureState
        {
            get { return LorsaRa.Physics.Flows.Helper.State(this, null); }
            set
            {
                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                        LorsaRa.Physics.Flows.Helper.SetState(this, context.Id, value);
                }

                LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
            }
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
            }
        }

        public override string Name => Properties.Resources.WeatherLouvre;

        public bool CanRotate => false; 
        #endregion

        #region Methods

        /// <summary>
        /// Reversal toggles the swapped flag; calling it again restores the original flow
        /// direction.
        /// </summary>
        public void Reverse()
        {
            Data.InputOutputSwapped = !Data.InputOutputSwapped;

            // SetToOwner(true) refreshes the IN/OUT type suffix and rebuilds the appearances,
            // where the 3D model turns half a turn when swapped.
            SetToOwner(true);
        }

        public void UpdateTypeAndPriceListKey()
        {
            // Keeps only the type text up to the first space and appends IN, or OUT when swapped.
            // So "X 600" becomes "X IN", "X" becomes "X IN", and a swapped "X IN" becomes "X OUT".
            string typeValue = Owner?.Type?.Current;

            // Without a type or a container, the type is left unchanged.
            if (typeValue == null || Owner?.Container == null)
                return;

            int spaceIndex = typeValue.IndexOf(' ');

            if (!Data.InputOutputSwapped)
            {
                if (spaceIndex < 0)
                    typeValue = typeValue = typeValue + " IN";
                else
                    typeValue = typeValue.Substring(0, spaceIndex + 1) + "IN";
            }
            else
            {
                if (spaceIndex < 0)
                    typeValue = typeValue = typeValue + " OUT";
                else
                    typeValue = typeValue.Substring(0, spaceIndex + 1) + "OUT";
            }

            Owner.Type = typeValue.Invariant();
        }
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Any property path ending in DP.State forces a set.
            if (propertyName != null && propertyName.EndsWith("DP.State"))
                return true;

            // On a container change, unsubscribes from the old container and subscribes to the new
            // one. Only the current container's set completions then reach this product, and the
            // base decision still applies.
            if(propertyName == "Owner.Container")
            {
                Product oldContainer = (args.LastSubArguments() as PropertyChangedEventArgs).OldValue as Product;

                if (oldContainer != null)
                    oldContainer.Specification.SpecificationSetCompleted -= OnContainerSpecificationSetCompleted;

                Product newContainer = (args.LastSubArguments() as PropertyChangedEventArgs).NewValue as Product;

                if (newContainer != null)
                    newContainer.Specification.SpecificationSetCompleted += OnContainerSpecificationSetCompleted;
            }

            return base.IsSetRequired(args, propertyName);
        }

        private void OnContainerSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
        {
            // The type is captured before the update so that a change can be detected.
            string typeValue = Owner?.Type?.Current;

            UpdateTypeAndPriceListKey();

            if (typeValue != Owner?.Type?.Current)
            {
                // Only when the suffix actually changed are this product and then its container
                // set again.
                SetToOwner(true);

                Owner.Container.Specification.Set(Owner.Container, true);
            }
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Runs before the base so that the owner's type already matches the swap flag when the
            // base set proceeds.
            UpdateTypeAndPriceListKey();

            return base.SetToOwner(updateAppearances);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            // Owner ports are only set up. Other ports are also connected with the air inlet tag,
            // and the connection gets this product's pressure state for each context, or the
            // default state when there are no contexts.
            if (ownerPorts)
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
            else
            {
                Connection connection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                        Processor.SetPressureState(connection, context.Id, LorsaRa.Physics.Flows.Helper.State(this, context.Id));
                }
                else
                    Processor.SetPressureState(connection, null, LorsaRa.Physics.Flows.Helper.State(this, null));
            }
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Returns a new, blank Specification when one is deserialized.
        /// </summary>
        public class Activator : ContextualSpecification.Activator
        {
            #region Methods

            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            #endregion
        }
        #endregion
    }
}
