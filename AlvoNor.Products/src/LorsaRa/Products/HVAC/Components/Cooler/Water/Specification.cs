/*
 * Describes a water cooler with two flow paths: air through ports 0 and 1, and water through ports
 * 2 and 3. SetupPorts connects both paths, gives both connections the same cooling state for each
 * context, and makes each connection a dependent of the other. State property changes are later
 * written to every connection on both paths. An optional regulator product can be attached. Its
 * setter checks it with IsValidRegulator, and the change handler links the regulator back to this
 * product's Owner. Serialize and DoClone carry the regulator along.
 */
namespace LorsaRa.Products.HVAC.Components.Cooler.Water
{
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.Connections;
    using LorsaRa.Common.Contexts;
    using LorsaRa.Common.XML;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry.D2;
    using LorsaRa.Physics.Flows;
    using LorsaRa.Physics.Flows.Characteristics.Cooling.Water;
    using LorsaRa.Products.Specifications;
    using LorsaRa.Products.Specifications.Flows;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class Specification :
        LorsaRa.Products.HVAC.Components.Specification,
        LorsaRa.Products.Regulators.ISpecificationWithRegulator
    {
        #region fields ******************************************************* fields

        /// <summary>
        /// Regulator product. It is null when none is attached, and the Regulator setter and
        /// DoClone are the only places that change it.
        /// </summary>
        private Product _regulator;

        public static readonly MultiCultureContext<Guid> AirInputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{A3B16711-0A1F-4AB0-B12B-D473C6F4F5E2}"),
                new ResourceValue<string>("AirInputPort_Name"));

