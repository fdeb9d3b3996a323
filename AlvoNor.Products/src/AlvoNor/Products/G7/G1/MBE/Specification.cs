/*
 * Derives the MBE electric heater's product values from its shape diameter A and the owner's input
 * power. When the owner's input power changes, SetToOwner picks a rated voltage and pole count
 * from power bands. It then rebuilds the type text and price list key, runs the base update and
 * refreshes the pressure state. That refresh looks up a pressure and rated current in a fixed
 * table keyed by A times 1000 and the exact power, writes the current to the product, and stores
 * the pressure on the connection between the first two ports for each context. SetContexts
 * triggers the same refresh, and Model3DFactory supplies the 3D appearance.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using System.Linq;
using ConnectionHelper = LorsaRa.Common.Connections.Helper;

namespace AlvoNor.Products.G7.G1.MBE
{
    public class Specification: LorsaRa.Products.HVAC.Components.Heater.Electric.Specification, ISpecification
    {
        /// <summary>
        /// Typed view of the base Data; it is null when the stored data is not this namespace's
        /// Data, and the methods below check for that.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #region Support for specification businness logic

        /// <summary>
        /// Every regulator specification is rejected, whatever it is.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return false;
        }

        /// <summary>
        /// The type is "MBE ", A times 1000 rounded to an integer, a slash, and the input power
        /// divided by 1000 with one decimal and a comma; e.g. A = 0.2 and 4000 give "MBE 200/4,0".
        /// Nothing happens without an owner or data.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Product product = Owner;
            Data data = Data;
            if (product == null || data == null)
            {
                return;
            }
            int shapeACoded = System.Convert.ToInt32(data.ShapeDescription.A * 1000);
            // The property value is unboxed as double, so it must be stored as a double; e.g. 1200
            // becomes 1.2.
            double inputPowerCoded = (double)product[LorsaRa.Products.Helper.InputPowerProperty]/1000;

            // The custom format info makes the separator a comma whatever the current culture, and
            // "{0:0.0}" keeps one decimal, so 2100 gives "2,1".
            string type = "MBE " + shapeACoded.ToString() + "/"
                + string.Format(new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "," }, "{0:0.0}", inputPowerCoded);
            // The converted text goes to product.Type, while the price list key below is built
            // from the unconverted string.
            product.Type = type.Invariant();

            //price list key
            Helper.SetPriceListKey(product, type);
        }

        /// <summary>
        /// Supplies the factory that builds this heater's 3D scene node.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// Power bands: below 2000 gives 230 and 1 pole, 2000 up to below 9000 gives 400 and 2
        /// poles, and 9000 or more gives 400 and 3 poles; e.g. 6000 gives 400 and 2. The method
        /// returns true whatever the base returns.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            double power = LorsaRa.Products.Helper.InputPower(Owner);

            if (power < 2000)
            {
                LorsaRa.Products.Helper.SetRatedVoltage(Owner, 230);
                Owner.SetValue(Helper.PoleCountProperty, 1);
            } else if (power < 9000)
            {
                LorsaRa.Products.Helper.SetRatedVoltage(Owner, 400);
                Owner.SetValue(Helper.PoleCountProperty, 2);
            } else
            {
                LorsaRa.Products.Helper.SetRatedVoltage(Owner, 400);
                Owner.SetValue(Helper.PoleCountProperty, 3);
            }

            UpdateTypeAndPriceListKey();
            base.SetToOwner(updateAppearances);
            // Also writes the rated current, after the voltage and pole count set above.
            UpdatePressureState();
            return true;
        }

        /// <summary>
        /// Answers true for the name "Owner.InputPower", the value that drives the voltage, poles,
        /// type and rated current set in SetToOwner; other names fall back to the base rule.
        /// </summary>
        protected override bool IsSetRequired(System.EventArgs args, string propertyName)
        {
            if (propertyName == "Owner.InputPower") return true;

            return base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// New contexts need their own pressure entries, so the state is pushed again once the base
        /// has stored them.
        /// </summary>
        protected override void SetContexts(IContext<string>[] contexts)
        {
            base.SetContexts(contexts);
            UpdatePressureState();
        }

        /// <summary>
        /// Expects at least two ports, because ElementAt(1) throws with fewer. It takes the first
        /// connection between ports 0 and 1 and writes the same pressure under each context id. The
        /// lookup, with its rated-current side effect, runs even when there is no connection or no
        /// contexts; only the writes are skipped.
        /// </summary>
        private void UpdatePressureState()
        {
            IList<LorsaRa.Common.Connections.IConnectionPort> specificationPorts = Ports;
            if (specificationPorts == null)
            {
                return;
            }

            var connection = ConnectionHelper
                .ConnectionsBetweenPorts(specificationPorts.First(), specificationPorts.ElementAt(1))
                .FirstOrDefault();

            var contexts = Contexts;
            double pressure = GetPressureStateAndSetRatedCurrent();
            if (connection != null && contexts != null)
            {
                foreach (var context in contexts)
                {
                    connection.SetPressureState(context.Id, pressure);
                }
            }
        }

        /// <summary>
        /// Matches A times 1000 and the input power exactly; e.g. A = 0.2 and 5000 give pressure
        /// 0.6 and current 12.5. Any pair not in the table returns pressure 0 and leaves the
        /// owner's rated current unchanged. Without data or an owner it returns 0.
        /// </summary>
        private double GetPressureStateAndSetRatedCurrent()
        {
            Data data = Data;
            Product product = Owner;
            if (data == null || product == null)
            {
                return 0;
            }

            // Convert rounds, so a stored A whose A * 1000 falls just below the whole number
            // still lands on the catalogue key.
            int shapeACoded = System.Convert.ToInt32(data.ShapeDescription.A * 1000);
            // Both values stay 0 when no case matches, and the check after the switch relies on
            // that.
            double pressure = 0;
            double inputPower = LorsaRa.Products.Helper.InputPower(product);
            double ratedCurrent = 0;

            // Powers are compared with ==, so only the listed values match; sizes with no case
            // fall through the switch, which has no default.
            switch (shapeACoded)
            {
                case 100:
                    if (inputPower == 400)
                    {
                        pressure = 0.1;
                        ratedCurrent = 1.7;
                    }
                    else if (inputPower == 800)
                    {
                        pressure = 0.7;
                        ratedCurrent = 3.5;
                    }
                    break;
                case 125:
                    if (inputPower == 400)
                    {
                        pressure = 0.1;
                        ratedCurrent = 1.7;
                    }
                    else if (inputPower == 800)
                    {
                        pressure = 0.5;
                        ratedCurrent = 3.5;
                    }
                    else if (inputPower == 1200)
                    {
                        pressure = 0.6;
                        ratedCurrent = 5.2;
                    }
                    break;
                case 160:
                    if (inputPower == 700)
                    {
                        pressure = 0.1;
                        ratedCurrent = 3;
                    }
                    else if (inputPower == 1400)
                    {
                        pressure = 0.4;
                        ratedCurrent = 6.1;
                    }
                    else if (inputPower == 2100)
                    {
                        pressure = 0.5;
                        ratedCurrent = 9.1;
                    }
                    break;
                // For sizes 200 and 250 the listed powers and currents are the same and only the
                // pressures differ.
                case 200:
                    if (inputPower == 2000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 5;
                    }
                    else if (inputPower == 3000)
                    {
                        pressure = 0.4;
                        ratedCurrent = 7.5;
                    }
                    else if (inputPower == 4000)
                    {
                        pressure = 0.5;
                        ratedCurrent = 10;
                    }
                    else if (inputPower == 5000)
                    {
                        pressure = 0.6;
                        ratedCurrent = 12.5;
                    }
                    else if (inputPower == 6000)
                    {
                        pressure = 0.7;
                        ratedCurrent = 15;
                    }
                    else if (inputPower == 9000)
                    {
                        pressure = 0.7;
                        ratedCurrent = 13;
                    }
                    break;
                case 250:
                    if (inputPower == 2000)
                    {
                        pressure = 0.1;
                        ratedCurrent = 5;
                    }
                    else if (inputPower == 3000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 7.5;
                    }
                    else if (inputPower == 4000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 10;
                    }
                    else if (inputPower == 5000)
                    {
                        pressure = 0.4;
                        ratedCurrent = 12.5;
                    }
                    else if (inputPower == 6000)
                    {
                        pressure = 0.5;
                        ratedCurrent = 15;
                    }
                    else if (inputPower == 9000)
                    {
                        pressure = 0.7;
                        ratedCurrent = 13;
                    }
                    break;
                // Powers of 9000 and up, here and in the larger sizes, fall in the 3-pole band of
                // SetToOwner.
                case 315:
                    if (inputPower == 3000)
                    {
                        pressure = 0.1;
                        ratedCurrent = 7.5;
                    }
                    else if (inputPower == 6000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 15;
                    }
                    else if (inputPower == 9000)
                    {
                        pressure = 0.4;
                        ratedCurrent = 13;
                    }
                    else if (inputPower == 12000)
                    {
                        pressure = 0.5;
                        ratedCurrent = 17.4;
                    }
                    else if (inputPower == 15000)
                    {
                        pressure = 0.5;
                        ratedCurrent = 21.7;
                    }
                    break;
                case 355:
                    if (inputPower == 6000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 15;
                    }
                    else if (inputPower == 9000)
                    {
                        pressure = 0.3;
                        ratedCurrent = 13;
                    }
                    else if (inputPower == 12000)
                    {
                        pressure = 0.4;
                        ratedCurrent = 17.4;
                    }
                    if (inputPower == 15000)
                    {
                        pressure = 0.4;
                        ratedCurrent = 21.7;
                    }
                    else if (inputPower == 18000)
                    {
                        pressure = 0.4;
                        ratedCurrent = 26;
                    }
                    break;
                case 400:
                    if (inputPower == 6000)
                    {
                        pressure = 0.1;
                        ratedCurrent = 15;
                    }
                    else if (inputPower == 9000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 13;
                    }
                    else if (inputPower == 12000)
                    {
                        pressure = 0.3;
                        ratedCurrent = 17.4;
                    }
                    else if (inputPower == 15000)
                    {
                        pressure = 0.8;
                        ratedCurrent = 21.6;
                    }
                    if (inputPower == 18000)
                    {
                        pressure = 0.8;
                        ratedCurrent = 26;
                    }
                    break;
                // Only 15000 is listed for this size; any other power keeps the zero defaults.
                case 450:
                    if (inputPower == 15000)
                    {
                        pressure = 0.7;
                        ratedCurrent = 21.7;
                    }
                    break;
                case 500:
                    if (inputPower == 6000)
                    {
                        pressure = 0.1;
                        ratedCurrent = 15;
                    }
                    else if (inputPower == 9000)
                    {
                        pressure = 0.1;
                        ratedCurrent = 13;
                    }
                    else if (inputPower == 12000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 17.4;
                    }
                    else if (inputPower == 15000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 21.7;
                    }
                    if (inputPower == 18000)
                    {
                        pressure = 0.2;
                        ratedCurrent = 26;
                    }
                    break;
            }

            // A zero current means no table match, so the product keeps its previous rated current
            // rather than being reset.
            if (ratedCurrent != 0)
            {
                LorsaRa.Products.Helper.SetRatedCurrent(product, ratedCurrent);
            }

            // UpdatePressureState stores the returned pressure on the connection.
            return pressure;
        }

        #endregion Support for specification businness logic

        #region constructor(s)
        #endregion constructor(s)

        #region Activator
        /// <summary>
        /// Creates a blank Specification for deserialization to fill.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
        #endregion Activator
    }
}
