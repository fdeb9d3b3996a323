/*
 * Rebuilds the unit's list of description sections from its specification, keeps each branch's
 * requested volume flow inside that branch's allowed domain, and writes starting flows onto the
 * input ports of connection paths for every calculation context. It also picks the ambience noise
 * of the first component that has one, and subscribes or unsubscribes the handlers that watch
 * branches and component specifications. CheckComponent and ReplaceComponent work as a pair on a
 * chain of components. When a neighbouring pair has incompatible port regions, the neighbour is
 * swapped for a compatible catalog product and the connection data is rewired. If no such product
 * exists, the rest of the chain in that direction is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.Connections;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units.Universal;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Project
{
    public partial class UnitData : NotifyPropertyChange, IDeserializable, ISerializable, ICustomTypeDescriptor
    {
        /// <summary>
        /// Fills Description with UnitDescription sections, each a header resource key plus item
        /// keys. Only the six G3 Duovent specification types get sections. Sections appear in the
        /// order they are added: design-specific ones first, then dismountable, exterior and
        /// transport-module sections.
        /// </summary>
        void RegenerateDescription()
        {
            // Clearing first lets the method run again without stacking a second copy of every
            // section.
            Description.Clear();

            // A null HVACUnit gives a null spec, which matches none of the type tests below, so
            // Description stays empty.
            var spec = HVACUnit?.Specification;
            if
            (
                spec is AlvoNor.Products.G3.DuoventCompact2018.Specification ||
                spec is AlvoNor.Products.G3.DuoventCompactDVTop2018.Specification ||
                spec is AlvoNor.Products.G3.DuoventCompactRV2018.Specification ||
                spec is AlvoNor.Products.G3.DuoventCompactRVTOP.Specification ||
                spec is AlvoNor.Products.G3.DuoventModularRV.Specification ||
                spec is AlvoNor.Products.G3.DuoventModularDV.Specification
            )
            {
                // A design value with no case here adds nothing in the switch, but the
                // dismountable, exterior and transport checks after it still run.
                var unitDesign = spec.Value<AlvoNor.Products.UnitDesign>(AlvoNor.Products.Helper.UnitDesignProperty);
                switch (unitDesign)
	            {
                    case AlvoNor.Products.UnitDesign.Lacquered:
                        {
                            UnitDescription unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("LacqueredDesignHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("LacqueredDesignItem1"));
                            unitDescription.Items.Add(new ResourceValue<string>("LacqueredDesignItem2"));
                            Description.Add(unitDescription);
                        }
                        break;
                    case AlvoNor.Products.UnitDesign.Basin:
                        {
                            UnitDescription unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("PoolDesignHeader");
                            // The loop runs i = 1 to 9, so it adds the nine keys PoolDesignItem1
                            // through PoolDesignItem9.
                            for (int i = 1; i < 10; i++)
                                unitDescription.Items.Add(new ResourceValue<string>("PoolDesignItem" + i));
                            Description.Add(unitDescription);
                        }
                        break;
                    case AlvoNor.Products.UnitDesign.SPMAG:
                        {
                            UnitDescription unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("SPMAGHeader");
                            // Same bounds as the pool design: SPMAGItem1 through SPMAGItem9, nine
                            // items.
                            for (int i = 1; i < 10; i++)
                                unitDescription.Items.Add(new ResourceValue<string>("SPMAGItem" + i));
                            Description.Add(unitDescription);
                        }
                        break;
                    case AlvoNor.Products.UnitDesign.Standard:
                        {
                            UnitDescription unitDescription = new UnitDescription();
                            // This header-only section carries no items and is followed by the
                            // per-part sections for enclosure, motor, exchangers and so on.
                            unitDescription.Header = new ResourceValue<string>("StandardDesignHeader");
                            Description.Add(unitDescription);

                            unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("EnclosureHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("EnclosureItem1"));
                            unitDescription.Items.Add(new ResourceValue<string>("EnclosureItem2"));
                            Description.Add(unitDescription);

                            unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("MotorHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("MotorItem1"));
                            unitDescription.Items.Add(new ResourceValue<string>("MotorItem2"));
                            Description.Add(unitDescription);

                            unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("ExchangersHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("ExchangersItem1"));
                            unitDescription.Items.Add(new ResourceValue<string>("ExchangersItem2"));
                            unitDescription.Items.Add(new ResourceValue<string>("ExchangersItem3"));
                            Description.Add(unitDescription);

                            unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("RecuperationHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("RecuperationItem1"));
                            unitDescription.Items.Add(new ResourceValue<string>("RecuperationItem2"));
                            unitDescription.Items.Add(new ResourceValue<string>("RecuperationItem3"));
                            Description.Add(unitDescription);

                            // A sealing section is placed between the recuperation and filter
                            // sections, and only for the three RV specification types. The
                            // compact, DV-top and modular DV types fall through and get none.
                            if (spec is AlvoNor.Products.G3.DuoventCompactRV2018.Specification)
                            {
                                // The spec data is cast to recuperator unit data, and its
                                // recuperator's own specification data is cast to the
                                // model-specific recuperator data. A failed cast there gives null,
                                // and the helper then receives a null characteristic.
                                var recuperationCharacteristic = (((spec as AlvoNor.Products.G3.DuoventCompactRV2018.Specification).Data as LorsaRa.Products.HVAC.Units.Recuperator.Data)?.Recuperator).Specification?.Data as AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator.Data;
                                AddSealingDescription(Description, recuperationCharacteristic?.RecuperationCharacteristic as AlvoNor.Products.RV.RecuperationCharacteristic);
                            }
                            else if (spec is AlvoNor.Products.G3.DuoventCompactRVTOP.Specification)
                            {
                                // This type builds its sealing section inline rather than through
                                // AddSealingDescription, so that its contact branch can use its
                                // own RVTOP description key.
                                var recuperationCharacteristic = (((spec as AlvoNor.Products.G3.DuoventCompactRVTOP.Specification).Data as LorsaRa.Products.HVAC.Units.Recuperator.Data)?.Recuperator).Specification?.Data as AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Data;

                                var characteristic = recuperationCharacteristic?.RecuperationCharacteristic as AlvoNor.Products.RV.RecuperationCharacteristic;
                                // Any sealing type other than Labyrinth falls into the contact
                                // branch; no characteristic adds no sealing section, as in the helper.
                                if (characteristic?.Sealing == AlvoNor.Products.RV.SealingTypes.Labyrinth)
                                {
                                    unitDescription = new UnitDescription();
                                    unitDescription.Header = new ResourceValue<string>("RotorSealing_Labyrinth_Header");
                                    unitDescription.Items.Add(new ResourceValue<string>("RotorSealing_Labyrinth_Description"));
                                    Description.Add(unitDescription);
                                }
                                else if (characteristic != null)
                                {
                                    unitDescription = new UnitDescription();
                                    unitDescription.Header = new ResourceValue<string>("RotorSealing_Contact_Header");
                                    unitDescription.Items.Add(new ResourceValue<string>("RotorSealing_Contact_Description_RVTOP"));
                                    Description.Add(unitDescription);
                                }
                            }
                            else if (spec is AlvoNor.Products.G3.DuoventModularRV.Specification)
                            {
                                var recuperationCharacteristic = (((spec as AlvoNor.Products.G3.DuoventModularRV.Specification).Data as LorsaRa.Products.HVAC.Units.Recuperator.Data)?.Recuperator).Specification?.Data as AlvoNor.Products.G3.DuoventModularRV.Recuperator.Data;
                                AddSealingDescription(Description, recuperationCharacteristic?.RecuperationCharacteristic as AlvoNor.Products.RV.RecuperationCharacteristic);
                            }

                            unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("FilterHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("FilterItem1"));
                            Description.Add(unitDescription);

                            unitDescription = new UnitDescription();
                            unitDescription.Header = new ResourceValue<string>("DamperHeader");
                            unitDescription.Items.Add(new ResourceValue<string>("DamperItem1"));
                            Description.Add(unitDescription);
                        }
                        break;
		        }

                // This check sits outside the switch, so it applies to every design value,
                // including those with no case.
                if (spec != null && spec.Value<bool>(AlvoNor.Products.Helper.IsDismountableProperty))
                {
                    UnitDescription unitDescription = new UnitDescription();
                    unitDescription.Header = new ResourceValue<string>("DismountableDesignHeader");
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem1"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem2"));
                    // The two InvariantValue entries split the thirteen items into groups of two,
                    // five and four resource items.
                    unitDescription.Items.Add(new InvariantValue<string>(""));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem3"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem4"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem5"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem6"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem7"));
                    unitDescription.Items.Add(new InvariantValue<string>(""));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem8"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem9"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem10"));
                    unitDescription.Items.Add(new ResourceValue<string>("DismountableDesignItem11"));
                    Description.Add(unitDescription);
                }

                // The exterior block reuses the EnclosureHeader key with EnclosureItem3. A
                // Standard unit that is also exterior therefore lists two enclosure sections.
                if (spec != null && spec.Value<bool>(AlvoNor.Products.Helper.ExteriorDesignProperty))
                {
                    UnitDescription unitDescription = new UnitDescription();
                    unitDescription.Header = new ResourceValue<string>("ExteriorDesignHeader");
                    Description.Add(unitDescription);

                    unitDescription = new UnitDescription();
                    unitDescription.Header = new ResourceValue<string>("EnclosureHeader");
                    unitDescription.Items.Add(new ResourceValue<string>("EnclosureItem3"));
                    Description.Add(unitDescription);

                    unitDescription = new UnitDescription();
                    unitDescription.Header = new ResourceValue<string>("ProtectionRoofHeader");
                    unitDescription.Items.Add(new ResourceValue<string>("ProtectionRoofItem1"));
                    unitDescription.Items.Add(new ResourceValue<string>("ProtectionRoofItem2"));
                    unitDescription.Items.Add(new ResourceValue<string>("ProtectionRoofItem3"));
                    unitDescription.Items.Add(new ResourceValue<string>("ProtectionRoofItem4"));
                    Description.Add(unitDescription);
                }

                // The transport modules are read from spec.Owner, not from spec itself. spec is
                // non-null here because it passed one of the type tests above.
                if (!spec.Owner.Value<AlvoNor.Products.TransportModuleData[]>(AlvoNor.Products.Helper.TransportModulesProperty).IsNullOrEmpty())
                {
                    UnitDescription unitDescription = new UnitDescription();
                    unitDescription.Header = new ResourceValue<string>("TransportModulesInfoHeader");
                    unitDescription.Items.Add(new ResourceValue<string>("TransportModulesInfoText"));
                    Description.Add(unitDescription);
                }
            }
        }

        /// <summary>
        /// For every branch that has a domain, each context's requested volume flow is checked
        /// against the domain, and any value outside it is replaced by the domain's midpoint.
        /// Values already inside are left untouched.
        /// </summary>
        public void SetRequestedVolumeFlowToValidValue()
        {
            foreach (var branch in this.Branches)
            {
                var domain = branch.Domain;
                // A branch with a null domain is skipped for all contexts.
                if (domain != null)
                foreach (var context in this.Contexts)
                {
                    var volumeFlow = branch.GetRequestedVolumeFlow(context.Id);
                        if (!domain.Contains(volumeFlow))
                        {
                            // Midpoint example: a domain with FromValue 100 and Length 400 sets
                            // the flow to 100 + 200 = 300.
                            branch.SetRequestedVolumeFlow(context.Id, domain.FromValue + domain.Length() / 2);

                        }
                }
            }
        }

        /// <summary>
        /// Builds one Flow per context for every flow tag that has a connection path. It is stored
        /// on that path's input port under a context-specific key.
        /// </summary>
        void SetInputFlows(IEnumerable<ConnectionPath> connectionPaths, string[] flowConnectionTags, string[] contexts)
        {
            bool hasCooler = false;
            string coolingMedium = null;
            // Any stops at the first reversible direct evaporator. coolingMedium therefore holds
            // the medium of the last evaporator inspected, or of the last evaporator in the branch
            // when none is reversible. It stays null when the branch has none or AirInletBranch is
            // null.
            if (AirInletBranch != null)
                hasCooler = AirInletBranch.AllComponents.Any(p =>
                    {
                        var s = p.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification;
                        if(s != null)
                        {
                            coolingMedium = s.Owner.Value<string>(AlvoNor.Products.Helper.CoolingMediumProperty);
                            return s.IsReversible;
                        }
                        return false;
                    }
                );

            foreach (var flowConnectionTag in flowConnectionTags)
            {
                // A tag with no matching path gets no input flow in any context.
                var path = connectionPaths.FindAlongFlowTag(flowConnectionTag);
                if (path != null)
                    foreach (string context in contexts)
                    {
                        // The branch data is looked up per context and tag, so each context can
                        // carry its own input flow and requested volume flow.
                        var branchData = GetBranchData(context, flowConnectionTag);

                        var inputFlow = new Flow();
                        branchData.InputFlow.CopyTo(inputFlow, false);
                        // Whatever volume flow the copied input flow held is overwritten by the
                        // branch's requested volume flow.
                        inputFlow.SetVolumeFlow(branchData.RequestedVolumeFlow);

                        // The cooling medium is attached only to the direct evaporation flow, and
                        // may be written as null when no evaporator was found.
                        if (flowConnectionTag == LorsaRa.Physics.Flows.Helper.DirectEvaporationConditionTag)
                        {
                            inputFlow.SetValueFast(AlvoNor.Products.Helper.CoolingMediumProperty, coolingMedium);
                        }

                        
                        // With a reversible cooler, some winter input temperatures on the air
                        // inlet tag are forced to a fixed value. Which contexts get it depends on
                        // whether an HVAC unit is present.
                        if (hasCooler)
                        {
                            if (HVACUnit == null)
                            {
                                // With no HVAC unit, both winter contexts get the fixed
                                // temperature.
                                if ((context == Core.Contexts.WinterWithoutRecuperationContextId || context == AlvoNor.Core.Contexts.WinterContextId)
                                    && flowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
                                {
                                    inputFlow.SetTemperature(282.15);
                                }
                            }
                            else
                            {
                                // With an HVAC unit, only the winter-without-recuperation context
                                // is overridden, and the plain winter context keeps its copied
                                // temperature.
                                if (context == Core.Contexts.WinterWithoutRecuperationContextId && flowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
                                {
                                    inputFlow.SetTemperature(282.15);
                                }
                            }
                        }

                        // Every input flow gets the same fixed thermal capacity and air density,
                        // whatever the branch data held.
                        inputFlow.SetValueFast(LorsaRa.Physics.Flows.Helper.ThermalCapacityProperty, 1001d);
                        inputFlow.SetValueFast(LorsaRa.Physics.Flows.Helper.AirDensityProperty, 1.2);

                        // The key is built per context with ForContext. Each loop pass also
                        // creates a new Flow, so contexts never share an instance.
                        path.Input.DP.SetValueFast(LorsaRa.Physics.Flows.Connections.Helper.FlowProperty.ForContext(context), inputFlow);
                    }
            }
        }

        /// <summary>
        /// Keeps the unit's ports that either get a flow arrow or are water, water-cooling or
        /// direct-evaporation flow ports. ToArray returns a snapshot that later port changes do not
        /// alter.
        /// </summary>
        IList<IConnectionPort> GetUnitPortsForFlowDistribution()
        {
            return (Unit.Specification as SpecificationWithPorts).Ports.Where(p => Helper.AddArrowForPort(p) || LorsaRa.Physics.Flows.Connections.Helper.IsWaterFlowPort(p) || LorsaRa.Physics.Flows.Connections.Helper.IsWaterCoolingFlowPort(p) || LorsaRa.Physics.Flows.Connections.Helper.IsDirectEvaporationFlowPort(p)).ToArray();
        }
        
        /// <summary>
        /// Only the first component in AllComponents that has an ambience noise characteristic is
        /// used. Its acoustic data is scaled by the noise state of the first noise processor found
        /// on its input connections.
        /// </summary>
        INoise GetAmbienceNoise(string contextId)
        {
            INoise ambienceNoise = null;

            foreach (var product in AllComponents)
            {
                var ambienceNoiseCharacteristic = product.AmbienceNoiseCharacteristic();
                if (ambienceNoiseCharacteristic != null)
                {
                    var inputPaths = new List<ConnectionPath>();
                    var outputPorts = new List<IConnectionPort>();
                    LorsaRa.Common.Connections.Helper.FindInputsAndOutputs(product.Ports(), inputPaths, outputPorts);
                    // A noise state of 1 is used when no input connection carries a noise
                    // processor.
                    double noiseState = 1;
                    bool processorFound = false;
                    // TakeWhile stops the outer loop over paths once a processor is found, and the
                    // break ends the inner loop, so only the first processor counts.
                    foreach (var path in inputPaths.TakeWhile(p => !processorFound))
                        foreach (var connection in path.Connections)
                        {
                            var processor = connection.Processor<LorsaRa.Physics.Noises.Characteristics.Processor>();
                            if (processor != null)
                            {
                                noiseState = LorsaRa.Physics.Noises.Characteristics.Processor.NoiseState(connection, contextId);
                                processorFound = true;
                                break;
                            }
                        }

                    ambienceNoise = ambienceNoiseCharacteristic.AcousticData(noiseState);
                    // This break ends the search after the first component with a characteristic,
                    // even if later components also have one.
                    break;
                }
            }

            if (ambienceNoise != null && ambienceNoise.WeightFilter != WeightFilter.None)
                return ambienceNoise.ToFilteredNoise(WeightFilter.None); //Hodnota pro akusticke vypocet musi byt udavana neodfiltrovana

            // Null comes back when no component has the characteristic. Noise already without a
            // weighting filter is returned unchanged.
            return ambienceNoise;
        }

        /// <summary>
        /// With register true, handlers are attached to every branch and every component
        /// specification in the branches. With false, they are only detached.
        /// </summary>
        void RegisterBranchComponentsSpecificationSet(bool register)
        {
            foreach (var branch in Branches)
            {
                // Detaching before attaching keeps a branch from ending up with the handler twice
                // after repeated calls.
                branch.PropertyChanged -= OnBranchPropertyChanged;
                if (register)
                    branch.PropertyChanged += OnBranchPropertyChanged;

                foreach (var component in branch.AllComponents)
                {
                    var specification = component.Specification;
                    // The same detach-then-attach pattern keeps each component specification at
                    // one subscription at most.
                    specification.SpecificationSetStarted -= OnComponentSpecificationSetStarted;
                    if (register)
                        specification.SpecificationSetStarted += OnComponentSpecificationSetStarted;
                }
            }
        }

        /// <summary>
        /// Only a change of OutputIsValid on a branch triggers recomputing the unit's validity.
        /// Other property changes are ignored.
        /// </summary>
        void OnBranchPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.SinglePropertyName() == nameof(OutputIsValid))
                UpdateOutputIsValid();
        }

        /// <summary>
        /// Once branches exist, the start of any component's specification change detaches the
        /// branch and component handlers.
        /// </summary>
        void OnComponentSpecificationSetStarted(object sender, SpecificationSetEventArgs e)
        {
            if (BranchesCreated)
                RegisterBranchComponentsSpecificationSet(false);
        }

        /// <summary>
        /// Checks component i against its neighbour: i + 1 when direction is true, i - 1 when
        /// false. Returns true only when the chain was changed, either by replacing the neighbour
        /// in the array or by removing components beyond i in that direction.
        /// </summary>
        bool CheckComponent(Product[] components, int i, bool direction)
        {
            if (components == null)
                return false;

            if (i < 0 || i >= components.Length)
                return false;

            // There is no neighbour past either end. For example, direction true with i equal to
            // the last index returns false before any lookup.
            if (direction)
            {
                if (i == components.Length - 1)
                    return false;
            }
            else
            {
                if (i == 0)
                    return false;
            }

            // The neighbour is called previousComponent, but it is i + 1 for direction true and i
            // - 1 for false.
            var connections = Specification.Data.ProductConnectionsData;
            var testedComponent = components[i];
            var previousComponent = components[direction ? i + 1 : i - 1];

            LorsaRa.Products.Specifications.UniversalCompoundSpecificationData.ConnectionData connection = null;
            // A connection between the two must exist in ProductConnectionsData, because First
            // throws InvalidOperationException when nothing matches. With direction true, i is the
            // input product and i + 1 the output product.
            if (direction)
                connection = connections.First(d => d.OutputProduct == previousComponent && d.InputProduct == testedComponent);
            else
                connection = connections.First(d => d.InputProduct == previousComponent && d.OutputProduct == testedComponent);

            // Compatible port regions need no change, so false tells the caller the chain was left
            // as it was.
            bool areCompatible = RegionConnectionReactor.AreCompatible(connection.InputProductPort.Region(), connection.OutputProductPort.Region(), true, Helper.GetPortConditionTolerance(connection.InputProductPort.Region()));
            if (areCompatible)
                return false;

            // Passing !direction picks the neighbour: with direction true, replaceInputProduct is
            // false, so the output product, components[i + 1], is the one replaced.
            var replacement = ReplaceComponent(connection, !direction);

            // When no replacement is found, every component from the neighbour to the end of the
            // chain in that direction is removed. Example: with five components, i = 1 and
            // direction true, indices 2, 3 and 4 are removed.
            if (replacement == null)
            {
                if (direction)
                {
                    for (int j = i + 1; j < components.Length; j++)
                        Helper.RemoveComponent(this, components[j], true);
                }
                else
                {
                    for (int j = i - 1; j >= 0; j--)
                        Helper.RemoveComponent(this, components[j], true);
                }
            }
            else
            {
                // Writing the replacement into the caller's array lets later checks along the
                // chain see the new product.
                if (direction)
                    components[i + 1] = replacement;
                else
                    components[i - 1] = replacement;
            }

            // True is returned for both the replace and the remove outcomes. Callers cannot tell
            // them apart from the return value.
            return true;
        }

        /// <summary>
        /// Finds a catalog product with exactly the same specification type as the product being
        /// replaced, whose port region matches the opposite side of the connection. It clones that
        /// product, reverses the clone if needed, and rewires the connection data to it. On failure
        /// it removes the tested product or simply returns null.
        /// </summary>
        Product ReplaceComponent(LorsaRa.Products.Specifications.UniversalCompoundSpecificationData.ConnectionData connectionData, bool replaceInputProduct)
        {
            var testedProduct = replaceInputProduct ? connectionData.InputProduct : connectionData.OutputProduct;
            var ports = testedProduct.Ports();
            var port = replaceInputProduct ? connectionData.InputProductPort : connectionData.OutputProductPort;
            var replacementRegion = replaceInputProduct ? connectionData.OutputProductPort.Region() : connectionData.InputProductPort.Region();
            var testedSpecification = testedProduct.Specification?.GetType();

            var portConditionTolerance = Helper.GetPortConditionTolerance(replacementRegion);
            var predicate = new ProductPortRegionCondition(replacementRegion);
            Product replacement = null;
            // The first product in the data source's query order that matches both the type and
            // the region condition wins. Subclasses of the specification type do not count,
            // because the types are compared with ==.
            foreach (var p in DataSource.Instance.Query<Product>())
            {
                var spec = p.Specification;
                if (spec != null && spec.GetType() == testedSpecification)
                {
                    if (predicate.IsSatisfied(p))
                    {
                        replacement = p;
                        break;
                    }
                }
            }

            if (replacement == null)
                return null;

            // The port's position in the tested product is reused on the clone, so both products
            // must list their ports in the same order.
            var index = ports.IndexOf(port);

            // klonovani
            replacement = replacement.CloneOrDefault();
            var replacementPorts = replacement.Ports();
            var portReplacement = replacementPorts[index];

            // A clone whose port region does not fit is reversed if its specification supports
            // that. Otherwise the tested product is removed and the search fails.
            if(!RegionConnectionReactor.AreCompatible(replacementRegion, portReplacement.Region(), false, portConditionTolerance))
            {
                if (replacement.Specification is AlvoNor.Products.IReversibleSpecification)
                {
                    (replacement.Specification as AlvoNor.Products.IReversibleSpecification).Reverse();
                }
                else
                {
                    Helper.RemoveComponent(this, testedProduct, false);
                    return null;
                }
            }

            // kompatibilitni kontrola po otoceni
            bool compatible = RegionConnectionReactor.AreCompatible(replacementRegion, portReplacement.Region(), false, portConditionTolerance);
            // The port region is read again here, so a reversal that still leaves the regions
            // incompatible removes the tested product.
            if (!compatible)
            {
                Helper.RemoveComponent(this, testedProduct, false);
                return null;
            }

            // Both connections touching the tested product are moved to the replacement. One is
            // the connection being checked, and the other is the one on the tested product's far
            // side, if any. Each port id is taken by the old port's index.
            if (replaceInputProduct)
            {
                index = ports.IndexOf(connectionData.InputProductPort);
                connectionData.InputProduct = replacement;
                connectionData.InputProductPortId = replacementPorts[index].Id;
                
                // Only the first connection whose output is the tested product is rewired. Any
                // further such connections keep pointing at the old product.
                var cbd = Specification.Data.ProductConnectionsData.FirstOrDefault(d => d.OutputProduct == testedProduct);
                if (cbd != null)
                {
                    index = ports.IndexOf(cbd.OutputProductPort);
                    cbd.OutputProduct = replacement;
                    cbd.OutputProductPortId = replacementPorts[index].Id;
                }
            }
            else
            {
                index = ports.IndexOf(connectionData.OutputProductPort);
                connectionData.OutputProduct = replacement;
                connectionData.OutputProductPortId = replacementPorts[index].Id;

                var cbd = Specification.Data.ProductConnectionsData.FirstOrDefault(d => d.InputProduct == testedProduct);
                if (cbd != null)
                {
                    index = ports.IndexOf(cbd.InputProductPort);
                    cbd.InputProduct = replacement;
                    cbd.InputProductPortId = replacementPorts[index].Id;
                }
            }

            // After the connection data is edited, the specification is set again on its owner so
            // the rewired connections go through Specification.Set.
            Specification.Set(Specification.Owner, true);

            return replacement;
        }
    }
}
