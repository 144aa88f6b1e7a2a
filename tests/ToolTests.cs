using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IronEmailsListTools;
using Xunit;

// One WinForms thread and one settings folder: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each tool through MainForm as Program creates it: open it from the sidebar, fill the
/// boxes, click its start button, read the files and the labels.
/// </summary>
public class ToolTests : IDisposable
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    /// <summary>
    /// xUnit builds a new instance per test, so every test starts with a fresh form on the
    /// Deduplicator.
    /// </summary>
    private readonly MainForm form = new MainForm();

    /// <summary>
    /// Showing the form gives controls handles, and it makes Visible true, which the info-label
    /// lookup relies on.
    /// </summary>
    public ToolTests() => form.Show();

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The sidebar and content area are found only by position, so moving them in MainForm breaks
    /// every lookup here.
    /// </summary>
    private Panel Sidebar => form.Controls.OfType<Panel>().Single(p => p.Location == new Point(10, 70));
    private Panel Content => form.Controls.OfType<Panel>().Single(p => p.Location == new Point(210, 70));
    private string Status => form.Controls.OfType<Panel>().Single(p => p.Dock == DockStyle.Bottom).Controls[0].Text;
    private TextBox[] Boxes => Content.Controls.OfType<TextBox>().ToArray();
    /// <summary>
    /// The stats label is the only one whose text has both ": " and "|".
    /// </summary>
    private Label Stats => Content.Controls.OfType<Label>().Single(l => l.Text.Contains(": ") && l.Text.Contains("|"));
    private T Only<T>() => Content.Controls.OfType<T>().Single();

    /// <summary>
    /// This raises Click on any control, including sidebar panels, which have no PerformClick.
    /// </summary>
    private static void Click(Control control) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(control, new object[] { EventArgs.Empty });

    /// <summary>
    /// The index follows sidebar order: 1 Splitter, 2 Merger, 3 Filter, 4 Cleaner, 5 remove list, 6
    /// domain extraction.
    /// </summary>
    private void Open(int tool) => Click(Sidebar.Controls[tool]);

    private void Start() => Click(Content.Controls.OfType<Button>().Single(b => b.Text.StartsWith("▶")));

    private string Write(string name, params string[] lines)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    private string Out(string name = "out.txt") => Path.Combine(dir, name);

    // The Deduplicator awaits its work, so its results arrive only while messages are pumped.
    private static void WaitFor(Func<bool> done)
    {
        // The ten-second cap lets a stuck tool fail the assertion instead of hanging the run.
        var until = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < until)
        {
            Application.DoEvents();
        }
    }

    [Fact]
    public void StartsWithOnlyTheDeduplicatorHighlighted()
    {
        var highlighted = Sidebar.Controls.OfType<Panel>().Where(p => p.BackColor == Theme.Cyan);
        Assert.Equal("📧 Deduplicator", highlighted.Single().Controls[0].Text);
    }

    [Theory]
    [InlineData(true, "Original: 3  |  Unique: 2  |  Removed: 1")]
    [InlineData(false, "Original: 3  |  Unique: 3  |  Removed: 0")]
    public void Deduplicator_RemovesDuplicates(bool caseInsensitive, string expectedStats)
    {
        Boxes[0].Text = Write("in.txt", "a@x.com", "A@X.com", "b@y.com");
        Boxes[1].Text = Out();
        Only<CheckBox>().Checked = caseInsensitive;
        // The wait below ends when this text changes, so it is read before starting.
        string before = Stats.Text;

        Start();
        WaitFor(() => Stats.Text != before);

        var expected = caseInsensitive ? new[] { "a@x.com", "b@y.com" } : new[] { "a@x.com", "A@X.com", "b@y.com" };
        Assert.Equal(expected, File.ReadAllLines(Out()));
        Assert.Equal(expectedStats, Stats.Text);
    }

    [Fact]
    public void Deduplicator_MissingInputWritesNothing()
    {
        Boxes[0].Text = Out("missing.txt");
        Boxes[1].Text = Out();

        Start();

        Assert.Equal("⚡ Input file error: File does not exist", Status);
        // Validation must fail before the output file is opened or created.
        Assert.False(File.Exists(Out()));
    }

    [Fact]
    public void Deduplicator_BacksUpExistingOutput()
    {
        // Older backups would make Single fail, so the folder is emptied first.
        BackupManager.DeleteAllBackups();
        Boxes[0].Text = Write("in.txt", "new@x.com");
        Boxes[1].Text = Write("out.txt", "old@x.com");

        Start();
        WaitFor(() => Status.Contains("complete"));

        Assert.Equal(new[] { "old@x.com" }, File.ReadAllLines(BackupManager.GetBackups().Single()));
        Assert.Equal(new[] { "new@x.com" }, File.ReadAllLines(Out()));
    }

    /// <summary>
    /// With 25 addresses, 10 per file gives 10, 10, 5; three files give ceil(25/3) = 9 per file, so
    /// 9, 9, 7.
    /// </summary>
    [Theory]
    [InlineData(true, "10", new[] { 10, 10, 5 })]
    [InlineData(false, "3", new[] { 9, 9, 7 })]
    public void Splitter_SplitsByCountOrFiles(bool perFile, string count, int[] sizes)
    {
        Open(1);
        Boxes[0].Text = Write("list.txt", Enumerable.Range(1, 25).Select(i => $"u{i}@x.com").ToArray());
        Boxes[1].Text = Out("parts");
        Boxes[perFile ? 2 : 3].Text = count;
        Content.Controls.OfType<RadioButton>().ElementAt(perFile ? 0 : 1).Checked = true;

        Start();

        // The parts folder is never created here, so the Splitter must create it.
        var parts = Enumerable.Range(1, sizes.Length).Select(i => File.ReadAllLines(Path.Combine(Out("parts"), $"list_part{i}.txt")));
        Assert.Equal(sizes, parts.Select(p => p.Length));
        Assert.Equal("u1@x.com", parts.First()[0]);
        Assert.Equal($"⚡ ✓ Split into {sizes.Length} files!", Status);
    }

    [Fact]
    public void Splitter_OutputBrowseOpensOnlyTheFolderDialog()
    {
        Open(1);
        var opened = new List<string>();
        // A WinForms timer ticks inside the modal dialog's own message loop, which is what lets it
        // close the dialog.
        using (var timer = new Timer { Interval = 200 })
        {
            // Each dialog that opens is noted and closed.
            timer.Tick += (s, e) => {
                // ToArray comes first because closing a form changes OpenForms while it is being
                // walked.
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                {
                    opened.Add(dialog.Text);
                    dialog.Close();
                }
            };
            timer.Start();
            Click(Content.Controls.OfType<Button>().ElementAt(1));
        }

        Assert.Equal(new[] { "Browse For Folder" }, opened);
    }

    [Fact]
    public void Splitter_CountThatIsNoNumberIsAnError()
    {
        Open(1);
        Boxes[0].Text = Write("list.txt", "a@x.com");
        Boxes[1].Text = Out("parts");
        // This is not a number, so parsing the count must fail into the error status.
        Boxes[2].Text = "ten";

        Start();

        Assert.StartsWith("⚡ Error:", Status);
    }

    [Theory]
    [InlineData(true, new[] { "a@x.com", "b@x.com", "c@x.com" })]
    [InlineData(false, new[] { "a@x.com", "b@x.com", "B@X.com", "c@x.com" })]
    public void Merger_CombinesFiles(bool removeDuplicates, string[] expected)
    {
        Open(2);
        Only<ListBox>().Items.Add(Write("one.txt", "a@x.com", "b@x.com"));
        Only<ListBox>().Items.Add(Write("two.txt", "B@X.com", "c@x.com"));
        Boxes[0].Text = Out();
        Only<CheckBox>().Checked = removeDuplicates;

        Start();

        Assert.Equal(expected, File.ReadAllLines(Out()));
        Assert.Equal($"⚡ ✓ Merged → {expected.Length} emails!", Status);
    }

    [Fact]
    public void Merger_EmptyListAsksForFiles()
    {
        Open(2);
        Boxes[0].Text = Out();

        Start();

        Assert.Equal("⚡ Add files!", Status);
    }

    [Theory]
    [InlineData(0, "x.com", new[] { "a@x.com", "B@X.COM" })]
    [InlineData(1, "x.com", new[] { "c@y.org", "bad", "d.x@y.org" })]
    [InlineData(2, "X", new[] { "a@x.com", "B@X.COM", "d.x@y.org" })]
    [InlineData(3, "^[a-c]@", new[] { "a@x.com", "c@y.org" })]
    [InlineData(4, "", new[] { "a@x.com", "B@X.COM", "c@y.org", "d.x@y.org" })]
    public void Filter_KeepsMatchingEmails(int filterType, string value, string[] expected)
    {
        Open(3);
        Boxes[0].Text = Write("in.txt", "a@x.com", "B@X.COM", "c@y.org", "bad", "d.x@y.org");
        Boxes[1].Text = Out();
        Only<ComboBox>().SelectedIndex = filterType;
        Boxes[2].Text = value;

        Start();

        Assert.Equal(expected, File.ReadAllLines(Out()));
        Assert.Equal($"Input: 5  |  Filtered: {expected.Length}", Stats.Text);
    }

    [Fact]
    public void Cleaner_TrimsAndDropsEmptyInvalidAndDuplicates()
    {
        Open(4);
        // The empty line, "bad" and the case-only repeat are the three removed; the count of 5
        // includes the empty line.
        Boxes[0].Text = Write("in.txt", "  a@x.com ", "", "bad", "A@X.com", "b@y.org");
        Boxes[1].Text = Out();

        Start();

        Assert.Equal(new[] { "a@x.com", "b@y.org" }, File.ReadAllLines(Out()));
        Assert.Equal("Original: 5  |  Cleaned: 2  |  Removed: 3", Stats.Text);
    }

    [Theory]
    [InlineData(true, new[] { "b@y.com", "b@y.com" })]
    [InlineData(false, new[] { "a@x.com", "b@y.com", "A@X.com", "b@y.com" })]
    public void RemoveList_SubtractsKeepingOrderAndOwnDuplicates(bool caseInsensitive, string[] expected)
    {
        Open(5);
        Boxes[0].Text = Write("main.txt", "a@x.com", "b@y.com", "A@X.com", "c@z.org", "b@y.com");
        Boxes[1].Text = Write("remove.txt", "A@x.com", "c@z.org");
        Boxes[2].Text = Out();
        Only<CheckBox>().Checked = caseInsensitive;

        Start();

        Assert.Equal(expected, File.ReadAllLines(Out()));
        Assert.Equal($"Main: 5  |  Remove: 2  |  Result: {expected.Length}  |  Removed: {5 - expected.Length}", Stats.Text);
    }

    [Fact]
    public void ExtractDomains_WritesUniqueSortedDomains()
    {
        Open(6);
        Boxes[0].Text = Write("in.txt", "a@y.com", "b@x.org", "c@Y.com");
        Boxes[1].Text = Out();

        Start();

        Assert.Equal(new[] { "x.org", "y.com" }, File.ReadAllLines(Out()));
        Assert.Equal("Emails: 3  |  Unique Domains: 2", Stats.Text);
    }

    [Fact]
    public void InputBox_ShowsSizeAndLineCountOfExistingFile()
    {
        Boxes[0].Text = Write("in.txt", "a@x.com", "b@x.com", "c@x.com");

        var info = Content.Controls.OfType<Label>().Single(l => l.Visible && l.Text.Contains("lines"));
        // Sizes under 1 KB show in bytes, and the line count is marked approximate.
        Assert.Equal($"{new FileInfo(Boxes[0].Text).Length} B | ~3 lines", info.Text);
    }
}
