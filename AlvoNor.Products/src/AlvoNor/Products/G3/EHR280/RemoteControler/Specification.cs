/*
 * Defines the EHR280 remote controller as a regulator Data and Specification pair, each created
 * during deserialization by its nested Activator. The specification takes its display name from
 * the resources. It offers no set of valid states and no state names.
 */
namespace AlvoNor.Products.G3.EHR280.RemoteControler;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9.MINIREG;
using Resources = Properties.Resources;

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
}

/// <summary>
/// The specification for the remote control.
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
public class Specification : LorsaRa.Products.Regulators.Specification
{
    [Activator]
    public new class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }

    /// <summary>
    /// Null means the remote controller exposes no containment of allowed states.
    /// </summary>
    public override IContainment<double> ValidStates => null;

    public override string Name => Resources.G3_EHR_RemoteControler_Name;

    /// <summary>
    /// Returns null for every state value.
    /// </summary>
    public override INameDescription GetStateName(double state)
    {
        return null;
    }
}
