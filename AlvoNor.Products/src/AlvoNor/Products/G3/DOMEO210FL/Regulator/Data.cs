/*
 * Holds the fixed set of seven states this regulator may take, from 0.1 to 1, and exposes them
 * read-only. The regulator's Specification walks them in the listed order and picks the first
 * state whose pressure gradient exceeds the requested one.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.Regulators;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products.G3.DOMEO210FL.Regulator
{
    /// <summary>
    /// The data of Specification PressureController. 
    /// </summary>
    public class Data : LorsaRa.Products.Regulators.Data
    {

        public Data()
        {

            // Keep the states in ascending order: ComputeState takes the first one that meets the
            // request and falls back to 1 when none does.
            this._validStates = new LorsaRa.Common.Containments.EnumerableContainment<double>(new double[] { 0.1d, 0.2d, 0.3d, 0.4d, 0.5d, 0.7d, 1d });
        }

        #region property

        LorsaRa.Common.Containments.EnumerableContainment<double> _validStates;
       public LorsaRa.Common.Containments.EnumerableContainment<double> ValidStates
        {
            get { return this._validStates; }
        }

        #endregion

        new public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            /// <summary>
            /// The argument is ignored; each call returns a new Data with the default states.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
                             
            }
        }
    }
}
