using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IronEmailsListTools
{
    public class MainForm : Form
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        
        private Panel? contentPanel;
        private Label? lblStatus;
        private ProgressBar? progressBar;
        private Dictionary<string, Action> tools = new Dictionary<string, Action>();
        private AppSettings settings = new AppSettings();
        private ToolTip toolTip = new ToolTip();

        public MainForm()
        {
            LoadSettings();
            InitializeComponent();
            CreateUI();
            SetupKeyboardShortcuts();
            Logger.Log("Application started", LogLevel.Info);
        }

        private void InitializeComponent()
        {
            this.Text = "Iron Emails List Tools";
            this.Size = settings.WindowSize;
            
            if (settings.WindowPosition.X > 0 && settings.WindowPosition.Y > 0)
            {
                this.StartPosition = FormStartPosition.Manual;
                this.Location = settings.WindowPosition;
            }
            else
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }
            
            try 
            { 
                // Load custom icon from file if available
                string iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icon.ico");
                if (File.Exists(iconPath))
                {
                    this.Icon = new Icon(iconPath);
                }
            } 
            catch { }
            
            this.BackColor = Theme.DarkBg;
            this.FormBorderStyle = FormBorderStyle.None;
            this.DoubleBuffered = true;
            this.KeyPreview = true;

            this.Paint += (s, e) => {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, Width, Height), 12))
                using (Pen p = new Pen(Theme.Cyan, 2))
                    e.Graphics.DrawPath(p, path);
            };
            
            this.FormClosing += (s, e) => {
                SaveSettings();
                Logger.Log("Application closing", LogLevel.Info);
            };
        }
        
        private void LoadSettings()
        {
            try
            {
                // If loading fails, the defaults are used and startup continues.
                settings = SettingsManager.Load();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to load settings");
                settings = new AppSettings();
            }
        }
        
        private void SaveSettings()
        {
            try
            {
                settings.WindowPosition = this.Location;
                settings.WindowSize = this.Size;
                SettingsManager.Save(settings);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Failed to save settings");
            }
        }
        
        private void SetupKeyboardShortcuts()
        {
            // KeyPreview is set in InitializeComponent, so these shortcuts work while a child
            // control has focus.
            this.KeyDown += (s, e) => {
                if (e.KeyCode == Keys.Escape)
                {
                    this.Close();
                }
                else if (e.KeyCode == Keys.F1)
                {
                    ShowHelp();
                }
                else if (e.Control && e.KeyCode == Keys.L)
                {
                    Logger.OpenLogFolder();
                }
                else if (e.Control && e.KeyCode == Keys.B)
                {
                    BackupManager.OpenBackupFolder();
                }
            };
        }
        
        private void ShowHelp()
        {
            string helpText = @"Iron Emails List Tools - Keyboard Shortcuts

ESC - Close application
F1 - Show this help
Ctrl+L - Open logs folder
Ctrl+B - Open backups folder

Features:
• All files are validated before processing
• Auto-backup enabled by default
• Recent files tracked automatically
• Logs stored for debugging

For more info, visit: https://torsanex.example";
            
            MessageBox.Show(helpText, "Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void CreateUI()
        {
            // Header
            var header = new Panel { Height = 60, Dock = DockStyle.Top, BackColor = Color.Transparent };
            header.MouseDown += (s, e) => {
                if (e.Button == MouseButtons.Left)
                {
                    ReleaseCapture();
                    // These are the Win32 values WM_NCLBUTTONDOWN (0xA1) and HTCAPTION (0x2).
                    // Releasing the mouse capture first and then sending them makes Windows treat
                    // the press as a click on a title bar. Because the form has no border, this is
                    // the only way to drag it.
                    SendMessage(this.Handle, 0xA1, 0x2, 0);
                }
            };
            header.Paint += (s, e) => {
                using (var brush = new LinearGradientBrush(header.ClientRectangle, 
                    Color.FromArgb(25, 25, 35), Color.FromArgb(18, 18, 26), 90f))
                    e.Graphics.FillRectangle(brush, header.ClientRectangle);
            };
            
            var titlePart1 = new Label
            {
                Text = "⚡ IRON",
                Font = new Font("Segoe UI", 18, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                Location = new Point(30, 14),
                AutoSize = true,
                BackColor = Color.Transparent
            };
            header.Controls.Add(titlePart1);
            
            var titlePart2 = new Label
            {
                Text = "Emails List Tools",
                Font = new Font("Segoe UI", 18, FontStyle.Regular),
                ForeColor = Color.FromArgb(180, 255, 230),
                Location = new Point(30 + titlePart1.PreferredWidth + 5, 14),
                AutoSize = true,
                BackColor = Color.Transparent
            };
            header.Controls.Add(titlePart2);

            // These x positions are fixed pixels and assume the form width does not change.
            var closeBtn = CreateHeaderButton("✕", 845);
            closeBtn.Click += (s, e) => Application.Exit();
            toolTip.SetToolTip(closeBtn, "Close (Esc)");
            header.Controls.Add(closeBtn);

            var minBtn = CreateHeaderButton("─", 798);
            minBtn.Click += (s, e) => WindowState = FormWindowState.Minimized;
            toolTip.SetToolTip(minBtn, "Minimize");
            header.Controls.Add(minBtn);
            this.Controls.Add(header);

            // Sidebar
            var sidebar = new Panel
            {
                Location = new Point(10, 70),
                Size = new Size(190, 485),
                BackColor = Color.Transparent
            };
            sidebar.Paint += (s, e) => {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, sidebar.Width, sidebar.Height), 8))
                using (SolidBrush brush = new SolidBrush(Theme.SidebarBg))
                    e.Graphics.FillPath(brush, path);
            };

            var menuItems = new (string Title, string Description)[]
            {
                ("📧 Deduplicator", "Remove duplicates"),
                ("✂️ Splitter", "Split into files"),
                ("🔗 Merger", "Combine lists"),
                ("🔍 Filter", "Filter emails"),
                ("🧹 Cleaner", "Clean & validate"),
                ("➖ Remove", "Subtract lists"),
                ("🌐 Extract Domains", "Get unique domains")
            };

            for (int i = 0; i < menuItems.Length; i++)
            {
                // Items are spaced 65 pixels apart and are 62 pixels tall, leaving a 3-pixel gap.
                var btn = CreateMenuBtn(menuItems[i].Title, menuItems[i].Description, 15 + (i * 65));
                sidebar.Controls.Add(btn);
            }
            this.Controls.Add(sidebar);

            // Content panel
            contentPanel = new Panel
            {
                Location = new Point(210, 70),
                Size = new Size(680, 485),
                BackColor = Color.Transparent
            };
            contentPanel.Paint += (s, e) => {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, contentPanel.Width, contentPanel.Height), 8))
                using (SolidBrush brush = new SolidBrush(Theme.CardBg))
                    e.Graphics.FillPath(brush, path);
            };
            this.Controls.Add(contentPanel);

            // Footer
            var footer = new Panel { Height = 50, Dock = DockStyle.Bottom, BackColor = Color.Transparent };
            footer.Paint += (s, e) => {
                using (var brush = new LinearGradientBrush(footer.ClientRectangle,
                    Color.FromArgb(18, 18, 26), Color.FromArgb(25, 25, 35), 90f))
                    e.Graphics.FillRectangle(brush, footer.ClientRectangle);
                using (var pen = new Pen(Theme.Cyan, 1))
                    e.Graphics.DrawLine(pen, 0, 0, footer.Width, 0);
            };
            
            lblStatus = new Label
            {
                Text = "",
                Location = new Point(15, 4),
                AutoSize = true,
                Font = new Font("Segoe UI", 8),
                ForeColor = Theme.Cyan,
                BackColor = Color.Transparent
            };
            footer.Controls.Add(lblStatus);
            
            // Marketing and credits in footer
            var footerMarketing = new Label
            {
                Text = "⚡ Send millions of emails with bulletproof SMTPs [www.torsanex.example]",
                Location = new Point(15, 22),
                AutoSize = false,
                Size = new Size(660, 20),
                Font = new Font("Segoe UI", 8.5f, FontStyle.Regular),
                ForeColor = Theme.GreenLight,
                BackColor = Color.Transparent,
                Cursor = Cursors.Hand,
                TextAlign = ContentAlignment.MiddleLeft
            };
            footerMarketing.Click += (s, e) => {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "https://www.torsanex.example",
                        UseShellExecute = true
                    });
                }
                catch { }
            };
            footerMarketing.MouseEnter += (s, e) => {
                footerMarketing.Font = new Font("Segoe UI", 8.5f, FontStyle.Underline);
                footerMarketing.ForeColor = Theme.CyanBright;
            };
            footerMarketing.MouseLeave += (s, e) => {
                footerMarketing.Font = new Font("Segoe UI", 8.5f, FontStyle.Regular);
                footerMarketing.ForeColor = Theme.GreenLight;
            };
            toolTip.SetToolTip(footerMarketing, "Click to visit TorsaNex.example - Professional mass mailing solutions");
            footer.Controls.Add(footerMarketing);
            
            var footerCredits = new Label
            {
                Text = "v1.1 | Coded by Fenlavex",
                Location = new Point(680, 13),
                AutoSize = false,
                Size = new Size(210, 24),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                BackColor = Color.Transparent,
                Cursor = Cursors.Hand,
                TextAlign = ContentAlignment.MiddleRight
            };
            footerCredits.Click += (s, e) => {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "https://t.me/Fenlavexx",
                        UseShellExecute = true
                    });
                }
                catch { }
            };
            footerCredits.MouseEnter += (s, e) => { 
                footerCredits.ForeColor = Theme.CyanBright; 
                footerCredits.Font = new Font("Segoe UI", 9, FontStyle.Bold | FontStyle.Underline);
            };
            footerCredits.MouseLeave += (s, e) => { 
                footerCredits.ForeColor = Theme.Cyan; 
                footerCredits.Font = new Font("Segoe UI", 9, FontStyle.Bold);
            };
            toolTip.SetToolTip(footerCredits, "Click to contact Fenlavex on Telegram");
            footer.Controls.Add(footerCredits);
            
            this.Controls.Add(footer);

            // Tool mappings
            tools["📧 Deduplicator"] = () => LoadDeduplicator();
            tools["✂️ Splitter"] = () => LoadSplitter();
            tools["🔗 Merger"] = () => LoadMerger();
            tools["🔍 Filter"] = () => LoadFilter();
            tools["🧹 Cleaner"] = () => LoadCleaner();
            tools["➖ Remove"] = () => LoadRemoveList();
            tools["🌐 Extract Domains"] = () => LoadExtractDomains();
            
            // The startup tool must run after the sidebar has been built, so that contentPanel
            // exists. The menu text used here must match the key in the tools map exactly.
            tools["📧 Deduplicator"]();
        }

        private Label CreateHeaderButton(string text, int x)
        {
            var btn = new Label
            {
                Text = text,
                Location = new Point(x, 12),
                Size = new Size(40, 36),
                Font = new Font("Segoe UI", 13, FontStyle.Bold),
                ForeColor = Theme.TextSecondary,
                TextAlign = ContentAlignment.MiddleCenter,
                Cursor = Cursors.Hand,
                BackColor = Color.Transparent
            };
            
            btn.Paint += (s, e) => {
                if (btn.BackColor != Color.Transparent)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    // Width and height are reduced by one so that the right and bottom arcs fall
                    // inside the control and are not clipped.
                    using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, btn.Width - 1, btn.Height - 1), 6))
                    using (SolidBrush brush = new SolidBrush(btn.BackColor))
                        e.Graphics.FillPath(brush, path);
                }
            };
            
            btn.MouseEnter += (s, e) => {
                // Only the close button turns red on hover.
                btn.BackColor = text == "✕" ? Theme.Red : Theme.ButtonBg;
                btn.ForeColor = Color.White;
                btn.Invalidate();
            };
            btn.MouseLeave += (s, e) => {
                btn.BackColor = Color.Transparent;
                btn.ForeColor = Theme.TextSecondary;
                btn.Invalidate();
            };
            return btn;
        }

        private Panel CreateMenuBtn(string text, string desc, int y)
        {
            // The Deduplicator shows at startup, so its entry starts highlighted. This matches on
            // the emoji prefix, so changing that prefix breaks the initial highlight.
            bool firstItem = text.StartsWith("📧", StringComparison.Ordinal);
            var btn = new Panel
            {
                Location = new Point(10, y),
                Size = new Size(170, 62),
                Cursor = Cursors.Hand,
                BackColor = firstItem ? Theme.Cyan : Color.Transparent 
            };
            
            btn.Paint += (s, e) => {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                if (btn.BackColor != Color.Transparent)
                {
                    using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, btn.Width - 1, btn.Height - 1), 8))
                    using (SolidBrush brush = new SolidBrush(btn.BackColor))
                        e.Graphics.FillPath(brush, path);
                }
            };
            
            var lblTitle = new Label
            {
                Text = text,
                Location = new Point(12, 10),
                Size = new Size(155, 24),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = firstItem ? Color.White : Theme.TextPrimary,
                BackColor = Color.Transparent
            };
            btn.Controls.Add(lblTitle);
            
            var lblDesc = new Label
            {
                Text = desc,
                Location = new Point(12, 32),
                Size = new Size(155, 22),
                Font = new Font("Segoe UI", 9),
                ForeColor = firstItem ? Color.FromArgb(200, 255, 255) : Theme.TextSecondary,
                BackColor = Color.Transparent
            };
            btn.Controls.Add(lblDesc);

            btn.Click += (s, e) => {
                // The sidebar holds only menu panels. Each one is built with its title label at
                // index 0 and its description label at index 1, and these casts depend on that
                // order.
                foreach (Panel p in btn.Parent.Controls.OfType<Panel>())
                {
                    p.BackColor = Color.Transparent;
                    ((Label)p.Controls[0]).ForeColor = Theme.TextPrimary;
                    ((Label)p.Controls[1]).ForeColor = Theme.TextSecondary;
                    p.Invalidate();
                }
                btn.BackColor = Theme.Cyan;
                lblTitle.ForeColor = Color.White;
                lblDesc.ForeColor = Color.FromArgb(200, 255, 255);
                btn.Invalidate();
                tools[text]();
            };
            
            // The labels cover most of the panel, and a click on a child control does not raise
            // the panel's Click. Both labels therefore repeat the panel's selection logic.
            EventHandler clickHandler = (s, e) => {
                foreach (Panel p in btn.Parent.Controls.OfType<Panel>())
                {
                    p.BackColor = Color.Transparent;
                    ((Label)p.Controls[0]).ForeColor = Theme.TextPrimary;
                    ((Label)p.Controls[1]).ForeColor = Theme.TextSecondary;
                    p.Invalidate();
                }
                btn.BackColor = Theme.Cyan;
                lblTitle.ForeColor = Color.White;
                lblDesc.ForeColor = Color.FromArgb(200, 255, 255);
                btn.Invalidate();
                tools[text]();
            };
            lblTitle.Click += clickHandler;
            lblDesc.Click += clickHandler;
            
            btn.MouseEnter += (s, e) => {
                if (btn.BackColor == Color.Transparent)
                {
                    btn.BackColor = Color.FromArgb(30, 30, 42);
                    btn.Invalidate();
                }
            };
            btn.MouseLeave += (s, e) => {
                // A white title is the only marker of the selected item. This keeps the highlight
                // on the selected item when the mouse leaves it, and clears only the hover shade.
                if (lblTitle.ForeColor != Color.White)
                {
                    btn.BackColor = Color.Transparent;
                    btn.Invalidate();
                }
            };
            
            return btn;
        }

        private void LoadDeduplicator()
        {
            // Each tool clears the panel and rebuilds its controls, so no input from a previous
            // tool survives a switch.
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "📧 Email Deduplicator",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var txtInput = AddFileInput("Input File:", 70);
            var txtOutput = AddFileInput("Output File:", 145, true);

            var chk = new CheckBox
            {
                Text = "Case Insensitive (Recommended)",
                Location = new Point(25, 190),
                Size = new Size(300, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = settings.CaseInsensitiveDefault,
                BackColor = Color.Transparent
            };
            toolTip.SetToolTip(chk, "Treat 'user@email.com' and 'USER@EMAIL.COM' as duplicates");
            contentPanel.Controls.Add(chk);

            var stats = new Label
            {
                Text = "Original: 0 | Unique: 0 | Removed: 0",
                Location = new Point(25, 230),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(stats);

            var btn = AddButton("▶ START DEDUPLICATION", 25, 270, 200, "Remove duplicate emails from your list");
            btn.Click += async (s, e) => {
                // The check catches empty paths only. Bad paths surface as exceptions inside the
                // try block.
                if (string.IsNullOrEmpty(txtInput.Text) || string.IsNullOrEmpty(txtOutput.Text))
                {
                    ShowStatus("Please select input and output files!", Theme.ErrorColor);
                    return;
                }
                
                // Validate input file
                var validation = FileValidator.ValidateInputFile(txtInput.Text);
                if (!validation.IsValid)
                {
                    ShowStatus($"Input file error: {validation.ErrorMessage}", Theme.ErrorColor);
                    Logger.Log($"Validation failed: {validation.ErrorMessage}", LogLevel.Warning);
                    return;
                }
                
                // Validate output path
                if (!FileValidator.ValidateOutputPath(txtOutput.Text, out string outputError))
                {
                    ShowStatus($"Output path error: {outputError}", Theme.ErrorColor);
                    return;
                }
                
                btn.Enabled = false;
                ShowStatus("Processing...", Theme.InfoColor);
                Logger.Log($"Starting deduplication: {txtInput.Text}", LogLevel.Info);
                
                try
                {
                    // Create backup if enabled
                    if (settings.AutoBackup && File.Exists(txtOutput.Text))
                    {
                        BackupManager.CreateBackup(txtOutput.Text);
                    }
                    
                    // The file work runs on a pool thread so the window stays responsive on large
                    // lists. Controls may only be touched on the UI thread, which is why the boxes
                    // are read before and the results go through Invoke.
                    string input = txtInput.Text, output = txtOutput.Text;
                    bool ignoreCase = chk.Checked;
                    await Task.Run(() => {
                        var emails = File.ReadAllLines(input);
                        var unique = ignoreCase ? 
                            emails.Distinct(StringComparer.OrdinalIgnoreCase).ToList() : 
                            emails.Distinct().ToList();
                        File.WriteAllLines(output, unique);
                        this.Invoke(new Action(() => {
                            // Removed is the difference of the two counts. For example, 1,200
                            // lines with 950 unique gives 250 removed.
                            stats.Text = $"Original: {emails.Length:N0}  |  Unique: {unique.Count:N0}  |  Removed: {emails.Length - unique.Count:N0}";
                            ShowStatus("✓ Deduplication complete!", Theme.SuccessColor);
                            Logger.Log($"Deduplication complete: {emails.Length} -> {unique.Count} emails", LogLevel.Info);
                        }));
                    });
                    
                    // Add to recent files
                    RecentFilesManager.Add(txtOutput.Text, settings.MaxRecentFiles);
                }
                catch (Exception ex)
                {
                    ShowStatus($"Error: {ex.Message}", Theme.ErrorColor);
                    Logger.LogException(ex, "Deduplication failed");
                    MessageBox.Show($"An error occurred:\n\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The button is re-enabled in every case, so a failure does not leave the tool
                    // unusable.
                    btn.Enabled = true;
                }
            };
        }

        private void LoadSplitter()
        {
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "✂️ Email List Splitter",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var descLabel = new Label
            {
                Text = "Split large email lists into smaller files by count or number of files",
                Location = new Point(25, 50),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(descLabel);

            var txtInput = AddFileInput("Email List:", 90);
            var txtOutputFolder = AddFileInput("Output Folder:", 165, folder: true);
            
            // This relies on AddFileInput adding its Browse button to the panel last, so Last() is
            // the Browse button of the output-folder input. If controls are added after that call,
            // this picks the wrong button.
            var btn = contentPanel.Controls.OfType<Button>().Last();
            btn.Click += (s, e) => {
                using (var fbd = new FolderBrowserDialog())
                {
                    if (fbd.ShowDialog() == DialogResult.OK)
                        txtOutputFolder.Text = fbd.SelectedPath;
                }
            };

            var modeLabel = new Label
            {
                Text = "Splitting Mode:",
                Location = new Point(25, 210),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.TextPrimary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(modeLabel);

            var radPerFile = new RadioButton
            {
                Text = "Emails Per File",
                Location = new Point(25, 240),
                Size = new Size(200, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            var txtCount = new TextBox
            {
                Text = "10000",
                Location = new Point(240, 238),
                Size = new Size(150, 32),
                BackColor = Theme.InputBg,
                ForeColor = Theme.TextPrimary,
                BorderStyle = BorderStyle.None,
                Font = new Font("Segoe UI", 11),
                Padding = new Padding(10)
            };
            contentPanel.Controls.Add(radPerFile);
            contentPanel.Controls.Add(txtCount);

            var radFileCount = new RadioButton
            {
                Text = "Number of Files",
                Location = new Point(25, 280),
                Size = new Size(200, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                BackColor = Color.Transparent
            };
            var txtFiles = new TextBox
            {
                Text = "10",
                Location = new Point(240, 278),
                Size = new Size(150, 32),
                BackColor = Theme.InputBg,
                ForeColor = Theme.TextPrimary,
                BorderStyle = BorderStyle.None,
                Font = new Font("Segoe UI", 11),
                Padding = new Padding(10),
                Enabled = false
            };
            contentPanel.Controls.Add(radFileCount);
            contentPanel.Controls.Add(txtFiles);

            // Only the input that belongs to the selected mode is editable. radFileCount needs no
            // handler of its own because the two radio buttons toggle together.
            radPerFile.CheckedChanged += (s, e) => { txtCount.Enabled = radPerFile.Checked; txtFiles.Enabled = !radPerFile.Checked; };

            var btnStart = AddButton("▶ START SPLITTING", 25, 330, 180);
            btnStart.Click += (s, e) => {
                if (string.IsNullOrEmpty(txtInput.Text) || string.IsNullOrEmpty(txtOutputFolder.Text))
                {
                    ShowStatus("Select files!", Theme.ErrorColor);
                    return;
                }
                try
                {
                    var emails = File.ReadAllLines(txtInput.Text);
                    string baseName = Path.GetFileNameWithoutExtension(txtInput.Text);
                    Directory.CreateDirectory(txtOutputFolder.Text);
                    
                    if (radPerFile.Checked)
                    {
                        int perFile = int.Parse(txtCount.Text);
                        // This rounds up so the remainder gets its own file. For example, 25,000
                        // lines at 10,000 per file gives 3 files, and the last one holds 5,000.
                        int totalFiles = (int)Math.Ceiling((double)emails.Length / perFile);
                        for (int i = 0; i < totalFiles; i++)
                        {
                            // Files are numbered from 1 and named after the input file, for
                            // example "list_part1.txt". Existing files with the same name are
                            // overwritten.
                            File.WriteAllLines(
                                Path.Combine(txtOutputFolder.Text, $"{baseName}_part{i + 1}.txt"), 
                                emails.Skip(i * perFile).Take(perFile));
                        }
                        ShowStatus($"✓ Split into {totalFiles} files!", Theme.SuccessColor);
                    }
                    else
                    {
                        int numFiles = int.Parse(txtFiles.Text);
                        // The per-file count is rounded up so that numFiles files can hold every
                        // line. For example, 100 lines in 10 files gives 10 per file. Files that
                        // would be left empty are not written: 3 lines in 5 files gives 3 files.
                        int perFile = (int)Math.Ceiling((double)emails.Length / numFiles);
                        numFiles = Math.Min(numFiles, (int)Math.Ceiling((double)emails.Length / Math.Max(perFile, 1)));
                        for (int i = 0; i < numFiles; i++)
                        {
                            File.WriteAllLines(
                                Path.Combine(txtOutputFolder.Text, $"{baseName}_part{i + 1}.txt"), 
                                emails.Skip(i * perFile).Take(perFile));
                        }
                        ShowStatus($"✓ Split into {numFiles} files!", Theme.SuccessColor);
                    }
                }
                catch (Exception ex) { ShowStatus("Error: " + ex.Message, Theme.ErrorColor); }
            };
        }

        private void LoadMerger()
        {
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "🔗 Email List Merger",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var descLabel = new Label
            {
                Text = "Combine multiple email list files into one unified list",
                Location = new Point(25, 50),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(descLabel);

            var selLabel = new Label
            {
                Text = "Select Files to Merge:",
                Location = new Point(25, 85),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.TextPrimary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(selLabel);

            var lst = new ListBox
            {
                Location = new Point(25, 115),
                Size = new Size(480, 130),
                BackColor = Theme.InputBg,
                ForeColor = Theme.TextPrimary,
                Font = new Font("Segoe UI", 10),
                BorderStyle = BorderStyle.None
            };
            contentPanel.Controls.Add(lst);

            var btnAdd = AddButton("+ ADD FILES", 515, 115, 145);
            btnAdd.Click += (s, e) => {
                OpenFileDialog ofd = new OpenFileDialog { Multiselect = true };
                ofd.Filter = "Text Files|*.txt|All Files|*.*";
                using (ofd)
                {
                    if (ofd.ShowDialog() == DialogResult.OK)
                        foreach (var f in ofd.FileNames)
                            if (!lst.Items.Contains(f))
                                lst.Items.Add(f);
                }
            };

            var btnClear = AddButton("X CLEAR", 515, 165, 145);
            btnClear.BackColor = Theme.Red;
            btnClear.Click += (s, e) => lst.Items.Clear();

            var txtOut = AddFileInput("Output File:", 260, true);

            var chkDupes = new CheckBox
            {
                Text = "Remove duplicates after merge",
                Location = new Point(25, 320),
                Size = new Size(300, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(chkDupes);

            var btnStart = AddButton("▶ START MERGING", 25, 360, 180);
            btnStart.Click += (s, e) => {
                if (lst.Items.Count == 0 || string.IsNullOrEmpty(txtOut.Text))
                {
                    ShowStatus("Add files!", Theme.ErrorColor);
                    return;
                }
                try
                {
                    var all = new List<string>();
                    foreach (var file in lst.Items)
                        all.AddRange(File.ReadAllLines((string) file));
                    // Deduplication runs after all files are concatenated, so duplicates across
                    // files are removed as well. The first occurrence keeps its position in file
                    // order.
                    if (chkDupes.Checked) all = all.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                    File.WriteAllLines(txtOut.Text, all);
                    ShowStatus($"✓ Merged → {all.Count:N0} emails!", Theme.SuccessColor);
                }
                catch (Exception ex) { ShowStatus("Error: " + ex.Message, Theme.ErrorColor); }
            };
        }

        private void LoadFilter()
        {
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "🔍 Email Filter",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var descLabel = new Label
            {
                Text = "Filter emails by domain, keywords, or patterns. Keep only what you need.",
                Location = new Point(25, 50),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(descLabel);

            var txtInput = AddFileInput("Input File:", 85);
            var txtOutput = AddFileInput("Output File:", 160, true);

            var filterLabel = new Label
            {
                Text = "Filter Type:",
                Location = new Point(25, 205),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.TextPrimary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(filterLabel);

            var cmbType = new ComboBox
            { 
                Location = new Point(25, 235), 
                Size = new Size(250, 32), 
                DropDownStyle = ComboBoxStyle.DropDownList, 
                BackColor = Theme.InputBg, 
                ForeColor = Theme.TextPrimary,
                Font = new Font("Segoe UI", 10),
                FlatStyle = FlatStyle.Flat
            };
            cmbType.Items.AddRange(new object[] { 
                "Contains Domain", 
                "Exclude Domain",
                "Contains Text", 
                "Regex Match", 
                "Valid Syntax Only" 
            });
            cmbType.SelectedIndex = 0;
            contentPanel.Controls.Add(cmbType);

            var valueLabel = new Label
            {
                Text = "Filter Value:",
                Location = new Point(25, 275),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.TextPrimary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(valueLabel);

            var txtValue = new TextBox 
            { 
                Location = new Point(25, 305), 
                Size = new Size(400, 32), 
                BackColor = Theme.InputBg, 
                ForeColor = Theme.TextPrimary,
                BorderStyle = BorderStyle.None,
                Font = new Font("Segoe UI", 11),
                Padding = new Padding(10)
            };
            contentPanel.Controls.Add(txtValue);

            cmbType.SelectedIndexChanged += (s, e) => 
            {
                // Index 4, "Valid Syntax Only", ignores the filter value, so the box is disabled
                // for it.
                txtValue.Enabled = cmbType.SelectedIndex != 4;
            };

            var stats = new Label
            {
                Text = "Input: 0  |  Filtered: 0",
                Location = new Point(25, 355),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(stats);

            var btnStart = AddButton("▶ START FILTERING", 25, 395, 180);
            btnStart.Click += (s, e) => {
                if (string.IsNullOrEmpty(txtInput.Text) || string.IsNullOrEmpty(txtOutput.Text))
                {
                    ShowStatus("Select files!", Theme.ErrorColor);
                    return;
                }
                try
                {
                    var emails = File.ReadAllLines(txtInput.Text);
                    string filterValue = txtValue.Text.Trim();
                    int filterType = cmbType.SelectedIndex;
                    // The numbers in this switch are the item positions in cmbType. Reordering the
                    // list items changes which filter runs.
                    var filtered = emails.Where(email => filterType switch
                    {
                        0 => email.EndsWith("@" + filterValue, StringComparison.OrdinalIgnoreCase),
                        1 => !email.EndsWith("@" + filterValue, StringComparison.OrdinalIgnoreCase),
                        2 => email.IndexOf(filterValue, StringComparison.OrdinalIgnoreCase) >= 0,
                        3 => !string.IsNullOrEmpty(filterValue) && Regex.IsMatch(email, filterValue),
                        4 => Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"),
                        _ => true
                    }).ToList();
                    File.WriteAllLines(txtOutput.Text, filtered);
                    stats.Text = $"Input: {emails.Length:N0}  |  Filtered: {filtered.Count:N0}";
                    ShowStatus("✓ Filtering complete!", Theme.SuccessColor);
                }
                catch (Exception ex) { ShowStatus("Error: " + ex.Message, Theme.ErrorColor); }
            };
        }

        private void LoadCleaner()
        {
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "Cleaner",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var descLabel = new Label
            {
                Text = "Clean and validate your email lists. Remove invalid syntax, empty lines, and more.",
                Location = new Point(25, 50),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(descLabel);

            var txtInput = AddFileInput("Input File:", 85);
            var txtOutput = AddFileInput("Output File:", 160, true);

            var optionsLabel = new Label
            {
                Text = "Cleaning Options:",
                Location = new Point(25, 220),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.TextPrimary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(optionsLabel);

            var chkRemoveEmpty = new CheckBox
            {
                Text = "Remove empty lines",
                Location = new Point(25, 250),
                Size = new Size(250, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(chkRemoveEmpty);

            var chkRemoveInvalid = new CheckBox
            {
                Text = "Remove invalid email syntax",
                Location = new Point(25, 280),
                Size = new Size(250, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(chkRemoveInvalid);

            var chkRemoveDuplicates = new CheckBox
            {
                Text = "Remove duplicates",
                Location = new Point(300, 250),
                Size = new Size(250, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(chkRemoveDuplicates);

            var chkTrim = new CheckBox
            {
                Text = "Trim whitespace",
                Location = new Point(300, 280),
                Size = new Size(250, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(chkTrim);

            var stats = new Label
            {
                Text = "Original: 0  |  Cleaned: 0  |  Removed: 0",
                Location = new Point(25, 320),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(stats);

            var btnStart = AddButton("▶ START CLEANING", 25, 360, 180);
            btnStart.Click += (s, e) => {
                if (string.IsNullOrEmpty(txtInput.Text) || string.IsNullOrEmpty(txtOutput.Text))
                {
                    ShowStatus("Select files!", Theme.ErrorColor);
                    return;
                }
                try
                {
                    var emails = File.ReadAllLines(txtInput.Text).ToList();
                    int originalCount = emails.Count;

                    // Trimming runs first so that lines made only of spaces count as empty, and
                    // padded addresses still pass the syntax check and compare equal when
                    // deduplicated.
                    if (chkTrim.Checked) emails = emails.Select(em => em.Trim()).ToList();
                    if (chkRemoveEmpty.Checked) emails = emails.Where(em => !string.IsNullOrWhiteSpace(em)).ToList();
                    if (chkRemoveInvalid.Checked) emails = emails.Where(em => Regex.IsMatch(em, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")).ToList();
                    // Deduplication runs last, so it sees only entries that survived the earlier
                    // steps.
                    if (chkRemoveDuplicates.Checked) emails = emails.Distinct(StringComparer.OrdinalIgnoreCase).ToList();

                    File.WriteAllLines(txtOutput.Text, emails);
                    // Removed counts the lines dropped by every enabled step together.
                    stats.Text = $"Original: {originalCount:N0}  |  Cleaned: {emails.Count:N0}  |  Removed: {originalCount - emails.Count:N0}";
                    ShowStatus("✓ Cleaning complete!", Theme.SuccessColor);
                }
                catch (Exception ex) { ShowStatus("Error: " + ex.Message, Theme.ErrorColor); }
            };
        }

        private void LoadRemoveList()
        {
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "Remove List Processor",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var descLabel = new Label
            {
                Text = "Subtract one email list from another. Perfect for removing unsubscribes or bounces.",
                Location = new Point(25, 50),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(descLabel);

            var txtMain = AddFileInput("Main List (Keep):", 85);
            var txtRemove = AddFileInput("Remove List (Subtract):", 160);
            var txtOutput = AddFileInput("Output File:", 235, true);

            var chkCase = new CheckBox
            {
                Text = "Case insensitive comparison",
                Location = new Point(25, 295),
                Size = new Size(300, 24),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextPrimary,
                Checked = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(chkCase);

            var stats = new Label
            {
                Text = "Main: 0  |  Remove: 0  |  Result: 0  |  Removed: 0",
                Location = new Point(25, 335),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(stats);

            var btnStart = AddButton("▶ START PROCESSING", 25, 375, 200);
            btnStart.Click += (s, e) => {
                if (string.IsNullOrEmpty(txtMain.Text) || string.IsNullOrEmpty(txtRemove.Text) || string.IsNullOrEmpty(txtOutput.Text))
                {
                    ShowStatus("Select all files!", Theme.ErrorColor);
                    return;
                }
                try
                {
                    var mainList = File.ReadAllLines(txtMain.Text);
                    var removeList = File.ReadAllLines(txtRemove.Text);

                    // The comparer is fixed when the set is built, so the checkbox decides how
                    // every lookup compares.
                    HashSet<string> removeSet = chkCase.Checked 
                        ? new HashSet<string>(removeList, StringComparer.OrdinalIgnoreCase)
                        : new HashSet<string>(removeList);

                    // Only entries that appear in the remove list are dropped. Duplicates within
                    // the main list stay, and the main list keeps its order.
                    var result = mainList.Where(em => !removeSet.Contains(em)).ToList();
                    File.WriteAllLines(txtOutput.Text, result);
                    stats.Text = $"Main: {mainList.Length:N0}  |  Remove: {removeList.Length:N0}  |  Result: {result.Count:N0}  |  Removed: {mainList.Length - result.Count:N0}";
                    ShowStatus("✓ Processing complete!", Theme.SuccessColor);
                }
                catch (Exception ex) { ShowStatus("Error: " + ex.Message, Theme.ErrorColor); }
            };
        }

        private void LoadExtractDomains()
        {
            contentPanel!.Controls.Clear();
            
            var titleLabel = new Label
            {
                Text = "Extract Domains",
                Location = new Point(25, 20),
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(titleLabel);

            var descLabel = new Label
            {
                Text = "Extract unique domain names from your email list. Perfect for analyzing your database.",
                Location = new Point(25, 50),
                Font = new Font("Segoe UI", 10),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(descLabel);

            var txtInput = AddFileInput("Email List File:", 85);
            var txtOutput = AddFileInput("Output Domains File:", 160, true);

            var stats = new Label
            {
                Text = "Emails: 0  |  Unique Domains: 0",
                Location = new Point(25, 220),
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Theme.Cyan,
                AutoSize = true,
                BackColor = Color.Transparent
            };
            contentPanel.Controls.Add(stats);

            var btnExtract = AddButton("▶ EXTRACT DOMAINS", 25, 260, 200, "Extract all unique domains from email list");
            btnExtract.BackColor = Theme.Orange;
            btnExtract.Click += (s, e) => {
                if (string.IsNullOrEmpty(txtInput.Text) || string.IsNullOrEmpty(txtOutput.Text))
                {
                    ShowStatus("Please select input and output files!", Theme.ErrorColor);
                    return;
                }
                
                // Validate input file
                var validation = FileValidator.ValidateInputFile(txtInput.Text);
                if (!validation.IsValid)
                {
                    ShowStatus($"Input file error: {validation.ErrorMessage}", Theme.ErrorColor);
                    return;
                }
                
                // Validate output path
                if (!FileValidator.ValidateOutputPath(txtOutput.Text, out string outputError))
                {
                    ShowStatus($"Output path error: {outputError}", Theme.ErrorColor);
                    return;
                }
                
                try
                {
                    Logger.Log($"Starting domain extraction: {txtInput.Text}", LogLevel.Info);
                    
                    var emails = File.ReadAllLines(txtInput.Text);
                    var domains = emails
                        .Where(email => email.Contains("@"))
                        .Select(email => email.Split('@').LastOrDefault())
                        .Where(domain => !string.IsNullOrWhiteSpace(domain))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .OrderBy(domain => domain)
                        .ToArray();
                    
                    File.WriteAllLines(txtOutput.Text, domains);
                    
                    stats.Text = $"Emails: {emails.Length:N0}  |  Unique Domains: {domains.Length:N0}";
                    ShowStatus($"✓ Extracted {domains.Length:N0} unique domains!", Theme.SuccessColor);
                    Logger.Log($"Domain extraction complete: {domains.Length} domains", LogLevel.Info);
                    
                    // Add to recent files
                    RecentFilesManager.Add(txtOutput.Text, settings.MaxRecentFiles);
                }
                catch (Exception ex)
                {
                    ShowStatus("Error: " + ex.Message, Theme.ErrorColor);
                    Logger.LogException(ex, "Domain extraction failed");
                }
            };
        }

        /// <summary>
        /// This adds a label, a path box, a hidden file-info label and a Browse button at the given
        /// y. With save set, the Browse button opens a save dialog instead of an open dialog; with
        /// folder set, it opens none and the caller adds its folder dialog. Later rows need about
        /// 75 pixels of space.
        /// </summary>
        private TextBox AddFileInput(string label, int y, bool save = false, bool folder = false)
        {
            var lbl = new Label 
            { 
                Text = label, 
                Location = new Point(25, y), 
                ForeColor = Theme.TextPrimary, 
                Font = new Font("Segoe UI", 11, FontStyle.Bold), 
                AutoSize = true,
                BackColor = Color.Transparent
            };
            var txt = new TextBox 
            { 
                Location = new Point(25, y + 26), 
                Size = new Size(520, 32), 
                BackColor = Theme.InputBg, 
                ForeColor = Theme.TextPrimary,
                BorderStyle = BorderStyle.None,
                Font = new Font("Segoe UI", 11),
                Padding = new Padding(10)
            };
            
            // File info label (shows file stats below input field)
            var fileInfo = new Label
            {
                Text = "",
                Location = new Point(25, y + 60),
                ForeColor = Color.FromArgb(100, 180, 255),
                Font = new Font("Segoe UI", 7.5f, FontStyle.Italic),
                AutoSize = true,
                BackColor = Color.Transparent,
                Visible = false
            };
            // This label is added before the text box and the Browse button, so the Browse button
            // stays the last control this method adds.
            contentPanel!.Controls.Add(fileInfo);
            
            // Update file info when text changes
            txt.TextChanged += (s, e) => {
                // Output inputs never show file stats, because their path may not exist yet.
                if (!save && !string.IsNullOrWhiteSpace(txt.Text) && File.Exists(txt.Text))
                {
                    fileInfo.Text = FileValidator.GetFileInfo(txt.Text);
                    fileInfo.ForeColor = Theme.Cyan;
                    fileInfo.Visible = true;
                }
                else
                {
                    fileInfo.Visible = false;
                }
            };
            
            var btnBrowse = AddButton("... Browse", 555, y + 25, 100, save ? "Select output file location" : "Select input file");
            btnBrowse.Click += (s, e) => {
                if (save)
                {
                    using (var dlg = new SaveFileDialog { Filter = "Text Files|*.txt|All Files|*.*", InitialDirectory = settings.LastOutputFolder })
                    {
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            txt.Text = dlg.FileName;
                            // If the chosen path has no directory part, the last folder stays
                            // unchanged.
                            settings.LastOutputFolder = Path.GetDirectoryName(dlg.FileName) ?? settings.LastOutputFolder;
                            
                            // Confirm overwrite if file exists
                            if (settings.ConfirmOverwrite && File.Exists(dlg.FileName))
                            {
                                var result = MessageBox.Show(
                                    $"File '{Path.GetFileName(dlg.FileName)}' already exists.\n\nDo you want to overwrite it?",
                                    "Confirm Overwrite",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning);
                                
                                if (result != DialogResult.Yes)
                                {
                                    txt.Text = "";
                                }
                            }
                        }
                    }
                }
                else if (!folder)
                {
                    using (var dlg = new OpenFileDialog { Filter = "Text Files|*.txt|All Files|*.*", InitialDirectory = settings.LastInputFolder })
                    {
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            txt.Text = dlg.FileName;
                            settings.LastInputFolder = Path.GetDirectoryName(dlg.FileName) ?? settings.LastInputFolder;
                            // Only input files picked through the dialog are recorded as recent.
                            // Typed paths are not.
                            RecentFilesManager.Add(dlg.FileName, settings.MaxRecentFiles);
                        }
                    }
                }
            };
            
            toolTip.SetToolTip(txt, save ? "Enter or browse for output file path" : "Enter or browse for input file path");
            
            contentPanel!.Controls.Add(lbl);
            contentPanel.Controls.Add(txt);
            return txt;
        }

        /// <summary>
        /// Every button gets the same base colour. A caller can recolour it afterwards, and hover
        /// effects follow the new colour.
        /// </summary>
        private Button AddButton(string text, int x, int y, int w = 120, string? tooltip = null)
        {
            var btn = new Button 
            { 
                Text = text, 
                Location = new Point(x, y), 
                Size = new Size(w, 36), 
                FlatStyle = FlatStyle.Flat, 
                BackColor = Theme.SuccessColor, 
                ForeColor = Color.White, 
                Font = new Font("Segoe UI", 10, FontStyle.Bold), 
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                TabStop = false
            };
            btn.FlatAppearance.BorderSize = 0;
            
            Color originalColor = btn.BackColor;
            
            btn.Paint += (s, e) => {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, btn.Width - 1, btn.Height - 1), 6))
                using (SolidBrush brush = new SolidBrush(btn.BackColor))
                {
                    e.Graphics.FillPath(brush, path);
                    // Draw text manually since we're overriding Paint
                    StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                    using (SolidBrush textBrush = new SolidBrush(btn.ForeColor))
                    {
                        e.Graphics.DrawString(btn.Text, btn.Font, textBrush, btn.ClientRectangle, sf);
                    }
                }
            };
            
            btn.BackColorChanged += (s, e) => {
                // The base colour is recorded only while the cursor is outside the button. Without
                // this check, the lightened hover colour set in MouseEnter would become the new
                // base, and every hover would make the button lighter again. Callers that recolour
                // a button after creating it, like the red Clear button, rely on this to change
                // its resting colour.
                if (!btn.ClientRectangle.Contains(btn.PointToClient(Cursor.Position)))
                {
                    originalColor = btn.BackColor;
                }
            };
            
            btn.MouseEnter += (s, e) => {
                // ControlPaint.Light with 0.3 moves the colour 30% of the way toward white. This
                // is always computed from the stored base colour, never from the current one.
                btn.BackColor = ControlPaint.Light(originalColor, 0.3f);
                btn.Font = new Font(btn.Font.FontFamily, btn.Font.Size, FontStyle.Bold);
                btn.Invalidate();
            };
            btn.MouseLeave += (s, e) => {
                btn.BackColor = originalColor;
                btn.Font = new Font(btn.Font.FontFamily, btn.Font.Size, FontStyle.Bold);
                btn.Invalidate();
            };
            
            if (!string.IsNullOrEmpty(tooltip))
            {
                toolTip.SetToolTip(btn, tooltip);
            }
            
            contentPanel!.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// The status line keeps only the latest message.
        /// </summary>
        private void ShowStatus(string msg, Color color)
        {
            lblStatus!.Text = "⚡ " + msg;
            lblStatus.ForeColor = color;
        }

        /// <summary>
        /// The diameter is the size of each corner arc's bounding box, so the visible corner radius
        /// is half of it. For example, 12 gives corners with a 6-pixel radius.
        /// </summary>
        private GraphicsPath GetRoundedRect(Rectangle bounds, int diameter)
        {
            var path = new GraphicsPath();
            path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
            path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
            path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
