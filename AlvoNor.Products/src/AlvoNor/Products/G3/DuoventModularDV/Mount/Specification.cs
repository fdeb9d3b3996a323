/*
 * Specification for the mount product, named through the WeatherLouvre resource. It holds its
 * Data, two air port contexts and a pressure state written to every context. Reverse and
 * SetToOwner both rewrite the owner's type name to end in IN or OUT according to
 * InputOutputSwapped. When Owner.Container changes, the handler for the container's
 * SpecificationSetCompleted moves to the new container. After that container finishes a set, the
 * type is re-derived, and if it changed both this product and its container are set again.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.Collections;
using AlvoNor.Products.Properties;

namespace AlvoNor.Products.G3.DuoventModularDV.Mount
{
    public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecification, ISpecificationWithRotationRestriction, IReversibleSpecification
    {
        /// <summary>
        /// The `as` cast returns null if the base holds data of some other type.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }

            set { base.Data = value; }
        }

        /// <summary>
        /// Fixed GUIDs identify the air ports. PortContexts yields the input context before the
        /// output context.
        /// </summary>
        public static readonly LorsaRa.Common.Contexts.MultiCultureContext<Guid> AirInputPortContext = new LorsaRa.Common.Contexts.MultiCultureContext<Guid>(new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new LorsaRa.Common.Collections.ResourceValue<string>("AirInputPort_Name"));
        public static readonly LorsaRa.Common.Contexts.MultiCultureContext<Guid> AirOutputPortContext = new LorsaRa.Common.Contexts.MultiCultureContext<Guid>(new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new LorsaRa.Common.Collections.ResourceValue<string>("AirOutputPort_Name"));

        public double PressureState
        {
            // Reads the state of the null context only.
            get { return LorsaRa.Physics.Flows.Helper.State(this, null); }

            // Writes the value to every context and then to the null context as well.
            set
            {
                if (this.Contexts != null)
                {
                    foreach (var c in this.Contexts)
                    {
                        LorsaRa.Physics.Flows.Helper.SetState(this, c.Id, value);
                    }
                }
                LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
            }
        }

        public override string Name
        {
            get
            {
                return AlvoNor.Products.Properties.Resources.WeatherLouvre;
            }
        }

        #region ISpecificationWithRotationRestriction

        /// <summary>
        /// The mount reports that it cannot be rotated.
        /// </summary>
        public bool CanRotate => false;

        #endregion ISpecificationWithRotationRestriction


        #region IReversibleSpecification

        public void Reverse()
        {
            // Toggles the flag, so calling Reverse twice restores the original direction.
            this.Data.InputOutputSwapped = !this.Data.InputOutputSwapped;
            // SetToOwner also re-derives the type name from the toggled flag.
            SetToOwner(true);
        }
        #endregion IReversibleSpecification

        #region

        /// <summary>
        /// Keeps the type name up to and including the first space and appends IN or OUT. Examples:
        /// "M1 IN" when swapped becomes "M1 OUT", "M1" becomes "M1 IN", and "M1 X Y" becomes "M1
        /// IN".
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            string typeName = this.Owner?.Type?.Current;

            // Leaves the type unchanged when there is no type name or the owner has no container.
            if (typeName == null || this.Owner?.Container == null)
            {
                return;
            }

            var portsCount = this.Ports;
            var index = typeName.IndexOf(' ');
            if (this.Data.InputOutputSwapped == false)
            {
                if (index >= 0)
                {
                    typeName = typeName.Substring(0, index + 1) + "IN";
                }
                else
                {
                    typeName += " IN";
                }
            }
            else
            {
                if (index >= 0)
                {
                    typeName = typeName.Substring(0, index + 1) + "OUT";
                }
                else
                {
                    typeName += " OUT";
                }
            }

            this.Owner.Type = LorsaRa.Common.Collections.Helper.Invariant<String>(typeName);
        }

        #endregion

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // A changed property whose name ends in "DP.State" always forces a set.
            if (propertyName != null && propertyName.EndsWith("DP.State"))
            {
                return true;
            }
            // Moves the SpecificationSetCompleted handler from the old container to the new one,
            // so only the current container notifies this specification.
            if (propertyName == "Owner.Container")
            {
                var oldContainer = LorsaRa.Common.Events.Helper.LastSubArguments(args) is PropertyChangedEventArgs args1 ? args1.OldValue as LorsaRa.Products.Product : null;
                if (oldContainer != null)
                {
                    oldContainer.Specification.SpecificationSetCompleted -= OnContainerSpecificationSetCompleted;
                }

                var newContainer = LorsaRa.Common.Events.Helper.LastSubArguments(args) is PropertyChangedEventArgs args2 ? args2.NewValue as LorsaRa.Products.Product : null;
                if (newContainer != null)
                {
                    newContainer.Specification.SpecificationSetCompleted += OnContainerSpecificationSetCompleted;
                }
            }
            return base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// Compares the type before and after re-deriving it. Only a real change re-sets this
        /// product and then its container, passing the container itself.
        /// </summary>
        private void OnContainerSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
        {

            string typeBefore = this.Owner?.Type?.Current;

            this.UpdateTypeAndPriceListKey();

            if (typeBefore != this.Owner?.Type?.Current)
            {
                SetToOwner(true);

                this.Owner.Container.Specification.Set(this.Owner.Container, true);

            }
        }

        /// <summary>
        /// The type name is updated before the base set, so the base writes to the owner see the
        /// new IN or OUT suffix.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            this.UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        /// <summary>
        /// Owner ports are only set up. Otherwise the ports are set up and connected with the air
        /// inlet tag, and the connection gets this specification's pressure state.
        /// </summary>
        protected override void SetupPorts(LorsaRa.Common.Connections.IConnectionPort[] ports, bool ownerPorts)
        {
            if (ownerPorts)
            {
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], this.Data.Air);
            }
            else
            {
                var connection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], this.Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                if (this.Contexts != null)
                {
                    foreach (var c in this.Contexts)
                    {
                        // Each context's state is copied to the connection. The null context is
                        // used only when there are no contexts.
                        LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(connection, c.Id, LorsaRa.Physics.Flows.Helper.State(this, c.Id));
                    }
                }
                else
                {
                    LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(connection, null, LorsaRa.Physics.Flows.Helper.State(this, null));
                }
            }
        }

        /// <summary>
        /// Returns an empty Specification when deserializing.
        /// </summary>
        public class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }

        /// <summary>
        /// Input comes first, then output.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<LorsaRa.Common.Contexts.MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
            }
        }
    }
}
