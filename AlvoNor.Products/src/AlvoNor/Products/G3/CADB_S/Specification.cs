using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S
{
    /// <summary>
    /// Unit specification of the CADB_S recuperation unit: its <see cref="Data" />, 3D model and
    /// the heater and filter properties that the data registers, as the other G3 units expose them.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification
    {
        #region Fields

        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        public static readonly IProperty ExhaustFilterProperty;

        #endregion

        #region Constructors

        static Specification()
        {
            HeaterProperty = Product.SpecificationProperty.SubProperty(
                DataProperty.SubProperty(Data.HeaterProperty));

            InletFilterProperty = Product.SpecificationProperty.SubProperty(
                DataProperty.SubProperty(Data.InletFilterProperty));

            ExhaustFilterProperty = Product.SpecificationProperty.SubProperty(
                DataProperty.SubProperty(Data.ExhaustFilterProperty));
        }

        #endregion

        #region Public properties

        public override string Name
        {
            get { return AlvoNor.Products.Properties.Resources.CADB_S_SpecificationName; }
        }

        /// <summary>
        /// Gets or sets the specification data.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The unit has no roof.
        /// </summary>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            return false;
        }

        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            return false;
        }

        #endregion

        #region Protected methods

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        #endregion

        /// <summary>
        /// An activator for deserialization of <see cref="Specification"/> instances.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
