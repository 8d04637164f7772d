/*
 * Shows the progress of fetching results for a batch of declarations. The caller adds rows with
 * ThemBanGhi, fills in each result with UpdateBanGhi, and sets soTK and SoTKHoanThanh, which drive
 * the progress bar, the group header and the selected row. A timer moves the bar toward 100 units
 * per completed declaration. The view button, or a double-click on a row, opens the file path kept
 * in the hidden last column of the selected row.
 */
using System;
using System.Windows.Forms;
using FenroTix;

namespace ObleRo
{
    public partial class frmLayKetQua : Form
    {
        #region Khai bao bien
        private int _soTK = 0;
        public int soTK
        {
            get
            {
                return _soTK;
            }
            set
            {
                _soTK = value;
                // Each declaration gets 100 bar units: soTK = 3 with 1 completed gives Maximum 300
                // and Value 100.
                prBar.Maximum = value*100;
                prBar.Value = 100 * SoTKHoanThanh;
                prBar.Step = 2;
                // Only a positive count changes visibility here.
                if (_soTK > 0)
                {
                    prBar.Visible = true;
                }
            }
        }

        private int _soTKHoanTHanh = 0;
        public int SoTKHoanThanh
        {
            get
            {
                return _soTKHoanTHanh;
            }
            set
            {
                _soTKHoanTHanh = value;
                // The header only changes while the completed count is at most the total.
                if (_soTKHoanTHanh <= soTK)
                    groupBox1.Text = string.Format("Danh sách tờ khai lấy kết quả {0} / {1} tờ khai", _soTKHoanTHanh, soTK);
                // The completed count is 1-based, so the last finished declaration is row count -
                // 1.
                if (_soTKHoanTHanh > 0 & _soTKHoanTHanh <= grdKetQua.RowCount)
                {
                    grdKetQua.Rows[_soTKHoanTHanh - 1].Selected = true;
                }
            }
        }
        #endregion

        #region Contructor
        public frmLayKetQua()
        {
            InitializeComponent();
        }
        #endregion

        #region Xử lý giao diện
        private void button1_Click(object sender, EventArgs e)
        {
            this.Hide();
            frmMain.frmDec.Focus();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmLayKetQua_Load(object sender, EventArgs e)
        {
            frmDeclaration.myApp.SetTitleFont(this, false);
            txtLuuY.Text = Environment.NewLine + "- Khi kết quả trả về thông báo tờ khai không hợp lệ hệ thống sẽ " +
                "tự chuyển tờ khai về danh sách tờ khai chưa nộp." +
                Environment.NewLine + "- Khi kết quả trả về thông báo tờ khai đã được trả lời " +
                "bởi TCT hệ thống sẽ tự chuyển tờ khai về danh sách tờ khai đã hoàn thành.";
            // The timer is re-enabled only when there are declarations to track.
            if (soTK > 0)
                timer1.Enabled = true;

        }

        public void ThemBanGhi(string toKhai, string ketQua, string duongDan)
        {
            // Slot 0 belongs to the hidden colLoaiTK column and stays null.
            object[] pr = new object[4];
            pr[1] = toKhai;
            pr[2] = ketQua;
            pr[3] = duongDan;
            grdKetQua.Rows.Add(pr);
        }


        public void XoaHetBanGhiDaThem()
        {
            grdKetQua.Rows.Clear();
        }


        public void UpdateBanGhi(int rowIndex, string ketQua, string duongDan)
        {
            grdKetQua.Rows[rowIndex].Cells[2].Value = ketQua;
            grdKetQua.Rows[rowIndex].Cells[3].Value = duongDan;
            // Repaints at once so the new result shows without waiting for the message loop.
            this.Update();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The target is 100 units per completed declaration: with soTK = 3 and 2 completed,
            // the target is 200, so the bar goes up 2 per tick from 100 until it reaches 200.
            if (prBar.Value < prBar.Maximum/soTK * SoTKHoanThanh)
                prBar.PerformStep();
            else
            {
                // Once the bar reaches the target, the timer stops and the form closes if the
                // completed count is at most the total.
                timer1.Enabled = false;
                if (SoTKHoanThanh <= soTK)
                    Close();
            }
                this.Update();  
    
        }

        private void MsgBox(string strMess)
        {
            TSD.Util.frmMsgBox frmMsg = new TSD.Util.frmMsgBox();
            frmMsg.Message = strMess;
            frmMsg.ShowDialog();
        }

        #endregion

        private void btXemKetQua_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
             if (grdKetQua.SelectedRows.Count > 0)

            {
                // Column 3 holds the attached file path written by ThemBanGhi or UpdateBanGhi.
                TVANClientXmlDBUtility.ViewFile(grdKetQua.Rows[grdKetQua.SelectedRows[0].Index].Cells[3].Value.ToString(),"0");
            }
             this.Cursor = Cursors.Default;
        }

        private void frmLayKetQua_MdiChildActivate(object sender, EventArgs e)
        {

        }

        private void grdKetQua_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click does the same thing as the view button, using the selected row.
            btXemKetQua_Click(null, null);
        }



    }
}
