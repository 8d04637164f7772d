using System;
using System.IO;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Appends an error (time, title, message, stack) to a log file. A relative file name is taken
    /// from the program's folder.
    /// </summary>
    public class ErrorLog
    {
        public static void WriteToErrorLog(string file, string msg, string stack, string title)
        {
            try
            {
                string sPath = Path.IsPathRooted(file) ? file : Path.Combine(Application.StartupPath, file);
                using (StreamWriter sw = new StreamWriter(sPath, true, System.Text.Encoding.UTF8))
                {
                    sw.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] " + title);
                    sw.WriteLine(msg);
                    sw.WriteLine(stack);
                    sw.WriteLine("--------------------------------------------------");
                }
            }
            catch
            {
            }
        }
    }
}
