/*
 * Checks files before processing: an input file must exist and be at most 500 MB, and an output
 * path must point into an existing directory that accepts a new file. ValidateInputFile fills a
 * FileValidationResult with the size, its readable form from FormatFileSize and a line count,
 * counting exactly under 10 MB and extrapolating from the first lines above that. GetFileInfo
 * turns that result into a one-line summary. Problems come back as messages on the result or
 * through the out parameter, and unexpected exceptions are also logged.
 */
using System;
using System.IO;

namespace IronEmailsListTools
{
    /// <summary>
    /// Result of file validation operation
    /// </summary>
    public class FileValidationResult
    {
        /// <summary>
        /// False until every check in ValidateInputFile passes; each early return leaves it false
        /// with ErrorMessage set.
        /// </summary>
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; } = "";
        public long FileSize { get; set; }
        public string FormattedSize { get; set; } = "";
        /// <summary>
        /// Exact below 10 MB, an estimate above it, and 0 when counting fails while the file stays
        /// valid.
        /// </summary>
        public int LineCount { get; set; }
    }

    /// <summary>
    /// File validation and safety utilities
    /// </summary>
    public static class FileValidator
    {
        /// <summary>
        /// Validate input file for processing
        /// </summary>
        public static FileValidationResult ValidateInputFile(string filePath)
        {
            var result = new FileValidationResult();

            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    result.ErrorMessage = "File path is empty";
                    return result;
                }

                if (!File.Exists(filePath))
                {
                    result.ErrorMessage = "File does not exist";
                    return result;
                }

                FileInfo fileInfo = new FileInfo(filePath);
                // Filled before the limit check, so a file rejected as too large still reports its
                // size.
                result.FileSize = fileInfo.Length;
                result.FormattedSize = FormatFileSize(fileInfo.Length);

                // The limit is 524,288,000 bytes; a file of exactly that size passes.
                if (fileInfo.Length > 500 * 1024 * 1024)
                {
                    result.ErrorMessage = "File is too large (max 500 MB). Consider splitting it first.";
                    return result;
                }

                try
                {
                    // Files below 10,485,760 bytes are read whole for an exact count; larger ones
                    // go through the sampled estimate instead.
                    if (fileInfo.Length < 10 * 1024 * 1024)
                    {
                        result.LineCount = File.ReadAllLines(filePath).Length;
                    }
                    else
                    {
                        result.LineCount = EstimateLineCount(filePath);
                    }
                }
                catch
                {
                    // A failed count does not fail validation; the file is still valid with zero
                    // lines.
                    result.LineCount = 0;
                }

                result.IsValid = true;
                return result;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = $"Validation error: {ex.Message}";
                Logger.LogException(ex, "File validation failed");
                return result;
            }
        }

        /// <summary>
        /// Validate output file path
        /// </summary>
        public static bool ValidateOutputPath(string filePath, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    errorMessage = "Output path is empty";
                    return false;
                }

                // GetDirectoryName gives an empty string for a bare name such as out.csv and null
                // for a root path, so both are rejected here.
                string? directory = Path.GetDirectoryName(filePath);
                if (string.IsNullOrEmpty(directory))
                {
                    errorMessage = "Invalid output directory";
                    return false;
                }

                if (!Directory.Exists(directory))
                {
                    errorMessage = $"Output directory does not exist: {directory}";
                    return false;
                }

                try
                {
                    // Writing then deleting a GUID-named temporary file proves the directory
                    // accepts new files without touching existing ones; any failure, including a
                    // failed delete after a good write, is reported as missing write permission.
                    string testFile = Path.Combine(directory, $".write_test_{Guid.NewGuid()}.tmp");
                    File.WriteAllText(testFile, "test");
                    File.Delete(testFile);
                }
                catch
                {
                    errorMessage = "No write permission in output directory";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $"Validation error: {ex.Message}";
                Logger.LogException(ex, "Output path validation failed");
                return false;
            }
        }

        /// <summary>
        /// Estimate line count for large files
        /// </summary>
        private static int EstimateLineCount(string filePath)
        {
            try
            {
                using (var reader = new StreamReader(filePath))
                {
                    // Reads at most the first 100 lines, taking each line's UTF-8 byte length plus
                    // this platform's newline length as its size on disk.
                    int sampleLines = 100;
                    int actualLines = 0;
                    long totalBytes = 0;

                    for (int i = 0; i < sampleLines && !reader.EndOfStream; i++)
                    {
                        string? line = reader.ReadLine();
                        if (line != null)
                        {
                            actualLines++;
                            totalBytes += System.Text.Encoding.UTF8.GetByteCount(line) + Environment.NewLine.Length;
                        }
                    }

                    // An empty file gives 0, which also avoids dividing by zero below.
                    if (actualLines == 0 || totalBytes == 0)
                    {
                        return 0;
                    }

                    FileInfo info = new FileInfo(filePath);
                    // Example: 100 sampled lines totalling 5,000 bytes average 50 bytes, so a
                    // 20,971,520-byte file is estimated at 419,430 lines, the cast dropping the
                    // fraction.
                    double avgBytesPerLine = (double)totalBytes / actualLines;
                    return (int)(info.Length / avgBytesPerLine);
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Format file size in human-readable form
        /// </summary>
        public static string FormatFileSize(long bytes)
        {
            string[] sizes = { "B", "KB", "MB", "GB" };
            double len = bytes;
            int order = 0;
            // Divides by 1024 until below 1024 or at GB, printing up to two decimals: 1536 becomes
            // 1.5 KB and 5 TB stays as 5120 GB. Negative sizes stay in B.
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }
            return $"{len:0.##} {sizes[order]}";
        }

        /// <summary>
        /// Get human-readable file info string
        /// </summary>
        public static string GetFileInfo(string filePath)
        {
            try
            {
                // ValidateInputFile checks existence again, and its other failures, such as the
                // size limit, are returned as its message.
                if (!File.Exists(filePath))
                {
                    return "File not found";
                }

                FileValidationResult validation = ValidateInputFile(filePath);
                if (!validation.IsValid)
                {
                    return validation.ErrorMessage;
                }

                // The tilde appears for exact counts too; N0 groups digits by the current culture,
                // so 419430 shows as 419,430 in English.
                return $"{validation.FormattedSize} | ~{validation.LineCount:N0} lines";
            }
            catch
            {
                return "Unable to read file info";
            }
        }
    }
}
