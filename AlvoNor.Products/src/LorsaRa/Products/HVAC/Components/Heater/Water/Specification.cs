/*
 * Defines a water heater product with four ports, two on the air path and two on the water path,
 * plus an optional regulator product, serialization and an activator base. Port order matters:
 * PortContexts yields air in, air out, water in and water out, and SetupPorts and the flow code
 * use indexes 0 to 3 in that same order. For non-owner ports, the air and water connections each
 * receive the heater state for every context and are made dependent on each other. A regulator is
 * accepted only when its specification passes IsValidRegulator.
 */
using System;
using System.Collections.Generic;

using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;

using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Water;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.Regulators;

namespace LorsaRa.Products.HVAC.Components.Heater.Water;

public abstract partial class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecificationWithRegulator
{
    #region CONTEXTS
    public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(Guid.Parse("{865140CB-2147-467A-9926-C5E7FE721DB4}"), new ResourceValue<string>("AirInputPort_Name"));

    public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(Guid.Parse("{C8143383-ECE9-4424-8BDF-08A23BD0C5C5}"), new ResourceValue<string>("AirOutputPort_Name"));

    public static readonly MultiCultureContext<Guid> WaterInputPortContext = new MultiCultureContext<Guid>(Guid.Parse("{830202F1-B0D5-49F4-AE36-1B8BB9C9F1AC}"), new ResourceValue<string>("WaterInputPort_Name"));

    public static readonly MultiCultureContext<Guid> WaterOutputPortContext = new MultiCultureContext<Guid>(Guid.Parse("{D6100245-56AD-477B-B19C-CF38E396E820}"), new ResourceValue<string>("WaterOutputPort_Name"));

    /// <summary>
    /// The order here fixes which index each port gets in SetupPorts and in the flow handlers.
    /// </summary>
    protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
    {
        get
        {
            yield return AirInputPortContext;
            yield return AirOutputPortContext;
            yield return WaterInputPortContext;
            yield return WaterOutputPortContext;
        }
    }
    #endregion

    #region PORTS
    protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
    {
        // Owner ports are only set up from the air and water sections. Connecting them and pushing
        // states happens only in the other branch.
        if (ownerPorts)
        {
            Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
            Products.Specifications.Flows.Helper.SetupPorts(this, ports[2], ports[3], Data.Water);
        }
        else
        {
            Connection airConnection = Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, Physics.Flows.Helper.AirInletFlowConditionTag);
            Connection waterConnection = Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[2], ports[3], Data.Water, Physics.Flows.Helper.WaterFlowConditionTag);

            // With contexts, the state is read and pushed separately for each context id, so two
            // contexts give two calls on each connection. Without contexts, one state under the
            // null context is used.
            if (Contexts is not null)
            {
                foreach (IContext<string> context in Contexts)
                {
                    double state = this.State(context.Id);

                    airConnection.SetWaterHeatingStateState(context.Id, state);
                    waterConnection.SetWaterHeatingStateState(context.Id, state);
                }
            }
            else
            {
                double state = this.State(null);

                airConnection.SetWaterHeatingStateState(null, state);
                waterConnection.SetWaterHeatingStateState(null, state);
            }

            // Each connection is registered as a dependent of the other, in both directions, which
            // ties the air and water sides together.
            airConnection.AddDependent(waterConnection);
            waterConnection.AddDependent(airConnection);
        }
    }
    #endregion

    #region DATA
    protected override void ValidateData(object data)
    {
        base.ValidateData(data);

        // Beyond the base checks, the data must also pass validation as this namespace's Data
        // type.
        ValidationHelper.ValidateArgument<Data>(data, "Data", true);
    }
    #endregion

    #region PROPERTIES
    public override string Name => AlvoNor.Products.Properties.Resources.WaterHeater;
    #endregion

    #region APPEARANCE
    protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
    {
        return new SchemaSymbolFactory(this);
    }
    #endregion

    #region REGULATOR
    private Product _regulator = null;
    /// <summary>
    /// Gives a typed view of the base Data. The getter returns null when the base data is of
    /// another type.
    /// </summary>
    public new Data Data { get => base.Data as Data; set => base.Data = value; }

    public Product Regulator
    {
        get { return _regulator; }
        set
        {
            // Assigning the same instance again returns early, so neither validation nor SetValue
            // runs.
            if (ReferenceEquals(value, _regulator)) return;

            Regulators.ISpecification specification = null;
            if (value is not null)
                specification = value.Specification as Regulators.ISpecification;

            // A product whose specification is not a Regulators.ISpecification leaves
            // specification null here. IsValidRegulator rejects null, so that product also throws.
            // Assigning null skips the check and clears the regulator.
            if (value is not null && !IsValidRegulator(specification))
                throw new InvalidOperationException("Regulator is not usable with this specification");

            SetValue(nameof(Regulator), value, ref _regulator, true);
        }
    }

    public virtual bool IsValidRegulator(Regulators.ISpecificationBase specification)
    {
        // Only water mixing valve specifications qualify. Derived specifications can change this
        // by overriding the method.
        return specification is Products.HVAC.Components.WaterMixingValve.Specification;
    }
    #endregion

    #region XML
    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);

        data.AddReferenceType<Product>(_regulator, nameof(Regulator));
    }

    public abstract class Activator : ContextualSpecification.Activator
    {
        public override void FillProperties(IDeserializationData data, object item)
        {
            // The value goes through the Regulator setter, so a stored product that fails
            // IsValidRegulator throws during loading.
            base.FillProperties(data, item);

            (item as Specification).Regulator = data.GetPropertyValue(nameof(Regulator)) as Product;
        }
    }
    #endregion
}
