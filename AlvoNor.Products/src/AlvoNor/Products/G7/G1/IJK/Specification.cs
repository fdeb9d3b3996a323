/*
 * Extends the damper specification with a pressure state value and keeps its price list key in
 * step with its type. The static constructor registers PressureState as a sub-property of the
 * product specification property in the settings group, and SettingsProperties adds it to the
 * inherited list. PressureState reads the state stored under no context and writes it for every
 * context and for no context. A change to any property ending in DP.State always requires a set,
 * and each set to the owner refreshes the price list key first.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.IJK;

/// <summary>
/// Представляет параметры конкретного воздушного клапана.
/// </summary>
public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification, ISpecification
{
    /// <summary>
    /// Состояние.
    /// </summary>
    public static IProperty StateProperty;

    /// <inheritdoc/>
    public new Data Data
    {
        get => base.Data as Data;
        set => base.Data = value;
    }
    
    /// <summary>
    /// Падение давления.
    /// </summary>
    public double PressureState
    {
        // Reads only the value stored under the null context, which the setter writes last.
        get => LorsaRa.Physics.Flows.Helper.State(this, null);
        set
        {
            // When Contexts is null, only the null-context state is written.
            if (Contexts != null)
                foreach (var context in Contexts)
                    LorsaRa.Physics.Flows.Helper.SetState(this, context.Id, value);

            LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
        }
    }

    /// <inheritdoc />
    public override IEnumerable<IProperty> SettingsProperties => base.SettingsProperties.Concat(StateProperty);
    
    /// <summary>
    /// Реализация <see cref="LorsaRa.Products.HVAC.Components.Damper.Specification.Activator"/>
    /// для типа <see cref="Specification"/>.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
    {
        /// <inheritdoc />
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }

    static Specification()
    {
        // Регистрация свойства PressureState.
        StateProperty = LorsaRa.Products.Product.SpecificationProperty.SubProperty(
            LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("PressureState"));
        // Sets the group, the localized name and three read-only flags in the property's metadata.
        Metadata.Group[StateProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        Metadata.Name[StateProperty.Metadata] = Properties.Resources.G7_G1_IJK_PressureState;
        Metadata.IsReadOnly[StateProperty.Metadata] = false;
        Metadata.IsReadOnlyValue[StateProperty.Metadata] = true;
        Metadata.IsReadOnlyValueAccess[StateProperty.Metadata] = false;
    }

    /// <inheritdoc />
    public void UpdateTypeAndPriceListKey()
    {
        Helper.SetPriceListKeyFromType(this);
    }

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return new Model3DFactory(this);
    }

    protected override bool IsSetRequired(EventArgs args, string propertyName)
    {
        // Any property path ending in DP.State forces the set, whatever the base would decide; a
        // null name goes to the base.
        if (propertyName != null && propertyName.EndsWith("DP.State"))
            return true;
        
        return base.IsSetRequired(args, propertyName);
    }

    protected override bool SetToOwner(bool updateAppearances)
    {
        // The price list key is refreshed before the base set so that the owner receives the
        // current key.
        UpdateTypeAndPriceListKey();
        return base.SetToOwner(updateAppearances);
    }
}
