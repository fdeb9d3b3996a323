using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using ElectricalResources = LorsaRa.Products.Electrical.Properties.Resources;

namespace LorsaRa.Products.Electrical.Components.Actuator
{
    /// <summary>
    /// Base of the specifications of actuators (of dampers, valves, bypasses): the actuator has a
    /// shaft port that joins it to the regulated product, a 3D model, dimensions from its data,
    /// and a control mode, return spring and largest valve area kept as dynamic properties.
    /// </summary>
    public abstract class Specification : SpecificationWithOwnPorts, Regulators.ISpecification
    {
        #region Nested types

        /// <summary>How the actuator is driven.</summary>
        public enum ControlMode
        {
            /// <summary>Only open or closed.</summary>
            OpenClose,
            /// <summary>Any position between closed and open.</summary>
            Continuous,
        }

        #endregion

        #region Definitions

        /// <summary>The port of the shaft.</summary>
        public static readonly MultiCultureContext<Guid> ShaftPortContext =
            new MultiCultureContext<Guid>(new Guid("{3B0F4C61-5C2B-4E0B-9E43-0F6E2B7D8A11}"), new ResourceValue<string>("Actuator_ShaftPort"));

        /// <summary>True when a spring returns the actuator when the power fails.</summary>
        public static readonly DynamicProperty HasReturnSpringProperty = Register("HasReturnSpring", false, "Actuator_HasReturnSpring");

        /// <summary>The <see cref="ControlMode"/> of the actuator.</summary>
        public static readonly DynamicProperty ControlModeProperty = Register("ControlMode", ControlMode.OpenClose, "Actuator_ControlMode");

        /// <summary>The largest valve (damper) area the actuator can drive [m²].</summary>
        public static readonly DynamicProperty MaxValveAreaProperty = Register("MaxValveArea", 0.0, "Actuator_MaxValveArea");

        private static DynamicProperty Register<T>(string name, T defaultValue, string resourceKey)
        {
            var property = DynamicProperty.Register<T>(name, typeof(Product), defaultValue, true);
            LorsaRa.Common.Metadata.Name[property.Metadata] = new ResourceValue<string>(resourceKey);
            LorsaRa.Common.Metadata.Group[property.Metadata] = ElectricalResources.Group_Electrical;
            return property;
        }

        #endregion

        #region Fields

        private Product _regulatedProduct;
        private IProductAppearanceFactory _model3DFactory;

        #endregion

        #region Properties

        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        public override string Name => ElectricalResources.Actuator;

        /// <summary>The product the actuator drives; a change calls <see cref="OnRegulatedProductChanged"/>.</summary>
        public Product RegulatedProduct
        {
            get => _regulatedProduct;
            set
            {
                if (ReferenceEquals(value, _regulatedProduct))
                {
                    return;
                }
                var old = _regulatedProduct;
                _regulatedProduct = value;
                OnRegulatedProductChanged(value, old);
                OnPropertyChanged(nameof(RegulatedProduct), value, old);
            }
        }

        /// <summary>The factory of the 3D model, made on first use.</summary>
        protected IProductAppearanceFactory Model3DFactory => _model3DFactory ??= CreateModel3DFactory();

        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
        {
            get
            {
                if (Model3DFactory != null)
                {
                    yield return Model3DFactory;
                }
            }
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get { yield return ShaftPortContext; }
        }

        #endregion

        #region Methods

        /// <summary>The factory of the actuator's 3D model; none by default.</summary>
        protected virtual IProductAppearanceFactory CreateModel3DFactory() => null;

        /// <summary>Called when the driven product changes; nothing by default.</summary>
        protected virtual void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            Specifications.Helper.SetupPort(ports[0], Data?.ShaftPortData);
        }

        /// <summary>The data's dimensions are given to the owner; a negative one leaves the owner's.</summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            Data?.UpdatePortRegions();
            bool changed = base.SetToOwner(updateAppearances);
            var data = Data;
            if (data != null)
            {
                if (data.Width >= 0)
                {
                    Owner.SetWidth(data.Width);
                }
                if (data.Height >= 0)
                {
                    Owner.SetHeight(data.Height);
                }
                if (data.Depth >= 0)
                {
                    Owner.SetDepth(data.Depth);
                }
            }
            return changed;
        }

        protected override object DoClone(object context)
        {
            var clone = (Specification)base.DoClone(context);
            clone._regulatedProduct = null;
            clone._model3DFactory = null;
            return clone;
        }

        #endregion
    }
}
