using System;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// A value with its unit, e.g. 2.5 kW. Changing the unit converts the value, so the amount
    /// stays the same.
    /// </summary>
    public class QualifiedValue<T> : IQualifiedValueWritable<T>, IValueWritable<T>
    {
        #region Construction

        /// <exception cref="ArgumentOutOfRangeException">The unit does not contain the value, e.g. -300 °C.</exception>
        public QualifiedValue(T value, IQuality quality)
        {
            ValidationHelper.ValidateNonNullArgument(quality, nameof(quality));

            _quality = quality;
            Value = value;
        }

        #endregion

        #region Properties

        private T _value;
        private IQuality _quality;

        /// <summary>The value in <see cref="Quality"/>; it must be a valid value of that unit.</summary>
        public T Value
        {
            get { return _value; }
            set
            {
                if (_quality is IQuality<T> quality && !quality.Contains(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(Value), value, string.Format("Not a valid value in {0}.", _quality.Shortcut));
                }
                _value = value;
            }
        }

        /// <summary>The unit; setting another unit converts <see cref="Value"/> into it.</summary>
        public IQuality Quality
        {
            get { return _quality; }
            set
            {
                ValidationHelper.ValidateNonNullArgument(value, nameof(Quality));

                _value = Helper.Convert(_value, _quality, value);
                _quality = value;
            }
        }

        #endregion

        #region Methods

        public T ConvertTo(IQuality quality)
        {
            return Helper.Convert(_value, _quality, quality);
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", _value, Helper.FormatQualityShortcut(_quality.Shortcut));
        }

        #endregion
    }
}
