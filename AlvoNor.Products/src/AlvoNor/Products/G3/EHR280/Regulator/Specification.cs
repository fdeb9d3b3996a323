/*
 * Models the EHR280 fan regulator, whose data holds five allowed states. The specification exposes
 * those states and, through ComputeState, picks the lowest state at which the fan characteristic
 * gives more than the requested pressure gradient. It falls back to the full state 1 when none
 * does.
 */
namespace AlvoNor.Products.G3.EHR280.Regulator;

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using Resources = Properties.Resources;

using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Common.Collections;

public class Data : LorsaRa.Products.Regulators.Data
{
    [Activator]
    public new class Activator : LorsaRa.Products.Specifications.Data.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }

    public Data() : base()
    {
        // The states are listed in ascending order, and ComputeState depends on that to return the
        // lowest state that meets the request.
        _validStates = new EnumerableContainment<double>([.2, .4, .6, .8, 1]);
    }

    private EnumerableContainment<double> _validStates;
    public EnumerableContainment<double> ValidStates => _validStates;
}

/// <summary>
/// The specification for the EHR280's regulator.
/// </summary>
/// <remarks>
/// <para>History</para>
/// <list type="table">
/// <listheader>
/// <term>Version</term>
/// <description>Description</description>
/// </listheader>
/// <item>
/// <term>2.0.0.0</term>
/// <description> Initial implementation. </description>
/// </item>
/// </list>
/// </remarks>
public class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
{
    [Activator]
    public new class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }

    public new Data Data
    {
        get => base.Data as Data;
        set => base.Data = value;
    }
    /// <summary>
    /// Forwards to the data's list, so the states seen by callers and by ComputeState are the same.
    /// </summary>
    public override IContainment<double> ValidStates => Data.ValidStates;

    /// <summary>
    /// Example: with a request of 100 for the pressure gradient, suppose state 0.2 gives 80 and 0.4
    /// gives 120; 0.4 is set for the context and the loop stops. An exact match of 100 does not
    /// count, because the test is strictly greater.
    /// </summary>
    public void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
    {
        foreach (var s in Data.ValidStates)
        {
            var pg = characteristic.VolumeFlowToPressureGradient(s, requestedVolumeFlow);

            if (pg > requestedPressureGradient)
            {
                SetState(context, s);
                return;
            }
        }

        // Reached only when no listed state exceeds the request, so the regulator runs at full
        // state.
        SetState(context, 1);
    }

    /// <summary>
    /// Returns null; no display name is provided for any state.
    /// </summary>
    public override INameDescription GetStateName(double state)
    {
        return null;
    }
}
