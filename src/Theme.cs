using System.Drawing;

namespace IronEmailsListTools
{
    /// <summary>
    /// Dark colour scheme shared by every control of the main form
    /// </summary>
    public static class Theme
    {
        public static readonly Color DarkBg = Color.FromArgb(18, 18, 26);
        public static readonly Color SidebarBg = Color.FromArgb(25, 25, 35);
        /// <summary>
        /// This has the same value as SidebarBg, but changing one leaves the other as it is.
        /// </summary>
        public static readonly Color CardBg = Color.FromArgb(25, 25, 35);
        public static readonly Color InputBg = Color.FromArgb(35, 35, 48);
        public static readonly Color ButtonBg = Color.FromArgb(45, 45, 60);
        public static readonly Color TextPrimary = Color.FromArgb(230, 230, 240);
        public static readonly Color TextSecondary = Color.FromArgb(150, 150, 170);
        /// <summary>
        /// ToolTests finds the highlighted sidebar entry by this exact colour, so no other sidebar
        /// panel may show it.
        /// </summary>
        public static readonly Color Cyan = Color.FromArgb(0, 200, 220);
        public static readonly Color CyanBright = Color.FromArgb(80, 240, 255);
        public static readonly Color GreenLight = Color.FromArgb(120, 230, 160);
        public static readonly Color Red = Color.FromArgb(220, 60, 70);
        public static readonly Color Orange = Color.FromArgb(240, 140, 40);
        public static readonly Color SuccessColor = Color.FromArgb(40, 180, 110);
        public static readonly Color ErrorColor = Color.FromArgb(240, 80, 80);
        public static readonly Color InfoColor = Color.FromArgb(100, 180, 255);
    }
}
