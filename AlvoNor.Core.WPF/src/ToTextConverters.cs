/*
 * Turns products bound in the UI into one-line text for one-way bindings; every ConvertBack
 * throws. Each converter first tests for a Product, and most also test its Specification type. The
 * text is then built from localized name or type strings plus component figures such as heater
 * power, water temperatures, filtration class, or actuator torque and voltage. For a null value,
 * several converters return a localized placeholder instead.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using AlvoNor.Core.Properties;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using AlvoNor.Products;

namespace AlvoNor.Core.WPF
{
    public class ProductToTextConverter : IValueConverter
    {
        /// <summary>
        /// Ready-made instances pairing a product-kind label with the text returned when the value
        /// is null.
        /// </summary>
        public static readonly ProductToTextConverter WaterMixingValveConverter = new ProductToTextConverter(AlvoNor.Products.Properties.Resources.WaterMixingValve, Core.Properties.Resources.NoWaterMixingValve_Text);
        public static readonly ProductToTextConverter RoofConverter = new ProductToTextConverter(AlvoNor.Products.Properties.Resources.Roof, Core.Properties.Resources.NoRoof_Text);
        public static readonly ProductToTextConverter ActuatorConverter = new ProductToTextConverter(LorsaRa.Products.Electrical.Properties.Resources.Actuator, Core.Properties.Resources.NoActuator_Text);
        public static readonly ProductToTextConverter FlangeConnectorConverter = new ProductToTextConverter(AlvoNor.Products.Properties.Resources.FlangeConnector, Core.Properties.Resources.NoFlangeConnector_Text);

        private string _productName;
        private string _nullItemName;

        public ProductToTextConverter(string productName, string nullItemName)
        {
            _productName = productName;
            _nullItemName = nullItemName;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            if (product == null)
            {
                // A non-null value that is not a Product is returned as is; only null maps to the
                // no-item text.
                if (value != null)
                {
                    return value;
                }
                return _nullItemName;
            }
            LorsaRa.Common.Collections.IMultiCulture<string> multi = product.Type;
            if (multi != null)
            {
                // With a type, the text is the label plus the type's current-culture string: a
                // label L and type T give "L T".
                return _productName + " " + multi.Current;
            }
            // Without a type only the label is shown, not the product's own name.
            return _productName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class RegulatorToTextConverter : IValueConverter
    {
        public static readonly RegulatorToTextConverter Instance = new RegulatorToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            if (product == null)
            {
                // Any non-Product value, not only null, shows the no-regulator text.
                return Resources.NoRegulator_Text;
            }
            // Starts from the specification's name, so the cast requires the Specification to
            // implement ISpecification.
            string regulatorName = ((ISpecification)product.Specification).Name;
            if (product.Type != null)
            {
                regulatorName = regulatorName + " " + product.Type.CurrentOrDefault();
            }
            return regulatorName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class HeaterToTextConverter : IValueConverter
    {
        public static readonly HeaterToTextConverter Instance = new HeaterToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            if (product == null)
            {
                return Resources.NoHeater_Text;
            }
            // Starts from the product name; only electric and water heaters get a suffix, and
            // other specifications show the name alone.
            string text = product.Name.CurrentOrDefault();
            if (product.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
            {
                // Input power is read as a boxed double and shown in kilowatts with one decimal in
                // the current culture: 4500 gives "4.5 kW" (or "4,5 kW"). Zero or negative power
                // adds nothing.
                double value2 = (double)product[LorsaRa.Products.Helper.InputPowerProperty];
                if (value2 > 0.0)
                {
                    text = text + " " + (value2 / 1000.0).ToString("F1") + " kW";
                }
            }
            else if (product.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
            {
                // Only the first valid water temperature entry is appended, using its own ToString
                // text.
                System.Collections.Generic.IEnumerable<WaterTemperatureData> enumerable = AlvoNor.Products.Helper.ValidWaterTemperatureData(product);
                if (!enumerable.IsNullOrEmpty())
                {
                    text = text + " " + enumerable.First().ToString();
                }
            }
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class HeaterToTextConverter2 : IValueConverter
    {
        public static readonly HeaterToTextConverter2 Instance = new HeaterToTextConverter2();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            if (product == null)
            {
                return Resources.NoHeater_Text;
            }
            // Unlike HeaterToTextConverter, shows only the product's type string, without the name
            // or power.
            return product.Type.CurrentOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CoolerToTextConverter : IValueConverter
    {
        public static readonly CoolerToTextConverter Instance = new CoolerToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            if (product == null)
            {
                // Any non-Product value shows the no-cooler text.
                return Resources.NoCooler_Text;
            }
            if (!(product.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification))
            {
                // Products other than water coolers are returned as the product object itself, not
                // as text.
                return value;
            }
            string text = product.Name.CurrentOrDefault();
            System.Collections.Generic.IEnumerable<WaterTemperatureData> enumerable = AlvoNor.Products.Helper.ValidWaterTemperatureData(product);
            if (!enumerable.IsNullOrEmpty())
            {
                text = text + " " + enumerable.First().ToString();
            }
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class FilterToTextConverter : IValueConverter
    {
        public static readonly FilterToTextConverter Instance = new FilterToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            // Null, non-Product values and non-filter products are all passed through unchanged.
            if (product == null || !(product.Specification is LorsaRa.Products.HVAC.Components.Filter.Specification))
            {
                return value;
            }
            // The filtration class property value is cast straight to FiltrationClasses, so it
            // must hold that enum.
            FiltrationClasses filtrationClass = (FiltrationClasses)product[LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty];
            // A null Name concatenates as empty, leaving the text to start with a space before the
            // class description.
            return product.Name?.Current + " " + FiltrationClassText(filtrationClass);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps the four classes G4, M5, F7 and F9 to fixed ISO 16890 descriptions; any other class
        /// shows its enum name.
        /// </summary>
        public static string FiltrationClassText(FiltrationClasses filtrationClass)
        {
            if (filtrationClass == FiltrationClasses.G4)
            {
                return "G4 - ISO 16890 ISO COARSE 60%";
            }
            if (filtrationClass == FiltrationClasses.M5)
            {
                return "M5 – ISO 16890 ISO ePM10 50%";
            }
            if (filtrationClass == FiltrationClasses.F7)
            {
                return "F7 – ISO 16890 ISO ePM2,5 70%";
            }
            if (filtrationClass == FiltrationClasses.F9)
            {
                return "F9 - ISO 16890 ePM1 80%";
            }
            return filtrationClass.ToString();
        }
    }

    public class ActuatorToTextConverter : IValueConverter
    {
        public static readonly ActuatorToTextConverter Instance = new ActuatorToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Product product = value as Product;
            // Null, non-Product values and products without an actuator specification pass through
            // unchanged.
            if (product == null || !(product.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification))
            {
                return value;
            }
            // Type string followed by torque and rated voltage with units: torque 10 and voltage
            // 24 give "<type> 10Nm 24V".
            string text = product.Type.CurrentOrDefault();
            text = text + " " + product.Torque() + "Nm" + " " + product.RatedVoltage() + "V";
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
