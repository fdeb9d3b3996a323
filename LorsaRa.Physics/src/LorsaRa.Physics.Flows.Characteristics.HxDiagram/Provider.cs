namespace LorsaRa.Physics.Flows.Characteristics.HxDiagram
{
    /// <summary>
    /// The h-x diagrams the program knows, set at start-up.
    /// </summary>
    public class Provider
    {
        #region Fields

        private static readonly Provider _instance = new Provider();

        #endregion

        #region Constructors

        private Provider()
        {
        }

        #endregion

        #region Properties

        public static Provider Instance { get; set; } = _instance;

        public IEnumerable<IHxDiagram> Diagrams { get; set; }

        #endregion
    }
}
