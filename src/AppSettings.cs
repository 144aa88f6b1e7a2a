using System.Drawing;

namespace IronEmailsListTools
{
    /// <summary>
    /// User preferences kept between sessions
    /// </summary>
    public class AppSettings
    {
        // The fixed layout ends at x 890 and y 555, with a 50-pixel footer below it.
        public Size WindowSize { get; set; } = new Size(900, 615);
        // An empty position lets the form centre itself.
        public Point WindowPosition { get; set; } = Point.Empty;
        public bool CaseInsensitiveDefault { get; set; } = true;
        public bool AutoBackup { get; set; } = true;
        public bool ConfirmOverwrite { get; set; } = true;
        public int MaxRecentFiles { get; set; } = 10;
        public string LastInputFolder { get; set; } = "";
        public string LastOutputFolder { get; set; } = "";
    }
}
