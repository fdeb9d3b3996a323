/*
 * Keeps an air handling unit's design consistent after its flows change. It schedules branch
 * regeneration and flow distribution, cancelling pending work and merging calls that overlap.
 * After flow is distributed, it adjusts regulators and mixing valves, condensation units and their
 * modules, and siphons to suit the current components. EnqueDistributeFlow drives the follow-up:
 * it runs EnsureUnitRegulator and then EnsureCondensationUnit inside a scope that suppresses
 * specification sets, and calls a single Specification.Set if either reports a change. Each Ensure
 * method returns true only when it changed the design, and reports replacements through
 * NotificationsManager.
 */
using System.ComponentModel;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Regulators;
using AlvoNor.Core.Notifications;
using AlvoNor.Core.OemBat;
using AlvoNor.Products.G7.G1.ESU;
using AlvoNor.Products.UU;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Project
{
    public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
    {
        #region Unit Regulator Handling

        /// <summary>
        /// Returns whether any regulator or mixing valve was changed. Water mixing valves are
        /// checked only when the winter-without-recuperation context exists. The result combines
        /// the heater and cooler loops, the MINIREG and DIGIREG helpers and
        /// BaseEnsureUnitRegulator.
        /// </summary>
        public bool EnsureUnitRegulator()
        {
            // Without the winter-without-recuperation context, nothing is checked, including
            // BaseEnsureUnitRegulator, which is reached only at the end.
            if (!Contexts.Any(c => c.Id == Core.Contexts.WinterWithoutRecuperationContextId))
            {
                return false;
            }

            bool success = false;

            // Heaters and coolers are matched by specification type, not by name, and go through
            // two loops that follow the same steps.
            Product[] waterHeaters = AllComponents.Where(a => a.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification).ToArray();
            Product[] waterCoolers = AllComponents.Where(a => a.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification).ToArray();
            if (waterHeaters.Length > 0)
            {
                foreach (Product waterHeater in waterHeaters)
                {
                    LorsaRa.Products.HVAC.Components.Heater.Water.Specification specification = (LorsaRa.Products.HVAC.Components.Heater.Water.Specification)waterHeater.Specification;

                    // Only a regulator whose specification is the G1 ESU type takes part; a null
                    // regulator or any other kind is left alone.
                    if (specification.Regulator != null && specification.Regulator.Specification is AlvoNor.Products.G7.G1.ESU.Specification)
                    {
                        AlvoNor.Products.G7.G1.ESU.Specification g1Esu = (AlvoNor.Products.G7.G1.ESU.Specification)specification.Regulator.Specification;

                        // First expects a mixing valve property owned by this exact component and
                        // throws if there is none.
                        var property = WaterMixingValveProperties.First(p => p.Owner == waterHeater);

                        // The valve property's owner is the same component, so the replacement
                        // lookup gets the heater or cooler that the valve serves.
                        Product? newReg = AlvoNor.Products.G7.G1.ESU.Specification.FindReplacementFor(g1Esu.Owner, DataSource.Instance, property.Owner);

                        // A replacement counts only when its current type differs from the
                        // installed regulator's. If the lookup finds the same type again, nothing
                        // changes and nothing is reported.
                        if (newReg != null && !string.Equals(specification.Regulator.Type.CurrentOrDefault(), newReg.Type.CurrentOrDefault()))
                        {
                            // The value is set without a specification set. A single Set follows
                            // later from the caller, if anything changed.
                            property.SetValueWithoutSpecificationSet(waterHeater, newReg);

                            string? oldType = waterHeater.Type.CurrentOrDefault();
                            string? newType = newReg.Type.CurrentOrDefault();

                            // Each replaced valve adds its own notification, so two heaters that
                            // change give two entries.
                            NotificationsManager.Notifications.Add(new WaterMixingValveUpdatedNotification(oldType, newType));

                            success = true;
                        }
                    }
                }
            }

            if (waterCoolers.Length > 0)
            {
                foreach (Product waterHeater in waterCoolers)
                {
                    LorsaRa.Products.HVAC.Components.Cooler.Water.Specification specification = (LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)waterHeater.Specification;

                    // Same check as the heater loop, for water coolers.
                    if (specification.Regulator != null && specification.Regulator.Specification is AlvoNor.Products.G7.G1.ESU.Specification)
                    {
                        AlvoNor.Products.G7.G1.ESU.Specification g1Esu = (AlvoNor.Products.G7.G1.ESU.Specification)specification.Regulator.Specification;

                        var property = WaterMixingValveProperties.First(p => p.Owner == waterHeater);
                        
                        Product? newReg = AlvoNor.Products.G7.G1.ESU.Specification.FindReplacementFor(g1Esu.Owner, DataSource.Instance, property.Owner);

                        if (newReg != null && !string.Equals(specification.Regulator.Type.CurrentOrDefault(), newReg.Type.CurrentOrDefault()))
                        {
                            property.SetValueWithoutSpecificationSet(waterHeater, newReg);

                            string? oldType = waterHeater.Type.CurrentOrDefault();
                            string? newType = newReg.Type.CurrentOrDefault();

                            NotificationsManager.Notifications.Add(new WaterMixingValveUpdatedNotification(oldType, newType));

                            success = true;
                        }
                    }
                }
            }

            // Only the first MAR component with a MINIREG specification is considered. The same
            // applies to DIGIREG below.
            Product? miniReg = MARComponents.FirstOrDefault(c => c.Specification is AlvoNor.Products.G9.MINIREG.Specification);

            if (miniReg != null)
            {
                // The |= operator on bools always evaluates its right side, so both the heater and
                // the cooler valve updates run, even after an earlier change.
                success |= UpdateMiniregWaterHeaterMixingValve(miniReg);

                success |= UpdateMiniregWaterCoolerMixingValve(miniReg);
            }

            Product? digiReg = MARComponents.FirstOrDefault(c => c.Specification is AlvoNor.Products.G9.DIGIREG.Specification);

            if (digiReg != null)
            {
                success |= UpdateDigiregWaterHeaterMixingValve(digiReg);

                success |= UpdateDigiregWaterCoolerMixingValve(digiReg);
            }

            // BaseEnsureUnitRegulator is the left operand, so it runs even when success is already
            // true.
            return BaseEnsureUnitRegulator() || success;
        }

        #endregion

        /// <summary>
        /// Reads BranchesData directly by context id, with no fallback for an unknown id. A null id
        /// is rejected first.
        /// </summary>
        public IEnumerable<BranchData> GetBranchData(string contextId)
        {
            LorsaRa.Common.ValidationHelper.ValidateNonNullArgument(contextId, nameof(contextId));
            return BranchesData[contextId];
        }

        /// <summary>
        /// Returns null rather than failing when the context has no branch data or when no branch
        /// carries the given flow connection tag. When several branches match, the first one wins.
        /// </summary>
        public BranchData? GetBranchData(string contextId, string flowConnectionTag)
        {
            BranchesData.TryGetValue(contextId, out BranchData[]? branches);

            if (branches != null)
            {
                return branches.FirstOrDefault(d => d.FlowConnectionTag == flowConnectionTag);
            }

            return null;
        }

        #region Methods

        /// <summary>
        /// Reads the backing field, so it only reports whether branches exist and never triggers
        /// their generation.
        /// </summary>
        public bool AreBranchesGenerated()
        {
            return _branches != null;
        }

        /// <summary>
        /// Returns the first branch whose components include the given one, or null when the
        /// component is on no branch.
        /// </summary>
        public Branch? ComponentBranch(Product component)
        {
            return Branches.FirstOrDefault(b => b.AllComponents.Contains(component));
        }

        #region Simultaneous flow distribution schedule

        /// <summary>
        /// Rebuilds the branches, merging calls that overlap. If a call arrives while an earlier
        /// one is still waiting out its delay, the earlier one is cancelled and the new one takes
        /// over. If it arrives during the rebuild itself, it only raises _regenerateAgain. For
        /// example, calls B and C during A's rebuild leave the counter at 2. A then runs one more
        /// rebuild with notify set and no delay, so B and C lead to one extra rebuild instead of
        /// two.
        /// </summary>
        public async Task InvalidateBranches(bool notify = true, bool useDelay = true)
        {
            // The write lock guards the RegeneratingBranches, token source and _regenerateAgain
            // checks. It is released before the delay and before the rebuild.
            _lock.EnterWriteLock();

            // A rebuild is either waiting out its delay, with a token source present, or already
            // rebuilding, with the source back to null.
            if (RegeneratingBranches)

            {
                // Cancelling makes the waiting call catch OperationCanceledException and return,
                // leaving RegeneratingBranches set for this call.
                if (_branchInvalidationCancellationTokenSource != null)

                {
                    _branchInvalidationCancellationTokenSource.Cancel();
                }
                else
                {
                    // A value of 0 or more means an ordinary rebuild is running, so this call only
                    // records that another is needed and leaves.
                    if (_regenerateAgain >= 0)
                    {
                        _regenerateAgain++;

                        _lock.ExitWriteLock();

                        return;
                    }

                    // A value of -1 marks the follow-up call that the running rebuild starts
                    // itself. The counter is reset and that call goes on with the rebuild.
                    _regenerateAgain = 0;
                }
            }

            CancelBranchInvalidation();

            CancelFlowDistribution();

            // Notify requests add up over merged calls. If any of them asked for notification, the
            // rebuild that finally runs will notify.
            _notify |= notify;

            RegeneratingBranches = true;

            _lock.ExitWriteLock();

            // Without the delay, for example in the follow-up call or during custom computation,
            // the rebuild starts at once.
            if (useDelay && BranchTimerDelay > 0 && !IsCustomComputation())
            {
                // The source is created outside the lock. A later call can find it and cancel it.
                _branchInvalidationCancellationTokenSource = new();

                try
                {
                    await Task.Delay(BranchTimerDelay, _branchInvalidationCancellationTokenSource.Token);

                    _lock.EnterWriteLock();

                    // A null source here means another path has already taken over this rebuild.
                    // The write lock is released before this returns.
                    if (_branchInvalidationCancellationTokenSource == null)
                    {
                        _lock.ExitWriteLock();

                        return;
                    }

                    // The source is cleared once the delay is over. From then on, later calls see
                    // that the rebuild is underway and only raise _regenerateAgain.
                    _branchInvalidationCancellationTokenSource.Dispose();
                    _branchInvalidationCancellationTokenSource = null;

                    _lock.ExitWriteLock();
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }

            // This stays true unless the work is handed to a follow-up call, which must find
            // RegeneratingBranches still set.
            bool canResetRegeneratingBranches = true;
            // Skips the rebuild if the source was cancelled after the delay ended.
            if (_branchInvalidationCancellationTokenSource == null || !_branchInvalidationCancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // The old list is kept so the property change can report both the old and the
                    // new value.
                    List<Branch>? oldBranches = _branches;

                    DoInvalidateBranches();

                    // When branches already existed, Branches is set to null. A new list is built
                    // and announced here only when notification was requested.
                    if (_branches != null)
                    {
                        Branches = null;

                        if (_notify)
                        {
                            _branches = new List<Branch>();

                            RegenerateBranches(_branches);

                            OnPropertyChanged(nameof(UnitData.Branches), _branches, oldBranches);
                        }
                    }
                    else
                    {
                        // When no branches existed yet, the first list is built without a property
                        // change notification.
                        _branches = new List<Branch>();

                        RegenerateBranches(_branches);
                    }

                    // OnBranchesRegenerated is raised only when some merged call asked for
                    // notification, and the flag is then cleared for the next round.
                    if (_notify)
                    {
                        OnBranchesRegenerated();
                    }

                    _notify = false;

                    // A positive count means calls arrived during this rebuild. One follow-up
                    // rebuild covers all of them.
                    if (_regenerateAgain > 0)
                    {
                        _regenerateAgain = -1;

                        canResetRegeneratingBranches = false;

                        // The follow-up call sees the -1 marker, resets the counter to 0 and
                        // rebuilds at once. It clears RegeneratingBranches when it finishes.
                        await InvalidateBranches(true, false);
                    }
                    else
                    {
                        _regenerateAgain = 0;
                    }
                }
                finally
                {
                    // Runs even if the rebuild throws, so the flag is not left set. It is skipped
                    // when a follow-up call has taken over.
                    if (canResetRegeneratingBranches)
                    {
                        RegeneratingBranches = false;
                    }
                }
            }
        }

        /// <summary>
        /// Schedules flow distribution for every context after ComputationDelay. A newer call
        /// cancels an older one that is still waiting. The method is async void, so callers cannot
        /// await it.
        /// </summary>
        public async void EnqueDistributeFlow()
        {
            // Cancelling first means only the latest call goes on past its delay.
            CancelFlowDistribution();

            _flowDistributionCancellationTokenSource = new();

            // WillDistributeFlow stays true when a cancelled call returns early, because the newer
            // call that cancelled it has set it again.
            WillDistributeFlow = true;

            if (ComputationDelay > 0)
            {
                try
                {
                    await Task.Delay(ComputationDelay, _flowDistributionCancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    // A newer call has replaced this one and will do the work.
                    return;
                }
            }

            if (_flowDistributionCancellationTokenSource == null || !_flowDistributionCancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Flow is distributed for all contexts of the unit in one call, using their
                    // ids.
                    SetupAndDistributeFlow(Contexts.Select(c => c.Id).ToArray());

                    if (!SuppressRegenerationAfterFlowIsDistributed)
                    {
                        bool success = false;

                        // Both Ensure calls run inside the suppression scope, and
                        // EnsureCondensationUnit runs even if the regulator changed. A single Set
                        // follows if either reported a change.
                        using (Specification.SuppressSpecificationSet())
                        {
                            success |= EnsureUnitRegulator();

                            success |= EnsureCondensationUnit();
                        }

                        if (success)
                        {
                            // Unless SuppressRegenerationAfterFlowIsDistributed is set,
                            // WillDistributeFlow is reset in the finally block whether or not this
                            // step throws.
                            Specification.Set(Specification.Owner, true);
                        }
                    }
                }
                finally
                {
                    WillDistributeFlow = false;
                }
            }
        }

        #endregion

        #region Regulator handling

        /// <summary>
        /// Picks a new unit regulator only when the type of the heater behind the unit on the air
        /// inlet branch changes from the one seen last time, with null meaning no heater. For
        /// example, if the cache holds null and heater "X" is found, the cache becomes "X" and a
        /// regulator is chosen. Later calls with "X" do nothing.
        /// </summary>
        public bool BaseEnsureUnitRegulator()
        {
            Branch? airInletBranch = AirInletBranch;

            if (airInletBranch != null)
            {
                string? currentType = null;

                Product? heaterBehind = airInletBranch.HeaterBehindUnit;
                if (heaterBehind != null)
                {
                    currentType = heaterBehind.Type.CurrentOrDefault();
                }
                else
                {
                    currentType = null;
                }

                // The cached type is updated before a regulator is chosen, so the same heater type
                // does not trigger another choice, even if the regulator stayed the same.
                if (!string.Equals(currentType, _previousHeaterBehindUnitType))
                {
                    _previousHeaterBehindUnitType = currentType;

                    ISpecificationWithRegulator? specificationWithRegulator = HVACUnit.Specification as ISpecificationWithRegulator;

                    if (specificationWithRegulator.Regulator != null)
                    {
                        Product? newRegulator = SelectNewRegulator(specificationWithRegulator, specificationWithRegulator.Regulator);

                        // References are compared, so true is returned only when the selection
                        // gives a different regulator object. A null result is assigned as well.
                        if (!ReferenceEquals(newRegulator, specificationWithRegulator.Regulator))
                        {
                            specificationWithRegulator.Regulator = newRegulator;

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Siphon handling

        /// <summary>
        /// Keeps the siphons the unit asks for (a type and a count each, see
        /// <see cref="AlvoNor.Products.ISpecificationWithSiphon.RequiredSiphons"/>) among the
        /// accessories. When the siphons present differ, they are removed and the required ones
        /// are taken from the catalogue and added, marked as generated; a unit that asks for none
        /// keeps none. It returns true if the design changed.
        /// </summary>
        public bool EnsureSiphon()
        {
            Tuple<string, int>[] requiredSiphons = (HVACUnit?.Specification as AlvoNor.Products.ISpecificationWithSiphon)?.RequiredSiphons ?? Array.Empty<Tuple<string, int>>();
            Product[] existingSiphons = Accessories.Where(c => c.Specification is AlvoNor.Products.G8.G4.Siphon.Specification).ToArray();

            // Each required pair is expanded into repeated type names and sorted ordinally. For
            // example, ("A",2) and ("B",1) give A, A, B. This is compared with the sorted types of
            // the existing siphons, so order in the accessory list does not matter.
            var requiredTypes = requiredSiphons.SelectMany(s => Enumerable.Repeat(s.Item1, s.Item2)).OrderBy(t => t, StringComparer.Ordinal);
            if (requiredTypes.SequenceEqual(existingSiphons.Select(s => s.Type?.Value).OrderBy(t => t, StringComparer.Ordinal)))
            {
                return false;
            }

            bool success = false;
            // Every existing siphon is removed, including ones that match, and the full required
            // set is then added again.
            foreach (Product siphon in existingSiphons)
            {
                success |= Helper.RemoveComponent(this, siphon, false);
            }

            foreach (Tuple<string, int> requiredSiphon in requiredSiphons)
            {
                // The first catalogue product with the siphon specification and the required type
                // is used. If none is found, that requirement adds nothing.
                Product catalogueSiphon = DataSource.Instance?.Query<Product>().AsEnumerable().FirstOrDefault(p => p.Specification is AlvoNor.Products.G8.G4.Siphon.Specification && p.Type?.Value == requiredSiphon.Item1);
                for (int i = 0; catalogueSiphon != null && i < requiredSiphon.Item2; i++)
                {
                    Product newSiphon = catalogueSiphon.Clone();
                    // Marks each added siphon as generated, as is done for added condensation
                    // units.
                    newSiphon.SetValueFast(AlvoNor.Products.Helper.IsGeneratedComponentProperty, true);
                    success |= Helper.InsertComponent(Specification, null, newSiphon, false) != null;
                }
            }

            if (success)
            {
                Specification.Set(Specification.Owner, true);
            }

            return success;
        }

        #endregion

        #region Condensation unit handling

        /// <summary>
        /// Keeps one condensation unit per direct evaporator circuit, sized to the evaporator's
        /// summer power per circuit and the supply fan voltage. It also removes the units when
        /// there is no evaporator or the unit opts out. Returns true when components changed and
        /// adds one notification that describes the change.
        /// </summary>
        public bool EnsureCondensationUnit()
        {
            // Works only when the summer context exists, because power is read for that context.
            if (!Contexts.Any(c => c.Id == Core.Contexts.SummerContextId))
            {
                return false;
            }

            Product[] existingCondensationUnits = Accessories.Where(c => c.Specification is AlvoNor.Products.UU.Specification).ToArray();

            bool success = false;

            LorsaRa.Products.HVAC.Units.Universal.Specification unitSpecification = this.Specification;

            Product? directEvaporator = AllComponents.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification);

            string? replacedUnitType = null;
            string? newUnitType = null;

            // Units are removed when there is no direct evaporator, or when the unit's
            // UseCondensationUnit value is false.
            if (directEvaporator == null || (HVACUnit != null && !HVACUnit.Value<bool>(Helper.UseCondensationUnitProperty)))
            {
                // Simply remove all existing condensation units since there is no direct evaporator in the unit anymore or there are no condensation units.

                success |= RemoveCondensationUnits(existingCondensationUnits);

                if (existingCondensationUnits.Length > 0)
                {
                    replacedUnitType = Properties.Resources.CondensationUnitsWereRemoved;
                }

                // The opt-out is cleared only when the evaporator is gone. While an evaporator
                // remains, the user's false stays in place. When an evaporator is added again, the
                // flag is set back to true further down.
                if(directEvaporator == null)
                {
                    HVACUnit?.ClearValue(Helper.UseCondensationUnitProperty);
                }
            }
            else
            {
                // Used as the supply voltage when the air inlet branch has no fan.
                double voltage = 230;

                Product? supplyAirFan = AirInletBranch!.AllComponents.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification);
                               
                if (supplyAirFan != null)
                {
                    voltage = supplyAirFan.RatedVoltage();
                }

                // The circuit count sets how many condensation units, communication modules and
                // power regulation modules are needed.
                int numberOfCircuits = directEvaporator.Value<int>(AlvoNor.Products.Helper.NumberOfCircuitsProperty);

                var requiredPowerPerCircuit = directEvaporator.Value<double>(AlvoNor.Products.Helper.ImmediatePowerPerSingleCircuitProperty.ForContext(Core.Contexts.SummerContextId));

                // The first search uses the evaporator's stored summer power for one circuit.
                Product? optimalCondensationUnit = AlvoNor.Products.UU.Specification.FindOptimalCondensationUnit(DataSource.Instance, requiredPowerPerCircuit, voltage);

                bool oldUnitsRemoved = false;

                // Only the first existing unit's type is compared. With no existing unit and no
                // optimal unit, both sides are null and nothing is replaced.
                bool replaceCondensationUnit = optimalCondensationUnit?.Type?.Current != existingCondensationUnits.FirstOrDefault()?.Type?.Current;

                if(replaceCondensationUnit && optimalCondensationUnit != null)
                {
                    // check if re-evaluation of condensation unit using the unit cooling medium is necessary
                    string? coolingMedium = optimalCondensationUnit.Value<string>(AlvoNor.Products.Helper.CoolingMediumProperty);
                    // The recheck runs only when units already exist and their cooling medium
                    // differs from the candidate's.
                    if (existingCondensationUnits.Length > 0 && coolingMedium != existingCondensationUnits.First().Value<string>(AlvoNor.Products.Helper.CoolingMediumProperty))
                    {
                        var flowTagPaths = directEvaporator.Ports().FindConnectionPaths();
                        var airInletFlowTagPath = flowTagPaths.FindAlongFlowTag(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                        var directEvaporationFlowTagPath = flowTagPaths.FindAlongFlowTag(LorsaRa.Physics.Flows.Helper.DirectEvaporationConditionTag);

                        var characteristic = (directEvaporator.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)?.Data?.Air?.Characteristic as OemBat.DirectEvaporation.Characteristic;
                        var airInletFlow = airInletFlowTagPath.Input.GetFlow(Core.Contexts.SummerContextId);
                        // The evaporation flow is cloned, so setting the candidate's medium does
                        // not change the stored flow.
                        var directEvaporationFlow = directEvaporationFlowTagPath.Input.GetFlow(Core.Contexts.SummerContextId).CloneOrDefault();
                        directEvaporationFlow.SetValue(AlvoNor.Products.Helper.CoolingMediumProperty, coolingMedium);

                        var data = characteristic.VolumeFlowToTemperatureGradient(-1, airInletFlow, directEvaporationFlow);

                        if (data != null)
                        {
                            // The recomputed power is divided by the circuit count and compared
                            // with the candidate's nominal cooling power. For example, 18 over 2
                            // circuits gives 9. Against a nominal 8, the search runs again with 9,
                            // and the replacement decision is made again.
                            if((data.ImmediatePower / numberOfCircuits) > optimalCondensationUnit.Value<double>(AlvoNor.Products.Helper.TotalNominalCoolingPowerProperty))
                            {
                                optimalCondensationUnit = AlvoNor.Products.UU.Specification.FindOptimalCondensationUnit(DataSource.Instance, data.ImmediatePower / numberOfCircuits, voltage);
                                replaceCondensationUnit = optimalCondensationUnit?.Type?.Current != existingCondensationUnits.FirstOrDefault()?.Type?.Current;
                            }
                        }
                    }
                }

                // Replacing removes all existing units, then adds one clone of the candidate for
                // each circuit. If no candidate was found, the units are only removed.
                if (replaceCondensationUnit) // existing condensation units should be replaced with another unit
                {
                    newUnitType = optimalCondensationUnit?.Type?.Current;

                    success |= RemoveCondensationUnits(existingCondensationUnits);

                    oldUnitsRemoved = true;

                    if (optimalCondensationUnit != null)
                    {
                        // With zero circuits, no units are added even though a candidate was
                        // found.
                        for (int i = 0; i < numberOfCircuits; i++)
                        {
                            Product newCondensationUnit = optimalCondensationUnit.Clone();
                            newCondensationUnit.SetValueFast(AlvoNor.Products.Helper.IsGeneratedComponentProperty, true);
                            success |= Helper.InsertComponent(unitSpecification, null, newCondensationUnit, false) != null;
                        }
                    }

                    // The message says units were replaced or removed when some existed before,
                    // and added when none existed.
                    if (existingCondensationUnits.Length > 0)
                    {
                        if (optimalCondensationUnit != null)
                        {
                            replacedUnitType = Properties.Resources.CondensationUnitsWereReplaced;
                        }
                        else
                        {
                            replacedUnitType = Properties.Resources.CondensationUnitsWereRemoved;
                        }
                    }
                    else
                    {
                        replacedUnitType = Properties.Resources.CondensationUnitsWereAdded;
                    }
                }
                else if (optimalCondensationUnit != null)
                {
                    // The type already matches, so only the count is brought to the circuit count.
                    // For example, 1 unit and 3 circuits adds 2 clones. 3 units and 2 circuits
                    // removes the first one.
                    if (numberOfCircuits > existingCondensationUnits.Length)
                    {
                        for (int i = existingCondensationUnits.Length; i < numberOfCircuits; i++)
                        {
                            Product newCondensationUnit = optimalCondensationUnit.Clone();
                            newCondensationUnit.SetValueFast(AlvoNor.Products.Helper.IsGeneratedComponentProperty, true);
                            success |= Helper.InsertComponent(unitSpecification, null, newCondensationUnit, false) != null;
                        }
                    }
                    else if (numberOfCircuits < existingCondensationUnits.Length)
                    {
                        success |= RemoveCondensationUnits(existingCondensationUnits.Take(existingCondensationUnits.Length - numberOfCircuits).ToArray());
                    }
                }

                // Cooling medium and modules are taken from the new candidate after a replacement,
                // or otherwise from the first existing unit.
                if (optimalCondensationUnit != null)
                {
                    if (replaceCondensationUnit)
                    {
                        success |= SetFromCondensationUnit(directEvaporator, optimalCondensationUnit, numberOfCircuits, oldUnitsRemoved);
                    }
                    else
                    {
                        success |= SetFromCondensationUnit(directEvaporator, existingCondensationUnits.FirstOrDefault(), numberOfCircuits, oldUnitsRemoved);
                    }
                }

                // Sets the flag to true only when it has no value yet, so an explicit value is
                // kept.
                if (HVACUnit != null && !HVACUnit.Contains(Helper.UseCondensationUnitProperty))
                {
                    HVACUnit.SetValueFast(Helper.UseCondensationUnitProperty, true);
                }
            }

            // The message text comes from resources. The new type is attached only when a
            // replacement or addition gave one. Removals have no new type and give a plain
            // notification.
            if (!string.IsNullOrEmpty(replacedUnitType))
            {
                if(!string.IsNullOrEmpty(newUnitType))
                {
                    NotificationsManager.Notifications.Add(new ProductNotification(replacedUnitType, newUnitType));
                }
                else
                {
                    NotificationsManager.Notifications.Add(new Notification(replacedUnitType));
                }
            }

            if (success)
            {
                Specification.Set(Specification.Owner, true);
            }

            return success;
        }

        /// <summary>
        /// Copies the condensation unit's cooling medium to the evaporator and adds the
        /// communication and power regulation modules it names from the catalogue. Types that are
        /// empty or not found are skipped.
        /// </summary>
        private bool SetFromCondensationUnit(Product directEvaporator, Product? condensationUnit, int numberOfCircuits, bool oldUnitRemoved)
        {
            bool success = false;

            directEvaporator.SetValue(AlvoNor.Products.Helper.CoolingMediumProperty, condensationUnit.Value<string?>(AlvoNor.Products.Helper.CoolingMediumProperty));

            string? communicationModuleType = ((AlvoNor.Products.UU.Specification)condensationUnit.Specification).CommunicationModuleType;
            string? powerRegulationModuleType = ((AlvoNor.Products.UU.Specification)condensationUnit.Specification).PowerRegulationModuleType;

            // When old units were kept, the communication modules already among the accessories
            // are counted. When the old units were removed, the count stays 0.
            int existingComms = 0;
            if (!oldUnitRemoved)
            {
                existingComms = Accessories.Count(a => a.Type?.Current == communicationModuleType);
            }

            if (!string.IsNullOrEmpty(communicationModuleType))
            {
                Product? communicationModuleProduct = DataSource.Instance.FindProduct(communicationModuleType);
                if (communicationModuleProduct != null)
                {
                    // The amount is the circuit count minus the modules already there. For
                    // example, 3 circuits with 1 existing communication module asks for 2. The
                    // call passes true as its last argument.
                    success |= AddComponent(communicationModuleProduct, numberOfCircuits - existingComms, true);
                }
            }

            if (!string.IsNullOrEmpty(powerRegulationModuleType))
            {
                Product? powerRegulationModuleProduct = DataSource.Instance.FindProduct(powerRegulationModuleType);
                if (powerRegulationModuleProduct != null)
                {
                    success |= AddComponent(powerRegulationModuleProduct, numberOfCircuits - existingComms, true);
                }
            }

            return success;
        }

        #endregion

        #endregion
    }
}
