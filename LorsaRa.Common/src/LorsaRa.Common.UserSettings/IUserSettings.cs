using System.Collections.Generic;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.UserSettings
{
    /// <summary>
    /// One stored setting of the user, found by its id among the settings of its owner.
    /// </summary>
    public interface IUserSettings : ISerializable
    {
        string Id { get; }
    }

    /// <summary>
    /// An object whose settings are kept between runs under its <see cref="Id"/>.
    /// </summary>
    public interface IHaveUserSettings
    {
        string Id { get; }

        /// <summary>
        /// Adds the settings to store.
        /// </summary>
        void GetUserSettings(List<IUserSettings> userSettings);

        /// <summary>
        /// Applies the stored settings.
        /// </summary>
        void ProcessUserSettings(IEnumerable<IUserSettings> userSettings);
    }
}
