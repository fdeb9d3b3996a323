/*
 * Exposes a read-only double property on products: the upper end of the volume flow range on the
 * product's first air flow port. Each step from port to flow to volume flow value can come up
 * empty, and any gap yields 0.0 with a false result.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using System;
using System.Linq;

namespace AlvoNor.Core
{
    public class MaxVolumeFlowProperty : LorsaRa.Common.PropertyDefinitions.Property
    {
        public readonly static MaxVolumeFlowProperty Instance = new MaxVolumeFlowProperty();

        public MaxVolumeFlowProperty() : base(nameof(MaxVolumeFlowProperty), null, typeof(Product), new MetadataCollection())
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
            var product = owner as Product;
            // Ports are read only when the owner is a Product; any other owner, including null,
            // falls through to the 0.0 default.
            var ports = owner is Product ? LorsaRa.Products.Helper.Ports(product) : null;

            if (!LorsaRa.Common.Collections.Helper.IsNullOrEmpty(ports))
            {
                // Only the first port that counts as an air flow port is used; later air flow
                // ports are ignored.
                var airFlowPort = ports.FirstOrDefault(p => LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p));

                if (airFlowPort is not null)
                {
                    var flow = LorsaRa.Physics.Flows.Connections.Helper.GetValidFlow(airFlowPort);

                    if (flow is not null)
                    {
                        var ffValue = LorsaRa.Common.Containments.Helper.FirstOrDefault<Flow>(flow, LorsaRa.Physics.Flows.Helper.VolumeFlowProperty) as LorsaRa.Common.Containments.PropertyValueContainment<Flow, double>;

                        if (ffValue is not null)
                        {
                            // The stored containment is read as an interval and ToValue is its
                            // upper bound; MinVolumeFlowProperty reads FromValue from the same
                            // kind of interval.
                            value = (ffValue.Containment as LorsaRa.Common.Containments.IInterval<double>).ToValue;
                            return true;
                        }
                    }
                }
            }

            value = 0.0;
            return false;
        }
    }
}
