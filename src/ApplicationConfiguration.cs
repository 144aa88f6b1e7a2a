/*
 * Sets up Windows Forms rendering defaults and keeps timestamped copies of files in a per-user
 * backups folder under the application data directory. CreateBackup copies a file under a name
 * carrying the time of the copy, stamps the copy's write time, then prunes the folder down to the
 * newest twenty files. RestoreBackup goes through CreateBackup, so a restore also prunes. Listing,
 * pruning, deleting and the size total all work on the one folder held in BackupDirectory,
 * ordering by last write time where order matters. Failures are logged through Logger and returned
 * as null, false, an empty array or zero rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        // Both calls must run before the first window is created, since
        // SetCompatibleTextRenderingDefault throws an InvalidOperationException once one exists;
        // false makes controls draw text with GDI TextRenderer by default.
        Application.SetCompatibleTextRenderingDefault(false);
    }
}

namespace IronEmailsListTools
{
    /// <summary>
    /// Utility methods for creating and managing file backups
    /// </summary>
    public static class BackupManager
    {
        /// <summary>
        /// Fixed once by the static constructor and read by every member; it is set even when
        /// creating the folder fails.
        /// </summary>
        private static readonly string BackupDirectory;

        static BackupManager()
        {
            BackupDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "IronEmailsListTools",
                "backups"
            );
            
            // A failure here is only logged, so the type still loads; the methods that need the
            // folder check for it again before use.
            try
            {
                if (!Directory.Exists(BackupDirectory))
                {
                    Directory.CreateDirectory(BackupDirectory);
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Failed to create backup directory: {ex.Message}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Create a backup of a file
        /// </summary>
        public static string CreateBackup(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    // A missing source gives null without logging, the same value as a failed
                    // copy.
                    return null;
                }

                string fileName = Path.GetFileName(filePath);
                // Timestamps go down to the second, so two backups of the same file name in the
                // same second get one name and the overwrite flag lets the later replace the
                // earlier; report.csv copied at 14:05:09 becomes report_<date>_140509.csv.
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string backupFileName = $"{Path.GetFileNameWithoutExtension(fileName)}_{timestamp}{Path.GetExtension(fileName)}";
                string backupPath = Path.Combine(BackupDirectory, backupFileName);

                File.Copy(filePath, backupPath, true);
                // File.Copy keeps the source's last write time; resetting it makes the copy sort
                // by when it was made, which GetBackups and CleanOldBackups rely on.
                File.SetLastWriteTime(backupPath, DateTime.Now);
                Logger.Log($"Created backup: {backupFileName}", LogLevel.Info);

                // Pruning runs after every successful copy with the default of twenty; its
                // failures are logged inside it and do not change the returned path.
                CleanOldBackups();
                return backupPath;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to create backup");
                return null;
            }
        }

        /// <summary>
        /// Restore a backup to destination
        /// </summary>
        public static bool RestoreBackup(string backupPath, string destinationPath)
        {
            try
            {
                if (!File.Exists(backupPath))
                {
                    Logger.Log($"Backup file not found: {backupPath}", LogLevel.Error);
                    return false;
                }

                // The file about to be overwritten is backed up first, so a restore can itself be
                // undone. That backup also triggers pruning, which may delete the oldest entries,
                // the one being restored among them, so its content is read before.
                var restored = File.ReadAllBytes(backupPath);
                // With no existing destination the restore just creates the file; the result of
                // CreateBackup is ignored, so a failed safety copy does not stop the restore.
                if (File.Exists(destinationPath))
                {
                    CreateBackup(destinationPath);
                }

                File.WriteAllBytes(destinationPath, restored);
                Logger.Log($"Restored backup to: {destinationPath}", LogLevel.Info);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to restore backup");
                return false;
            }
        }

        /// <summary>
        /// Get list of available backups
        /// </summary>
        public static string[] GetBackups()
        {
            try
            {
                if (!Directory.Exists(BackupDirectory))
                {
                    return Array.Empty<string>();
                }

                // The pattern takes every file in the folder, not only those CreateBackup wrote.
                var backups = Directory.GetFiles(BackupDirectory, "*.*");
                // Newest first by last write time, which CreateBackup sets to when each backup was
                // made.
                return backups.OrderByDescending(f => new FileInfo(f).LastWriteTime).ToArray();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to get backups");
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Clean old backups, keeping only recent ones
        /// </summary>
        public static void CleanOldBackups(int keepCount = 20)
        {
            try
            {
                if (!Directory.Exists(BackupDirectory))
                {
                    return;
                }

                // Any file in the folder counts toward keepCount, not only backups.
                var files = Directory.GetFiles(BackupDirectory)
                    .Select(f => new FileInfo(f))
                    .OrderByDescending(f => f.LastWriteTime)
                    .ToList();

                // Example: 23 files with keepCount 20 skips the newest 20 and deletes the 3
                // oldest. A keepCount of zero or less fails this check for any non-empty folder
                // and Skip then yields every file, so all are deleted.
                if (files.Count <= keepCount)
                {
                    return;
                }

                var toDelete = files.Skip(keepCount);
                foreach (var file in toDelete)
                {
                    // A file that cannot be deleted is passed over without logging and the loop
                    // goes on.
                    try
                    {
                        file.Delete();
                        Logger.Log($"Deleted old backup: {file.Name}", LogLevel.Info);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to clean old backups");
            }
        }

        /// <summary>
        /// Open the backups folder
        /// </summary>
        public static void OpenBackupFolder()
        {
            try
            {
                if (!Directory.Exists(BackupDirectory))
                {
                    Directory.CreateDirectory(BackupDirectory);
                }

                // UseShellExecute hands the folder path to the shell, which opens it in its file
                // browser; a directory cannot be started as a process without it.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = BackupDirectory,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to open backup folder");
            }
        }

        /// <summary>
        /// Delete all backup files
        /// </summary>
        public static void DeleteAllBackups()
        {
            try
            {
                if (!Directory.Exists(BackupDirectory))
                {
                    return;
                }

                var files = Directory.GetFiles(BackupDirectory);
                foreach (var file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
                // Logged even when some deletes above failed, since those failures are swallowed
                // per file.
                Logger.Log("Deleted all backups", LogLevel.Info);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to delete all backups");
            }
        }

        /// <summary>
        /// Get total size of all backups in bytes
        /// </summary>
        public static long GetBackupsFolderSize()
        {
            try
            {
                if (!Directory.Exists(BackupDirectory))
                {
                    return 0;
                }

                // Sums the length of every file in the folder; any error, such as a file vanishing
                // between listing and measuring, returns 0, the same as an empty folder.
                return Directory.GetFiles(BackupDirectory)
                    .Select(f => new FileInfo(f).Length)
                    .Sum();
            }
            catch
            {
                return 0;
            }
        }
    }
}
