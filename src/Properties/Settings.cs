/*
 * Holds this user's three format switches, each defaulting to true, so a new user has MP3, OGG and
 * AAC all enabled; cApp reads them and saves after each change.
 */
using System.Configuration;

namespace MCI.Properties
{
    /// <summary>
    /// This user's settings: the audio formats that are shown as enabled and scanned.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// A single shared instance, wrapped by Synchronized so its members can be used from more
        /// than one thread.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool bMP3
        {
            get { return (bool)this["bMP3"]; }
            set { this["bMP3"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool bOGG
        {
            get { return (bool)this["bOGG"]; }
            set { this["bOGG"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool bAAC
        {
            get { return (bool)this["bAAC"]; }
            set { this["bAAC"] = value; }
        }
    }
}
