/*
 * Defines the filter specification: air input and output ports wired to the filter's air data, a
 * filtration class, and a pressure state derived from that class. The class is serialized, copied
 * into a dynamic property on the owner product, and exposed as a settings sub-property of the
 * product's specification. Changing the class, or assigning contexts to a connection, recomputes
 * the state through GetFilterState and writes it for each context, or for the null context when
 * there are none. SetupPorts applies the current states to a new connection for each context and
 * tags the connection as an air inlet.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using System;
using System.Collections.Generic;
using System.Linq;
using ResourcesPhysics = LorsaRa.Physics.Properties.Resources;
using ResourcesCommon = LorsaRa.Common.Properties.Resources;
using ResourcesProducts = AlvoNor.Products.Properties.Resources;
using FlowsHelper = LorsaRa.Physics.Flows.Helper;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.HVAC.Components.Filter
{
    [System.Diagnostics.DebuggerDisplay("{Name} - {FiltrationClass}")]
    public abstract class Specification : Components.Specification
    {
        #region Public fields
        public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{0DC0570E-45F2-4B7E-B378-ED044C84C952}"),
            new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{4D3BBE72-9F66-49A8-AC5B-286B18CC6ABB}"),
            new ResourceValue<string>("AirOutputPort_Name"));
        #endregion

        #region FilterState
        /// <summary>
        /// Dynamic property on the owner product that SetToOwner fills with FiltrationClass.
        /// </summary>
        public static readonly DynamicProperty FiltrationClassProperty = DynamicProperty.RegisterUnset<FiltrationClasses>("FiltrationClass", typeof(Product), false, true, null, true);
        public static readonly IProperty FiltrationClassIProperty;
        #endregion

        static Specification()
        {
            Metadata.Name.SetValue(FiltrationClassProperty.Metadata, new ResourceValue<string>("FiltrationClass"));
            Metadata.Group[FiltrationClassProperty.Metadata] = ResourcesCommon.Group_Technical;
            // Wraps FiltrationClass as a sub-property of the product's specification in the
            // settings group. The metadata marks its value read-only while leaving the property
            // itself not read-only.
            var filtrationClassIProperty = PropertyHelper.SubProperty(Product.SpecificationProperty, PropertyHelper.PropertyOf<Specification>($"{nameof(FiltrationClass)}", true, false));
            Metadata.Name.SetValue(filtrationClassIProperty.Metadata, new ResourceValue<string>($"{nameof(FiltrationClass)}"));
            Metadata.IsReadOnlyValueAccess[filtrationClassIProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[filtrationClassIProperty.Metadata] = true;
            Metadata.IsReadOnly[filtrationClassIProperty.Metadata] = false;
            Metadata.Group[filtrationClassIProperty.Metadata] = ResourcesCommon.Group_Settings;
            FiltrationClassIProperty = filtrationClassIProperty;
        }

        public override string Name
        {
            get => ResourcesProducts.Filter;
        }

        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        /// <summary>
        /// Holds the enum's default value until it is set or loaded.
        /// </summary>
        private FiltrationClasses _filtrationClass = default;
        public FiltrationClasses FiltrationClass
        {
            get => _filtrationClass;
            set => SetValue(nameof(FiltrationClass), value != _filtrationClass, value, ref _filtrationClass);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(_filtrationClass, nameof(FiltrationClass));
        }

        public new abstract class Activator : ContextualSpecification.Activator
        {
            public override void FillProperties(IDeserializationData data, Object item)
            {
                // The stored value is unboxed straight into the field, which bypasses the setter
                // and its SetValue call.
                base.FillProperties(data, item);
                (item as Specification)._filtrationClass = (FiltrationClasses)data.GetPropertyValue(nameof(FiltrationClass));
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

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            if (ownerPorts)
            {
                this.SetupPorts(ports[0], ports[1], Data.Air);
            }
            else
            {
                // No tag is passed here; the air-inlet tag is applied after the pressure states,
                // through the fast setter.
                var connection = this.SetupAndConnectPorts(ports[0], ports[1], Data.Air, null);

                // A null Contexts uses the null context. This checks only for null, so an empty
                // array sets no state.
                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                    {
                        connection
                            .SetPressureState(context.Id, this.State(context.Id));
                    }
                }
                else
                {
                    connection
                        .SetPressureState(null, this.State(null));
                }

                connection.SetFlowConnectionTagFast(FlowsHelper.AirInletFlowConditionTag);
            }
        }

        protected override void ValidateData(Object data)
        {
            base.ValidateData(data);
            ValidationHelper.ValidateArgument<Data>(data, nameof(Data), true);
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, Object newValue, Object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // State changes go to the first input connection on the input port; First throws if
            // there is none.
            if (property.DefaultContextProperty == FlowsHelper.StateProperty)
            {
                var value = (Double)newValue;
                Ports[0].InputConnections.First().SetPressureState(property.Context, value);
            }
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory() => new SchemaSymbolFactory(this);

        protected override void SetContextsToConnection(IConnection connection, IContext<string>[] contexts)
        {
            base.SetContextsToConnection(connection, contexts);
            // New contexts each need a state, so the states are reapplied from the filtration
            // class.
            SetStateToConnections();
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The class is stored on the owner before the base set-to-owner step runs.
            Owner[FiltrationClassProperty] = FiltrationClass;
            return base.SetToOwner(updateAppearances);
        }

        protected override Boolean IsSetRequired(EventArgs args, String propertyName)
        {
            // A filtration class change always requires setting to the owner, which stores the
            // class through SetToOwner.
            return
                base.IsSetRequired(args, propertyName) ||
                (propertyName == nameof(FiltrationClass));
        }

        protected override void DoOnPropertyChanged(String propertyName, Object newValue = null, Object oldValue = null)
        {
            // Base handling runs first; a filtration class change then recomputes and writes the
            // state.
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(FiltrationClass))
            {
                SetStateToConnections();
            }
        }

        protected virtual void SetStateToConnections()
        {
            var state = GetFilterState(this.FiltrationClass);

            // Null and empty contexts both map to a single state for the null context.
            if (Contexts.IsNullOrEmpty())
            {
                this.SetState(null, state);
            }
            else
            {
                foreach (var context in Contexts)
                {
                    this.SetState(context.Id, state);
                }
            }
        }

        /// <summary>
        /// Every class maps to 1.0 here; derived specifications can override this to vary the state
        /// by class.
        /// </summary>
        protected virtual Double GetFilterState(FiltrationClasses filtrationClass) => 1.0;
    }
}
