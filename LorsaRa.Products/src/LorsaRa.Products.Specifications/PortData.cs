/*
 * Holds what a specification gives one port: its cross-section, the interval of flows it accepts,
 * and a dictionary of further values. Region and ValidFlow are editable with change notification
 * by value equality, and the dictionary is created once and watched for changes. Serialization
 * writes the dictionary only when it has entries. Cloning copies all three within the clone
 * context and re-registers them on the clone. The Activator restores the two values through their
 * setters and copies stored entries into the existing dictionary.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Physics.Flows.Intervals;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// What a specification gives one port of its owner: the cross-section (<see cref="Region"/>),
    /// the flows the port accepts (<see cref="ValidFlow"/>) and further values (e.g. where the port
    /// sits on the model) in <see cref="AditionalPortProperties"/>; see <see cref="Helper.SetupPort"/>.
    /// </summary>
    public class PortData : NotifyPropertyChange, ISerializable, IHaveAvailableProperties
    {
        #region Definitions

        /// <summary>
        /// Descriptors returned by AvailableProperties, each with a resource key for its label.
        /// </summary>
        public static readonly IProperty RegionProperty = PropertyHelper.PropertyOf<PortData>(nameof(Region), true, false, new ResourceValue<string>("PortData_Region"));

        public static readonly IProperty ValidFlowProperty = PropertyHelper.PropertyOf<PortData>(nameof(ValidFlow), true, false, new ResourceValue<string>("PortData_ValidFlow"));

        #endregion

        #region Fields

        private IRegion _region;
        private IFlowInterval _validFlow;
        private DynamicProperties _aditionalPortProperties;

        #endregion

        #region Constructors

        public PortData()
        {
            // The dictionary is created here and has no setter, so it is never null and only a
            // clone gets another instance.
            _aditionalPortProperties = new DynamicProperties();
            RegisterSubChange(true, _aditionalPortProperties, nameof(AditionalPortProperties));
        }

        #endregion

        #region Properties

        /// <summary>The cross-section of the port.</summary>
        public IRegion Region
        {
            get => _region;
            // Uses Equals rather than a reference check, so an equal region assigned again reports
            // no change.
            set => SetValue(nameof(Region), !Equals(_region, value), value, ref _region, true);
        }

        /// <summary>The flows the port accepts; null for any.</summary>
        public IFlowInterval ValidFlow
        {
            get => _validFlow;
            // Same Equals rule as Region.
            set => SetValue(nameof(ValidFlow), !Equals(_validFlow, value), value, ref _validFlow, true);
        }

        /// <summary>Further values set on the port.</summary>
        public DynamicProperties AditionalPortProperties => _aditionalPortProperties;

        /// <summary>
        /// AditionalPortProperties is not among the properties offered here.
        /// </summary>
        public IEnumerable<IProperty> AvailableProperties => new[] { RegionProperty, ValidFlowProperty };

        #endregion

        #region Methods

        public void Serialize(ISerializationData data)
        {
            data.AddReferenceType(_region, nameof(Region));
            data.AddReferenceType(_validFlow, nameof(ValidFlow));
            // An empty dictionary is left out; on loading, a missing entry means nothing is
            // copied.
            if (_aditionalPortProperties.Count > 0)
            {
                data.AddReferenceType(_aditionalPortProperties, nameof(AditionalPortProperties));
            }
        }

        /// <summary>A copy of the port data made within <paramref name="context"/>.</summary>
        public PortData CloneWithContext(object context) => (PortData)DoClone(context);

        protected override object DoClone(object context)
        {
            var clone = (PortData)base.DoClone(context);
            // Each part is cloned within the context before the clone registers them, so the
            // clone's change notifications come from its own copies.
            clone._region = LorsaRa.Common.Helper.CloneWithContext(_region, context);
            clone._validFlow = LorsaRa.Common.Helper.CloneWithContext(_validFlow, context);
            clone._aditionalPortProperties = (DynamicProperties)_aditionalPortProperties.CloneWithContext(context);
            clone.RegisterSubChange(true, clone._region, nameof(Region));
            clone.RegisterSubChange(true, clone._validFlow, nameof(ValidFlow));
            clone.RegisterSubChange(true, clone._aditionalPortProperties, nameof(AditionalPortProperties));
            return clone;
        }

        #endregion

        #region Class Activator

        public class Activator : IObjectActivator
        {
            /// <summary>
            /// Virtual so derived activators can create and fill subclasses.
            /// </summary>
            public virtual bool CanFillProperties => true;

            public virtual object CreateObject(IDeserializationData data) => new PortData();

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var portData = (PortData)item;
                // Goes through the setters, so the usual change handling applies; a missing or
                // mistyped value becomes null.
                portData.Region = data.GetPropertyValue(nameof(Region), null) as IRegion;
                portData.ValidFlow = data.GetPropertyValue(nameof(ValidFlow), null) as IFlowInterval;
                // Copies into the dictionary created by the constructor instead of replacing it,
                // so its change registration stays in place.
                data.GetPropertyValue<DynamicProperties>(nameof(AditionalPortProperties), null)?.CopyTo(portData._aditionalPortProperties);
            }
        }

        #endregion
    }
}
