using System;

namespace ObleRo
{
    /// <summary>
    /// The notice that ViewFile shows when no program is registered for .xlsx files: the same
    /// notice as for iTaxViewer, naming Excel.
    /// </summary>
    public class frmThongBaoCaiDatExcel : frmThongBaoCaiDatITaxViewer
    {
        public frmThongBaoCaiDatExcel()
        {
            this.lbThongBao.Text = "Máy tính của bạn chưa cài đặt phần mềm đọc file Excel (.xlsx)." + Environment.NewLine + "Hãy cài đặt phần mềm đọc file Excel rồi xem lại tờ khai.";
            this.Name = "frmThongBaoCaiDatExcel";
            this.Text = "Thông báo cài đặt Excel";
        }
    }
}