        public static readonly MultiCultureContext<Guid> AirOutputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{02891671-A462-448C-88C1-D96C73E355D0}"),
                new ResourceValue<string>("AirOutputPort_Name"));

        /// <summary>
        /// Water port contexts follow the air contexts, so they take indices 2 and 3 in
        /// PortContexts.
        /// </summary>
        public static readonly MultiCultureContext<Guid> WaterInputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{0A106111-7141-464A-A494-EF6C107C7259}"),
                new ResourceValue<string>("WaterInputPort_Name"));

        public static readonly MultiCultureContext<Guid> WaterOutputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{8E7A8F47-E95A-410E-A1CC-256B561A830D}"),
                new ResourceValue<string>("WaterOutputPort_Name"));

        #endregion fields

        #region properties ************************************************* properties

        public override string Name
        {
            get
            {
                return AlvoNor.Products.Properties.Resources.WaterCooler;
            }
        }

        public new Data Data
        {
            get
            {
                return base.Data as Data;
            }
            set
            {
                base.Data = value;
            }
        }

        /// <summary>
        /// An optional regulating product attached to this cooler.
        /// </summary>
        public Product Regulator
        {
            get
            {
                return _regulator;
            }
            set
            {
                // Assigning the current value again does nothing, including no validation.
                if (value != _regulator)
                {
                    LorsaRa.Products.Regulators.ISpecification specification = null;
                    if (value != null)
                    {
                        // The as cast yields null when the product's specification is not a
                        // regulator specification, and that null is what IsValidRegulator
                        // receives.
                        specification = value.Specification as LorsaRa.Products.Regulators.ISpecification;
                    }

                    // A null value clears the regulator without validation. A rejected regulator
                    // throws before any state changes.
                    if (value != null && !IsValidRegulator(specification))
                    {
                        throw new InvalidOperationException(
                            "Regulator is not usable with this specification");
                    }

                    SetValue("Regulator", value, ref _regulator, true);
                }
            }
        }

        #endregion properties

        #region methods ****************************************************** methods

        /// <summary>
        /// Returns the first WaterProcessor found on a connection between the two ports, checking
        /// the connections in the order returned. For example, if the first connection has no
        /// WaterProcessor and the second has one, the second's processor is returned. It returns
        /// null when no connections are returned or none carries a WaterProcessor.
        /// </summary>
        public static WaterProcessor WaterProcessor(IConnectionPort waterInputPort, IConnectionPort waterOutputPort)
        {
            IConnection[] connections = LorsaRa.Common.Connections.Helper.ConnectionsBetweenPorts(waterInputPort, waterOutputPort);
            if (connections != null)
            {
                foreach (IConnection connection in connections)
                {
                    WaterProcessor wp = LorsaRa.Physics.Flows.Connections.Helper.Processor<WaterProcessor>(connection);
                    if (wp != null)
                    {
                        return wp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts every regulator, including a null specification. Subclasses can override it to
        /// narrow what the Regulator setter allows.
        /// </summary>
        public virtual bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
        {
            return true;
        }

        #region serialization

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // Written after the base entries under the key "Regulator". A null regulator is passed
            // as is.
            data.AddReferenceType(_regulator, "Regulator");
        }

        #endregion serialization

        #region overriden methods

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
                // The water contexts come third and fourth, matching ports[2] and ports[3] in
                // SetupPorts.
                yield return WaterInputPortContext;
                yield return WaterOutputPortContext;
            }
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            if (ownerPorts)
            {
                // Owned ports are set up for both paths but not connected, so no cooling state is
                // seeded and no dependencies are created.
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[2], ports[3], Data.Water);
            }
            else
            {
                LorsaRa.Common.Connections.Connection airConn =
                    LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(
                          this,
                          ports[0],
                          ports[1],
                          Data.Air,
                          LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

                // The water path uses the water cooling flow condition tag, while the air path
                // above uses the air inlet tag.
                LorsaRa.Common.Connections.Connection waterConn =
                    LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(
                        this,
                        ports[2],
                        ports[3],
                        Data.Water,
                        LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag);

                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                    {
                        // One state value per context is applied to both the air and the water
                        // connection, so the two paths share the same cooling state.
                        double state = LorsaRa.Physics.Flows.Helper.State(this, context.Id);

                        LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(airConn, context.Id, state);
                        LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(waterConn, context.Id, state);
                    }
                }
                else
                {
                    double state = LorsaRa.Physics.Flows.Helper.State(this, null);

                    LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(airConn, null, state);
                    LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(waterConn, null, state);
                }
                // Each connection is registered as a dependent of the other, in both directions.
                airConn.AddDependent(waterConn);
                waterConn.AddDependent(airConn);
            }
        }

        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            ValidationHelper.ValidateArgument<Data>(data, "Data", true);
        }

        protected override void DoOnPropertyChanged(LorsaRa.Common.Collections.DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // Only the flow state property is forwarded. Any other property stops at the base
            // handler.
            if (property.DefaultContextProperty == LorsaRa.Physics.Flows.Helper.StateProperty)
            {
                // newValue must be a boxed double, or the cast throws InvalidCastException.
                double state = (double)newValue;

                // Unlike the initial setup, which writes to the single connection per path created
                // there, this writes to every connection found between the air ports and then
                // between the water ports.
                foreach (IConnection conn in LorsaRa.Common.Connections.Helper.ConnectionsBetweenPorts(Ports.ElementAt(0), Ports.ElementAt(1)))
                {
                    LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(conn, property.Context, state);
                }

                foreach (IConnection conn in LorsaRa.Common.Connections.Helper.ConnectionsBetweenPorts(Ports.ElementAt(2), Ports.ElementAt(3)))
                {
                    LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(conn, property.Context, state);
                }
            }
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override object DoClone(object context)
        {
            Specification clone = base.DoClone(context) as Specification;

            // The field is cleared first, so a source without a regulator leaves the clone with
            // none, whatever the base clone produced.
            clone._regulator = null;
            if (_regulator != null)
                clone._regulator = _regulator.Clone();

            return clone;
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            bool required = false;
            // "Regulator" forces the result to true, and because of the short circuit the base
            // check is not consulted for that name.
            if (propertyName == "Regulator")
            {
                required = true;
            }
            return required || base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// The old regulator is detached from this product and the new one is linked to Owner. A
        /// non-null product's Specification must implement ISpecificationBase, or the member access
        /// throws.
        /// </summary>
        protected virtual void OnRegulatorChanged(Product oldValue, Product newValue)
        {
            if (oldValue != null)
            {
                ((oldValue.Specification as LorsaRa.Products.Regulators.ISpecificationBase).RegulatedProduct) = null;
            }

            if (newValue != null)
            {
                ((newValue.Specification as LorsaRa.Products.Regulators.ISpecificationBase).RegulatedProduct) = Owner;
            }
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            // The regulator links are updated before base.DoOnPropertyChanged handles the change.
            if (propertyName == "Regulator")
            {
                OnRegulatorChanged(oldValue as Product, newValue as Product);
            }
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        #endregion overriden methods

        #endregion methods
    }
}
