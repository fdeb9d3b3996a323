/*
 * Describes an HT actuator with a fixed outer size, 0.08 wide, 0.0905 high and 0.093 deep, and no
 * shape description of its own. The shaft port region is a constant ellipse, set in the
 * constructor and whenever UpdatePortRegions is called, so no property change ever requires
 * rebuilding it.
 */
namespace AlvoNor.Products.G7.G1.Belimo.HT
{
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Common.XML;
    using LorsaRa.Math;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry;
    using LorsaRa.Math.LinearAlgebra.Geometry.D2;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;

    using Electrical = LorsaRa.Products.Electrical.Components;
    using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        public Data()
        {
            // The null check in UpdatePortRegions makes this a no-op when no shaft port data
            // exists yet.
            this.UpdatePortRegions();
        }

        public override double Depth => 0.093;
        public override double Height => 0.0905;
        public override double Width => 0.08;

        protected override bool NeedToUpdatePortRegions(string propertyName) => false;

        public override void UpdatePortRegions()
        {
            if (this.ShaftPortData is null) return;

            this.ShaftPortData.Region = new Ellipse(0.012, GeometryWithBorderModes.FillBorderValue);
        }

        public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
