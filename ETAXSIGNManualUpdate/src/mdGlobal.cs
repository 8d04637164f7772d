/*
 * Process-wide static state, including the shared application object that error reporting uses;
 * InitApp copies the startup folder onto it.
 */
using TSD.Util;
using System.Windows.Forms;
namespace ETAXSIGNManualUpdate
{
    sealed class mdGlobal
    {
        public static string strSQL;
        public static clsMyApp myApp = new clsMyApp();
        public static string colorOddRow = "#EEEEEE";
        public static void InitApp()
        {
            myApp.AppStartupPath = Application.StartupPath;
        }
    }
}
