using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3
{
    /// <summary>
    /// Abstract base that lets residential units share a common recuperator data type: the heater
    /// and the remote-controller choice that their property definitions name.
    /// </summary>
    public abstract class ResidentialUnitSpecificationData : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        private bool _useRemoteControler;

        /// <summary>
        /// The heater of the unit: an electric heater wins over a water heater.
        /// </summary>
        public Product Heater
        {
            get
            {
                return FindComponents<LorsaRa.Products.HVAC.Components.Heater.Electric.Specification>().FirstOrDefault()
                    ?? FindComponents<LorsaRa.Products.HVAC.Components.Heater.Water.Specification>().FirstOrDefault();
            }
            set
            {
                Product heater = Heater;
                if (value == heater)
                {
                    return;
                }
                using (Specification.SuppressSpecificationSet())
                {
                    IList<Product> editableProducts = EnsureEditableComponents(true);
                    if (heater != null)
                    {
                        editableProducts.Remove(heater);
                    }
                    if (value != null)
                    {
                        editableProducts.Insert(0, value);
                    }
                }
                OnPropertyChanged(nameof(Heater));
            }
        }

        /// <summary>
        /// Whether the unit is run from a remote controller rather than a wired one.
        /// </summary>
        public bool UseRemoteControler
        {
            get { return _useRemoteControler; }
            set { SetValue(nameof(UseRemoteControler), _useRemoteControler != value, value, ref _useRemoteControler); }
        }

        /// <summary>
        /// The activator base of the residential unit data.
        /// </summary>
        public new abstract class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
        }
    }
}
