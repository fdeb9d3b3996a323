using LorsaRa.Common.XML;

namespace LorsaRa.Common.UserSettings
{
    /// <summary>
    /// Base of stored settings: the id, written by <see cref="Serialize"/> and read back by the
    /// <see cref="Activator"/> of the subclass.
    /// </summary>
    public abstract class UserSettingsBase : IUserSettings
    {
        #region Constructors

        protected UserSettingsBase(string id)
        {
            Id = id;
        }

        #endregion

        #region Properties

        public string Id { get; }

        #endregion

        #region Methods

        public virtual void Serialize(ISerializationData data)
        {
            data.Add(Id, nameof(Id));
        }

        #endregion

        #region Nested

        /// <summary>
        /// Builds the settings back; subclasses create the object and fill what they stored.
        /// </summary>
        public abstract class Activator : IObjectActivator
        {
            public virtual bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
            }
        }

        #endregion
    }
}
