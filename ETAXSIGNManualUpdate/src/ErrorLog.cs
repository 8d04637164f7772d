/*
 * Passes exceptions to the shared application object's error handler, substituting a
 * connection-failure message when the inner exception says the remote server was unreachable.
 */
using System;
using System.Windows.Forms;
using TSD.Util;
namespace ETAXSIGNManualUpdate
{
    sealed class ErrorLog
    {
        /// <summary>
        /// Initialized once on first use of the class, so it keeps the server address current at
        /// that time.
        /// </summary>
        private static string msgErrorWebservice = "Không thể kết nối tới Hải quan với địa chỉ [" + mdGlobal.myApp.glbIPServer + "] hãy kiểm tra lại\r\n" +
                              "Có thể máy tính của bạn có cài tường lửa[Fire wall] hoặc thiết lập proxy\r\n" +
                              "Hãy kiểm tra lại phần thiết lập thông số khai báo";
        public static void ErrHandle(Exception ex, string title, Form frm = null, string MsgError= "")
        {
            if (frm != null) frm.Cursor = Cursors.Default;
            if (ex.InnerException != null && ex.InnerException.Message == "Unable to connect to the remote server")
                mdGlobal.myApp.ErrHandle(ex, title, msgErrorWebservice);
            else
            {
                mdGlobal.myApp.ErrHandle(ex, title, MsgError);
            }

        }
    }
}
