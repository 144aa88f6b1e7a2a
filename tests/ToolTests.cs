using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IronEmailsListTools;
using Xunit;

/// <summary>
/// Runs each tool through MainForm as Program creates it: fill the boxes, click, read the files.
/// </summary>
public class ToolTests : IDisposable
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    private readonly MainForm form = new MainForm();

    public ToolTests() => form.Show();

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(dir, true);
    }

    private Panel Content => form.Controls.OfType<Panel>().Single(p => p.Location == new Point(210, 70));
    private Label Status => (Label)form.Controls.OfType<Panel>().Single(p => p.Dock == DockStyle.Bottom).Controls[0];
    private TextBox[] Boxes => Content.Controls.OfType<TextBox>().ToArray();
    private Label Stats => Content.Controls.OfType<Label>().Single(l => l.Text.Contains(": ") && l.Text.Contains("|"));

    private static void Click(Control control) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(control, new object[] { EventArgs.Empty });

    private void Start() => Click(Content.Controls.OfType<Button>().Single(b => b.Text.StartsWith("▶")));

    private string Write(string name, params string[] lines)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    private static void WaitFor(Func<bool> done)
    {
        var until = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < until)
        {
            Application.DoEvents();
        }
    }

    [Fact]
    public void Deduplicator_RemovesCaseOnlyDuplicate()
    {
        Boxes[0].Text = Write("in.txt", "a@x.com", "A@X.com", "b@y.com");
        Boxes[1].Text = Path.Combine(dir, "out.txt");
        string before = Stats.Text;

        Start();
        WaitFor(() => Stats.Text != before);

        Assert.Equal(new[] { "a@x.com", "b@y.com" }, File.ReadAllLines(Boxes[1].Text));
        Assert.Equal("Original: 3  |  Unique: 2  |  Removed: 1", Stats.Text);
    }
}
