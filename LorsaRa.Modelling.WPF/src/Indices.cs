/*
 * Inclusive range of positions in a point list, From through To.
 */
namespace LorsaRa.Modelling.WPF
{
    public struct Indices
    {
        public Indices(int from, int to)
        {
            From = from;
            To   = to;
        }
        public int From { get; private set; }

        public int To { get; private set; }
    }
}
