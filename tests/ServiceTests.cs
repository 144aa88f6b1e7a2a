using System;
using System.Drawing;
using System.IO;
using System.Linq;
using IronEmailsListTools;
using Xunit;

/// <summary>
/// The settings, recent files, backups, file checks and log that the tools rest on, kept in the
/// application data folder that the test command points at a temporary one.
/// </summary>
public class ServiceTests : IDisposable
{
    /// <summary>
    /// The tests read and delete files here directly, so this must be the folder the managers use.
    /// </summary>
    private static readonly string AppFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IronEmailsListTools");
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose()
    {
        // A saved position or size would make every later MainForm open there, so it is removed
        // after each test.
        File.Delete(Path.Combine(AppFolder, "settings.xml"));
        Directory.Delete(dir, true);
    }

    private string Write(string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void Settings_SavedValuesComeBackAndDefaultsWhenNoneSaved()
    {
        // Without this, Load would return whatever an earlier test saved instead of the defaults.
        File.Delete(Path.Combine(AppFolder, "settings.xml"));
        var defaults = SettingsManager.Load();
        Assert.True(defaults.CaseInsensitiveDefault && defaults.AutoBackup && defaults.ConfirmOverwrite);
        Assert.Equal(new Size(900, 615), defaults.WindowSize);
        Assert.Equal(10, defaults.MaxRecentFiles);

        SettingsManager.Save(new AppSettings { WindowPosition = new Point(40, 50), AutoBackup = false, LastInputFolder = dir });
        var loaded = SettingsManager.Load();

        Assert.Equal(new Point(40, 50), loaded.WindowPosition);
        Assert.False(loaded.AutoBackup);
        Assert.Equal(dir, loaded.LastInputFolder);
    }

    [Fact]
    public void MainForm_OpensAtSavedSizeAndPosition()
    {
        // The size differs from the 900 × 615 default, so only a restored value can pass.
        SettingsManager.Save(new AppSettings { WindowPosition = new Point(40, 50), WindowSize = new Size(910, 620) });

        using (var form = new MainForm())
        {
            Assert.Equal(new Point(40, 50), form.Location);
            Assert.Equal(new Size(910, 620), form.Size);
        }
    }

    [Fact]
    public void RecentFiles_NewestFirstNoRepeatsAtMostCount()
    {
        string recent = Path.Combine(AppFolder, "recent_files.txt");
        // Add keeps existing entries, so the file must start empty for the exact lists below.
        File.Delete(recent);

        // Adding a.txt again moves it to the front and does not add a second copy.
        foreach (var path in new[] { "a.txt", "b.txt", "a.txt" })
        {
            RecentFilesManager.Add(path, 5);
        }
        Assert.Equal(new[] { "a.txt", "b.txt" }, File.ReadAllLines(recent));

        // With a limit of 2, the list would be c, a, b, so b is dropped.
        RecentFilesManager.Add("c.txt", 2);
        Assert.Equal(new[] { "c.txt", "a.txt" }, File.ReadAllLines(recent));
    }

    [Fact]
    public void Backups_RestoreBringsOldContentBack()
    {
        string backup = BackupManager.CreateBackup(Write("list.txt", "old"));
        string target = Write("target.txt", "new");

        Assert.True(BackupManager.RestoreBackup(backup, target));
        Assert.Equal("old", File.ReadAllText(target));

        // The oldest of twenty, which the backup of the file it overwrites prunes.
        BackupManager.DeleteAllBackups();
        var backups = Enumerable.Range(0, 20).Select(i => BackupManager.CreateBackup(Write($"b{i}.txt", $"b{i}"))).ToArray();
        // This is backdated an hour so it is strictly the oldest; the twenty made in the loop may
        // share one timestamp.
        File.SetLastWriteTime(backups[0], DateTime.Now.AddHours(-1));

        // This passes only if b0's content still reaches the target after the target's own backup
        // prunes backups[0].
        Assert.True(BackupManager.RestoreBackup(backups[0], target));
        Assert.Equal("b0", File.ReadAllText(target));
    }

    [Fact]
    public void Backups_CleanKeepsNewestAndDeleteAllEmptiesFolder()
    {
        BackupManager.DeleteAllBackups();
        var backups = new[] { "a.txt", "b.txt", "c.txt" }.Select(n => BackupManager.CreateBackup(Write(n, n))).ToArray();
        for (int i = 0; i < backups.Length; i++)
        {
            // The offsets are -3, -2 and -1 hours, so c is newest and a is oldest.
            File.SetLastWriteTime(backups[i], DateTime.Now.AddHours(i - 3));
        }

        BackupManager.CleanOldBackups(2);
        // GetBackups lists newest first.
        Assert.Equal(new[] { backups[2], backups[1] }, BackupManager.GetBackups());

        BackupManager.DeleteAllBackups();
        Assert.Empty(BackupManager.GetBackups());
        Assert.Equal(0, BackupManager.GetBackupsFolderSize());
    }

    [Fact]
    public void Backups_BackupOfLongUnchangedFileIsNotPrunedAtOnce()
    {
        BackupManager.DeleteAllBackups();
        for (int i = 0; i < 20; i++)
        {
            BackupManager.CreateBackup(Write($"new{i}.txt", "x"));
        }
        string old = Write("old.txt", "x");
        // A backup whose age came from this file would be the oldest of twenty-one, yet it must
        // survive its own creation.
        File.SetLastWriteTime(old, DateTime.Now.AddYears(-1));

        Assert.True(File.Exists(BackupManager.CreateBackup(old)));
    }

    [Fact]
    public void FileChecks_InputAndOutputPathsAndSizes()
    {
        Assert.Equal("File path is empty", FileValidator.ValidateInputFile(" ").ErrorMessage);
        Assert.Equal("File does not exist", FileValidator.ValidateInputFile(Path.Combine(dir, "none.txt")).ErrorMessage);
        var good = FileValidator.ValidateInputFile(Write("in.txt", "a@x.com\nb@x.com\n"));
        Assert.True(good.IsValid);
        Assert.Equal(2, good.LineCount);

        Assert.False(FileValidator.ValidateOutputPath("", out string error));
        Assert.Equal("Output path is empty", error);
        // A bare file name has no directory part, which counts as invalid rather than as the
        // current folder.
        Assert.False(FileValidator.ValidateOutputPath("out.txt", out error));
        Assert.Equal("Invalid output directory", error);
        Assert.False(FileValidator.ValidateOutputPath(Path.Combine(dir, "none", "out.txt"), out error));
        Assert.StartsWith("Output directory does not exist", error);
        Assert.True(FileValidator.ValidateOutputPath(Path.Combine(dir, "out.txt"), out error));

        // 1572864 = 1.5 × 1024 × 1024, so units step by 1024 and show one decimal.
        Assert.Equal("1.5 MB", FileValidator.FormatFileSize(1572864));
    }

    [Fact]
    public void Logger_AppendsEntryWithLevelToDaysFile()
    {
        // The Guid keeps an earlier entry from the same day from matching.
        string message = $"entry {Guid.NewGuid()}";

        Logger.Log(message, LogLevel.Warning);

        // There is one log file per local day, and the newest entry is its last line.
        string log = Path.Combine(AppFolder, "logs", $"log_{DateTime.Now:yyyy-MM-dd}.txt");
        Assert.EndsWith($"[Warning] {message}", File.ReadAllLines(log).Last());
    }
}
