using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Common.UserSettings
{
    /// <summary>
    /// Reads and writes settings of objects in the user settings of <see cref="AppInitialization.Instance"/>.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Gives <paramref name="owner"/> the settings stored under its id; nothing happens when
        /// none are stored.
        /// </summary>
        public static void LoadUserSettings(IHaveUserSettings owner)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            var userSettings = AppInitialization.Instance?.TryGetUserSettings(owner.Id);
            if (userSettings != null)
            {
                owner.ProcessUserSettings(userSettings);
            }
        }

        /// <summary>
        /// Stores the settings of <paramref name="owner"/> under its id, replacing the earlier ones.
        /// </summary>
        public static void StoreSettings(IHaveUserSettings owner)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            var initialization = AppInitialization.Instance;
            if (initialization == null || string.IsNullOrEmpty(owner.Id))
            {
                return;
            }
            var userSettings = new List<IUserSettings>();
            owner.GetUserSettings(userSettings);
            initialization.UserSettings[owner.Id] = userSettings.ToArray();
        }

        public static void Add<T>(List<IUserSettings> userSettings, string id, T value)
        {
            ValidationHelper.ValidateNonNullArgument(userSettings, nameof(userSettings));
            userSettings.Add(new ValueUserSettings<T>(id, value));
        }

        public static ValueUserSettings<T> ToValueUserSettings<T>(this T value, string id)
        {
            return new ValueUserSettings<T>(id, value);
        }

        /// <summary>
        /// The value stored under <paramref name="id"/>; <paramref name="defaultValue"/> when the
        /// settings are null, hold no such id, or hold it with a value of another type.
        /// </summary>
        public static T GetSettingsValue<T>(IEnumerable<IUserSettings> userSettings, string id, T defaultValue = default(T))
        {
            var settings = userSettings?.OfType<ValueUserSettings<T>>().FirstOrDefault(s => s.Id == id);
            return settings != null ? settings.Value : defaultValue;
        }
    }
}
