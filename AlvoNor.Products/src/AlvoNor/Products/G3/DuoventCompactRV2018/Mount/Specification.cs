/*
 * Describes the mount as a two-port air flow component: it supplies its data, port contexts, 3D
 * and schema factories, stored pressure state and port setup, forbids rotation and allows
 * reversing. Reversing flips the data's InputOutputSwapped flag. Each push to the owner first
 * rewrites the owner's type suffix to OUT when swapped and IN otherwise, provided a container
 * exists. When the owner's container changes, the subscription moves to the new container
 * specification's SpecificationSetCompleted event, whose handler re-pushes whenever the type
 * changes.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using static LorsaRa.Products.Specifications.ContextualSpecification;
using AlvoNor.Products.Properties;
using System.Collections.Generic;
using LorsaRa.Common.Connections;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Common;
using LorsaRa.Products.HVAC.Components.AntivibrationCoupling;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Mount
{
    using LorsaRa.Math;
    using static LorsaRa.Physics.Flows.Helper;
    using System;
    using HVACComponents = LorsaRa.Products.HVAC.Components;

    public class Specification : HVACComponents.Specification, ISpecification, ISpecificationWithRotationRestriction, IReversibleSpecification
    {
        #region Helper

        /// <summary>
        /// These are fixed ids for the two port contexts, which PortContexts returns in
        /// input-then-output order, with names taken from resources.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new ResourceValue<string>("AirOutputPort_Name"));

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the Specification class.
        /// </summary>
        public Specification()
        {
        }

        #endregion

        #region Activator
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Data with the mount's Data type, so the getter gives null if the stored
        /// data is of another type.
        /// </summary>
        public new Data Data
        {
            get
            {
                return base.Data as Data;
            }
            set
            {
                base.Data = value; ;
            }
        }

        /// <summary>
        /// Gets or sets the specification's calculated pressure state
        /// </summary>
        public double PressureState
        {
            get
            {
                return State(this);
            }
            set
            {
                // The same value is written under each context's id, and the null-id write below
                // also runs when contexts exist.
                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                    {
                        SetState(this, context.Id, value);
                    }
                }

                SetState(this, null, value); // if no context was used this value is used by default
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

        #endregion

        #region Specification overrides

        public override string Name
        {
            get
            {
                return Resources.WeatherLouvre;
            }
        }

        public bool CanRotate => false;

        public void Reverse()
        {
            // Reverse toggles the flag; calling it again restores the original orientation.
            Data.InputOutputSwapped = !Data.InputOutputSwapped;
            // Pushing to the owner runs the SetToOwner override, which rewrites the type suffix,
            // so a swap turns "X IN" into "X OUT".
            SetToOwner(true);
        }
        #endregion

        #region Helper

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Property names ending in "DP.State" always require a set, skipping both the
            // container handling and the base check.
            if (propertyName != null && propertyName.EndsWith("DP.State"))
            {
                return true;
            }

            // handle type and price list key updating when the container changed
            if (propertyName == "Owner.Container")
            {

                // Both values come from the event's last sub-argument, read as a
                // PropertyChangedEventArgs.
                var oldContainer = (LorsaRa.Common.Events.Helper.LastSubArguments(args) as PropertyChangedEventArgs).OldValue;
                var newContainer = (LorsaRa.Common.Events.Helper.LastSubArguments(args) as PropertyChangedEventArgs).NewValue;

                // Detaching from the old container before attaching to the new one keeps a
                // replaced container from calling the handler again.
                if (oldContainer is Product product)
                {
                    product.Specification.SpecificationSetCompleted -= OnContainerSpecificationSetCompleted;
                }
                if (newContainer is Product newProduct)
                {
                    newProduct.Specification.SpecificationSetCompleted += OnContainerSpecificationSetCompleted;
                }
            }

            return base.IsSetRequired(args, propertyName);
        }

        private void OnContainerSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
        {
            // The type is captured before the update so that only an actual change triggers the
            // pushes below.
            string oldType = Owner?.Type?.Current;
            UpdateTypeAndPriceListKey();

            // update on the container side
            if (oldType != Owner?.Type?.Current)
            {
                SetToOwner(true);
                // After this specification pushes to its owner, the container's own specification
                // is set again with the container.
                Owner.Container.Specification.Set(Owner.Container);
            }
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            UpdateTypeAndPriceListKey();
            // The type is rewritten before the base push, so the owner already carries the current
            // suffix when the base implementation runs.
            return base.SetToOwner(updateAppearances);
        }

        /// <summary>
        /// Only the owner's type changes here, and nothing happens without a type or a container.
        /// Everything after the first space is replaced, and a type without a space gets the suffix
        /// appended. For example, when swapped "X IN" and "X A B" both become "X OUT"; when not
        /// swapped, "X" becomes "X IN".
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var type = Owner?.Type?.Current;
            if (type == null || Owner?.Container == null) return;
            int spaceIndex = type.IndexOf(' ');
            var connectorPorts = Ports;

            if (Data.InputOutputSwapped)
            {
                if (spaceIndex < 0)
                {
                    type += " OUT";
                }
                else
                {
                    type = type.Substring(0, spaceIndex + 1) + "OUT";
                }
            }
            else
            {
                if (spaceIndex < 0)
                {
                    type += " IN";
                }
                else
                {
                    type = type.Substring(0, spaceIndex + 1) + "IN";
                }
            }

            Owner.Type = type.Invariant();
        }

        /// <inheritdoc/>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            // Both branches use ports[0] and ports[1], so at least two ports are expected. Owner
            // ports are only set up against the air data, while the others are also connected
            // under the air inlet flow condition tag.
            if (ownerPorts)
            {
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
            }
            else
            {
                var pressurePort = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, AirInletFlowConditionTag);
                // With contexts, each context's stored state is copied to the pressure port but
                // the null-id default is not. Without contexts, only the default is copied.
                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                    {
                        pressurePort.SetPressureState(context.Id, State(this, context.Id));
                    }
                }
                else
                {
                    pressurePort.SetPressureState(null, State(this, null));
                }
            }
        }
        #endregion
    }
}
