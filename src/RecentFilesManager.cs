using System;
using System.IO;
using System.Linq;

namespace IronEmailsListTools
{
    /// <summary>
    /// Keeps the most recently used file paths, newest first
    /// </summary>
    public static class RecentFilesManager
    {
        private static readonly string RecentFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "IronEmailsListTools",
            "recent_files.txt"
        );

        /// <summary>
        /// Put a path at the top of the list, keeping at most maxCount paths
        /// </summary>
        public static void Add(string filePath, int maxCount)
        {
            try
            {
                var paths = File.Exists(RecentFile) ? File.ReadAllLines(RecentFile) : Array.Empty<string>();
                var updated = new[] { filePath }.Concat(paths.Where(p => p != filePath)).Take(maxCount);
                Directory.CreateDirectory(Path.GetDirectoryName(RecentFile)!);
                File.WriteAllLines(RecentFile, updated);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to update recent files");
            }
        }
    }
}
