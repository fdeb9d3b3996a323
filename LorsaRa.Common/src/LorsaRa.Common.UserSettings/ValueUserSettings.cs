/*
 * Wraps one setting value under an id: Serialize adds Value after the base values, and the nested
 * Activator rebuilds both through the constructor.
 */
using LorsaRa.Common.XML;

namespace LorsaRa.Common.UserSettings
{
    /// <summary>
    /// A stored setting that is one value.
    /// </summary>
    public class ValueUserSettings<T> : UserSettingsBase
    {
        #region Constructors

        public ValueUserSettings(string id, T value)
            : base(id)
        {
            Value = value;
        }

        #endregion

        #region Properties

        public T Value { get; }

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(Value, nameof(Value));
        }

        public override string ToString()
        {
            return Id + "=" + Value;
        }

        #endregion

        #region Nested

        /// <summary>
        /// This hides the base Activator. As a class nested in a generic type it is itself generic,
        /// and the reader closes it with the same type argument, as in
        /// ValueUserSettings&lt;int&gt;.Activator. A missing Value gives default(T), and a missing
        /// Id gives null.
        /// </summary>
        new public class Activator : UserSettingsBase.Activator
        {
            public override bool CanFillProperties => false;

            public override object CreateObject(IDeserializationData data)
            {
                return new ValueUserSettings<T>(data.GetPropertyValue<string>(nameof(Id), null), data.GetPropertyValue<T>(nameof(Value), default(T)));
            }
        }

        #endregion
    }
}
