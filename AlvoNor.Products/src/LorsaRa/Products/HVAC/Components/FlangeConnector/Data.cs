/*
 * Holds a flange connector's data: one ConnectionData with input and output port data. The static
 * constructor registers the ConnectionData property and sets three read-only flags in its metadata
 * to false. Serialize writes the connection data under its name, and Activator reads it back by
 * that key. ActivatorForVersion1 instead builds it from a single stored mount point port data,
 * used as the input and cloned for the output. DoClone copies the connection data into the base
 * clone with the same context.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.HVAC.Components.FlangeConnector
{
    public abstract class Data : LorsaRa.Products.HVAC.Components.Data
    {
        public static readonly IProperty ConnectionDataProperty;

        /// <summary>
        /// A static constructor, rather than a field initializer, lets the metadata be changed
        /// right after the property is created. The runtime runs it once, before the type is first
        /// used.
        /// </summary>
        static Data()
        {
            var property = Common.PropertyDefinitions.Helper.PropertyOf<Data>("ConnectionData", true, false);

            ConnectionDataProperty = property;

            // All three flags are set to false on this property's own metadata, so none of them
            // marks the value as read-only.
            Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
            Common.Metadata.IsReadOnly[property.Metadata] = false;
        }

        #region Members

        private Specifications.ConnectionData _connectionData;

        #region Implementation of IData

        /// <summary>
        /// Gets the data's available properties.
        /// </summary>
        /// <value>The data's available properties.</value>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get => base.AvailableProperties.Concat(new IProperty[] {ConnectionDataProperty});
        }

        #endregion Implementation of IData

        public Specifications.ConnectionData ConnectionData
        {
            get => _connectionData;
            // SetValue gets false as its change flag when the same ConnectionData instance is
            // assigned again.
            set => SetValue(nameof(ConnectionData), value != _connectionData, value,
                ref _connectionData);
        }

        #region IPersistable

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddReferenceType(_connectionData, nameof(ConnectionData));
        }

        protected override object DoClone(object context)
        {
            var result = base.DoClone(context) as Data;

            // The connection data is copied with the same context passed to the base clone.
            result._connectionData = _connectionData.CloneWithContext(context);

            return result;
        }

        #endregion IPersistable

        #endregion Members

        public abstract class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            #region IXmlRoot Members

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are restored first. The literal key "ConnectionData" then equals
                // the nameof(ConnectionData) key that Serialize writes.
                base.FillProperties(data, item);


                (item as Data)._connectionData = data.GetPropertyValue("ConnectionData")
                    as Specifications.ConnectionData;
            }

            #endregion
        }

        /// <summary>
        /// Reads the layout that stores a single MountPointPortData instead of a ConnectionData,
        /// and turns it into the connection data this class keeps.
        /// </summary>
        public abstract class ActivatorForVersion1 : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            #region IXmlRoot Members

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                // The stored port data P becomes InputPortData, and OutputPortData is
                // P.CloneOrDefault(null). If the key holds no PortData, the as cast makes P null.
                var portData = data.GetPropertyValue("MountPointPortData")
                    as PortData;

                (item as Data)._connectionData = new Specifications.ConnectionData() 
                {
                    InputPortData = portData,
                    OutputPortData = portData.CloneOrDefault(null)
                };
            }

            #endregion
        }
    }
}
