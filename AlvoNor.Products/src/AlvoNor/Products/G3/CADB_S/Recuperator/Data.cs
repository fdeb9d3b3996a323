/*
 * Recuperator component data with fixed values: Depth, Height and Width all return -1.0, and Type
 * always reports a counter-flow recuperator. CreateShapeDescription returns null, so no shape is
 * produced here. The nested Activator creates a bare instance during deserialization and reads
 * nothing from the data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Recuperator
{
    /// <summary>
    /// Product specification data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        #region Properties

        [SuppressMessage(
            "Globalization",
            "CA1308:Normalize strings to uppercase",
            Justification =
                "Normalized means that value should be a non-empty string where each letter " +
                   "is encoded by a single Char value in the range '\u0041' - '\u005A', '\u0061' - '\u007A', '\u00C0' - '\u00F6', '\u00F8' - '\u00FF', or '\u0100' - '\u017F'.")]
        public override double Depth
        {
            get { return -1.0; }
        }

        public override double Height
        {
            get { return -1.0; }
        }

        public override double Width
        {
            get { return -1.0; }
        }

        /// <summary>
        /// Fixed at CounterFlow, whatever the specification or state.
        /// </summary>
        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type
        {
            get { return LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow; }
        }

        #endregion Properties
        #region Methods    

        /// <summary>
        /// Returns null on every call, so a caller of this method gets no shape description and
        /// must handle null.
        /// </summary>
        [SuppressMessage(
            "Globalization",
            "CA1308:Normalize strings to uppercase",
            Justification =
                "Normalized means that value should be a non-empty string where each letter " +
                   "is encoded by a single Char value in the range '\u0041' - '\u005A', '\u0061' - '\u007A', '\u00C0' - '\u00F6', '\u00F8' - '\u00FF', or '\u0100' - '\u017F'.")]
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        #endregion Methods

        #region Nested Types

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion Nested Types
    }
}
