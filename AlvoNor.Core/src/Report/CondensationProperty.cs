/*
 * Exposes the condensation between two connection ports as a read-only report property; its value
 * is computed on every read and never stored. The constructor fixes the ports and the context,
 * names the property after the context and fills its metadata, so each instance serves one port
 * pair in one context. Any attempt to write the value throws.
 */
namespace AlvoNor.Core.Report
{
    using AlvoNor.Core.Report.ProductData;
    using System;
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.Connections;
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Common.Qualities;
    using LorsaRa.Physics.Flows.Connections;
    using LorsaRa.Products;
    using LorsaRa.Products.HVAC.Components.DirectEvaporator;
    using AlvoNor.Core.Project;

    public class CondensationProperty : Property
    {
        public CondensationProperty(IConnectionPort inputPort, IConnectionPort outputPort, string contextId)
            : base("Condensation" + contextId, null, typeof(BaseItem), new MetadataCollection())
        {
            ValidationHelper.ValidateNonNullArgument(inputPort, "inputPort");
            ValidationHelper.ValidateNonNullArgument(outputPort, "outputPort");
            ValidationHelper.ValidateNonNullArgument(contextId, "context");

            this._inputPort = inputPort;
            this._outputPort = outputPort;
            this._context = contextId;

            // Registers sort rank 10 for this property's name in the shared comparer map; a second
            // instance built with the same context id overwrites that same entry.
            PropertiesNameComparer.Instance.PropertyMap[this.Name] = 10;
            var metaData = this.Metadata;

            LorsaRa.Common.Metadata.Name.SetValue(metaData, new ResourceValue<string>("Condensation"));
            // The value is held in kg/s but shown in kg/h with one decimal (F1), so 0.0125 kg/s is
            // displayed as 45.0.
            LorsaRa.Common.Metadata.Quality.SetValue(metaData, Units.KilogramPerSecond);
            LorsaRa.Common.Metadata.DisplayQuality.SetValue(metaData, Units.KilogramPerHour);
            LorsaRa.Common.Metadata.Group[metaData] = LorsaRa.Common.Properties.Resources.Group_Technical;
            LorsaRa.Common.Metadata.IsReadOnly[metaData] = true;
            LorsaRa.Common.Metadata.NumberFormat[metaData] = "F1";
        }

        protected override object GetDefaultValue(object owner)
        {
            return 0d;
        }

        protected override bool GetIsReadOnly(object owner)
        {
            return true;
        }

        /// <summary>
        /// Ignores both owner and throwExceptionIfNotFound: the value is recomputed from the stored
        /// ports and context on each call, and the lookup is always reported as found.
        /// </summary>
        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            value = AlvoNor.Core.Helper.Condesation(this._inputPort, this._outputPort, this._context);
            return true;
        }

        protected override Type GetValueType(object owner)
        {
            return typeof(double);
        }

        protected override void SetValue(object owner, object value)
        {
            throw new NotSupportedException();
        }

        private IConnectionPort _inputPort;

        private IConnectionPort _outputPort;

        private string _context;
    }
}
