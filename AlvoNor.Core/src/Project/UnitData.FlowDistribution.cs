/*
 * Turns the unit's connection graph into per-context flows and writes the solved values back onto
 * the products. RegenerateBranches finds the connection paths from the unit ports and builds one
 * Branch per air path. It recomputes operating points for every context, then calls
 * SetupAndDistributeFlow, which sets the input flows and runs DistributeFlow for each context.
 * DistributeFlow seeds evaporator temperatures, solves the network with FlowConnectionReactor,
 * re-solves when regulator states change, then derives fan values, per-circuit evaporator power
 * and noise. Clear and DoInvalidateBranches drop the shared cached report items and descriptors,
 * and the water temperature methods read and write a water path's input temperature and gradient.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorsaRa.Math;
using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Modelling;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Silencer;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;
using Bugsnag;
using AlvoNor.Products;
using AlvoNor.Products.FANselect;
using AlvoNor.Products.UU;
using AlvoNor.Service.Common;
using AlvoNor.Core;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Core.Notifications;
using ISpecification = LorsaRa.Products.Specifications.ISpecification;

namespace AlvoNor.Core.Project
{
	public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
	{
		#region : Properties :

		internal bool SkipOperationPointChange
		{
			get;
			set;
		}

		/// <summary>
		/// curent context id
		/// </summary>
		public string CurrentContextFlow { get; private set; }

		#endregion : Properties :


		#region : Methods :
		
		#region : Flow Distribution :

		#region : Methods - protected :
		/// <summary>
		/// Distributes the flow.
		/// </summary>
		/// <param name="contextId">The context id.</param>
		public void DistributeFlow(string contextId)
		{
			// Any pending flow distribution is cancelled first, and this call then computes the
			// given context on its own.
			CancelFlowDistribution();

			// These paths come from the specification's ports, whereas RegenerateBranches and
			// SetInputFlows build theirs from GetUnitPortsForFlowDistribution.
			List<ConnectionPath> paths = LorsaRa.Common.Connections.Helper.FindConnectionPaths(Specification.Ports);
			// The same owner type is passed to every SetValuesToOwner call below, for both solver
			// results and fan values.
			Type ownerType = typeof(DynamicProperties);
			// Empty until FlowConnectionReactor.Solve fills it with the computed property values,
			// keyed by connection.
			Dictionary<IConnection, PropertyValue[]> connectionValues = new Dictionary<IConnection, PropertyValue[]>();

			// pass the evaporator temperatures to the input flow of its branch
			foreach (Branch branch in Branches)
			{
				// Only the first direct evaporator found in a branch supplies the temperatures for
				// that branch's input flow.
				Product directEvaporator = branch.AllComponents.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification);
				if (directEvaporator != null)
				{
					Flow inputFlow = branch.InputPort.GetFlow(contextId);
					ValidationHelper.ValidateNonNullArgument(inputFlow, "Flow is null for context: " + contextId);
					// The condensation and evaporation temperatures are copied onto the input flow
					// before Solve runs, so the solver sees the evaporator's current values.
					inputFlow.SetValueFast(AlvoNor.Products.Helper.CondensationTemperatureProperty, directEvaporator.Value<double>(AlvoNor.Products.Helper.CondensationTemperatureProperty));
					inputFlow.SetValueFast(AlvoNor.Products.Helper.EvaporationTemperatureProperty, directEvaporator.Value<double>(AlvoNor.Products.Helper.EvaporationTemperatureProperty));
				}
			}

			// When the solver reports failure the method stops here, so no product values, fan
			// data, circuit power or noise are written, but the evaporator temperatures set above
			// stay on the flows.
			if (!FlowConnectionReactor.Solve(paths, connectionValues, contextId))
			{
				return;
			}

			// Accumulated with |= across all branches, so a change in any single branch triggers
			// the second solve. Because |= does not short-circuit, both recompute calls always
			// run.
			bool regulatorsChanged = false;
			foreach (Branch branch in Branches)
			{
				// The heater regulator is recomputed only when the context id contains the
				// case-sensitive substring "Winter". The direct evaporator regulator below is
				// recomputed in every context.
				if (contextId.Contains("Winter"))
				{
					regulatorsChanged |= branch.RecomputeHeaterRegulatorState(contextId);
				}
				regulatorsChanged |= branch.RecomputeDirectEvaporatorRegulatorState(contextId);
			}

			// solve again with the changed regulator states
			if (regulatorsChanged)
			{
				// The dictionary is cleared so that only values from the second solve are written
				// below. The return value of this second Solve is not checked.
				connectionValues.Clear();
				FlowConnectionReactor.Solve(paths, connectionValues, contextId);
			}

			foreach (KeyValuePair<IConnection, PropertyValue[]> pair in connectionValues)
			{
				// Connections with null or empty value arrays are skipped. If a connection's owner
				// is not a Specification, the owner passed on is null.
				if (!pair.Value.IsNullOrEmpty())
				{
					Product owner = (pair.Key.Owner as LorsaRa.Products.Specifications.Specification)?.Owner;
					SetValuesToOwner(contextId, ownerType, pair.Value, owner);
				}
			}

			// Reused for every fan connection and cleared before each one is filled.
			List<PropertyValue> fanValues = new List<PropertyValue>();
			foreach (Branch branch in Branches)
			{
				// Branches without an input flow get no fan values, circuit power or noise.
				if (branch.InputFlow != null)
				{
					foreach (IConnection connection in branch.Connections)
					{
						// Only connections whose pressure characteristic is the FANselect
						// PressureCharacteristic produce fan values. Any other characteristic
						// casts to null and is ignored.
						AlvoNor.Products.FANselect.PressureCharacteristic fanCharacteristic = connection.GetCharacteristic<LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic>() as AlvoNor.Products.FANselect.PressureCharacteristic;
						if (fanCharacteristic != null)
						{
							fanValues.Clear();
							// If the branch has a regulated characteristic, the fan is evaluated
							// at that characteristic's pressure gradient for the branch volume
							// flow, using a factor of 1. Otherwise it is evaluated at the branch's
							// OutputPressure.
							IVolumeFlowDependantCharacteristic regulatedCharacteristic = branch.GetRegulatedPressureCharacteristic(contextId);
							if (regulatedCharacteristic != null)
							{
								double pressure = regulatedCharacteristic.VolumeFlowToPressureGradient(1d, branch.VolumeFlow);
								fanCharacteristic.GetPropertyValues(branch.InputFlow, pressure, contextId, branch.Connections, fanValues);
							}
							else
							{
								fanCharacteristic.GetPropertyValues(branch.InputFlow, branch.OutputPressure, contextId, branch.Connections, fanValues);
							}
							Product owner = (connection.Owner as LorsaRa.Products.Specifications.Specification)?.Owner;
							SetValuesToOwner(contextId, ownerType, fanValues, owner);
						}
					}

					// power of a single circuit of every direct evaporator
					foreach (Product directEvaporator in branch.AllComponents.Where(c => c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification))
					{
						// For example, an input power of 12 with 3 circuits stores 4 per circuit.
						// A circuit count of 0 is treated as 1, so the whole input power is stored
						// and division by zero is avoided.
						double inputPower = directEvaporator.Value<double>(LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(contextId));
						int numberOfCircuits = directEvaporator.Value<int>(AlvoNor.Products.Helper.NumberOfCircuitsProperty);
						if (numberOfCircuits == 0)
						{
							numberOfCircuits = 1;
						}
						double powerPerCircuit = inputPower / numberOfCircuits;
						directEvaporator.SetValue<double>(AlvoNor.Products.Helper.ImmediatePowerPerSingleCircuitProperty.ForContext(contextId), powerPerCircuit);
					}

					// Noise is distributed last for each branch, after its fan values and circuit
					// powers have been set.
					branch.DistributeNoise(contextId);
				}
			}
		}

		/// <summary>
		/// Destroys branches.
		/// </summary>
		protected void DoInvalidateBranches()
		{
			// The current flow context and every cached report list and descriptor are dropped
			// unconditionally, so they are rebuilt on their next use.
			CurrentContextFlow = null;
			_reportItems = null;
			_hvacReportItems = null;
			_unitReportItems = null;
			_propertyDescriptors = null;
			_flangeProperties = null;
			_waterMixingValveProperties = null;
			if (this.BranchesCreated)
			{
				// Branch components are unregistered here only when branches exist.
				// RegenerateBranches registers them again with true.
				RegisterBranchComponentsSpecificationSet(false);

				// After the branches are removed, each damper actuator that fails IsValidActuator
				// is detached from its damper.
				foreach (Product damper in HVACAccessories.Where(c => c.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification))
				{
					LorsaRa.Products.HVAC.Components.Damper.Specification damperSpec = damper.Specification as LorsaRa.Products.HVAC.Components.Damper.Specification;
					if (damperSpec.Actuator != null
						&& !damperSpec.IsValidActuator(damperSpec.Actuator.Specification as LorsaRa.Products.Electrical.Components.Actuator.Specification))
					{
						//reset invalid actuator
						damperSpec.Actuator = null;
					}
				}
			}
		}

		/// <summary>
		/// Regenerates all branches, assumes that all branches are cleared.
		/// </summary>
		protected void RegenerateBranches(IList<Branch> branches)
		{
			// Without branch data nothing is regenerated, and CurrentContextFlow and the report
			// caches keep their current values.
			if (this.BranchesData.IsNullOrEmpty())
			{
				return;
			}

			_airInletUnitReportItems = _airOutletUnitReportItems = null;

			// Built as "Flow@" followed by the current context id, so a context "X" gives
			// "Flow@X".
			this.CurrentContextFlow = "Flow" + "@" + this.CurrentContext;

			// find all paths
			List<ConnectionPath> paths = LorsaRa.Common.Connections.Helper.FindConnectionPaths
					(this.GetUnitPortsForFlowDistribution());

			// find input flows for this branch
			string[] flowConnectionTags = this.GetBranchData(this.CurrentContext).Select(bd => bd.FlowConnectionTag).ToArray();

			// set flow connection tags fast, create branches, compute domains
			RegenerateBranchesBegin(branches, paths, flowConnectionTags);

			// sort branches, unite the same domains
			this.UniteBranchDomains();

			// Report items are ensured before the operating points are computed for all contexts.
			EnsureReportItems();

			// recompute operating points for all contexts
			foreach (IContext<string> context in this.Contexts)
			{
				// Loops context by context: every branch gets its requested output temperature set
				// and its operating point recomputed for one context before the next context
				// starts.
				foreach (Branch b in branches)
				{
					b.SetRequestedOutputTemperatureToFlow(context.Id);
					b.RecomputeOperatingPoint(context.Id);
				}
			}

			// ensure siphon before updating product descriptors
			this.EnsureSiphon();

			// Add product generator sources
			if (DataSource.Instance != null)
			{
				// Registers all components as product generator sources, but only when the
				// DataSource singleton exists.
				DataSource.Instance.AddProductGeneratorSources(AllComponents);
			}

			// Re-registers the branch components that DoInvalidateBranches unregistered with
			// false.
			RegisterBranchComponentsSpecificationSet(true);

			// set unit ports flow for all contexts
			this.SetupAndDistributeFlow(this.Contexts.Select(c => c.Id).ToArray());

			// After distribution, the regulator states are recomputed once more for the current
			// context only, and their change flags are discarded.
			foreach (Branch b in branches)
			{
				b.RecomputeHeaterRegulatorState(CurrentContext);
				b.RecomputeDirectEvaporatorRegulatorState(CurrentContext);
			}

			// regenerate warnings first before we regenerate texts
			WarningsService.RegenerateWarnings(this);

			// regenerate description
			this.RegenerateDescription();

			// Update 'OutputIsValid' which is based on the recomputing but also on the siphon check.
			this.UpdateOutputIsValid();
		}


		/// <summary>
		/// For each flow tag it finds the matching path, tags that path's connections and gathers
		/// its components, leaving out universal unit specifications. Components that belong to no
		/// other unit get the unit's contexts. A Branch is created only for tags containing "Air".
		/// Afterwards it ensures component states, hooks up the regulator selector, fixes port
		/// names and sets the input flows for all contexts.
		/// </summary>
		protected void RegenerateBranchesBegin(IList<Branch> branches, IEnumerable<ConnectionPath> connectionPaths, string[] flowConnectionTags)
		{
			// specifications for contexts
			IContext<string>[] specContexts = this.Contexts;

			// Both domains stay null until the first air path computes them. Every later air
			// branch then reuses that same pair instead of computing its own.
			Interval<double> domain = null;
			Interval<double> invertedDomain = null;

			// for each path, create a branch
			// set component specifications for branches using the same domain
			foreach (string flowConnectionTag in flowConnectionTags)
			{
				// A tag with no matching path is skipped without error.
				ConnectionPath path = LorsaRa.Physics.Flows.Connections.Helper.FindAlongFlowTag(connectionPaths, flowConnectionTag);
				if (path != null)
				{
					// set fast flow connection tag
					foreach (LorsaRa.Common.Connections.IConnection con in path.Connections)
					{
						// The flow tag is stamped on every connection of the path, including paths
						// that are not air and produce no branch.
						con.SetFlowConnectionTagFast(flowConnectionTag);
					}

					// get all components for the new branch
					var allComponents = path.Input.ProductsBetweenPorts(path.Output, true)
						.Where(p => !(p.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification));


					// set context for components not belonging to other units
					var newComponents = allComponents.Where(p => p.Container == null || p.Container == Unit);
					// Only components with no container, or contained by this Unit, get the unit's
					// contexts assigned.
					foreach (Product p in newComponents)
					{
						(p.Specification as SpecificationWithPorts).Contexts = specContexts;
					}

					// This LINQ query is deferred, so the path is walked again, duplicates removed
					// and Unit excluded each time the query is enumerated.
					newComponents = newComponents.Distinct().Except(Unit.ToEnumerable());

					// Only tags containing "Air" produce a Branch. Other paths only receive the
					// tags and contexts set above.
					if (flowConnectionTag.Contains("Air"))
					{
						if (domain ==null)
							Branch.GetDommain(path.Connections,out domain,out invertedDomain);

						branches.Add(new Branch(this, allComponents, newComponents, path.Input, path.Output, path.Connections, domain, invertedDomain,flowConnectionTag));
					}
				}
			}

			// Component states are ensured for all components, not only those on the paths just
			// processed.
			EnsureComponentStates(this.AllComponents);

			// The unit specification gets SelectNewRegulator as its regulator selector, and Clear
			// resets this back to null.
			if (HVACUnit != null)
			{
				ISpecification spec = HVACUnit.Specification;
				if (spec is LorsaRa.Products.HVAC.Units.Specification)
				{
					(spec as LorsaRa.Products.HVAC.Units.Specification).SelectNewRegulator = SelectNewRegulator;
				}
			}

			// Port names are fixed before SetInputFlows searches the paths by tag.
			this.FixPortNames();

			// set input flow in connection paths
			this.SetInputFlows(connectionPaths, flowConnectionTags, specContexts.Select(c => c.Id).ToArray());
		}

        #endregion

		
		#region : Methods - public :

		/// <summary>
		/// Resetuje celou jednotku.
		/// </summary>
		public void Clear()
		{
			// The regulator selector is detached first so that the unit specification no longer
			// refers to this object.
			LorsaRa.Products.HVAC.Units.Specification spec = HVACUnit?.Specification as LorsaRa.Products.HVAC.Units.Specification;

			if (spec != null)
			{
				spec.SelectNewRegulator = null;
			}

			// Completion registration is turned off and pending branch invalidation and flow
			// distribution are cancelled before any state is reset.
			this.RegisterSpecificationSetCompleted(false);
			CancelBranchInvalidation();
			CancelFlowDistribution();

            // deactivate OperatingPointChanged invalidation
            _notify = false;

            // reset _regenerateAgain
            _regenerateAgain = -1;
            // The regeneration flag is reset together with _regenerateAgain so that the next
            // regeneration starts fresh.
            this.RegeneratingBranches = false;

            this.Unit = null;

			this.DoInvalidateBranches();

            _reportItems = null;
			_flangeProperties = null;
            _hvacReportItems = null;
            _propertyDescriptors = null;
            _unitReportItems = null;
			_waterMixingValveProperties = null;

			// With BranchesData set to null, RegenerateBranches returns early at its IsNullOrEmpty
			// check until new data is assigned.
			this.BranchesData = null;
		}

        /// <summary>
        /// Adds the branch data of missing contexts after loading and downloads the data sheets of all components.
        /// </summary>
        public void OnActivated(IReader reader)
        {
			// Missing contexts are filled only when there are fewer than 6 branch data entries or
			// fewer than 6 contexts, and only when the unit has more than one context.
			if (this.BranchesData.Count < 6 || this.Contexts.Length < 6)
			{
				if (this.Contexts.Length > 1)
				{
					BranchData[] winter = this.BranchesData[AlvoNor.Core.Contexts.WinterContextId];
					BranchData[] summer2 = this.BranchesData[AlvoNor.Core.Contexts.SummerContextId];

					// Each missing context gets clones of the winter branch data, except
					// SummerWithoutRecuperation, which is cloned from summer. Entries that already
					// exist are kept as they are.
					if (!this.BranchesData.ContainsKey(AlvoNor.Core.Contexts.WinterSummerContextId))
						this.BranchesData[AlvoNor.Core.Contexts.WinterSummerContextId] = winter.Select(d => d.CloneOrDefault()).ToArray();

					if (!this.BranchesData.ContainsKey(AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId))
						this.BranchesData[AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId] = winter.Select(d => d.CloneOrDefault()).ToArray();

					if (!this.BranchesData.ContainsKey(AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId))
						this.BranchesData[AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId] = summer2.Select(d => d.CloneOrDefault()).ToArray();

					if (!this.BranchesData.ContainsKey(AlvoNor.Core.Contexts.WinterWithoutRecuperationAndDirectEvaporationId))
						this.BranchesData[AlvoNor.Core.Contexts.WinterWithoutRecuperationAndDirectEvaporationId] = winter.Select(d => d.CloneOrDefault()).ToArray();

					// The HVAC unit specification receives the full context list and is then set
					// again on the unit.
					if (this.HVACUnit != null)
					{
						((this.HVACUnit.Specification as IContextualSpecification<string>)).Contexts = this.Contexts.ToArray();
						this.HVACUnit.Specification.Set(this.HVACUnit, true);
					}
				}
			}

            // Data sheets are downloaded whether or not any context was added.
            this.DownloadDataSheetsOfAllComponents();
        }

		/// <summary>
		/// Removes the custom computation data from every product and clears the custom computation of the corresponding report items.
		/// </summary>
		public void ClearCustomComputationUnitData()
		{
			// A single notification is added when at least one product had custom data, however
			// many products did.
			bool changed = false;
			foreach (Product product in AllComponents)
			{
				if (product.DP.Contains(Helper.CustomComputationUnitDataProperty))
				{
					product.ClearValueFast(Helper.CustomComputationUnitDataProperty);
					// Report items are matched to the product by reference. The ?. skips lists
					// that hold no item for the product.
					ReportItems.FirstOrDefault(i => i.Value == product)?.ClearCustomComputation();
					UnitReportItems.FirstOrDefault(i => i.Value == product)?.ClearCustomComputation();
					changed = true;
				}
			}
			if (changed)
			{
				NotificationsManager.Notifications.Add(
					new Notification(AlvoNor.Core.Properties.Resources.CustomComputationsCleared));
			}
		}

		/// <summary>
		/// Nastaví teplotní data pro produkty water heater
		/// </summary>
		/// <param name="product"></param>
		/// <param name="temperatureData"></param>
		public void SetWaterTemperatureData(Product product, WaterTemperatureData temperatureData, string flowConnectionTag)
		{
			// Locates the path among the product's own ports whose first connection tag equals
			// flowConnectionTag, then updates the temperature gradient and input temperature for
			// every context.
			ValidationHelper.ValidateNonNullArgument(product, "waterHeater");
			ValidationHelper.ValidateNonNullOrEmptyArgument(flowConnectionTag, "flowConnectionTag");

			IList<IConnectionPort> ports = product.Ports();

			ValidationHelper.ValidateNonNullArgument(ports, "ports");

			List<ConnectionPath> paths = LorsaRa.Common.Connections.Helper.FindConnectionPaths(ports);

			ValidationHelper.ValidateNonNullArgument(paths, "paths");

			ConnectionPath waterPath = paths.FirstOrDefault(p => p.Connections.FirstFlowConnectionTag() == flowConnectionTag);

			ValidationHelper.ValidateNonNullArgument(waterPath, "waterPath");

			bool changed = false;
			// The temperature data is stored on the product before the loop, so it stays set even
			// if the loop returns early.
			product.SetValueFast(AlvoNor.Products.Helper.WaterTemperatureDataProperty, temperatureData);
			foreach (IContext<string> context in Contexts)
			{
				BranchData bd = GetBranchData(context.Id, flowConnectionTag);
				// A context without branch data ends the method at once. Contexts handled before
				// it stay updated, and custom computation data is not cleared even if something
				// changed.
				if (bd == null)
				{
					return;
				}
				// If the water input port has no flow for this context, a new one is created as a
				// copy of the branch data's input flow.
				Flow waterFlow = waterPath.Input.GetFlow(context.Id);
				if (waterFlow == null)
				{
					waterFlow = new Flow();
					bd.InputFlow.CopyTo(waterFlow, true);
					waterPath.Input.SetFlow(waterFlow, context.Id);
				}
				DynamicProperties waterHeater = null;
				// The water condition tag selects the heater processor; every other tag uses the
				// cooler processor.
				if (flowConnectionTag == LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag)
				{
					waterHeater = LorsaRa.Products.HVAC.Components.Heater.Water.Specification.WaterProcessor(waterPath.Input, waterPath.Output);
				}
				else
				{
					waterHeater = LorsaRa.Products.HVAC.Components.Cooler.Water.Specification.WaterProcessor
						(waterPath.Input, waterPath.Output);
				}

				if (waterHeater != null)
				{
					// For example, an input of 70 and an output of 50 give a gradient of -20. It
					// is written only when it differs from the stored gradient by more than 0.001.
					double inputOutputTemperatureDifference = temperatureData.OutputTemperature - temperatureData.InputTemperature;
					double oldInputOutputTemperatureDifference = waterHeater.TemperatureGradient(context.Id);

					if (!DoubleHelper.Equal(inputOutputTemperatureDifference, oldInputOutputTemperatureDifference, 0.001))
					{
						waterHeater.SetTemperatureGradient(context.Id, inputOutputTemperatureDifference);

						changed = true;
					}
				}

				// The input temperature uses the same 0.001 tolerance before it is written to the
				// water flow.
				if (!DoubleHelper.Equal(temperatureData.InputTemperature, waterFlow.Temperature(), 0.001))
				{
					//input
					waterFlow.SetTemperatureFast(temperatureData.InputTemperature);
					changed = true;
				}

				//refresh Branch data
				bd.InputFlow.SetTemperatureFast(temperatureData.InputTemperature);
			}
			if (changed)
			{
				// Any change to the gradient or input temperature clears custom computation data
				// across all products.
				ClearCustomComputationUnitData();
			}
		}

		/// <summary>
		/// Vrátí teplotní data pro produkty water heater
		/// </summary>
		/// <param name="waterHeater"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public WaterTemperatureData GetWaterTemperatureData(Product waterHeater, string context, string flowConnectionTag)
		{
			ValidationHelper.ValidateNonNullArgument(waterHeater, "waterCooler");
			ValidationHelper.ValidateNonNullOrEmptyArgument(context, "context");
			ValidationHelper.ValidateNonNullOrEmptyArgument(flowConnectionTag, "flowConnectionTag");

			// Here the water path is searched among the unit's ports, not among the product's
			// ports.
			IList<IConnectionPort> ports = Unit.Ports();
			if (ports.IsNullOrEmpty())
			{
				// Missing ports, a missing path or missing branch data all return a default
				// WaterTemperatureData.
				return new WaterTemperatureData();
			}

			var paths = LorsaRa.Common.Connections.Helper.FindConnectionPaths(ports);
			var waterPath = paths.FirstOrDefault(p => p.Connections.FirstFlowConnectionTag() == flowConnectionTag);
			if (waterPath == null)
			{
				return new WaterTemperatureData();
			}
			BranchData bd = GetBranchData(context, flowConnectionTag);
			DynamicProperties waterProcessor = null;
			if (flowConnectionTag == LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag)
			{
				waterProcessor = LorsaRa.Products.HVAC.Components.Heater.Water.Specification.WaterProcessor(waterPath.Input, waterPath.Output);
			}
			else
			{
				waterProcessor = LorsaRa.Products.HVAC.Components.Cooler.Water.Specification.WaterProcessor
					(waterPath.Input, waterPath.Output);
			}
			if (bd != null && waterProcessor != null && bd.InputFlow != null)
			{
				// The output is the input temperature plus the gradient, which reverses
				// SetWaterTemperatureData. For example, 70 plus -20 gives 50.
				return new WaterTemperatureData(
					bd.InputFlow.Temperature(),
					bd.InputFlow.Temperature() + waterProcessor.TemperatureGradient(context));
			}
			return new WaterTemperatureData();
		}

		/// <summary>
		/// Gets the condensation unit scheme file path.
		/// </summary>
		/// <param name="numberOfCircuits">The number of circuits.</param>
		/// <returns>The condensation unit scheme file path.</returns>
		public string GetCondensationUnitSchemeFilePath(out int numberOfCircuits)
		{
			// Stays 0, and null is returned, when there is no direct evaporator or no condensation
			// unit among the accessories.
			numberOfCircuits = 0;
			Product directEvaporator = AllComponents.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification);
			if (directEvaporator == null)
			{
				return null;
			}
			Product condensationUnit = Accessories.FirstOrDefault(c => c.Specification is AlvoNor.Products.UU.Specification);
			if (condensationUnit == null)
			{
				return null;
			}
			numberOfCircuits = directEvaporator.Value<int>(AlvoNor.Products.Helper.NumberOfCircuitsProperty);
            // Returns a relative path under Data/UU/Images, with the file name chosen from the
            // number of circuits.
            return Path.Combine("Data", "UU", "Images", AlvoNor.Products.Helper.CondensationUnitSchemeFileName(numberOfCircuits));
		}

		/// <summary>
		/// Takes the tags from the current context's branch data, like RegenerateBranches does, but
		/// passes them on in reversed order.
		/// </summary>
		public void SetInputFlows(string[] contexts)
		{
			// get all paths
			var connectionPaths = LorsaRa.Common.Connections.Helper.FindConnectionPaths
					(this.GetUnitPortsForFlowDistribution());

			// find input flows for this branch
			string[] flowConnectionTags = GetBranchData(this.CurrentContext)
				.Select(bd => bd.FlowConnectionTag)
				.Reverse()
				.ToArray();
			SetInputFlows(connectionPaths, flowConnectionTags, contexts);
		}

		public void SetupAndDistributeFlow(string[] contexts)
		{
			// Input flows are set for all contexts first. Then, for each context, every branch is
			// recomputed and the flow for that context is distributed.
			this.SetInputFlows(contexts);

			foreach (string context in contexts)
			{
				foreach (Branch branch in this.Branches)
				{
					// recompute
					branch.SetRequestedOutputTemperatureToFlow(context);
					branch.RecomputeOperatingPoint(context);
				}

				// distribute flow
				this.DistributeFlow(context);
			}

		}

		#endregion : Methods - public :
		#endregion : Flow Distribution :
		#endregion : Methods :
	}
}
