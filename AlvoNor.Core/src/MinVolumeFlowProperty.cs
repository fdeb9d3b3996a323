/*
 * Exposes a read-only double property on products: the highest of the lower volume flow bounds
 * found across a product and its content. GetMinimalVolumeFlow reads each product's lower bound
 * through the same port, flow and volume flow chain as MaxVolumeFlowProperty and returns NaN where
 * that chain breaks. GetValue drops those NaNs before taking the maximum.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using System;
using System.Linq;

namespace AlvoNor.Core
{
    public class MinVolumeFlowProperty : LorsaRa.Common.PropertyDefinitions.Property
    {
        public readonly static MinVolumeFlowProperty Instance = new MinVolumeFlowProperty();

        public MinVolumeFlowProperty() : base(nameof(MinVolumeFlowProperty), null, typeof(Product), new MetadataCollection())
        {
            LorsaRa.Common.Metadata.NumberFormat[this.Metadata] = "F0";
        }

        protected override object GetDefaultValue(object owner)
        {
            return 0.0;
        }
        protected override bool GetIsReadOnly(object owner)
        {
            return true;
        }

        protected override Type GetValueType(object owner)
        {
            return typeof(double);
        }

        protected override void SetValue(object owner, object value)
        {
            throw new NotImplementedException();
        }

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            if (owner is Product product)
            {
                // The product itself is appended after its content, so its own bound competes with
                // those of its parts.
                var allProducts = product.AllContent(1.0).Select(i => i.Item)
                    .Concat(new Product[] { product });

                var minVolumeFlows = allProducts.Select(GetMinimalVolumeFlow).Where(v => !double.IsNaN(v));

                if (minVolumeFlows.Any())
                {
                    // Maximum of the lower bounds: content at 100 and 150 with the product at 80
                    // gives 150, the lowest flow at or above every listed lower bound.
                    value = minVolumeFlows.Max();
                    return true;
                }
            }

            value = 0.0;
            return false;
        }

        private static double GetMinimalVolumeFlow(Product product)
        {
            var ports = product is null ? null : LorsaRa.Products.Helper.Ports(product);

            if (!LorsaRa.Common.Collections.Helper.IsNullOrEmpty(ports))
            {
                var airFlowPort = ports.FirstOrDefault(p => LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p));

                if (airFlowPort is not null)
                {
                    var flow = LorsaRa.Physics.Flows.Connections.Helper.GetValidFlow(airFlowPort);

                    if (flow is not null)
                    {
                        var ffValue = LorsaRa.Common.Containments.Helper.FirstOrDefault<Flow>(flow, LorsaRa.Physics.Flows.Helper.VolumeFlowProperty) as LorsaRa.Common.Containments.PropertyValueContainment<Flow, double>;

                        if (ffValue is not null)
                        {
                            return (ffValue.Containment as LorsaRa.Common.Containments.IInterval<double>).FromValue;
                        }
                    }
                }
            }

            // NaN marks a missing bound, including for a null product, so GetValue can filter it
            // out while a real bound of 0.0 still counts.
            return double.NaN;
        }
    }
}
