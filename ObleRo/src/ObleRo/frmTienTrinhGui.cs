/*
 * Progress window for sending declarations. Setting soTK sizes the bar at 100 units per
 * declaration and places it at the completed count, so SoTKHoanThanh should be set first. The
 * timer then advances the bar toward the completed share and closes the form when it gets there.
 */
using System;
using System.Windows.Forms;

namespace ObleRo
{
    public partial class frmTienTrinhGui : Form
    {
        private int _soTK = 0;
        private int _soTKHoanTHanh = 0;
        /// <summary>
        /// The Stop button only sets this public flag and does not close the form or halt any
        /// sending.
        /// </summary>
        public bool stop = false;

        #region properties
        public int soTK
        {
            get { return _soTK; }
            set
            {
                _soTK = value;
                // The ProgressBar throws if Value exceeds Maximum, so SoTKHoanThanh must not be
                // greater than the new soTK when this setter runs.
                prBar.Maximum = value * 100;
                prBar.Value = 100 * this.SoTKHoanThanh;
                // With steps of 2, each finished declaration takes 50 timer ticks to show, about
                // five seconds at the Timer's default 100 ms interval.
                prBar.Step = 2;
                if (_soTK > 0)
                {
                    timer1.Enabled = true;
                    prBar.Visible = true;

                }
            }
        }
        // Kiem tra so TK hoan thanh

        public int SoTKHoanThanh
        {
            get { return _soTKHoanTHanh; }
            set
            {
                _soTKHoanTHanh = value;
            }
        }
        #endregion
        public frmTienTrinhGui()
        {
            InitializeComponent();
        }

        private void frmTienTrinhGui_Load(object sender, EventArgs e)
        {
            frmDeclaration.myApp.SetTitleFont(this, true);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            stop = true;
           
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The target is 100 units per finished declaration: with Maximum 500, soTK 5 and 3
            // done, the target is 300. The form closes once the bar reaches it, or is full.
            if (prBar.Value < Math.Min(prBar.Maximum, prBar.Maximum / soTK * SoTKHoanThanh))
                prBar.PerformStep();
            else
            {
                this.Close();
            }
            this.Update();
        }
    }
}
