/*
 * Exposes and replaces the flange connector product attached at one component port inside a
 * universal unit. Reading uses the unit specification's connection data for the owner port and
 * returns the first flange connector found there or one connection further on. Writing removes the
 * current flange, connects the new one to the owner port, and re-sets the unit specification on
 * its owner only when either step changed something. ConnectedComponentPort separately finds the
 * component port facing a given port within the unit.
 */
using System;

using LorsaRa.Products;
using LorsaRa.Common.Connections;
using LorsaRa.Common;
using AlvoNor.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Units.Universal;

namespace AlvoNor.Core.Project
{
    public class FlangeConnectorProperty : LorsaRa.Common.PropertyDefinitions.Property
    {
        /// <summary>
        /// The index only makes the property name distinct; for example, index 2 gives
        /// "FlangeConnectorProperty2". The unit data, owner and port are all checked as non-null
        /// before being stored.
        /// </summary>
        public FlangeConnectorProperty(int index, UnitData unitData, Product owner, IConnectionPort ownerPort) 
        : base("FlangeConnectorProperty" + index.ToString(), null, type: typeof(Product))
        {
            ValidationHelper.ValidateNonNullArgument(unitData, nameof(unitData));
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            ValidationHelper.ValidateNonNullArgument(ownerPort, nameof(ownerPort));

            UnitData = unitData;

            Owner = owner;
            OwnerPort = ownerPort;
        }

        public Product Owner { get; }

        public IConnectionPort OwnerPort { get; }

        public UnitData UnitData { get; }

        /// <summary>
        /// Returns on the first match, so earlier connections win over later ones. It returns null
        /// when the port has no connection data or no flange connector is found.
        /// </summary>
        public static Product GetFlange(LorsaRa.Products.HVAC.Units.Universal.Specification unitSpecification, Product component, IConnectionPort port)
        {
            var connectionDatas = unitSpecification.Data.ProductConnectionData(port);
            if (connectionDatas != null)
            {
                foreach (UniversalCompoundSpecificationData.ConnectionData connData in connectionDatas)
                {
                    foreach (Product p in connData.Products)
                    {
                        if (p.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification)
                        {
                            return p;
                        }
                    }

                    // The flange may not sit directly on this port, so the port at the other end
                    // of the connection is searched one hop further. The search goes no deeper
                    // than that.
                    var connectionDatas2 = unitSpecification.Data.ProductConnectionData(connData.OtherPort(port));
                    if (connectionDatas2 != null)
                    {
                        foreach (UniversalCompoundSpecificationData.ConnectionData connData2 in connectionDatas2)
                        {
                            foreach (Product p in connData2.Products)
                            {
                                if (p.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification)
                                {
                                    return p;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only connections owned by the unit specification count. Flange connectors and universal
        /// units on the far side are skipped, so the result is a component port or null.
        /// </summary>
        public static IConnectionPort ConnectedComponentPort(UnitData unit, IConnectionPort port)
        {
            foreach (var conn in port.Connections)
            {
                if (conn.Owner == unit.Specification)
                {
                    var otherPort = conn.OtherPort(port);

                    Product component = otherPort.Owner as Product;
                    if (!(component == null) &&
                        !(component.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification) &&
                        !(component.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification))
                    {
                        return otherPort;
                    }
                }
            }

            return null;
        }

        #region Helper methods

        protected override object GetDefaultValue(object owner)
        {
            return null;
        }


        protected override bool GetIsReadOnly(object owner)
        {
            return false;
        }


        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            // Only the product this property was built for has a value, and it returns true even
            // when no flange is found and the value is null. For any other owner, the flag decides
            // whether to throw or to report not found.
            if (owner == Owner)
            {
                var unitSpec = UnitData.Specification;

                value = GetFlange(unitSpec, Owner, OwnerPort);
                return true;
            }
            else
            {
                if (throwExceptionIfNotFound)
                {
                    throw new InvalidOperationException("Can't get FlangeConnectorProprtyValue");
                }
                else
                {
                    value = null;
                    return false;
                }
            }
        }


        protected override Type GetValueType(object owner)
        {
            return typeof(Product);
        }


        protected override void SetValue(object owner, object value)
        {
            var unitSpec = UnitData.Specification;

            object oldValue;
            bool modified = false;


            // The old value is read without throwing. It counts as a change only if the helper
            // reports that it removed the flange.
            if (GetValue(owner, out oldValue, false) && AlvoNor.Products.Helper.RemoveComponent(unitSpec, oldValue as Product, false))
            {
                modified = true;
            }

            // A null or non-Product value leaves the flange removed and connects nothing.
            if (value is Product)
            {
                Helper.ConnectFlangeConnector(unitSpec, OwnerPort, value as Product, false);
                modified = true;
            }

            // Both steps share this single update, so the unit specification is re-set at most
            // once per call.
            if (modified)
            {
                unitSpec.Set(unitSpec.Owner, true);
            }
        }

        #endregion
    }
}
