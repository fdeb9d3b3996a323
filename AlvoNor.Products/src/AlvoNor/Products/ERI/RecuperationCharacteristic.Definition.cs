/*
 * Wraps an external counterflow heat-exchanger calculator as a flow characteristic. Update parses
 * a type string into model name, width and plate distance. Compute turns the two input flows into
 * calculator input: per-second volume flow times 3600, and temperature shifted by ZeroCelsius. It
 * looks the result up in ServiceCache under a key of those inputs plus the configuration, runs the
 * calculator only on a miss, then writes outlet temperatures and humidities into the output flows
 * and result figures into propertyValues. The builder, calculator and project info are static and
 * shared by every instance, and each cache lookup and calculation runs inside a lock on that one
 * calculator. Serialize and the nested Activator round-trip the seven configuration values under
 * the same names.
 */
using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows.Connections;
using AlvoNor.Service.Common;
using ERICEC;
using ERICEC.Entities;
using ERICEC.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AlvoNor.Products.ERI
{
    public class RecuperationCharacteristic : ValidStatesBase<double>, ISerializable, IHaveAvailableProperties, ICharacteristic
    {
        private double _width;
        private string _modelName;
        /// <summary>
        /// The three option flags start false, so an instance built with the parameterless
        /// constructor and never configured asks for no extras.
        /// </summary>
        private bool _includeInnerSealing = false;
        private bool _includeAntibacterialTreatment = false;
        private bool _includePlasticStripHandle = false;
        private PlatesDistance _platesDistance;
        private MaterialType _materialType;

        /// <summary>
        /// Static and shared by all instances; it is passed unchanged as ProjectInfo in every
        /// calculator request.
        /// </summary>
        private static ERICEC.Entities.ERICounterflowProjectInfo _projectInfo;
        private static readonly ERICEC.ERICounterflowPlatformBuilder _builder;
        private static readonly ERICEC.Abstracts.ICounterflowCalculator _calculator;

        /// <summary>
        /// Runs once, before the first use of the type, so every instance and thread shares the one
        /// calculator built here.
        /// </summary>
        static RecuperationCharacteristic()
        {
            _projectInfo = new ERICEC.Entities.ERICounterflowProjectInfo() { Customer = "TEST CLIENT", Name = "TEST PROJECT" };
            _builder = new ERICEC.ERICounterflowPlatformBuilder();
            _calculator = _builder.Build();
        }

        /// <summary>
        /// Leaves every setting at its default; the nested Activator uses this constructor and then
        /// fills the backing fields itself.
        /// </summary>
        public RecuperationCharacteristic()
        {
        }

        /// <summary>
        /// Derives all configuration from the type string; see Update for the accepted layout.
        /// </summary>
        public RecuperationCharacteristic(string type)
        {
            Update(type);
        }

        public string Name
        {
            get
            {
                return "Heatex recuperation characteristic";
            }
        }

        public string Description
        {
            get { return null; }
        }

        /// <summary>
        /// Every state value is reported valid; Compute only treats exactly 0.0 specially.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            get
            {
                return LorsaRa.Common.Containments.Interval<double>.Full;
            }
        }

        /// <summary>
        /// Exposes no editable properties through this interface; the yield break yields an empty
        /// sequence.
        /// </summary>
        public IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield break;
            }
        }

        public MaterialType MaterialType
        {
            get
            {
                return _materialType;
            }
            set
            {
                // The second argument tells SetValue whether the value actually changed; every
                // setter below follows the same pattern.
                SetValue(nameof(MaterialType), _materialType != value, value, ref _materialType);
            }
        }

        public PlatesDistance PlatesDistance
        {
            get
            {
                return _platesDistance;
            }
            set
            {
                SetValue(nameof(PlatesDistance), _platesDistance != value, value, ref _platesDistance);
            }
        }

        public bool IncludeAntibacterialTreatment
        {
            get
            {
                return _includeAntibacterialTreatment;
            }
            set
            {
                SetValue(nameof(IncludeAntibacterialTreatment), _includeAntibacterialTreatment != value, value, ref _includeAntibacterialTreatment);
            }
        }

        public bool IncludePlasticStripHandle
        {
            get
            {
                return _includePlasticStripHandle;
            }
            set
            {
                SetValue(nameof(IncludePlasticStripHandle), _includePlasticStripHandle != value, value, ref _includePlasticStripHandle);
            }
        }

        public bool IncludeInnerSealing
        {
            get
            {
                return _includeInnerSealing;
            }
            set
            {
                SetValue(nameof(IncludeInnerSealing), _includeInnerSealing != value, value, ref _includeInnerSealing);
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                SetValue(nameof(Width), _width != value, value, ref _width);
            }
        }

        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                SetValue(nameof(ModelName), _modelName != value, value, ref _modelName);
            }
        }

        public bool Compute(LorsaRa.Physics.Flows.Flow inletInputFlow, Flow outletInputFlow, Flow inletOutputFlow, ref Flow outletOutputFlow, double state, List<PropertyValue> propertyValues)
        {
            // A zero state means no recuperation: the outlet flow becomes a copy of its input,
            // inletOutputFlow is left untouched, zeros are reported and the call counts as success
            // without touching the calculator.
            if (state == 0.0)
            {
                if (outletOutputFlow == null)
                {
                    outletOutputFlow = outletInputFlow.CloneOrDefault(null);
                }

                AddDefaultPropertyValues(propertyValues);

                return true;
            }

            // The key is built outside the lock from the same inputs as the request below, so a
            // cached result stands for an identical request; see CacheKey.Equals for how close
            // values must be to match.
            CacheKey key = new CacheKey
            {
                S_Airflow = inletInputFlow.VolumeFlow() * 3600,
                S_Temperature = inletInputFlow.Temperature() - LorsaRa.Physics.Flows.Helper.ZeroCelsius,
                S_RelativeHumidity = inletInputFlow.RelativeHumidity(),

                E_Airflow = outletInputFlow.VolumeFlow() * 3600,
                E_Temperature = outletInputFlow.Temperature() - LorsaRa.Physics.Flows.Helper.ZeroCelsius,
                E_RelativeHumidity = outletInputFlow.RelativeHumidity(),

                ModelName = ModelName,
                Width = Width,
                MaterialType = MaterialType,
                PlatesDistance = PlatesDistance,
                IncludeAntibacterialTreatment = IncludeAntibacterialTreatment,
                IncludePlasticStripHandle = IncludePlasticStripHandle,
                IncludeInnerSealing = IncludeInnerSealing
            };

            // The shared calculator and the cache lookup-then-store sequence run under this lock,
            // so concurrent callers with the same key wait for one calculation and then hit the
            // cache.
            lock (_calculator)
            {
                ERICounterflowMResultData result;
                // Whatever Calculate returns, null included, is stored, so a failed input is not
                // recalculated on the next call with the same key.
                if (!ServiceCache.GetCachedValue(key, out result))
                {
                    ERICounterflowInputData data = new ERICounterflowInputData
                    {
                        S_Airflow = inletInputFlow.VolumeFlow() * 3600,
                        S_Temperature = inletInputFlow.Temperature() - LorsaRa.Physics.Flows.Helper.ZeroCelsius,
                        S_RelativeHumidity = inletInputFlow.RelativeHumidity(),

                        E_Airflow = outletInputFlow.VolumeFlow() * 3600,
                        E_Temperature = outletInputFlow.Temperature() - LorsaRa.Physics.Flows.Helper.ZeroCelsius,
                        E_RelativeHumidity = outletInputFlow.RelativeHumidity(),

                        ModelName = ModelName,
                        Width = Width,
                        MaterialType = MaterialType,
                        PlatesDistance = PlatesDistance,
                        IncludePlasticStripHandle = IncludePlasticStripHandle,
                        IncludeInnerSealing = IncludeInnerSealing,
                        AirflowType = AirflowType.L,
                        ProjectInfo = _projectInfo,
                    };

                    ERICounterflowOperationMessage message;
                    // The operation message returned through the out parameter is not used; only
                    // result.Messages is logged on failure.
                    result = _calculator.Calculate(data, out message);
                    ServiceCache.CacheValue(key, result);
                }

                // A missing result or missing outlet humidity counts as failure: the outlet flow
                // is cleared to null, zeros are reported, calculator messages go to the
                // application log and false is returned.
                if (result == null || result.OE_RelativeHumidityAfterHeatExchange == null)
                {
                    outletOutputFlow = null;

                    AddDefaultPropertyValues(propertyValues);

                    if (result?.Messages != null)
                    {
                        foreach (var message in result?.Messages)
                        {
                            LorsaRa.Common.ApplicationLog.Instance.AddEntry(message.Message);
                        }
                    }

                    return false;
                }


                // The caller may pass a null outlet flow, in which case it is created from the
                // outlet input flow before its values are overwritten.
                if (outletOutputFlow == null)
                {
                    outletOutputFlow = outletInputFlow.CloneOrDefault(null);
                }

                // Values come back in degrees Celsius, so ZeroCelsius is added to return to the
                // flow's own temperature scale; inletOutputFlow must be non-null here because it
                // is written without a check.
                outletOutputFlow.SetRelativeHumidityFast(result.OE_RelativeHumidityAfterHeatExchange.Value);
                outletOutputFlow.SetTemperatureFast(result.OE_TemperatureAfterHeatExchange.Value + LorsaRa.Physics.Flows.Helper.ZeroCelsius);
                inletOutputFlow.SetRelativeHumidityFast(result.OS_RelativeHumidityAfterHeatExchange.Value);
                inletOutputFlow.SetTemperatureFast(result.OS_TemperatureAfterHeatExchange.Value + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

                // propertyValues is optional; with null, only the output flows are updated.
                if (propertyValues != null)
                {
                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivity", result.DS_ExchangeEfficiencyWet.Value));
                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivityWithoutCondensation", result.DS_ExchangeEfficiencyDry.Value));

                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateEnergyEfficiency", result.EnergyEfficiency.Value));
                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateEnergyEfficiencyClass", result.EnergyEfficiencyClass.ToString()));

                    // Heat recovery is scaled by 1000 and made positive regardless of the sign the
                    // calculator returns.
                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateInletHeatRecoveryDry", Math.Abs(result.DS_HeatRecoveryDry.Value * 1000)));
                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateInletHeatRecoveryWet", Math.Abs(result.DS_HeatRecoveryWet.Value * 1000)));

                    // Condensation is negated and divided by 3600 to go from per hour to per
                    // second, e.g. DE_Condensation -7.2 gives 0.002.
                    propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateOutletWaterCondensation", -result.DE_Condensation.Value / 3600.0));
                }

                return true;
            }
        }

        /// <summary>
        /// The names written here must match those read in Activator.FillProperties, or a reloaded
        /// instance falls back to the defaults there.
        /// </summary>
        public void Serialize(ISerializationData data)
        {
            data.Add(MaterialType, nameof(MaterialType), SerializationType.ValueProperty);
            data.Add(PlatesDistance, nameof(PlatesDistance), SerializationType.ValueProperty);
            data.Add(IncludeAntibacterialTreatment, nameof(IncludeAntibacterialTreatment), SerializationType.ValueProperty);
            data.Add(IncludePlasticStripHandle, nameof(IncludePlasticStripHandle), SerializationType.ValueProperty);
            data.Add(IncludeInnerSealing, nameof(IncludeInnerSealing), SerializationType.ValueProperty);

            data.Add(Width, nameof(Width), SerializationType.ValueProperty);
            data.Add(ModelName, nameof(ModelName), SerializationType.ValueProperty);
        }

        /// <summary>
        /// Adds the same seven names as a successful Compute, with zeros and a null class, so
        /// consumers see a consistent set whether or not the calculation ran.
        /// </summary>
        private static void AddDefaultPropertyValues(List<PropertyValue> propertyValues)
        {
            if (propertyValues == null)
            {
                return;
            }

            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivity", 0.0));
            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivityWithoutCondensation", 0.0));

            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateEnergyEfficiency", 0.0));
            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateEnergyEfficiencyClass", null));

            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateInletHeatRecoveryDry", 0.0));
            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateInletHeatRecoveryWet", 0.0));

            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateOutletWaterCondensation", 0.0));
        }

        /// <summary>
        /// Throws through ValidationHelper on a null or empty type; too few dash-separated parts
        /// end in an index exception from the array access below.
        /// </summary>
        public void Update(string type)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(type, "type");

            string[] typeParts = type.Split('-');

            int number;
            // A non-numeric second part marks an extra model segment that shifts every later part
            // one position to the right.
            bool hasModelMachining = !int.TryParse(typeParts[1], out number);

            bool has3SizeMachines;
            int partsIndex = 1;
            if (hasModelMachining)
                partsIndex++;

            // The part after the model segments selects the plate distance: "3" chooses the high
            // distance, anything else the default, and in that case the index is stepped back so
            // the same part is read again as the next field.
            has3SizeMachines = typeParts[partsIndex++] == "3";
            if (has3SizeMachines)
                PlatesDistance = PlatesDistance.HighPlatesDistance;
            else
            {
                PlatesDistance = PlatesDistance.DefaultPlatesDistance;
                partsIndex--;
            }
            partsIndex++;
            // Trace "AB-12-600": part 1 is numeric, part 1 is not "3", the index goes 2, back to
            // 1, then 2, so Width is 600 and ModelName is "AB 600". Trace "AB-X-7-600": Width is
            // 600 and ModelName is "AB-X 7". Parsing uses the current culture.
            Width = double.Parse(typeParts[partsIndex++]);
            // The material is always reset to aluminium, whatever it was before.
            MaterialType = MaterialType.Aluminium;

            if (hasModelMachining)
            {
                if (has3SizeMachines)
                    ModelName = $"{typeParts[0]}-{typeParts[1]} {typeParts[3]}";
                else
                    ModelName = $"{typeParts[0]}-{typeParts[1]} {typeParts[2]}";
            }
            else
                ModelName = typeParts[0] + " " + typeParts[2];
        }

        /// <summary>
        /// Rebuilds an instance during deserialization by creating it through the parameterless
        /// constructor and then filling its fields.
        /// </summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties
            {
                get
                {
                    return true;
                }
            }

            public object CreateObject(IDeserializationData data)
            {
                return new RecuperationCharacteristic();
            }

            /// <summary>
            /// Writes the backing fields directly, so no SetValue change handling runs; any value
            /// absent from the data gets the default given here.
            /// </summary>
            public void FillProperties(IDeserializationData data, object item)
            {
                (item as RecuperationCharacteristic)._materialType = data.GetPropertyValue<MaterialType>(nameof(MaterialType), MaterialType.Aluminium);
                (item as RecuperationCharacteristic)._platesDistance = data.GetPropertyValue<PlatesDistance>(nameof(PlatesDistance), PlatesDistance.DefaultPlatesDistance);
                (item as RecuperationCharacteristic)._includeAntibacterialTreatment = data.GetPropertyValue<bool>(nameof(IncludeAntibacterialTreatment), false);
                (item as RecuperationCharacteristic)._includePlasticStripHandle = data.GetPropertyValue<bool>(nameof(IncludePlasticStripHandle), false);
                (item as RecuperationCharacteristic)._includeInnerSealing = data.GetPropertyValue<bool>(nameof(IncludeInnerSealing), false);

                (item as RecuperationCharacteristic)._width = data.GetPropertyValue<double>(nameof(Width), 0.0);
                (item as RecuperationCharacteristic)._modelName = data.GetPropertyValue<string>(nameof(ModelName), null);
            }
        }

        /// <summary>
        /// Cache key for calculator results; it holds the IncludeAntibacterialTreatment flag in
        /// addition to the fields sent in the request.
        /// </summary>
        public struct CacheKey : IEquatable<CacheKey>
        {
            public double S_Airflow { get; set; }

            public double S_Temperature { get; set; }

            public double S_RelativeHumidity { get; set; }

            public double E_Airflow { get; set; }

            public double E_Temperature { get; set; }

            public double E_RelativeHumidity { get; set; }

            public string ModelName { get; set; }

            public double Width { get; set; }

            public MaterialType MaterialType { get; set; }

            public PlatesDistance PlatesDistance { get; set; }

            public bool IncludeAntibacterialTreatment { get; set; }

            public bool IncludePlasticStripHandle { get; set; }

            public bool IncludeInnerSealing { get; set; }

            /// <summary>
            /// Configuration fields must match exactly, while the six flow readings are compared
            /// through the ServiceCache helpers rather than with ==.
            /// </summary>
            public bool Equals(CacheKey other)
            {
                return
                    this.ModelName == other.ModelName &&
                    this.Width == other.Width &&
                    this.MaterialType == other.MaterialType &&
                    this.PlatesDistance == other.PlatesDistance &&
                    this.IncludeAntibacterialTreatment == other.IncludeAntibacterialTreatment &&
                    this.IncludePlasticStripHandle == other.IncludePlasticStripHandle &&
                    this.IncludeInnerSealing == other.IncludeInnerSealing &&
                    ServiceCache.EqualVolumeFlow(this.S_Airflow, other.S_Airflow) &&
                    ServiceCache.EqualTemperatures(this.S_Temperature, other.S_Temperature) &&
                    ServiceCache.EqualRelativeHumidity(this.S_RelativeHumidity, other.S_RelativeHumidity) &&
                    ServiceCache.EqualVolumeFlow(this.E_Airflow, other.E_Airflow) &&
                    ServiceCache.EqualTemperatures(this.E_Temperature, other.E_Temperature) &&
                    ServiceCache.EqualRelativeHumidity(this.E_RelativeHumidity, other.E_RelativeHumidity);
            }

            public override bool Equals(object obj)
            {
                if (obj is CacheKey)
                {
                    CacheKey key = (CacheKey)obj;
                    return this.Equals(key);
                }

                return false;
            }

            /// <summary>
            /// Hashes only the model name, so keys that the helper comparisons treat as equal
            /// always land in the same bucket; a null name hashes to 0.
            /// </summary>
            public override int GetHashCode()
            {
                return this.ModelName?.GetHashCode() ?? 0;
            }
        }
    }
}
