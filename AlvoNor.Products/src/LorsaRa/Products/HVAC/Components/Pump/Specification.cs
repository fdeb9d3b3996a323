/*
 * Describes a component with one water stream through an input and an output port. The abstract
 * Data holds a single PressureData, writes it under "Water", clones it with the context, and its
 * Activator reads it back. The Specification lists the input port context and then the output port
 * context, and SetupPorts binds ports[0] and ports[1] to that water data. It either only sets the
 * ports up, or also connects them using the water flow condition tag. When the state property
 * changes, the new value goes to the pressure processor on the input port's first input
 * connection. The schema symbol factory returns an empty group node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using DynamicProperty = LorsaRa.Common.Collections.DynamicProperty;
using Resources = AlvoNor.Products.Properties.Resources;
using LorsaRa.Common.Collections;
using Collections = LorsaRa.Common.Collections;
using Flows = LorsaRa.Physics.Flows;

namespace LorsaRa.Products.HVAC.Components.Pump
{
    /// <summary>
    /// Specification of the pump data.
    /// </summary>
    public abstract class Data : Components.Data
    {
        /// <summary>
        /// Property of <see cref="Water"/>.
        /// </summary>
        public static readonly IProperty WaterProperty =
            Helper.PropertyOf<Data>(
                "Water",
                false,
                false,
                new ResourceValue<string>("Water_Name"));

        /// <summary>
        /// Backing field for Water; the Activator and DoClone assign it directly instead of going
        /// through the setter.
        /// </summary>
        private PressureData _water;

        /// <summary>
        /// Water input and output connection characteristics.
        /// </summary>
        public PressureData Water
        {
            get => _water;

            // The changed flag compares references, so assigning the same instance again is not
            // treated as a change.
            set => base.SetValue(
                WaterProperty.Name,
                !ReferenceEquals(value, _water),
                value,
                ref _water);
        }

        /// <inheritdoc cref="IDynamicPropertiesExtended.AvailableProperties"/>
        public override IEnumerable<IProperty> AvailableProperties =>
            Collections.Helper.Concat(
                base.AvailableProperties, WaterProperty);

        #region ISerializable

        /// <inheritdoc cref="ISerializable.Serialize"/>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // The key "Water" must match the name read in Activator.FillProperties.
            data.AddReferenceType(_water, "Water");
        }

        #endregion

        /// <inheritdoc cref="Product.DoClone"/>
        protected override object DoClone(object context)
        {
            Data n = base.DoClone(context) as Data;

            // The water data is cloned with the same context used for the base clone.
            n._water = _water.CloneWithContext(context);

            return n;
        }

        /// <summary>
        /// <see cref="Components.Data.Activator"/> inheritor.
        /// </summary>
        public abstract class Activator : Components.Data.Activator
        {
            /// <inheritdoc cref="Activator.FillProperties"/>
            public override void FillProperties(
                IDeserializationData data,
                object item)
            {
                // Base values are filled first; the as-cast leaves the field null when the stored
                // value is not a PressureData.
                base.FillProperties(data, item);

                (item as Data)._water =
                    data.GetPropertyValue("Water") as PressureData;
            }
        }
    }

    /// <summary>
    /// Pump schema symbol factory.
    /// </summary>
    public class SchemaSymbolFactory : Products.SchemaSymbolFactory
    {
        /// <inheritdoc cref="Element.ElementSchemaSymbolFactory{T}"/>
        public SchemaSymbolFactory(Specification specification) : base(specification)
        {
        }

        /// <inheritdoc cref="Element.ElementSchemaSymbolFactory{T}.CreateNode"/>
        protected override ISceneNode<Vector2> CreateNode()
        {
            // This symbol has no geometry, only an empty group.
            return new GroupNode();
        }
    }

    /// <summary>
    /// Specification of the pump.
    /// </summary>
    public abstract class Specification : Components.Specification
    {
        /// <summary>
        /// Context of port Water input.
        /// </summary>
        public static readonly MultiCultureContext<Guid> WaterInputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{2630C547-09ED-4451-B959-5B4D356368DB}"),
                new ResourceValue<string>("WaterInputPort_Name"));

        /// <summary>
        /// Context of port Water output.
        /// </summary>
        public static readonly MultiCultureContext<Guid> WaterOutputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{DB0B456A-8877-4F5A-A154-89570331197B}"),
                new ResourceValue<string>("WaterOutputPort_Name"));

        #region ISpecification members

        /// <inheritdoc cref="ISpecification.Name"/>
        public override string Name => Resources.Pump;

        #endregion

        /// <summary>
        /// <see cref="Data"/> member.
        /// </summary>
        new public Data Data
        {
            // The as-cast returns null when the stored data is not a pump Data, and Data.Water
            // then throws in SetupPorts.
            get => base.Data as Data;

            set => base.Data = value;
        }

        /// <summary>
        /// <see cref="SpecificationWithPorts.PortContexts"/> implementation.
        /// </summary>
        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            // The yield order fixes the port indices used below: ports[0] is the water input and
            // ports[1] the water output.
            get
            {
                yield return WaterInputPortContext;
                yield return WaterOutputPortContext;
            }
        }

        /// <summary>
        /// <see cref="SpecificationWithPorts.SetupPorts"/> implementation.
        /// </summary>
        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            // ownerPorts selects between only configuring the two ports with the water data and
            // also connecting them under the water flow condition tag.
            if(ownerPorts)
            {
                Helper.SetupPorts(this, ports[0], ports[1], Data.Water);
            }
            else
            {
                // The returned connection is not kept here.
                Helper.SetupAndConnectPorts(
                  this,
                  ports[0],
                  ports[1],
                  Data.Water,
                  Flows.Helper.WaterFlowConditionTag);
            }
        }

        /// <summary>
        /// <see cref="SpecificationWithContexts.ValidateData"/>.
        /// </summary>
        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            // Checks the value against the pump Data type after the base validation has run.
            ValidationHelper.ValidateArgument<Data>(data, "Data", true);
        }

        /// <summary>
        /// <see cref="Specification.DoOnPropertyChanged"/> implementation.
        /// </summary>
        protected override void DoOnPropertyChanged(
            DynamicProperty property,
            object newValue,
            object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // Only changes to the state property are forwarded; every other property stops at the
            // base handling.
            if(property.DefaultContextProperty == Flows.Helper.StateProperty)
            {
                // The unboxing cast requires the new value to be a boxed double; a boxed int or a
                // null would throw.
                double state = (double)newValue;

                // First() throws if the input port has no input connection; the state is applied
                // in the context of the property that changed.
                Flows.Characteristics.Pressure.Processor.SetPressureState
                (
                    Ports[0].InputConnections.First(),
                    property.Context,
                    state
                );
            }
        }

        /// <inheritdoc cref="Specification.CreateSchemaSymbolFactory"/>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            // Each call creates a new factory bound to this specification.
            return new SchemaSymbolFactory(this);
        }
    }
}
