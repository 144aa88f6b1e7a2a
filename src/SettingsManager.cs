using System;
using System.IO;
using System.Xml.Serialization;

namespace IronEmailsListTools
{
    /// <summary>
    /// Reads and writes AppSettings as XML beside the logs and backups
    /// </summary>
    public static class SettingsManager
    {
        private static readonly string SettingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "IronEmailsListTools",
            "settings.xml"
        );

        /// <summary>
        /// Load saved settings, or the defaults when none are saved
        /// </summary>
        public static AppSettings Load()
        {
            if (!File.Exists(SettingsFile))
            {
                return new AppSettings();
            }

            using (var stream = File.OpenRead(SettingsFile))
            {
                return (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Save settings to file
        /// </summary>
        public static void Save(AppSettings settings)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile)!);
            using (var stream = File.Create(SettingsFile))
            {
                new XmlSerializer(typeof(AppSettings)).Serialize(stream, settings);
            }
        }
    }
}
