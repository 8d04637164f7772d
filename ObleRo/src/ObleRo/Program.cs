using System;
using System.IO;
using System.Windows.Forms;
using ETAXSIGNUpdater;
using System.Diagnostics;

namespace ObleRo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // myApp must exist before any form runs, because forms call it when they load.
                frmDeclaration.myApp = new TSD.Util.clsMyApp();
                frmDeclaration.myApp.checkFont();
                
                //Cap nhat phien ban
                CapNhatPhienBan();
                // The update check runs before the main form and may end the process instead.
                Application.Run(new frmMain());
            }
            catch (Exception exp)
            {
                TVANClientXmlDBUtility.ErrorBox(exp, "Chua truyen vao ma so thue");
                Application.Exit();
            }
        }
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "ETAXSign - An error occured", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        //kiem tra va thuc hien cap nhat neu phien ban moi hon
        private static void CapNhatPhienBan()
        {
            try
            {
                // With fr-FR, the stored dates are always read day-first, whatever the user's
                // culture is: "03/04" is read as 3 April.
                IFormatProvider culture = new System.Globalization.CultureInfo("fr-FR", true);

                //ghi gia tri cap nhat lan cuoi vao trong registry
                GlobalProject.RegWriteRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "LastUpdate", frmMain.LastUpdate);
                DateTime dtLastUpdate = DateTime.Parse(frmMain.LastUpdate, culture);


                string varDate = GlobalProject.RegReadRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "DateDownload");
                string varDownload = GlobalProject.RegReadRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "UpdateDownload");
                // An empty DateDownload means no update has been downloaded, so the app starts
                // normally.
                if (varDate.Length == 0)
                    return;
                DateTime dt = DateTime.Parse(varDate, culture);

                if (varDownload.Length > 0)
                {
                    DateTime dt2 = DateTime.Parse(varDownload, culture);
                    // Equal values mean the updater was already launched for this download, so it
                    // is not started again on each run.
                    if (dt2 == dt)
                        return;
                }

                // neu thoi gian update cu hon thoi gian duoc ghi trong registry
                if (dt > dtLastUpdate)
                {
                    //neu co file ETAXSIGNUpdateAuto.exe
                    if (File.Exists(Application.StartupPath + "\\Update\\ETAXSIGNUpdateAuto.exe"))
                    {
                        //kiem tra xem ban an dang mo hay khong;
                        //neu mo thi tat ban an truoc khi tien hanh update
                        Process processTSDUpdate = GetaProcess("ETAXSIGNUpdater");
                        // Only the first running ETAXSIGNUpdater process found is killed.
                        if (processTSDUpdate != null)
                            processTSDUpdate.Kill();

                        Process.Start(Application.StartupPath + "\\Update\\ETAXSIGNUpdateAuto.exe");


                        // The launched download is recorded before exit, so the next start does
                        // not relaunch the updater.
                        GlobalProject.RegWriteRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "UpdateDownload", varDate);
                        Environment.Exit(0);
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure here, including an unparseable registry date, shows a message and
                // ends the app with exit code 0.
                TVANClientXmlDBUtility.ErrorBox(exp, "Lỗi khởi tạo chương trình");
                Environment.Exit(0);
            }
        }
        private static Process GetaProcess(string processname)
        {
            Process[] p = System.Diagnostics.Process.GetProcessesByName(processname);
            if (p.Length > 0)
                return p[0];
            return null;
        }
    }
}
