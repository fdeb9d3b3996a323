namespace LorsaRa.Math.Geometry
{
    /// <summary>
    /// Tolerances of geometric comparisons: a distance, an angle (radians) and an area.
    /// </summary>
    public class Tolerances
    {
        public Tolerances(double distance, double angle, double area)
        {
            Distance = distance;
            Angle = angle;
            Area = area;
        }

        /// <summary>Points closer than this are the same point.</summary>
        public double Distance { get; }

        /// <summary>Directions that differ by less than this (radians) are the same direction.</summary>
        public double Angle { get; }

        /// <summary>Parts with a smaller area are degenerate.</summary>
        public double Area { get; }
    }
}
