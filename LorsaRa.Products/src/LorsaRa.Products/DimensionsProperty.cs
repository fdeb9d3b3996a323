using System.Globalization;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Products
{
    /// <summary>
    /// A read-only property that shows several lengths of a product in one text, e.g. its width,
    /// depth and height as "400 × 600 × 500 mm": the lengths (kept in metres) are converted into
    /// <see cref="Quality"/> and formatted with the metadata's number format.
    /// </summary>
    public class DimensionsProperty : PropertyBase
    {
        #region Constructors

        public DimensionsProperty(string name, IQuality quality, params DynamicProperty[] dimensions)
            : base(new MetadataCollection(), name)
        {
            Quality = quality;
            Dimensions = dimensions?.Where(d => d != null).ToArray() ?? Array.Empty<DynamicProperty>();
            LorsaRa.Common.Metadata.Name[Metadata] = name;
        }

        #endregion

        #region Properties

        /// <summary>The unit the lengths are shown in; metres when null.</summary>
        public IQuality Quality { get; }

        /// <summary>The lengths shown, in order.</summary>
        public IReadOnlyList<DynamicProperty> Dimensions { get; }

        /// <summary>Text between two lengths.</summary>
        public const string Separator = " × ";

        #endregion

        #region Methods

        public override bool IsValidOwner(object owner) => owner is IHaveDynamicProperties;

        protected override Type GetOwnerType() => typeof(Product);

        protected override Type GetValueType(object owner) => typeof(string);

        protected override object GetDefaultValue(object owner) => string.Empty;

        protected override bool GetIsReadOnly(object owner) => true;

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            if (owner is not IHaveDynamicProperties item)
            {
                if (throwExceptionIfNotFound)
                {
                    throw new ArgumentException("The owner holds no dimensions.", nameof(owner));
                }
                value = null;
                return false;
            }
            string format = LorsaRa.Common.Metadata.NumberFormat[Metadata];
            var lengths = Dimensions.Select(d => item.DP.Value<double>(d).Convert(SI.Base.Meter, Quality)
                                                   .ToString(format, CultureInfo.CurrentCulture));
            string unit = Quality?.Shortcut;
            value = string.Join(Separator, lengths) + (string.IsNullOrEmpty(unit) ? string.Empty : " " + unit);
            return true;
        }

        protected override void SetValue(object owner, object value) => throw new InvalidOperationException("The dimensions are read-only.");

        #endregion
    }
}
