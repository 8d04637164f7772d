using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TSD.Util
{
    /// <summary>
    /// Application-wide helpers of the maker's utility library: the program's font, error boxes and
    /// registry values.
    /// </summary>
    public class clsMyApp
    {
        public string AppStartupPath = Application.StartupPath;
        public string APP_NAME = "ETAXSIGN";
        public string glbIPServer = "";
        /// <summary>
        /// The font that SetTitleFont gives the forms; checkFont picks the first one installed.
        /// </summary>
        public string FontName = "Tahoma";

        public void checkFont()
        {
            using (InstalledFontCollection fonts = new InstalledFontCollection())
            {
                foreach (string name in new string[] { "Tahoma", "Arial", "DejaVu Sans" })
                {
                    foreach (FontFamily family in fonts.Families)
                    {
                        if (string.Equals(family.Name, name, StringComparison.OrdinalIgnoreCase))
                        {
                            FontName = family.Name;
                            return;
                        }
                    }
                }
            }
            FontName = SystemFonts.DefaultFont.Name;
        }

        public void SetTitleFont(Form frm)
        {
            SetTitleFont(frm, false);
        }

        /// <summary>
        /// Gives the form the program's font; a main window (isMain) also gets it on its menus.
        /// </summary>
        public void SetTitleFont(Form frm, bool isMain)
        {
            if (frm == null) return;
            frm.Font = new Font(FontName, frm.Font.Size, frm.Font.Style);
            if (isMain && frm.MainMenuStrip != null)
                frm.MainMenuStrip.Font = new Font(FontName, frm.MainMenuStrip.Font.Size);
        }

        public void ErrHandle(Exception ex, string title, string msgError)
        {
            frmErrHandle f = new frmErrHandle();
            SetTitleFont(f, false);
            if (!string.IsNullOrEmpty(title)) f.Text = title;
            f.msgError = msgError;
            f.ex = ex;
            f.ShowDialog();
        }

        public void RegWriteRegistry(RegistryHive hive, string key, string name, string value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey k = baseKey.CreateSubKey(@"SOFTWARE\" + key))
                k.SetValue(name, value);
        }
    }
}
