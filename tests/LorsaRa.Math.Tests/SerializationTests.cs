/*
 * Writes math values to XML with the common writer, with the math serializers registered. It reads
 * them back with a reader whose activators are registered for the version found in the document.
 * It then checks that vectors, sizes, matrices, 2D regions and spline sets come back equal. Both
 * supported format versions are exercised for the plain values.
 */
using System.Collections.Generic;
using LorsaRa.Common.XML;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using D2 = LorsaRa.Math.LinearAlgebra.Geometry.D2;

namespace LorsaRa.Math.Tests
{
    public class SerializationTests
    {
        /// <summary>
        /// Writer and reader need matching registrations. The reader's are added through an
        /// initializer that receives the reader, so they follow r.Version rather than a fixed
        /// version.
        /// </summary>
        private static object RoundTrip(object value, int version)
        {
            var writer = new Writer { Version = version };
            LorsaRa.Math.Helper.AddXMLSerializators(writer);
            var xml = LorsaRa.Common.XML.Helper.SerializeToString(value, writer);
            var reader = new Reader();
            reader.Initializators.Add(r => LorsaRa.Math.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers));
            return LorsaRa.Common.XML.Helper.DeserializeFromString(xml, reader);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(4)]
        public void Vectors_Sizes_AndMatrices_RoundTrip_InTheFormOfTheVersion(int version)
        {
            var matrix = MatrixD3.Rotation(Vector3.E2, 0.3);
            matrix.Append(MatrixD3.Translation(new Vector3(1, 2, 3)));
            // The 1e-17 component checks that very small doubles are written with enough digits to
            // compare exactly equal after reading.
            var values = new object[] { new Vector3(0.1, -2, 1e-17), new Vector2(3, 4), new Size3(1, 2, 3), matrix };

            var read = (object[])RoundTrip(values, version);

            Assert.Equal(values[0], read[0]);
            Assert.Equal(values[1], read[1]);
            Assert.Equal(values[2], read[2]);
            // A tolerance of 0 means the matrix must come back exactly.
            Assert.True(matrix.Equals((MatrixD3)read[3], 0));
        }

        [Fact]
        public void PortRegion_AndSplineSet_RoundTrip()
        {
            // A 0.4 by 0.3 rectangle whose origin is its corner, moved by (1,0). Its middle is
            // expected at (1 + 0.2, 0 + 0.15) = (1.2, 0.15) after reading, which shows that size,
            // origin location and transformation all survived.
            var region = new D2.Rectangle(0.4, 0.3, LorsaRa.Math.LinearAlgebra.Geometry.OriginLocation.Corner) { Transformation = MatrixD2.Translation(new Vector2(1, 0)) };
            // A cubic spline through (0,1), (1,2) and (2,0). Extrapolation is turned off both on
            // the spline and on the set, so both flags take part in the round trip.
            var set = new SplineSetInterpolation(new[] { new SplineSetItem(new CubicSplineInterpolation(new Vector2(0, 1), new Vector2(1, 2), new Vector2(2, 0)) { AllowExtrapolation = false }, 1, "On") });
            set.AllowSplineSetExtrapolation = false;

            var read = (object[])RoundTrip(new object[] { region, set }, 4);

            var readRegion = Assert.IsType<D2.Rectangle>(read[0]);
            Assert.Equal(region.Size, readRegion.Size);
            Assert.Equal(region.Origin, readRegion.Origin);
            Assert.Equal(new Vector2(1.2, 0.15), readRegion.Middle);
            var readSet = Assert.IsType<SplineSetInterpolation>(read[1]);
            Assert.False(readSet.AllowSplineSetExtrapolation);
            var item = Assert.Single(readSet.Items);
            Assert.Equal("On", item.Name);
            Assert.IsType<CubicSplineInterpolation>(item.Spline);
            // Matching values inside the range show that the spline's points were read back.
            Assert.Equal(set.Items[0].Spline.Evaluate(0.5), item.Spline.Evaluate(0.5), 12);
            // At 5, outside the spline's range of 0 to 2, the read spline is expected to give 0
            // with extrapolation off.
            Assert.Equal(0, item.Spline.Evaluate(5), 12);
        }
    }
}
