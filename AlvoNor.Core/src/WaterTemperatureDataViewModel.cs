/*
 * Edits a WaterTemperatureData through three fields: an input temperature, a non-negative
 * temperature difference and a flag that says whether the output lies below or above the input.
 * Editing either temperature field rebuilds the Model from the fields, and FillValueProperties
 * splits an incoming model back into them. Only the two temperature fields are exposed as property
 * descriptors, and the static constructor gives them kelvin and kelvin-difference qualities.
 */
namespace AlvoNor.Core
{
    using System;
    using System.Collections.Generic;
    using LorsaRa.Common;
    using LorsaRa.Common.MVVM;
    using LorsaRa.Common.Qualities;
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Physics.Flows;
    using Products;
    
    public class WaterTemperatureDataViewModel: StructEditorViewModel<WaterTemperatureData>
    {
        static WaterTemperatureDataViewModel()
        {
            // The names passed here and to SetValue are the same strings DoOnPropertyChanged
            // tests, so renaming a property means changing all of them together.
            InputTemperatureIProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterTemperatureDataViewModel>("InputTemperature");
            Metadata.Name[InputTemperatureIProperty.Metadata] = Properties.Resources.InputTemperature;
            Metadata.Quality[InputTemperatureIProperty.Metadata] = SI.Base.Kelvin;

            TemperatureDifferenceIProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterTemperatureDataViewModel>("TemperatureDifference");
            Metadata.Quality[TemperatureDifferenceIProperty.Metadata] = SI.Derived.KelvinDifference;
            Metadata.Name[TemperatureDifferenceIProperty.Metadata] = Properties.Resources.TemperatureGradient;
        }

        public static readonly IProperty InputTemperatureIProperty;
        public static readonly IProperty TemperatureDifferenceIProperty;

        private double _temperatureDifference;
        private double _inputTemperature;
        private bool _subtractDifference;

        public double InputTemperature
        {
            get => _inputTemperature;
            set => SetValue("InputTemperature", _inputTemperature != value, value, ref _inputTemperature, true);
        }

        public double TemperatureDifference
        {
            get => _temperatureDifference;
            set => SetValue("TemperatureDifference", _temperatureDifference != value, value, ref _temperatureDifference, true);
        }

        /// <summary>
        /// DoOnPropertyChanged rebuilds the Model only for the two temperature names, so changing
        /// this flag alone leaves the Model as it was until a temperature is edited.
        /// </summary>
        public bool SubtractDifference
        {
            get => _subtractDifference;
            set => SetValue("SubtractDifference", _subtractDifference != value, value, ref _subtractDifference, true);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield return InputTemperatureIProperty;
                yield return TemperatureDifferenceIProperty;
            }
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            // While SkipValuePropertyChanged is set, field changes leave the Model untouched.
            if (!SkipValuePropertyChanged)
            {
                if (propertyName == "InputTemperature" || propertyName == "TemperatureDifference")
                {
                    // Example: input 343.15 K and difference 20 K give an output of 323.15 K when
                    // subtracting and 363.15 K otherwise.
                    if (SubtractDifference)
                    {
                        Model = new WaterTemperatureData(InputTemperature, InputTemperature - TemperatureDifference);
                    }
                    else
                    {
                        Model = new WaterTemperatureData(InputTemperature, InputTemperature + TemperatureDifference);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Reverses the rebuild above: input 343.15 K and output 323.15 K give a difference of 20 K
        /// and set SubtractDifference to true.
        /// </summary>
        protected override void FillValueProperties(WaterTemperatureData value)
        {
            InputTemperature = value.InputTemperature;
            // The sign is dropped here, so SubtractDifference follows the direction of the model;
            // a zero difference has none and keeps the editor's setting.
            TemperatureDifference = System.Math.Abs(value.OutputTemperature - value.InputTemperature);
            if (value.OutputTemperature != value.InputTemperature)
            {
                SubtractDifference = value.OutputTemperature < value.InputTemperature;
            }
        }
    }
}
