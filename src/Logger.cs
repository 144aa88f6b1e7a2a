/*
 * Appends timestamped lines to a per-day text file in a logs folder under the application data
 * directory, and removes log files not written to for seven days. The static constructor fixes the
 * folder and file name from the date at first use and runs the cleanup once, so a process running
 * past midnight keeps writing to the file named for its start day. Writes go through Log, which
 * serializes appends under one lock and discards its own failures.
 */
using System;
using System.IO;

namespace IronEmailsListTools
{
    /// <summary>
    /// Simple file logger for debugging and error tracking
    /// </summary>
    public static class Logger
    {
        private static readonly string LogDirectory;
        private static readonly string LogFile;
        /// <summary>
        /// Shared by every Log call so concurrent appends in this process do not interleave.
        /// </summary>
        private static readonly object lockObject = new object();

        static Logger()
        {
            LogDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "IronEmailsListTools",
                "logs"
            );

            LogFile = Path.Combine(LogDirectory, $"log_{DateTime.Now:yyyy-MM-dd}.txt");

            try
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }

                // Cleanup runs only here, once per process.
                CleanOldLogs();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Log a message to file
        /// </summary>
        public static void Log(string message, LogLevel level = LogLevel.Info)
        {
            try
            {
                lock (lockObject)
                {
                    string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string logEntry = $"[{timestamp}] [{level}] {message}";
                    
                    // The file is opened and closed on each call, not held open between entries.
                    File.AppendAllText(LogFile, logEntry + Environment.NewLine);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Log an exception with full stack trace
        /// </summary>
        public static void LogException(Exception ex, string context = "")
        {
            // The stack trace follows a bare newline, so an exception entry spans several lines of
            // the file.
            string message = string.IsNullOrEmpty(context)
                ? $"Exception: {ex.Message}\nStack: {ex.StackTrace}"
                : $"{context} - Exception: {ex.Message}\nStack: {ex.StackTrace}";

            Log(message, LogLevel.Error);
        }

        /// <summary>
        /// Delete log files older than 7 days
        /// </summary>
        private static void CleanOldLogs()
        {
            try
            {
                if (!Directory.Exists(LogDirectory))
                {
                    return;
                }

                // Compared with last write time, not the date in the name, down to the current
                // time of day.
                var cutoffDate = DateTime.Now.AddDays(-7);
                var logFiles = Directory.GetFiles(LogDirectory, "log_*.txt");

                foreach (var file in logFiles)
                {
                    var info = new FileInfo(file);
                    if (info.LastWriteTime < cutoffDate)
                    {
                        // A delete failure ends the loop, since the only catch is outside it; the
                        // remaining old files wait for a later start.
                        File.Delete(file);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Open log folder in Explorer
        /// </summary>
        public static void OpenLogFolder()
        {
            try
            {
                // A missing logs folder is not created, and nothing opens.
                if (Directory.Exists(LogDirectory))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = LogDirectory,
                        UseShellExecute = true
                    });
                }
            }
            catch (Exception ex)
            {
                Log($"Failed to open log folder: {ex.Message}", LogLevel.Error);
            }
        }
    }

    /// <summary>
    /// Log writes the member's name in brackets, such as [Warning].
    /// </summary>
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
        Debug
    }
}
