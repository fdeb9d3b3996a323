/*
 * Specializes the electric heater specification for this product: it exposes the IBE Data, accepts
 * no regulator and supplies the IBE Model3DFactory. Whenever contexts are set, it looks up a
 * pressure value from the owner's type code and input power. It then writes that value to the
 * connection between its first two ports in each context. Attaching to an owner refreshes the
 * price list key from the type first.
 */
using System;
using System.Linq;

using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics;
using LorsaRa.Common.Connections;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Silencer;
using static LorsaRa.Products.Helper;
using LorsaRa.Common.Specifications;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Connections;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Heater.Electric;

namespace AlvoNor.Products.G7.G1.IBE
{
    /// <summary>
    /// Electric heater specification class
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification, ISpecification
    {
        #region properties
        /// <summary>
        /// Hides the base Data with the IBE type. Reading yields null when the base holds another
        /// data type.
        /// </summary>
        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }
        #endregion

        /// <summary>
        /// No specification is accepted as a regulator.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification) => false;
        

        #region nested types

        /// <summary>
        /// Define specification activator
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
        #endregion nested types

        public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

        protected override void SetContexts(IContext<string>[] contexts)
        {
            // Runs after the base call, so the pressure update reads Contexts after the base has
            // handled them.
            base.SetContexts(contexts);
            UpdatePressureState();
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        private void UpdatePressureState()
        {

            var ports = Ports;
            if(ports == null)
               return; 

            // This needs at least two ports, since First and ElementAt(1) throw on fewer. The
            // pressure value is computed even when no connection links them, but nothing is
            // written then.
            IConnectionPort st = ports.First();
            IConnectionPort end = ports.ElementAt(1);

            // Only the first connection between the two ports receives the value.
            IConnection connection = LorsaRa.Common.Connections.Helper.ConnectionsBetweenPorts(st, end).FirstOrDefault();
            var contexts = Contexts;
            double pointState = GetPressureState();
            if (connection != null && contexts != null)
            {
                //Pressure loss between ports
                foreach (IContext<string> contex in contexts)
                {
                    // The same value is written under every context id.
                    Processor.SetPressureState(connection, contex.Id, pointState);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the data or owner is missing, the type string is empty, or the type code
        /// is not listed.
        /// </summary>
        private double GetPressureState()
        {
            //Pressure loss between ports
            Data data = Data;
            LorsaRa.Products.Product product = Owner;
            if (data == null || product == null)
                return 0;
            var hier = product.Type.CurrentOrDefault();
            if (string.IsNullOrEmpty(hier))
                return 0;
            // The code is the three characters from index 4. The type string needs at least seven
            // characters with digits there, or Substring or int.Parse throws.
            int type = int.Parse(hier.Substring(4, 3));
            // Input power is divided by 1000, so 22500 becomes 22.5, and it is compared exactly
            // against the listed values.
            double pb = product.InputPower() / 1000.0;
            // Each code maps listed powers to values, with a default for any other power. For code
            // 315, a power of 15 gives 0.5, 22.5 gives 0.7 and anything else gives 1.
            switch (type)
            {
                case 200:
                    if (pb == 6d)
                        return 0.5;
                    return 0.8;
                case 225:
                    if (pb == 11.1d)
                        return 0.6;
                    return 0.9;
                case 250:
                    if (pb == 11.1d)
                        return 0.5;
                    return 0.7;
                case 285:
                    if (pb == 16.5d)
                        return 0.6;
                    return 0.7;
                case 315:
                    if (pb == 15)
                        return 0.5;
                    if (pb == 22.5d)
                        return 0.7;
                    return 1d;
                case 355:
                    if (pb == 15)
                        return 0.4;
                    if (pb == 22.5d)
                        return 0.5;
                    return 0.7;
                case 400:
                    if (pb == 16.6)
                        return 0.3;
                    if (pb == 33.2)
                        return 0.6;
                    return 0.8;
                case 450:
                    if (pb == 50)
                        return 0.7;
                    if (pb == 58.2)
                        return 0.8;
                    return 0.9;
            }

            // Codes outside the eight cases fall through to 0.
            return 0;
        }
    }
}
