/*
 * Fetches declarations that wait for signature from the TVAN web service, lets the user sign,
 * return or refuse them, and lists the ones already returned. Each record lives in an XML database
 * whose static path can switch to another tax code in the middle of a fetch, and each record's
 * file sits under Application.StartupPath. Loading fills the filter boxes, binds both grids and
 * then runs one fetch. Signing and returning share the certificate cached in card, choose a signer
 * from fileType and write isSign, status and dateSign back to the record. GuiToKhai then sends the
 * envelopes that TaoMsg builds, and refusal sends all ticked REFs in a single call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Threading;
using System.Security.Cryptography;
using Microsoft.Win32;
using ObveDex;
using TSD.Util;
using ESignLibrary;
using FenroTix.TVAN;
namespace ObleRo
{
    /// <summary>
    /// Signing form with two tabs. The first lists declarations submitted for signing (status below
    /// '2', not refused). The second lists those already returned (status '2' up to below '10').
    /// Records live in the XML database at xmlDatabasePath, and files are stored under
    /// Application.StartupPath.
    /// </summary>
    public class frmDeclaration : Form
    {
        /// <summary>
        /// Holds the components that InitializeComponent creates with it as their container, such
        /// as imageList1. Dispose releases them together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button3;
        private ArrayList arrSignedPDF = new ArrayList();
        /// <summary>
        /// Registry subkey under HKEY_LOCAL_MACHINE that getPathFromReg opens. strValue on the next
        /// line names the value it reads from that key.
        /// </summary>
        private string strSignKey = @"SOFTWARE\TSD\ETAX\ETAXVAR";
        private string strValue = @"PathPrint";
        /// <summary>
        /// Set by dtgDeclarationSend_RowEnter from the row just entered in the completed grid, and
        /// set to null when the event reports a negative row index.
        /// </summary>
        private TVANClientXmlDB_File currentSentFile = null;
        /// <summary>
        /// Set from the results grid's row through GetTraVeFromGridRow in
        /// dtgDeclarationGetData_RowEnter, and null when no row is entered.
        /// </summary>
        private TVANClientXmlDB_KetQua currentResultFile = null;
        /// <summary>
        /// Index of the selected pending row, kept across reloads; -1 when no row is selected.
        /// </summary>
        private int currentIndex = -1;
        /// <summary>
        /// True while the pending grid is being rebound.
        /// </summary>
        private bool isInit = true;
        /// <summary>
        /// Certificate chosen for signing. It is kept until the form closes and reset in
        /// FormClosing.
        /// </summary>
        private X509Certificate2 card = null;
        /// <summary>
        /// Number of ticked pending rows. MangToKhaiGui and TuChoiKy recount it.
        /// </summary>
        private int soTKDaChon = 0;
        /// <summary>
        /// TaoMsg fills these two fields from GetChiCucFromXML and writes them into the To part of
        /// every envelope. The name is XML-escaped there and the code is not.
        /// </summary>
        private string ChiCucThueName = "";
        private string ChiCucThueCode = "";
        /// <summary>
        /// Designer image list. Its single image key is "PDFicon.png".
        /// </summary>
        private ImageList imageList1;
        /// <summary>
        /// The value CheckAll writes next. It flips after each click on a non-empty grid.
        /// </summary>
        private bool checkAllToSend = true;
        public static string DataFolderName = "\\Data\\";
        /// <summary>
        /// Static flag that frmDeclaration_Load sets to true on every load.
        /// </summary>
        public static bool isFastView=true;
        /// <summary>
        /// When true, the signing actions skip the service time request. If the machine has no
        /// Windows certificate, they offer the frmChonChuKySo dialog instead of the certificate
        /// picker.
        /// </summary>
        public static bool isTest = false;
        /// <summary>
        /// Static, and rewritten by GetTrinhKy when the service reports another tax code, so all
        /// instances follow the new path.
        /// </summary>
        public static string xmlDatabasePath = Application.StartupPath + @"\Data\MST\ManageDatabase.xml";
        
        /// <summary>
        /// Relative to Application.StartupPath, and rewritten together with xmlDatabasePath.
        /// </summary>
        public static string filePDFpath = @"\Data\MST\FilePDF\";
        public static string TVANUrl = "";
        /// <summary>
        /// Folder of result files read by XemKetQuaTKHoanThanh, which looks in it for a file named
        /// after the record's REF with an .xml extension.
        /// </summary>
        public static string xmlKetQuaDatabasePath;

        /// <summary>
        /// Passed with the send, confirm and receipt calls to the TVAN service.
        /// </summary>
        private const string DefaultPass = "TVAN_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// The serial passed to GuiToKhai by both send actions.
        /// </summary>
        private const string GuiSerial = "0000000000";

        /// <summary>
        /// title and message are filled once in frmDeclaration_Load and passed to GetCertificate,
        /// so the certificate prompt shows text run through SetTitleFont.
        /// </summary>
        private string title;
        private string message;
        /// <summary>
        /// Static helper created in frmDeclaration_Load and used to apply fonts to this form, its
        /// dialogs and the MDI parent's caption. Every load replaces the shared instance.
        /// </summary>
        public static TSD.Util.clsMyApp myApp;
        private TabPage tabPage2;
        /// <summary>
        /// Result of getSubFolderName. It holds the chosen year subfolder under the registry path.
        /// </summary>
        private string strGetReg;
        /// <summary>
        /// Backing field of the MST property. GetTrinhKy declares its own local MST and does not
        /// touch this field.
        /// </summary>
        private string mstValue;
        private Panel panel4;
        private GroupBox grbToKhaiHoanThanh;
        private DataGridView dtgDeclarationSend;
        private Panel panel11;
        private GroupBox groupBox1;
        private Button btLoc;
        private ComboBox cmbNam;
        private Label label1;
        private Label label2;
        private ComboBox cmbKy;
        private ComboBox cmbLoaiTK;
        private Label label8;
        private Panel panel3;
        private Panel panel16;
        private Button button4;
        private Panel panel5;
        private Button btnDetail;
        private TabPage tabPage1;
        private SplitContainer splitContainer1;
        private Panel panel12;
        private GroupBox grbTKChuaNop;
        private LinkLabel linkLabel1;
        private DataGridView dtgDeclaration;
        private Panel panel1;
        private Panel panel9;
        private Button btnSign;
        private Button btnView;
        private Panel panel8;
        private Button btDong;
        private TabControl tabControl1;
        private Button btnGuiketQua;
        private Button btnLayTrinhky;
        private Button btTuChoi;
        /// <summary>
        /// The last batch handed to GuiToKhai, keyed by record id. Both send actions store their
        /// local list here just before sending.
        /// </summary>
        private SortedList mangToKhaiGui = new SortedList();
        private string thongBaoGui = "";
        
        public frmDeclaration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plain get and set over mstValue.
        /// </summary>
        public string MST
        {
            get { return mstValue; }
            set { mstValue = value; }
        }

        /// <summary>
        /// Disposes the designer container only when called with disposing true, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out two tabs. Tab 0 holds the pending grid dtgDeclaration with the "Chọn" link and
        /// the fetch, view, sign, return, refuse and close buttons. Tab 1 holds the completed grid
        /// dtgDeclarationSend with the type, year and period filters and its own view and close
        /// buttons. Neither grid lets the user add or delete rows, and both select one whole row at
        /// a time. button3 is hidden, button4 and btDong share btDong_Click, and the completed
        /// grid's RowPrePaint is wired to the pending grid's handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDeclaration));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.button3 = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel4 = new System.Windows.Forms.Panel();
            this.grbToKhaiHoanThanh = new System.Windows.Forms.GroupBox();
            this.dtgDeclarationSend = new System.Windows.Forms.DataGridView();
            this.panel11 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btLoc = new System.Windows.Forms.Button();
            this.cmbNam = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbKy = new System.Windows.Forms.ComboBox();
            this.cmbLoaiTK = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel16 = new System.Windows.Forms.Panel();
            this.button4 = new System.Windows.Forms.Button();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btnDetail = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel12 = new System.Windows.Forms.Panel();
            this.grbTKChuaNop = new System.Windows.Forms.GroupBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.dtgDeclaration = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel9 = new System.Windows.Forms.Panel();
            this.btnLayTrinhky = new System.Windows.Forms.Button();
            this.btnGuiketQua = new System.Windows.Forms.Button();
            this.btnSign = new System.Windows.Forms.Button();
            this.btnView = new System.Windows.Forms.Button();
            this.panel8 = new System.Windows.Forms.Panel();
            this.btDong = new System.Windows.Forms.Button();
            this.btTuChoi = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.grbToKhaiHoanThanh.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtgDeclarationSend)).BeginInit();
            this.panel11.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel16.SuspendLayout();
            this.panel5.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel12.SuspendLayout();
            this.grbTKChuaNop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtgDeclaration)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel8.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "PDFicon.png");
            // 
            // button3
            // 
            this.button3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button3.Location = new System.Drawing.Point(752, 8);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(101, 27);
            this.button3.TabIndex = 20;
            this.button3.Text = "&Chi tiết phản hồi";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Visible = false;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panel4);
            this.tabPage2.Controls.Add(this.panel11);
            this.tabPage2.Controls.Add(this.panel3);
            this.tabPage2.Location = new System.Drawing.Point(4, 28);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(1);
            this.tabPage2.Size = new System.Drawing.Size(886, 534);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Danh sách tờ khai đã hoàn thành";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.grbToKhaiHoanThanh);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(1, 54);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.panel4.Size = new System.Drawing.Size(884, 450);
            this.panel4.TabIndex = 22;
            // 
            // grbToKhaiHoanThanh
            // 
            this.grbToKhaiHoanThanh.Controls.Add(this.dtgDeclarationSend);
            this.grbToKhaiHoanThanh.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grbToKhaiHoanThanh.Location = new System.Drawing.Point(0, 3);
            this.grbToKhaiHoanThanh.Name = "grbToKhaiHoanThanh";
            this.grbToKhaiHoanThanh.Size = new System.Drawing.Size(884, 447);
            this.grbToKhaiHoanThanh.TabIndex = 15;
            this.grbToKhaiHoanThanh.TabStop = false;
            // 
            // dtgDeclarationSend
            // 
            this.dtgDeclarationSend.AllowUserToAddRows = false;
            this.dtgDeclarationSend.AllowUserToDeleteRows = false;
            this.dtgDeclarationSend.AllowUserToOrderColumns = true;
            this.dtgDeclarationSend.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dtgDeclarationSend.BackgroundColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dtgDeclarationSend.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dtgDeclarationSend.DefaultCellStyle = dataGridViewCellStyle2;
            this.dtgDeclarationSend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dtgDeclarationSend.Location = new System.Drawing.Point(3, 16);
            this.dtgDeclarationSend.MultiSelect = false;
            this.dtgDeclarationSend.Name = "dtgDeclarationSend";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dtgDeclarationSend.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dtgDeclarationSend.RowHeadersVisible = false;
            this.dtgDeclarationSend.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dtgDeclarationSend.Size = new System.Drawing.Size(878, 428);
            this.dtgDeclarationSend.TabIndex = 4;
            this.dtgDeclarationSend.Sorted += new System.EventHandler(this.dtgDeclarationSend_Sorted);
            this.dtgDeclarationSend.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtgDeclarationSend_RowEnter);
            this.dtgDeclarationSend.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtgDeclarationSend_CellDoubleClick);
            this.dtgDeclarationSend.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.dtgDeclaration_RowPrePaint);
            // 
            // panel11
            // 
            this.panel11.Controls.Add(this.groupBox1);
            this.panel11.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel11.Location = new System.Drawing.Point(1, 1);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(884, 53);
            this.panel11.TabIndex = 23;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btLoc);
            this.groupBox1.Controls.Add(this.cmbNam);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cmbKy);
            this.groupBox1.Controls.Add(this.cmbLoaiTK);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(884, 53);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Lọc tờ khai";
            // 
            // btLoc
            // 
            this.btLoc.Location = new System.Drawing.Point(772, 16);
            this.btLoc.Name = "btLoc";
            this.btLoc.Size = new System.Drawing.Size(86, 25);
            this.btLoc.TabIndex = 3;
            this.btLoc.Text = "&Lọc tờ khai";
            this.btLoc.UseVisualStyleBackColor = true;
            this.btLoc.Click += new System.EventHandler(this.btLoc_Click);
            // 
            // cmbNam
            // 
            this.cmbNam.FormattingEnabled = true;
            this.cmbNam.Location = new System.Drawing.Point(534, 19);
            this.cmbNam.Name = "cmbNam";
            this.cmbNam.Size = new System.Drawing.Size(80, 21);
            this.cmbNam.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(454, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Năm tính thuế:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(635, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(22, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Kỳ:";
            // 
            // cmbKy
            // 
            this.cmbKy.FormattingEnabled = true;
            this.cmbKy.Location = new System.Drawing.Point(660, 19);
            this.cmbKy.Name = "cmbKy";
            this.cmbKy.Size = new System.Drawing.Size(80, 21);
            this.cmbKy.TabIndex = 2;
            // 
            // cmbLoaiTK
            // 
            this.cmbLoaiTK.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cmbLoaiTK.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cmbLoaiTK.FormattingEnabled = true;
            this.cmbLoaiTK.Location = new System.Drawing.Point(89, 19);
            this.cmbLoaiTK.Name = "cmbLoaiTK";
            this.cmbLoaiTK.Size = new System.Drawing.Size(351, 21);
            this.cmbLoaiTK.TabIndex = 0;
            this.cmbLoaiTK.SelectedIndexChanged += new System.EventHandler(this.cmbLoaiTK_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 22);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(65, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Loại tờ khai:";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel16);
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(1, 504);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(884, 29);
            this.panel3.TabIndex = 19;
            // 
            // panel16
            // 
            this.panel16.Controls.Add(this.button4);
            this.panel16.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel16.Location = new System.Drawing.Point(684, 0);
            this.panel16.Name = "panel16";
            this.panel16.Size = new System.Drawing.Size(200, 29);
            this.panel16.TabIndex = 23;
            // 
            // button4
            // 
            this.button4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button4.Location = new System.Drawing.Point(104, 3);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(95, 25);
            this.button4.TabIndex = 7;
            this.button4.Text = "Đón&g";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.btDong_Click);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btnDetail);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(336, 29);
            this.panel5.TabIndex = 19;
            // 
            // btnDetail
            // 
            this.btnDetail.Location = new System.Drawing.Point(0, 3);
            this.btnDetail.Name = "btnDetail";
            this.btnDetail.Size = new System.Drawing.Size(95, 25);
            this.btnDetail.TabIndex = 5;
            this.btnDetail.Text = "&Xem tờ khai";
            this.btnDetail.UseVisualStyleBackColor = true;
            this.btnDetail.Click += new System.EventHandler(this.btnDetail_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.splitContainer1);
            this.tabPage1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.tabPage1.Location = new System.Drawing.Point(4, 28);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(1);
            this.tabPage1.Size = new System.Drawing.Size(886, 534);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Danh sách tờ khai trình ký";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(1, 1);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.panel12);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel2Collapsed = true;
            this.splitContainer1.Size = new System.Drawing.Size(884, 532);
            this.splitContainer1.SplitterDistance = 504;
            this.splitContainer1.TabIndex = 23;
            // 
            // panel12
            // 
            this.panel12.Controls.Add(this.grbTKChuaNop);
            this.panel12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel12.Location = new System.Drawing.Point(0, 0);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(884, 503);
            this.panel12.TabIndex = 22;
            // 
            // grbTKChuaNop
            // 
            this.grbTKChuaNop.Controls.Add(this.linkLabel1);
            this.grbTKChuaNop.Controls.Add(this.dtgDeclaration);
            this.grbTKChuaNop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grbTKChuaNop.Location = new System.Drawing.Point(0, 0);
            this.grbTKChuaNop.Name = "grbTKChuaNop";
            this.grbTKChuaNop.Size = new System.Drawing.Size(884, 503);
            this.grbTKChuaNop.TabIndex = 14;
            this.grbTKChuaNop.TabStop = false;
            this.grbTKChuaNop.Text = "Danh sách tờ khai trình ký";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.linkLabel1.Location = new System.Drawing.Point(6, 22);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(32, 13);
            this.linkLabel1.TabIndex = 14;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Chọn";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // dtgDeclaration
            // 
            this.dtgDeclaration.AllowUserToAddRows = false;
            this.dtgDeclaration.AllowUserToDeleteRows = false;
            this.dtgDeclaration.AllowUserToOrderColumns = true;
            this.dtgDeclaration.AllowUserToResizeRows = false;
            this.dtgDeclaration.BackgroundColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dtgDeclaration.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dtgDeclaration.DefaultCellStyle = dataGridViewCellStyle5;
            this.dtgDeclaration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dtgDeclaration.Location = new System.Drawing.Point(3, 16);
            this.dtgDeclaration.MultiSelect = false;
            this.dtgDeclaration.Name = "dtgDeclaration";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dtgDeclaration.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.dtgDeclaration.RowHeadersVisible = false;
            this.dtgDeclaration.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dtgDeclaration.Size = new System.Drawing.Size(878, 484);
            this.dtgDeclaration.TabIndex = 0;
            this.dtgDeclaration.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtgDeclaration_CellValueChanged);
            this.dtgDeclaration.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dtgDeclaration_CellMouseClick);
            this.dtgDeclaration.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dtgDeclaration_CellBeginEdit);
            this.dtgDeclaration.Sorted += new System.EventHandler(this.dtgDeclaration_Sorted);
            this.dtgDeclaration.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtgDeclaration_RowEnter);
            this.dtgDeclaration.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtgDeclaration_CellDoubleClick);
            this.dtgDeclaration.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dtgDeclaration_MouseClick);
            this.dtgDeclaration.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.dtgDeclaration_RowPrePaint);
            this.dtgDeclaration.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dtgDeclaration_CellFormatting);
            this.dtgDeclaration.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtgDeclaration_CellEndEdit);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel9);
            this.panel1.Controls.Add(this.panel8);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 503);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(884, 29);
            this.panel1.TabIndex = 19;
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.btnLayTrinhky);
            this.panel9.Controls.Add(this.btnGuiketQua);
            this.panel9.Controls.Add(this.btnSign);
            this.panel9.Controls.Add(this.btnView);
            this.panel9.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel9.Location = new System.Drawing.Point(0, 0);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(538, 29);
            this.panel9.TabIndex = 20;
            // 
            // btnLayTrinhky
            // 
            this.btnLayTrinhky.ForeColor = System.Drawing.Color.Blue;
            this.btnLayTrinhky.Location = new System.Drawing.Point(0, 3);
            this.btnLayTrinhky.Name = "btnLayTrinhky";
            this.btnLayTrinhky.Size = new System.Drawing.Size(95, 25);
            this.btnLayTrinhky.TabIndex = 4;
            this.btnLayTrinhky.Text = "&Lấy tờ khai";
            this.btnLayTrinhky.UseVisualStyleBackColor = true;
            this.btnLayTrinhky.Click += new System.EventHandler(this.btnLayTrinhky_Click);
            // 
            // btnGuiketQua
            // 
            this.btnGuiketQua.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnGuiketQua.Location = new System.Drawing.Point(294, 3);
            this.btnGuiketQua.Name = "btnGuiketQua";
            this.btnGuiketQua.Size = new System.Drawing.Size(95, 25);
            this.btnGuiketQua.TabIndex = 3;
            this.btnGuiketQua.Text = "&Gửi kết qủa";
            this.btnGuiketQua.UseVisualStyleBackColor = true;
            this.btnGuiketQua.Click += new System.EventHandler(this.btnGuiketQua_Click);
            // 
            // btnSign
            // 
            this.btnSign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnSign.Location = new System.Drawing.Point(196, 3);
            this.btnSign.Name = "btnSign";
            this.btnSign.Size = new System.Drawing.Size(95, 25);
            this.btnSign.TabIndex = 2;
            this.btnSign.Text = "&Ký điện tử";
            this.btnSign.UseVisualStyleBackColor = true;
            this.btnSign.Click += new System.EventHandler(this.btnSign_Click);
            // 
            // btnView
            // 
            this.btnView.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnView.Location = new System.Drawing.Point(98, 3);
            this.btnView.Name = "btnView";
            this.btnView.Size = new System.Drawing.Size(95, 25);
            this.btnView.TabIndex = 1;
            this.btnView.Text = "&Xem, In tờ khai";
            this.btnView.UseVisualStyleBackColor = true;
            this.btnView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.btDong);
            this.panel8.Controls.Add(this.btTuChoi);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel8.Location = new System.Drawing.Point(684, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(200, 29);
            this.panel8.TabIndex = 19;
            // 
            // btDong
            // 
            this.btDong.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btDong.Location = new System.Drawing.Point(104, 3);
            this.btDong.Name = "btDong";
            this.btDong.Padding = new System.Windows.Forms.Padding(1);
            this.btDong.Size = new System.Drawing.Size(95, 25);
            this.btDong.TabIndex = 8;
            this.btDong.Text = "Đón&g";
            this.btDong.UseVisualStyleBackColor = true;
            this.btDong.Click += new System.EventHandler(this.btDong_Click);
            // 
            // btTuChoi
            // 
            this.btTuChoi.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btTuChoi.Location = new System.Drawing.Point(6, 3);
            this.btTuChoi.Name = "btTuChoi";
            this.btTuChoi.Size = new System.Drawing.Size(95, 25);
            this.btTuChoi.TabIndex = 3;
            this.btTuChoi.Text = "&Từ chối ký";
            this.btTuChoi.UseVisualStyleBackColor = true;
            this.btTuChoi.Click += new System.EventHandler(this.btTuChoi_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Padding = new System.Drawing.Point(6, 6);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(894, 566);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.ClientSizeChanged += new System.EventHandler(this.tabControl1_ClientSizeChanged);
            // 
            // frmDeclaration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(894, 566);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDeclaration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tờ khai trình ký";
            this.Load += new System.EventHandler(this.frmDeclaration_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDeclaration_FormClosing);
            this.Resize += new System.EventHandler(this.frmDeclaration_Resize);
            this.ResizeEnd += new System.EventHandler(this.frmDeclaration_ResizeEnd);
            this.tabPage2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.grbToKhaiHoanThanh.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dtgDeclarationSend)).EndInit();
            this.panel11.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel16.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            this.grbTKChuaNop.ResumeLayout(false);
            this.grbTKChuaNop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtgDeclaration)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel9.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Every named column must exist and hold a value. A null cell throws in ToString.
        /// </summary>
        private TVANClientXmlDB_File GetFileFromGridRow(DataGridViewRow r)
        {
            // Rebuilds a record from the columns bound from TVANClientXmlDB_File. On the completed
            // grid the status cell holds the display text that DeclarationSendData wrote, not the
            // stored status code.
            return new TVANClientXmlDB_File()
            {
                id = r.Cells["id"].Value.ToString(),
                sendType = r.Cells["sendType"].Value.ToString(),
                name = r.Cells["name"].Value.ToString(),
                REF = r.Cells["ref"].Value.ToString(),
                period = r.Cells["period"].Value.ToString(),
                year = r.Cells["year"].Value.ToString(),
                xmlName = r.Cells["xmlName"].Value.ToString(),
                xmlPath = r.Cells["xmlPath"].Value.ToString(),
                pdfName = r.Cells["pdfName"].Value.ToString(),
                filePath = r.Cells["filePath"].Value.ToString(),
                isSign = r.Cells["isSign"].Value.ToString(),
                dateSign = r.Cells["dateSign"].Value.ToString(),
                dateCreate = r.Cells["dateCreate"].Value.ToString(),
                userCreate = r.Cells["userCreate"].Value.ToString(),
                dateEdit = r.Cells["dateEdit"].Value.ToString(),
                userEdit = r.Cells["userEdit"].Value.ToString(),
                status = r.Cells["status"].Value.ToString(),
                sendFunction = r.Cells["sendFunction"].Value.ToString(),
                toCode = r.Cells["toCode"].Value.ToString(),
                toName = r.Cells["toName"].Value.ToString(),
                fileType = r.Cells["fileType"].Value.ToString()
            };
        }
        /// <summary>
        /// Only REF may be null, and it becomes an empty string.
        /// </summary>
        private TVANClientXmlDB_KetQua GetTraVeFromGridRow(DataGridViewRow r)
        {
            // Used by dtgDeclarationGetData_RowEnter. The column names match the properties of
            // TVANClientXmlDB_KetQua, including the mixed-case "REF" and "Root".
            return new TVANClientXmlDB_KetQua()
            {
                name = r.Cells["name"].Value.ToString(),
                ngaynhan = r.Cells["ngaynhan"].Value.ToString(),
                path = r.Cells["path"].Value.ToString(),
                period = r.Cells["period"].Value.ToString(),
                REF = r.Cells["REF"].Value == null ? "" : r.Cells["REF"].Value.ToString(),
                Root = r.Cells["Root"].Value.ToString(),
                status = r.Cells["status"].Value.ToString(),
                type = r.Cells["type"].Value.ToString(),
                year = r.Cells["year"].Value.ToString()
            };
        }
        /// <summary>
        /// Rebinds the pending grid and restores the remembered selection. Always returns false.
        /// </summary>
        private bool Declarationdata()
        {
            // isInit stops RowEnter from overwriting currentIndex while the grid is rebound.
            isInit = true;
            // After a reload, the next "Chọn" click ticks every row.
            checkAllToSend = true;
            // Num is taken before the loop. Removing always at index 0 with a fixed count empties
            // the grid even though Rows.Count shrinks on each pass.
            int Num;
            //Tao du lieu ban dau
            Num = dtgDeclaration.Rows.Count;
            for (int i = 0; i < Num; i++)
            {
                //Xoa tu dong dau
                dtgDeclaration.Rows.RemoveAt(0);
            }

            // The status filter starts with an operator and is completed after the status field.
            // It selects records below '2' and drops '-3', the value written for refused
            // declarations. The empty arguments leave year, period, type and function unfiltered.
            SortedList LS = TVANClientXmlDBUtility.GetDataFromXML(xmlDatabasePath, "", "", "", "<'2' and status != '-3'", "");
            // A sortable binding list lets header clicks sort the grid. The grid's Sorted event
            // then runs DienSTT to renumber the rows.
            MySortableBindingList<TVANClientXmlDB_File> list = new MySortableBindingList<TVANClientXmlDB_File>();
            for (int i = 0; i < LS.Count; i++)
            {
                // LS is a SortedList, so load order is the key order GetDataFromXML chose, not the
                // order of the records in the XML file.
                TVANClientXmlDB_File file = (TVANClientXmlDB_File)LS.GetByIndex(i);
                // STT is the 1-based position in load order. DienSTT renumbers it after a sort.
                file.STT = i + 1;
                list.Add(file);
            }
            // Binding creates one column per public property, so the layout call that follows can
            // find every column by name. It must run after binding.
            dtgDeclaration.DataSource = list;
            HieuChinhGiaoDienGridToKhai(dtgDeclaration);
            // If the last row disappeared, currentIndex equals the new row count and the selection
            // moves to the new last row. Example: index 4 of 5 rows was selected, one row is
            // refused and 4 remain, so index 3 is selected.
            if (currentIndex >= 0 && currentIndex < dtgDeclaration.RowCount)
            {
                // The remembered index is still valid, so that same row is reselected even if the
                // record at that position changed.
                dtgDeclaration.Rows[currentIndex].Selected = true;
            }
            else if (dtgDeclaration.RowCount > 0 && currentIndex == dtgDeclaration.RowCount)
            {
                dtgDeclaration.Rows[currentIndex - 1].Selected = true;
            }
            // The caption count is LS.Count, the number of records the query returned, which
            // equals the number of bound rows.
            grbTKChuaNop.Text = String.Format("Danh sách tờ khai trình ký ({0})", LS.Count);
            // From here on, RowEnter events record the user's row again.
            isInit = false;
            return false;


        }
        /// <summary>
        /// Delegates to the filtered load so that the completed list always follows the three combo
        /// boxes.
        /// </summary>
        private bool DeclarationSendData()
        {   
            return DeclarationSendDataWithFilter();
        }
        /// <summary>
        /// Fills the completed grid. Each argument is a query fragment passed to GetDataFromXML,
        /// such as "='Q1'" for the period.
        /// </summary>
        private bool DeclarationSendData(string year, string period, string type, string status, string function)
        {
            
            // Same front-removal pattern as in Declarationdata, with the count taken before the
            // loop.
            int Num;
            //Tao du lieu ban dau
            Num = dtgDeclarationSend.Rows.Count;
            for (int i = 0; i < Num; i++)
            {
                //Xoa tu dong dau
                dtgDeclarationSend.Rows.RemoveAt(0);
            }
            // Each argument already carries its comparison operator, for example "='Q1'" for
            // period. The empty function argument leaves sendFunction unfiltered.
            SortedList LS = TVANClientXmlDBUtility.GetDataFromXML(xmlDatabasePath, year, period, type, status, function);
            MySortableBindingList<TVANClientXmlDB_File> list = new MySortableBindingList<TVANClientXmlDB_File>();
            for (int i = 0; i < LS.Count; i++)
            {
                TVANClientXmlDB_File file = (TVANClientXmlDB_File)LS.GetByIndex(i);
                file.STT = i + 1;
                // GetSoPhanHoi is called once per row.
                file.soPhanHoi = TVANClientXmlDBUtility.GetSoPhanHoi(xmlDatabasePath, file);
                // The stored status is replaced by display text. "10" reads as completed, and any
                // other value as waiting for a result.
                if (file._status != "10")
                    file.status = "Tờ khai chờ kết quả";
                else file.status = "Tờ khai đã hoàn thành";
                list.Add(file);
            }
            // Binding the new list replaces the previous rows and columns, and the layout call
            // below then hides and sizes them.
            dtgDeclarationSend.DataSource = list;
            // The layout ends with a descending sort on ngayKeKhai. That sort raises Sorted, so
            // DienSTT renumbers STT in display order and replaces the load-order numbers set
            // above.
            HieuChinhGiaoDienGridToKhaiHoanThanh(dtgDeclarationSend);
            // list.Count equals LS.Count, because every record is added without filtering.
            grbToKhaiHoanThanh.Text = String.Format("Danh sách tờ khai hoàn thành ({0})", list.Count);
            return false;
        }
        /// <summary>
        /// Reads result records through GetDataTraVeFromXML and prefixes each sendFunction with
        /// "v/v ". The list stays local to this method, and the method returns false in every case.
        /// </summary>
        private bool DeclarationGetData(string filePath, string year, string period, string type, string status, string function, string resultCode)
        {
            SortedList LS = TVANClientXmlDBUtility.GetDataTraVeFromXML(filePath, year, period, type, status, function, resultCode);
            MySortableBindingList<TVANClientXmlDB_KetQua> list = new MySortableBindingList<TVANClientXmlDB_KetQua>();
            for (int i = 0; i < LS.Count; i++)
            {
                TVANClientXmlDB_KetQua file = (TVANClientXmlDB_KetQua)LS.GetByIndex(i);
                file.STT = i + 1;
                // Example: a sendFunction of "01" becomes "v/v 01".
                file.sendFunction = "v/v " + file.sendFunction;
                list.Add(file);
            }
           
            return false;
        }
        /// <summary>
        /// Loads every result record with status above '2' from the main database. The other
        /// filters are left empty.
        /// </summary>
        private bool DeclarationGetData()
        {
            return DeclarationGetData(xmlDatabasePath, "", "", "", ">'2'", "", "");
        }

        /// <summary>
        /// Fills the filter boxes. It must run before the lists are loaded, because
        /// DeclarationSendDataWithFilter reads these boxes.
        /// </summary>
        private bool KhoiTaoDanhMuc()
        {
            // Assumes the HashTable keys run from "G0" to "G(n-1)" with no gaps. A missing key
            // adds a null item and shifts the G-index mapping.
            for (int i = 0; i < LoaiToKhai.HashTable.Count; i++)
            {
                cmbLoaiTK.Items.Add(LoaiToKhai.HashTable["G" + i.ToString()]);
            }
            // Raises SelectedIndexChanged, which runs the completed-list query while the year and
            // period boxes are still empty.
            cmbLoaiTK.SelectedIndex = 0;
            // Current year, the upper end of the year list built below.
            int nam = DateTime.Now.Year;

            // "Tất cả" takes index 0. DeclarationSendDataWithFilter treats index 0 as no year
            // filter.
            cmbNam.Items.Add("Tất cả");
            // Lists years from the current one down to 2010, and the -500 bound only caps the
            // loop. In year N the box holds "Tất cả", N, N-1, ..., 2010.
            for (int i = 0; i > -500; i--)
            {
                if (nam + i >= 2010) cmbNam.Items.Add(nam + i);
                else break;
            }
            // "Tất cả" is index 0 here too and likewise means no period filter.
            cmbKy.Items.Add("Tất cả");
            cmbKy.Items.Add("Q1");
            cmbKy.Items.Add("Q2");
            cmbKy.Items.Add("Q3");
            cmbKy.Items.Add("Q4");
            // Order of the items: index 0 is "Tất cả", 1 to 4 are the quarters, and 5 to 16 are
            // the months "01" to "12". Months below 10 get a leading zero.
            for (int i = 1; i <= 12; i++)
            {
                if (i < 10) cmbKy.Items.Add("0" + i);
                else
                    cmbKy.Items.Add(i);
            }


            // Both boxes start on "Tất cả", so the first completed-list load is filtered only by
            // declaration type.
            cmbNam.SelectedIndex = 0;

            cmbKy.SelectedIndex = 0;
            return false;
        }
        /// <summary>
        /// True only while frmDeclaration_Load runs, including its call into btnLayTrinhky_Click.
        /// </summary>
        private bool isLoad = false;
        /// <summary>
        /// isLoad tells btnLayTrinhky_Click that it runs as part of loading.
        /// </summary>
        private void frmDeclaration_Load(object sender, EventArgs e)
        {
            isLoad = true;
            // The finally block below restores the cursor on every exit path, including the early
            // return.
            Cursor = Cursors.WaitCursor;
            // A new static instance is created on each load and replaces the one any earlier form
            // used.
            myApp = new TSD.Util.clsMyApp();
            myApp.checkFont();
            try
            {
                // The database at the current path is created if missing. If that fails, loading
                // stops here.
                if (!File.Exists(xmlDatabasePath))
                {
                    // CreateDataXml returns false when it cannot create the file. The form then
                    // shows a message and stops loading.
                    if (!TVANClientXmlDBUtility.CreateDataXml(xmlDatabasePath))
                    {
                        TVANClientXmlDBUtility.MsgBox("Không tìm thấy tệp dữ liệu " + xmlDatabasePath + "!");
                        // Returning inside the try still runs the finally block. The title setup
                        // and the initial fetch further down are skipped.
                        return;
                    }
                }
                // The PDF folder is relative to the startup folder, so it is combined with
                // Application.StartupPath before the existence check.
                if (!Directory.Exists(Application.StartupPath + filePDFpath)) Directory.CreateDirectory(Application.StartupPath + filePDFpath);
                isFastView = true;
                // KhoiTaoDanhMuc runs first because the completed-list filter reads its combo
                // boxes.
                KhoiTaoDanhMuc();
                // Binds the pending grid first and then the completed grid.
                KhoiTaoDanhSachToKhai();

            }
            catch (Exception ex)
            {

                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi khởi tạo form trình ký.");
                // Application.Exit asks the application to close after a failed setup. The lines
                // after the try block still run in this call.
                Application.Exit();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // The false flag and the true flag used for frm below select two different variants of
            // SetTitleFont.
            myApp.SetTitleFont(this, false);
            // This form is never shown and only carries text through SetTitleFont. title is read
            // after that call and message without it, and both go to the certificate prompt.
            Form frm = new Form();
            frm.Text = "Danh sách chữ ký số";
            myApp.SetTitleFont(frm, true);
            title = frm.Text;
            frm.Text = "Hãy chọn một chữ ký số";
            message = frm.Text;
            // Fetches pending declarations right after loading.
            btnLayTrinhky_Click(null, null);
            isLoad = false;
        }
        private void KhoiTaoDanhSachToKhai()
        {
            // Pending list with status below '2' and not refused.
            Declarationdata();
            // Completed list filtered by the combo boxes filled in KhoiTaoDanhMuc.
            DeclarationSendData();

        }
        /// <summary>
        /// Signs every ticked declaration in the pending list without sending it. The chosen
        /// certificate is kept in card for later actions in this form.
        /// </summary>
        private void btnSign_Click(object sender, EventArgs e)
        {
            try
            {

                Cursor = Cursors.WaitCursor;
                // soTKSo counts ticked rows that reach signing, and soTKCoTheKy counts rows whose
                // Ky call returned true. Their difference is the failure count in the summary.
                int soTKSo = 0;
                int soTKCoTheKy = 0; // tai 1 thoi diem thi dc phep ky nhieu to khai
                #region them vao
                // card is cleared so the certificate prompt appears again at the start of each
                // signing run.
                card = null;
                // Stores the grid indexes of ticked rows so they can be ticked again after the
                // reload at the end.
                SortedList mangTamThoi = new SortedList();
                // Checked once per click. It matters only in test mode, where a machine without
                // Windows certificates gets the frmChonChuKySo dialog.
                bool isChuaCoChuKy = ESignLibrary.ESign.NumberOfWindowCertificate() == 0;
                // Starts true and becomes false only when the test-mode dialog is accepted. After
                // that no certificate prompt appears and card stays null for the rest of the run.
                bool inDinhDanh = true;
                for (int i = 0; i < dtgDeclaration.Rows.Count; i++)
                {
                    // A tick cell that was never set holds null, and Convert.ToBoolean reads null
                    // as false, so such rows are skipped.
                    if (Convert.ToBoolean(dtgDeclaration.Rows[i].Cells[0].Value))
                    {

                        // Service time is fetched once, before the first signature, and used for
                        // every file in this run. If the service cannot be reached, the user can
                        // choose the local clock or stop.
                        if (soTKSo == 0 & !isTest)
                        {
                            try
                            {
                                // Creates a service proxy just to read the service clock. That
                                // time becomes the signing time used by ESign for this run.
                                TVANService TVAN_Service = TVANClientXmlDBUtility.CreateTVANService();
                                ESignLibrary.ESign.currentDateTime = TVAN_Service.GetCurrentDateTime();
                            }
                            catch (Exception ex)
                            {
                                frmMsgBox fmsgbox = new frmMsgBox();
                                fmsgbox.TopMost = true;
                                fmsgbox.StyleMessage = (int)TSD.Util.MsgBoxStyle.MsgBoxQuestion;
                                fmsgbox.Message = "Không kết nối được với TVAN để lấy giờ ký." + Environment.NewLine + "Bạn có tiếp tục ký các tờ khai đã chọn với giờ hiện tại của máy không?";
                                myApp.SetTitleFont(fmsgbox, false);
                                fmsgbox.ShowDialog();
                                // Yes falls back to the local clock. Any other answer ends the
                                // whole action before any row is signed.
                                if (fmsgbox.ResultMessage == (int)System.Windows.Forms.DialogResult.Yes)
                                {
                                    ESignLibrary.ESign.currentDateTime = DateTime.Now;
                                }
                                else
                                {
                                    Cursor = Cursors.Default;
                                    return;
                                }
                            }

                        }
                        // The test-only path runs once, on the first ticked row, and only when the
                        // machine holds no Windows certificate.
                        if (soTKSo == 0 & isTest & isChuaCoChuKy)
                        {
                            frmChonChuKySo f = new frmChonChuKySo();
                            f.ShowDialog();
                            if (f.OK)
                            {
                                // Accepting the test dialog leaves card null. Ky then runs no
                                // signer branch and still marks the record as signed.
                                card = null;
                                inDinhDanh = false;
                            }
                            else
                            {
                                Cursor = Cursors.Default;
                                return;
                            }

                        }
                        else
                        {
                            // From the second ticked row on, card is already set. It is looked up
                            // again by serial number and kept as is when the lookup finds nothing.
                            if (card != null)
                            {
                                X509Certificate2 cert1 = ESign.FindCertificate(StoreLocation.CurrentUser, StoreName.My, X509FindType.FindBySerialNumber, card.SerialNumber);
                                if (cert1 != null)
                                {
                                    card = cert1;
                                }
                            }
                            // This prompt appears only when no certificate is cached, because card
                            // was cleared at the start of the click.
                            if (card == null & inDinhDanh)
                            {
                                card = ESignLibrary.ESign.GetCertificate(this.Handle, title, message);
                            }
                            // A cancelled prompt ends the action. Rows already signed in this run
                            // stay signed, but there is no summary and no reload.
                            if (card == null & inDinhDanh)
                            {
                                Cursor = Cursors.Default;
                                return;
                            }
                            // This is a substring test of the certificate subject against the
                            // company tax code. A mismatch only warns, and because the test sits
                            // inside the loop, the question is asked for each ticked row.
                            if (!card.Subject.Contains(frmMain.MSTDoanhNghiep))
                            {
                                frmMsgBox fmsgbox = new frmMsgBox();
                                fmsgbox.TopMost = true;
                                fmsgbox.StyleMessage = (int)TSD.Util.MsgBoxStyle.MsgBoxQuestion;
                                fmsgbox.Message = "Chữ ký số không phải của doanh nghiệp có mã số thuế " + frmMain.MSTDoanhNghiep + Environment.NewLine + "Bạn có tiếp tục ký các tờ khai đã chọn với chữ ký số này không?";
                                myApp.SetTitleFont(fmsgbox, false);
                                fmsgbox.ShowDialog();
                                if (fmsgbox.ResultMessage != (int)System.Windows.Forms.DialogResult.Yes)
                                {
                                    Cursor = Cursors.Default;
                                    return;
                                }

                            }

                        }
                           
                            // Keys are row indexes, used to re-tick the same rows after the
                            // reload.
                            mangTamThoi.Add(i, true);// lưu lại nhũng tờ khai được chọn
                            // Counts the row as attempted even when Ky is not called, so a skipped
                            // row shows up as a failure in the summary.
                            soTKSo++;
                            if (card != null || isTest)
                            {


                                // Failures are only counted here for the summary below.
                                if (Ky(dtgDeclaration.Rows[i].Cells["status"].Value.ToString(), Application.StartupPath + dtgDeclaration.Rows[i].Cells["filePath"].Value.ToString()
                                    , dtgDeclaration.Rows[i].Cells["id"].Value.ToString(), dtgDeclaration.Rows[i].Cells["REF"].Value.ToString(), dtgDeclaration.Rows[i].Cells["fileType"].Value.ToString()))
                                {
                                    soTKCoTheKy++;
                                }
                        }
                        
                    }
                }
                #endregion
                // Built after the loop, so the counts cover every ticked row.
                string thongBaoSoTKDaKy = "";
                if (soTKSo == 0)
                    thongBaoSoTKDaKy = "Bạn phải chọn tờ khai để thực hiện ký";
                else
                {
                    // Example: with 5 ticked and 3 signed, the message is "Đã ký thành công 3 tờ
                    // khai." followed by "2 tờ khai gặp lỗi khi ký.".
                    thongBaoSoTKDaKy = "Đã ký thành công " + soTKCoTheKy.ToString() + " tờ khai." + Environment.NewLine;
                    if ((soTKSo - soTKCoTheKy) > 0)
                        thongBaoSoTKDaKy += (soTKSo - soTKCoTheKy).ToString() + " tờ khai gặp lỗi khi ký.";
                }
                if (thongBaoSoTKDaKy.Length > 0)
                {
                    // A signing run always ends with this dialog.
                    TVANClientXmlDBUtility.MsgBox(thongBaoSoTKDaKy);
                }
                // Reloading clears the ticks. They are restored by index, which assumes the
                // reloaded list keeps its order and length.
                Declarationdata();
                // mangTamThoi holds integer keys, so GetKey gives indexes in ascending order. Each
                // key is turned back into an int through its string form.
                for (int i = 0; i < mangTamThoi.Count; i++)
                {
                    dtgDeclaration.Rows[Int32.Parse(mangTamThoi.GetKey(i).ToString())].Cells[0].Value = true;
                }
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {

                // Any exception skips the summary and the reload, so the grid keeps its current
                // ticks.
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi ký tờ khai");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            

        }
        /// <summary>
        /// Signs one declaration file in place and marks its database record as signed. The file
        /// path comes from the record found by id, and the record to update is found by Ref.
        /// Returns false when the record is missing, when signing fails, or when anything throws.
        /// </summary>
        private bool Ky(string status, string filePath, string id, string Ref, string fileType)
        {
            try
            {

                // The record is read by id to get its stored file path, its sendFunction, its type
                // and its sendType.
                TVANClientXmlDB_File file = TVANClientXmlDBUtility.GetFileFromID(xmlDatabasePath, id);
                // A missing record returns false before any file is touched.
                if (file == null) return false;
                // The filePath argument is overwritten here, so callers' paths matter only through
                // the stored record.
                filePath = Application.StartupPath + file.filePath;
                // sign starts true. A fileType outside "0" to "3", or a null card, reaches the
                // database update without any signer running.
                bool sign = true;
                // fileType picks the signer: "0" PDF, "1" and "2" Office documents, "3" XML. These
                // match the extensions chosen in GetTrinhKy. Every branch requires a certificate.
                if (fileType == "0" & card != null)
                {

                        // Input and output paths are the same, so the PDF is replaced by its
                        // signed version.
                        sign = ESignLibrary.ESign.ETAXSign(card, filePath, filePath);
                }
                else
                    if (fileType == "1" & card != null)
                    {
                            // Types "1" and "2" call the same Office signer. The file extension
                            // chosen in GetTrinhKy is the only difference between them.
                            sign = ESignLibrary.ESign.SignOfficeDocument(filePath, card);

                    }
                    else if (fileType == "2" & card != null)
                    {

                            sign = ESignLibrary.ESign.SignOfficeDocument(filePath, card);
                    }
                    else
                       if (fileType == "3" & card != null)
                       {

                            // sendFunction "30" uses the signer that places the signature under a
                            // named parent node and tag, both chosen by file.type.
                            if (file.sendFunction == "30")
                            {
                               #region nghiệp vụ thuế điện tử
                               // Both names stay empty for any file.type that the switch below
                               // does not list.
                               String specifyParentTagNode = "";
                                String specifyTag = "";
                                // A type not listed here leaves both names empty, and they are
                                // passed on empty.
                                switch (file.type)
                                {
                                    case "06005"://đăng ký thuế
                                        specifyParentTagNode = "DKY_NTHUE_NH";
                                        specifyTag = "DKY_NTHUE";
                                        break;

                                    case "03001"://CHỨNG TỪ KHẤU TRỪ THU NHẬP CÁ NHÂN
                                        specifyParentTagNode = "CHUNGTU";
                                        specifyTag = "NDUNG_CTU";
                                        break;

                                    case "06009"://TỜ KHAI THAY ĐỔI THÔNG TIN ĐĂNG KÝ THUẾ
                                        specifyParentTagNode = "TDOI_TKHOAN";
                                        specifyTag = "TDOI_TKHOAN_NT";
                                        break;

                                    case "06015"://GIẤY BÁO TẠM NGỪNG KINH DOANH, KHÔI PHỤC HOẠT ĐỘNG KINH DOANH
                                        specifyParentTagNode = "TBAO_NGUNG";
                                        specifyTag = "TBAO_NGUNG_NT";
                                        break;
                                    case "03009":
                                        specifyParentTagNode = "TRASOAT_THUE";
                                        specifyTag = "NOIDUNG_TRASOAT";
                                        break;

                                }

                                // The signed XML comes back as bytes and is written only when
                                // signing succeeds. A failed attempt leaves the file unchanged.
                                byte[] newDocInByte = new byte[] { };
                                // The whole file is read into memory and signed as bytes. The
                                // signer reports success through its return value and hands back
                                // the new document through the out parameter.
                                sign = ESign.SignXmlDocument_NTDT(File.ReadAllBytes(filePath), card, out newDocInByte, specifyParentTagNode, specifyTag, true);
                                if (sign)
                                    File.WriteAllBytes(filePath, newDocInByte);
                            
                            #endregion
                        }
                        else
                        {
                            // The part of sendType before ';' selects the registration signer for
                            // G12 and G13.
                            if ((file.sendType.Split(';')[0] == "G12") || (file.sendType.Split(';')[0] == "G13"))
                            {
                                // Only the "G12" or "G13" part is passed, never the text after
                                // ';'.
                                sign = ESign.SignXmlDocumentDKTvan(filePath, card, file.sendType.Split(';')[0]);
                            }
                            else
                            {
                                // Every other XML declaration goes through the general XML signer.
                                sign = ESign.SignXmlDocument(filePath, card);
                            }
                           
                        }
                    }
                if (sign)
                {
                    // The database is loaded fresh from disk so the update starts from the latest
                    // saved state.
                    XmlDocument xml = new XmlDocument();
                    xml.Load(xmlDatabasePath);
                    // REF is assumed unique, since SelectSingleNode updates only the first
                    // matching record. No match throws, and the catch turns that into false even
                    // though the file may already be signed.
                    String expression = "Envelope/Database/Years/File[ref='" + Ref + "']";
                    XmlNode node = xml.SelectSingleNode(expression);
                    node.SelectSingleNode("isSign").InnerText = "1";
                    // Status "1" keeps the record in the pending list (below '2'), so it can be
                    // returned next.
                    node.SelectSingleNode("status").InnerText = "1";
                    node.SelectSingleNode("dateSign").InnerText = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    // Saving rewrites the whole database file.
                    xml.Save(xmlDatabasePath);

                    return true;
                }
                // Reached when the chosen signer returns false. The record is left unchanged.
                return false;
            }
            catch
            {
                // Every exception, from file access, signing or the XML update, turns into false
                // with no message.
                return false;
            }
        }

        /// <summary>
        /// Only checks that an account was entered. Returns false when the dialog leaves taiKhoan
        /// empty.
        /// </summary>
        private bool NhapTaiKhoanGiaoDich()
        {
            // The dialog runs modally. Only the entered taiKhoan is checked afterwards.
            frmNhapTaiKhoan f = new frmNhapTaiKhoan();
            f.ShowDialog();
            if (f.taiKhoan == string.Empty)
            {
                TVANClientXmlDBUtility.MsgBox("Bạn phải nhập tài khoản do TVAN cung cấp để thực hiện giao dịch");
                return false;
            }
            // The account is not kept by this method. Callers only use the result to decide
            // whether to continue.
            return true;
        }

        /// <summary>
        /// Same flow as btnGuiketQua_Click, with two differences. It first rebuilds each unsigned
        /// declaration's content file through CreateFile or CreateFileXlsx, and before sending it
        /// checks the TVAN registration state and asks for an account.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {

                Cursor = Cursors.WaitCursor;

                // Makes sure the "data" folder under the startup path exists before any file is
                // created.
                if (!Directory.Exists(Application.StartupPath + "\\data"))  Directory.CreateDirectory(Application.StartupPath + "\\data"); 
                SortedList mangToKhaiChuaKy = new SortedList();
                // Splits the ticked rows into a ready-to-send list keyed by id and the unsigned
                // list, and recounts soTKDaChon.
                SortedList mangToKhaiGui = MangToKhaiGui(ref mangToKhaiChuaKy);
                // Unlike btnGuiketQua_Click, this action checks for an empty selection before any
                // signing.
                if (soTKDaChon == 0)
                {
                    TVANClientXmlDBUtility.MsgBox("Bạn phải chọn các tờ khai cần nộp.");
                    Cursor = Cursors.Default;
                    return;
                }
                // Becomes false only when the test-mode dialog is accepted. From then on the loop
                // no longer asks for a certificate.
                bool showPassCertificate = true;
                // Makes sure the service time is requested only once per batch, on the first
                // unsigned file that exists.
                bool isGetCurentTime = false;
                // The difference is the number of ticked rows that are not ready to send.
                if (soTKDaChon - mangToKhaiGui.Count > 0)
                {
                    frmMsgBox fMsg = new frmMsgBox();
                    fMsg.TopMost = true;
                    fMsg.StyleMessage = (int)MsgBoxStyle.MsgBoxQuestion;
                    fMsg.Message = (soTKDaChon - mangToKhaiGui.Count).ToString() + " tờ khai chưa ký. Bạn có ký để tiếp tục tiến hành nộp các tờ khai này không?";
                    myApp.SetTitleFont(fMsg, false);
                    fMsg.ShowDialog();
                    if (fMsg.ResultMessage == (int)System.Windows.Forms.DialogResult.Yes)
                    {
                        // One document serves the fileType and ref lookups for every unsigned
                        // record in the loop.
                        XmlDocument xml = new XmlDocument();
                        xml.Load(xmlDatabasePath);
                        for (int i = 0; i < mangToKhaiChuaKy.Count; i++)
                        {
                            string filePath = string.Empty;
                            
                            // Looks up the record by id. A missing record makes SelectSingleNode
                            // return null and the chained call throw, which ends the action in the
                            // outer catch.
                            string fileType = xml.SelectSingleNode("Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']").SelectSingleNode("fileType").InnerText;
                            // PDF declarations are rebuilt by CreateFile, and every other type by
                            // CreateFileXlsx, which starts from the stored path.
                            if (fileType == "0")
                            {
                                // CreateFile fills filePath by reference with a path relative to
                                // the startup folder. A false result skips the record with a
                                // message.
                                if (!TVANClientXmlDBUtility.CreateFile(xmlDatabasePath, Application.StartupPath, frmMain.MSTDoanhNghiep, mangToKhaiChuaKy.GetKey(i).ToString(), ref filePath))
                                {
                                    TVANClientXmlDBUtility.MsgBox("Tệp nội dung của tờ khai " + ((ArrayList)mangToKhaiChuaKy.GetByIndex(i))[2].ToString() + " không tồn tại.");
                                    continue;
                                }
                            }
                            else
                            {
                                // String.Copy gives filePath its own string object before it is
                                // passed by reference to CreateFileXlsx.
                                filePath = String.Copy(xml.SelectSingleNode("Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']").SelectSingleNode("filePath").InnerText);
                                if (!TVANClientXmlDBUtility.CreateFileXlsx(xmlDatabasePath, Application.StartupPath, frmMain.MSTDoanhNghiep, mangToKhaiChuaKy.GetKey(i).ToString(), ref filePath))
                                {
                                    TVANClientXmlDBUtility.MsgBox("Tệp nội dung của tờ khai " + ((ArrayList)mangToKhaiChuaKy.GetByIndex(i))[2].ToString() + " không tồn tại.");
                                    continue;
                                }
                            }
                            // Both creators return relative paths, so the startup folder is
                            // prepended before the file is checked and signed.
                            filePath = Application.StartupPath + filePath;
                            if (!File.Exists(filePath))
                            {
                                TVANClientXmlDBUtility.MsgBox("Tệp nội dung của tờ khai " + ((ArrayList)mangToKhaiChuaKy.GetByIndex(i))[2].ToString() + " không tồn tại.");
                                continue;
                            }
                            // The service time is fetched only once per batch, and only after the
                            // first content file has been found to exist.
                            if (!isTest && !isGetCurentTime)
                            {
                                try
                                {
                                    TVANService TVAN_Service = TVANClientXmlDBUtility.CreateTVANService();
                                    ESignLibrary.ESign.currentDateTime = TVAN_Service.GetCurrentDateTime();
                                    isGetCurentTime = true;
                                }
                                catch (Exception ex)
                                {
                                    frmMsgBox fmsgbox = new frmMsgBox();
                                    fmsgbox.TopMost = true;
                                    fmsgbox.StyleMessage = (int)TSD.Util.MsgBoxStyle.MsgBoxQuestion;
                                    fmsgbox.Message = "Không kết nối được với TVAN để lấy giờ ký." + Environment.NewLine + "Bạn có tiếp tục ký các tờ khai đã chọn với giờ hiện tại của máy không?";
                                    myApp.SetTitleFont(fmsgbox, false);
                                    fmsgbox.ShowDialog();
                                    if (fmsgbox.ResultMessage == (int)System.Windows.Forms.DialogResult.Yes)
                                    {
                                        ESignLibrary.ESign.currentDateTime = DateTime.Now;
                                        isGetCurentTime = true;
                                    }
                                    else
                                    {
                                        Cursor = Cursors.Default;
                                        return;
                                    }
                                }

                            }
                            // A cached certificate is refreshed from the CurrentUser personal
                            // store by serial number. If nothing is found, the cached object is
                            // kept.
                            if (card != null)
                            {
                                X509Certificate2 cert1 = ESign.FindCertificate(StoreLocation.CurrentUser, StoreName.My, X509FindType.FindBySerialNumber, card.SerialNumber);
                                if (cert1 != null)
                                {
                                    card = cert1;
                                }
                            }
                            // Without a cached certificate, test mode on a machine with no Windows
                            // certificate offers frmChonChuKySo. Otherwise the picker runs without
                            // the title and message texts.
                            if (card == null & showPassCertificate)
                            {
                                // Cancelling the test dialog breaks out of the signing loop.
                                // Declarations that were already ready are still sent.
                                if (isTest & ESignLibrary.ESign.NumberOfWindowCertificate() == 0)
                                {
                                    frmChonChuKySo f = new frmChonChuKySo();
                                    f.ShowDialog();
                                    if (f.OK)
                                    {
                                        card = null;
                                        showPassCertificate = false;
                                    }
                                    else
                                    {
                                        Cursor = Cursors.Default;
                                        break;
                                    }
                                }
                                else
                                    card = ESignLibrary.ESign.GetCertificate(this.Handle);
                            }
                            // A picker closed without a choice stops the signing loop with a
                            // message.
                            if (card == null & showPassCertificate)
                            {
                                TVANClientXmlDBUtility.MsgBox("Bạn phải chọn chữ ký số để ký.");
                                break;
                            }
                            // kyTK starts true, so with a null card no signer runs and the record
                            // is still treated as signed.
                            bool kyTK = true;
                            // Types "0" to "2" are signed here directly. Type "3" goes through Ky,
                            // which looks the record up by id and also updates it by ref.
                            if (fileType == "0" & card != null)
                                kyTK = ESignLibrary.ESign.ETAXSign(card, filePath, filePath);
                            else
                                if (fileType == "1" & card != null)
                                    kyTK = ESignLibrary.ESign.SignOfficeDocument(filePath, card);
                                else
                                    if (fileType == "2" & card != null)
                                        kyTK = ESignLibrary.ESign.SignOfficeDocument(filePath, card);
                                    else
                                        if (fileType == "3" & card != null)
                                            kyTK = Ky("", filePath, mangToKhaiChuaKy.GetKey(i).ToString(), xml.SelectSingleNode("Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']").SelectSingleNode("ref").InnerText, fileType);
                            // On success the record is updated by id, and the freshly signed file
                            // is packed and added to the send list.
                            if (kyTK)
                            {
                                // The document is reloaded before editing, because Ky may have
                                // saved the database file since it was first loaded.
                                String expression = "Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']";
                                xml.Load(xmlDatabasePath);
                                XmlNode node = xml.SelectSingleNode(expression);
                                node.SelectSingleNode("isSign").InnerText = "1";
                                node.SelectSingleNode("status").InnerText = "1";
                                // Removing the startup folder keeps the stored path relative,
                                // which is the form every reader expects.
                                node.SelectSingleNode("filePath").InnerText = filePath.Replace(Application.StartupPath, "");
                                node.SelectSingleNode("dateSign").InnerText = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                                xml.Save(xmlDatabasePath);
                                // TaoMsg reads the file after signing, so the packed bytes are the
                                // signed content.
                                ArrayList msg = TaoMsg(mangToKhaiChuaKy.GetKey(i).ToString(), filePath, false);
                                // The id cannot already be a key here, because MangToKhaiGui puts
                                // each ticked row into only one of the two lists.
                                mangToKhaiGui.Add(mangToKhaiChuaKy.GetKey(i).ToString(), msg);
                            }
                            else
                            {
                                // A failed signature shows the declaration name, which is item 2
                                // of its entry in the unsigned list.
                                TVANClientXmlDBUtility.MsgBox("Không ký được tờ khai " + ((ArrayList)mangToKhaiChuaKy.GetByIndex(i))[2].ToString());
                                String expression = "Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']";
                                xml.Load(xmlDatabasePath);
                                XmlNode node = xml.SelectSingleNode(expression);
                                // Only isSign is reset, and status keeps its current value.
                                node.SelectSingleNode("isSign").InnerText = "0";
                                xml.Save(xmlDatabasePath);
                            }
                        }

                    }
                    else
                    {
                        Cursor = Cursors.Default;
                        return;
                    }
                }
                // Reloading clears every tick. The loop below ticks again only the rows whose id
                // is in the send list, matched through the "ID" cell.
                Declarationdata();
                for (int i = 0; i < dtgDeclaration.Rows.Count; i++)
                {
                    // The cell name "ID" differs in case from the "id" that GetFileFromGridRow
                    // uses.
                    if (mangToKhaiGui.ContainsKey(dtgDeclaration.Rows[i].Cells["ID"].Value.ToString()))
                    {
                        dtgDeclaration.Rows[i].Cells[0].Value = true;
                    }
                }

                // Nothing to send ends the action silently. The finally block still resets the
                // cursor.
                if (mangToKhaiGui.Count == 0) return;

                // Collects warnings. An empty string after both checks means no registration
                // question is asked.
                string thongBao = "";
                // The first entry in key order decides whether the service-level registration
                // warning applies.
                TVANClientXmlDB_File fileObject = TVANClientXmlDBUtility.GetFileFromID(xmlDatabasePath, mangToKhaiGui.GetKey(0).ToString());
                // Any result other than 1 counts as not registered, unless the first declaration's
                // sendType is exactly "G12;200".
                int regType = TVANClientXmlDBUtility.DaDangKySuDungDichVuTVAN();
                if (regType != 1 && fileObject.sendType != "G12;200")
                {
                    thongBao += "Bạn chưa đăng ký sử dụng dịch vụ TVAN với cơ quan thuế" + Environment.NewLine;
                    thongBao = thongBao + Environment.NewLine + "Các tờ khai muốn nộp có thể sẽ không được cơ quan thuế chấp nhận." + Environment.NewLine + "Tiến hành nộp ?";
                }

                // The per-declaration check runs only when the service-level check produced no
                // warning.
                if (thongBao.Length == 0)
                {
                    for (int i = 0; i < mangToKhaiGui.Count; i++)
                    {
                        fileObject = TVANClientXmlDBUtility.GetFileFromID(xmlDatabasePath, mangToKhaiGui.GetKey(i).ToString());
                        // Declarations whose sendType contains "G12;" skip the per-declaration
                        // check.
                        if (!fileObject.sendType.Contains("G12;"))
                        {
                            // Result 0 means not registered for TVAN filing and 3 means filing was
                            // stopped. Any other value passes without a warning.
                            regType = TVANClientXmlDBUtility.DaDuocPhepNopToKhai(fileObject);
                            if (regType == 0)
                                thongBao += fileObject.name + " chưa đăng ký nộp TVAN" + Environment.NewLine;
                            if (regType == 3)
                                thongBao += fileObject.name + " đã đăng ký ngừng nộp qua TVAN" + Environment.NewLine;
                        }
                    }
                    if (thongBao.Length > 0)
                        thongBao = thongBao + Environment.NewLine + "Các tờ khai trên có thể sẽ không được cơ quan thuế chấp nhận." + Environment.NewLine + "Tiến hành nộp ?";
                }
                // Only an explicit No cancels. Any other result continues to the final
                // confirmation.
                if (thongBao.Length > 0)
                {
                    frmMsgBox fMsg = new frmMsgBox();
                    fMsg.TopMost = true;
                    fMsg.Message = thongBao;
                    fMsg.StyleMessage = (int)MsgBoxStyle.MsgBoxQuestion;
                    fMsg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    myApp.SetTitleFont(fMsg, false);
                    fMsg.ShowDialog();

                    if (fMsg.ResultMessage == (int)System.Windows.Forms.DialogResult.No)
                    {
                        Cursor = Cursors.Default;
                        return;
                    }
                    fMsg.Dispose();
                }
                // Always true at this point, because an empty list returned earlier.
                if (mangToKhaiGui.Count > 0)
                {
                    string noiDungThongBao = "";
                    // Builds an indented list with one declaration name per line for the
                    // confirmation text.
                    for (int i = 0; i < mangToKhaiGui.Count; i++)
                    {
                        noiDungThongBao = noiDungThongBao + Environment.NewLine + "   " + (mangToKhaiGui.GetByIndex(i) as ArrayList)[2];
                    }
                    frmMsgBox fMsg = new frmMsgBox();
                    fMsg.TopMost = true;
                    fMsg.Message = "Hệ thống tiến hành nộp " + mangToKhaiGui.Count + " tờ khai: " + noiDungThongBao + Environment.NewLine + "tới cơ quan thuế." + Environment.NewLine + "Tiến hành nộp ?";

                    fMsg.StyleMessage = (int)MsgBoxStyle.MsgBoxQuestion;
                    fMsg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    myApp.SetTitleFont(fMsg, false);
                    fMsg.ShowDialog();

                    // No reloads the grid, which clears every tick, and ends the action without
                    // sending.
                    if (fMsg.ResultMessage == (int)System.Windows.Forms.DialogResult.No)
                    {
                        Declarationdata();
                        Cursor = Cursors.Default;
                        return;
                    }
                    fMsg.Dispose();
                    // The account prompt comes last, after the user has confirmed the send.
                    if (!NhapTaiKhoanGiaoDich())
                    {
                        Cursor = Cursors.Default;
                        return;
                    }
                }
                else
                {
                    return;
                }
                // Keeps the batch in the field before sending. GuiToKhai receives the same list as
                // its argument.
                this.mangToKhaiGui = mangToKhaiGui;
                int tkHoanThanh = 0;
                // GuiToKhai shows its own dialogs and writes statuses. Its return value is not
                // used here.
                GuiToKhai(mangToKhaiGui, GuiSerial, ref tkHoanThanh);
                // Sent records now have status "2" and leave the pending list when it is reloaded.
                Declarationdata();
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi nộp tờ khai.");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Returns each entry of mangTKGui to the TVAN service and confirms it, one entry at a
        /// time. Every entry is an ArrayList as built by TaoMsg. The method always returns false,
        /// so callers learn the outcome only from the dialogs shown here and the status written to
        /// the database.
        /// </summary>
        private bool GuiToKhai(SortedList mangTKGui, string serial, ref int soTKHoanThanh)
        {
            //SortedList chua cac to khai da ky roi
            XmlDocument xmlD = new XmlDocument();
            xmlD.Load(xmlDatabasePath);
            XmlDocument kq = new XmlDocument();
            // Keys are the declaration name prefixed with "(n)", and values are the service's
            // Body/Content text. The summary at the end is built from it.
            SortedList mangTKLoi = new SortedList();
            // One service object serves the whole batch, including the restart after a new account
            // is entered.
            TVANService TVAN_Service = TVANClientXmlDBUtility.CreateTVANService();
            // Newline-separated names of the declarations returned successfully. Only the summary
            // uses it.
            string messageResult = "";
            //Bat dau gui
            frmTienTrinhGui ftTrinh = new frmTienTrinhGui(); //form cho biet tien trinh gui
            // The same progress dialog is reused for every entry unless the user disposes it.
            ftTrinh.Text = "Tiến trình trả về tờ khai trình ký";
            ftTrinh.soTK = mangTKGui.Count;
            // Entries are processed in the SortedList's key order, which is the order of the id
            // strings and not the grid order.
            for (int i = 0; i < mangTKGui.Count; i++)
            {
                // Item 0 of the entry is the envelope text TaoMsg built. Item 3 is the message id
                // it generated, and that id is what gets confirmed below.
                string msg = ((ArrayList)mangTKGui.GetByIndex(i))[0] as string;
                string messageID = ((ArrayList)mangTKGui.GetByIndex(i))[3] as string;
                // ketquaGui starts at 1. If sending succeeds but the confirm call throws, the
                // entry still counts as failed.
                int ketquaGui = 1; string valuesResult = "";

                try
                {
                    // Item 1, the raw declaration file, is compressed before sending.
                    valuesResult = TVAN_Service.SendMsgWithType(msg, serial, DefaultPass, ObveDex.Compression.Compress(((ArrayList)mangTKGui.GetByIndex(i))[1] as Byte[]), 1, 2);
                    ketquaGui = TVAN_Service.ConfirmMsgWithType(messageID, serial, DefaultPass, 2);
                }
                catch (Exception ex)
                {
                    // The error is shown, but the loop continues to the empty-reply check below.
                    TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi gọi server TVAN");
                }
                // An empty reply covers both a thrown call and a blank answer. It ends the whole
                // batch at once, so later entries are neither sent nor marked.
                if (valuesResult.Length == 0)
                {
                    // An empty reply ends the batch without the final summary. Entries processed
                    // before it keep their new status.
                    TVANClientXmlDBUtility.MsgBox("Không kết nối được với service của TVAN.");
                    return false;
                }
                // The reply arrives with its angle brackets entity-escaped. They are restored so
                // the text parses as XML.
                valuesResult = valuesResult.Replace("&gt;", ">").Replace("&lt;", "<");
                XmlDocument xmlReply = new XmlDocument();
                // A reply that still fails to parse throws out of GuiToKhai into the caller's
                // catch, and the remaining entries are left unsent.
                xmlReply.Load(new System.IO.StringReader(valuesResult));
                // A ";103" reply type or a non-zero confirm result marks the entry as failed.
                if (xmlReply.SelectSingleNode("Envelope/Header/Subject/type").InnerText == ";103" || (ketquaGui != 0))
                {
                    // The "(n)" prefix keeps the SortedList keys unique when two entries share a
                    // name. Adding a duplicate key would throw.
                    mangTKLoi.Add("(" + mangTKLoi.Count.ToString() + ")" + ((ArrayList)mangTKGui.GetByIndex(i))[2], xmlReply.SelectSingleNode("Envelope/Body/Content").InnerText);
                    // After a rejected login the user is asked for an account again and the loop
                    // restarts from the first entry. Setting i to -1 lets the for-step bring it
                    // back to 0, and errors gathered so far are dropped.
                    if (xmlReply.SelectSingleNode("Envelope/Body/Content").InnerText.Contains("Tài khoản đăng nhập không hợp lệ"))
                    {
                        // Uses the form's static MsgBox wrapper before asking for the account
                        // again.
                        MsgBox("Tài khoản không hợp lệ!");
                        if (!NhapTaiKhoanGiaoDich())
                        {
                            // The progress dialog is disposed when the user declines to enter an
                            // account, and the batch ends.
                            ftTrinh.Dispose();
                            return false;
                        }
                        i = -1;
                        mangTKLoi.Clear();
                    }
                    // This text from the service means a server-side failure. The batch stops and
                    // no summary is shown.
                    if (xmlReply.SelectSingleNode("Envelope/Body/Content").InnerText.Contains("Có lỗi khi thực hiện"))
                    {
                        // The service's Content text becomes the message of the error shown to the
                        // user.
                        TVANClientXmlDBUtility.ErrorBox(new Exception(xmlReply.SelectSingleNode("Envelope/Body/Content").InnerText), "Lỗi kết nối TVAN");
                        return false;
                    }

                }
                else
                {
                    // Status "2" moves the record out of the pending list (status below '2') and
                    // into the completed-list filter (from '2' up to below '10').
                    TVANClientXmlDBUtility.UpdateStatusDataFromXMLByID(xmlDatabasePath, mangTKGui.GetKey(i) as string, "2");
                    // The return time becomes ngayKeKhai, the column the completed grid sorts on
                    // in descending order.
                    TVANClientXmlDBUtility.UpdateNgayKeKhaiFromXMLByID(xmlDatabasePath, mangTKGui.GetKey(i) as string, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
                    // Builds an indented line for the success summary from item 2 of the entry,
                    // the declaration name.
                    messageResult = messageResult + Environment.NewLine + "   " + (mangTKGui.GetByIndex(i) as ArrayList)[2];
                }
                // Skips progress reporting on the pass that only triggered the restart.
                if (i < 0) continue;
                // The dialog is created again if the user closed it on an earlier step.
                if (ftTrinh.IsDisposed)
                {
                    // The replacement dialog gets the same title and total as the first one.
                    ftTrinh = new frmTienTrinhGui();
                    ftTrinh.Text = "Tiến trình trả về tờ khai trình ký";
                    ftTrinh.soTK = mangTKGui.Count;
                }
                // Shows the name of the entry that was just processed.
                ftTrinh.lbTKDangGui.Text = (mangTKGui.GetByIndex(i) as ArrayList)[2] as string;
                // soTKHoanThanh grows for every entry processed, whether it failed or not.
                soTKHoanThanh++;
                ftTrinh.SoTKHoanThanh = soTKHoanThanh;
                // While the current entry is on screen, the dialog shows one less than the count
                // so far, so the entry in progress is not yet counted.
                ftTrinh.lbKetQua.Text = string.Format("Đã trả về thành công: {0} / {1} tờ khai", ftTrinh.SoTKHoanThanh - 1, ftTrinh.soTK);
                // ShowDialog blocks the loop until the progress dialog closes. Its stop flag then
                // ends the batch.
                ftTrinh.ShowDialog();
                if (ftTrinh.stop)
                {
                    break;
                }

            }
            // The final view counts every processed entry. Example: with 3 entries and no stop, it
            // reads "3 / 3".
            ftTrinh.lbKetQua.Text = string.Format("Đã trả về thành công: {0} / {1} tờ khai", ftTrinh.SoTKHoanThanh, ftTrinh.soTK);
            // Shown modally once more, so the user must close it before the pause and the summary.
            ftTrinh.ShowDialog();
            //Ket thuc gui
            Thread.Sleep(1000);
            ftTrinh.Close();
            // The header is added only when at least one entry succeeded.
            if (messageResult.Length > 0)
                messageResult = "Trả về thành công các tờ khai:" + Environment.NewLine + messageResult;

            string ketQua = "";
            if (mangTKLoi.Count > 0)
            {
                // Example: two failures give "2 tờ khai gặp lỗi khi trả về." followed by lines
                // such as "   (0)Name: reply text".
                ketQua = mangTKLoi.Count + " tờ khai gặp lỗi khi trả về." +Environment.NewLine+ Environment.NewLine;
                for (int i = 0; i < mangTKLoi.Count; i++)
                    ketQua += "   " + mangTKLoi.GetKey(i) + ": " + mangTKLoi.GetByIndex(i).ToString()+Environment.NewLine;
            }
                // The summary is shown even when both of its parts are empty.
                MsgBox(messageResult+ Environment.NewLine+ketQua);

            // Callers learn the outcome only from the dialogs and the database, as the method
            // always returns false here.
            return false;
        }
        private void btnView_Click(object sender, EventArgs e)
        {
            // Opens the selected pending declaration, the same as a double-click on a row.
            XemTKChuaNop();
        }
        /// <summary>
        /// Only the part of sendType before ';' is passed to ViewFile.
        /// </summary>
        private void XemTKChuaNop()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // Does nothing when no row is selected.
                if (dtgDeclaration.SelectedRows.Count > 0)
                {
                    
                    // The file path is stored relative to the startup folder. fileType and type
                    // tell ViewFile how to open it.
                    TVANClientXmlDBUtility.ViewFile(Application.StartupPath + dtgDeclaration.SelectedRows[0].Cells["filePath"].Value.ToString()
                        , dtgDeclaration.SelectedRows[0].Cells["fileType"].Value.ToString(), dtgDeclaration.SelectedRows[0].Cells["type"].Value.ToString(), dtgDeclaration.SelectedRows[0].Cells["sendType"].Value.ToString().Split(';')[0]);
                }
            }
            catch (Exception ex)
            {
                // Any error while opening is shown in a box. The cursor is reset after the catch
                // in both cases.
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi xem tờ khai chưa nộp");
            }
            Cursor = Cursors.Default;
        }

        public void WorkThreadFunction()
        {
        }

        /// <summary>
        /// Walks the ticked rows of the pending grid. A row whose isSign cell reads "Đã ký" and
        /// whose file exists is packed by TaoMsg and returned under its id. Every other ticked row
        /// goes into MangToKhaiChuaKy with an empty message, empty bytes and its name at index 2,
        /// which is the index the callers read names from. soTKDaChon is reset and recounted.
        /// </summary>
        private SortedList MangToKhaiGui(ref SortedList MangToKhaiChuaKy)
        {
            // The count restarts at 0, so it reflects only the ticks present at this call.
            soTKDaChon = 0;
            SortedList mangTKGui = new SortedList();

            //SortedList chua cac to khai chua ky
            
            XmlDocument xmlSendFile = new XmlDocument();
            // Loads the database. A missing file makes Load throw and the caller's catch handles
            // it.
            xmlSendFile.Load(xmlDatabasePath);
            if (xmlSendFile == null)
            {
                return mangTKGui;
            }
            // Rows are visited in grid order, but the returned list is ordered by id.
            for (int i = 0; i < dtgDeclaration.Rows.Count; i++)
            {
                if (Convert.ToBoolean(dtgDeclaration.Rows[i].Cells[0].Value))
                {
                    // Counted before the signed test, so soTKDaChon covers both lists.
                    soTKDaChon++;
                    // Compares the text shown in the cell, not the stored "1".
                    if (dtgDeclaration.Rows[i].Cells["isSign"].Value.ToString() == "Đã ký" & File.Exists(Application.StartupPath + dtgDeclaration.Rows[i].Cells["filePath"].Value.ToString()))
                    {
                        // The path passed to TaoMsg is absolute, because TaoMsg reads the file
                        // bytes directly.
                        ArrayList msg = TaoMsg(dtgDeclaration.Rows[i].Cells["ID"].Value.ToString(), Application.StartupPath + dtgDeclaration.Rows[i].Cells["filePath"].Value.ToString(), false);
                        // Rows are keyed by id, so two ticked rows with the same id would make Add
                        // throw.
                        mangTKGui.Add(dtgDeclaration.Rows[i].Cells["ID"].Value.ToString(), msg);
                    }
                    else
                    {
                        // Unsigned entries get the same three-item shape, with the name at index
                        // 2, so callers can read names from either list the same way.
                        ArrayList msg = new ArrayList();
                        msg.Add("");
                        msg.Add(new byte[] { });
                        msg.Add(dtgDeclaration.Rows[i].Cells["name"].Value.ToString());
                        MangToKhaiChuaKy.Add(dtgDeclaration.Rows[i].Cells["ID"].Value.ToString(), msg);
                    }
                }
            }
            return mangTKGui;
        }
        /// <summary>
        /// Builds the envelope sent with one declaration. The result holds, in order: the envelope
        /// text, the file bytes, the declaration name and the new message id.
        /// </summary>
        private ArrayList TaoMsg(string id, string filePath, bool isLayPhanHoi)
        {
            // Holds the tax office code at index 0 and its name at index 1.
            string[] chiCuc = new string[2];
            try
            {
                // If the lookup fails, the tax office code and name from the previous call stay in
                // the fields and go into this envelope.
                chiCuc = TVANClientXmlDBUtility.GetChiCucFromXML(xmlDatabasePath, id);
                // Any exception from the lookup is swallowed, and the two fields keep their
                // previous values.
                ChiCucThueCode = chiCuc[0];
                ChiCucThueName = chiCuc[1];
            }
            catch { }
            // The envelope is built as one string without line breaks between elements.
            StringBuilder sBuild = new StringBuilder();
            // A fresh GUID per call gives every send its own message id.
            string messageID = System.Guid.NewGuid().ToString();
            // The record must exist. A null result would fail at the first field read below.
            TVANClientXmlDB_File file = TVANClientXmlDBUtility.GetDataFromXMLByID(xmlDatabasePath, id);
            sBuild.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // Declares the XML Schema instance namespace on the root element. Later elements carry
            // no namespace prefix.
            sBuild.Append("<Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
            sBuild.Append("<Header> ");
            sBuild.Append("<Reference> <version>1.00</version>");
            // GuiToKhai confirms the send with this same id, item 3 of the returned list.
            sBuild.Append("<messageId>" + messageID + "</messageId>");
            sBuild.Append("</Reference>");
            sBuild.Append("<SendApplication><name>ETAX</name>");
            // The companyName, TVANname, TVANidentity, Agentname and Agentidentity app settings
            // must exist. A missing key makes Get return null, and ToString then throws.
            sBuild.Append("<version>3.00</version><companyName>" + System.Configuration.ConfigurationManager.AppSettings.Get("companyName").ToString() + "</companyName>");
            // The company's tax code is written as its identity here and as both name and identity
            // in the From part.
            sBuild.Append("<companyIdentity>" + frmMain.MSTDoanhNghiep + "</companyIdentity>");
            
                // GetTrinhKy reads this same element, on received messages, into the record's
                // ngayKeKhai.
                sBuild.Append("<createMessageIssue>" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "</createMessageIssue>");

            sBuild.Append("<Signature>");
            // The signature elements are left empty in the header.
            sBuild.Append("<data></data><fileCert></fileCert></Signature>");
            sBuild.Append("</SendApplication><From><name>" + frmMain.MSTDoanhNghiep + "</name>");
            sBuild.Append("<identity>" + frmMain.MSTDoanhNghiep + "</identity>");
            sBuild.Append("</From>");
            sBuild.Append("<To>");
            // Only the office name is escaped, so characters such as '&' in it stay valid XML.
            sBuild.Append("<name>" + System.Security.SecurityElement.Escape(ChiCucThueName) + "</name>");
            sBuild.Append("<identity>" + ChiCucThueCode + "</identity>");
            sBuild.Append("</To>");
            sBuild.Append("<TVAN>");
            sBuild.Append("<name>" + System.Configuration.ConfigurationManager.AppSettings.Get("TVANname").ToString() + "</name>");
            sBuild.Append("<identity>" + System.Configuration.ConfigurationManager.AppSettings.Get("TVANidentity").ToString() + "</identity>");
            sBuild.Append("</TVAN>");
            // GetParentType returns an empty string when the record has no parent. The Subject
            // type below depends on that.
            string parentType = TVANClientXmlDBUtility.GetParentType(xmlDatabasePath, file.idParent);
            // With a parent record the type becomes "<parent type>;<own type>": parent type "P"
            // and type "T" give "P;T". Without a parent it is the stored sendType.
            sBuild.Append("<Subject><type>" + (parentType.Length == 0 ? file.sendType : parentType + ";" + file.type) + "</type><function>" + file.sendFunction + "</function>");
            // The service relates its replies to the record through this REF.
            sBuild.Append("<reference>" + file.REF + "</reference>");
            // The receiving application name is fixed text.
            sBuild.Append("<receiveApplication>TVAN-TSD</receiveApplication>");
            sBuild.Append("</Subject>");

            // The Header closes here, and the Body holds Content and an empty Signature.
            sBuild.Append("</Header><Body>");
            sBuild.Append("<Content>");
            // When isLayPhanHoi is true, only a request reference is sent instead of the
            // declaration block.
            if (isLayPhanHoi)
                sBuild.Append("<requestReference>" + file.REF + "</requestReference>");
            else
            {
                sBuild.Append(" <Declaration>");
                // The record's creator is written as the issuer.
                sBuild.Append(" <issuer>" + file.userCreate + "</issuer>");
                sBuild.Append("<reference>" + file.REF + "</reference>");
                // issue is the moment the envelope was built, not the record's creation time,
                // which goes into AttachDocumentItem below.
                sBuild.Append("<issue>" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "</issue>");
                sBuild.Append("<function>" + file.sendFunction + "</function><issueLocation></issueLocation>");
                // The sendFunction value is written both as function and as status.
                sBuild.Append(" <status>" + file.sendFunction + "</status> ");
                sBuild.Append("<declarationOffice></declarationOffice>");
                // Agent name and identity come from app settings. A missing key throws in
                // ToString.
                sBuild.Append("<Agent>");
                sBuild.Append(" <name>" + System.Configuration.ConfigurationManager.AppSettings.Get("Agentname").ToString() + "</name>");
                sBuild.Append("<identity>" + System.Configuration.ConfigurationManager.AppSettings.Get("Agentidentity").ToString() + "</identity><status>1: Don vi khai</status>");
                sBuild.Append("</Agent>");
                // The contact function is a single dot, and the representative's name reuses the
                // Agentname setting.
                sBuild.Append("<RepresentativePerson><contactFunction>.</contactFunction>");
                sBuild.Append("<name>" + System.Configuration.ConfigurationManager.AppSettings.Get("Agentname").ToString() + "</name>");
                sBuild.Append("</RepresentativePerson>");
                sBuild.Append("<AdditionalInformation> ");
                sBuild.Append("<statement></statement>");
                sBuild.Append("<content></content> ");
                // The declaration name is escaped here and again in fileName below.
                sBuild.Append("<name>" + System.Security.SecurityElement.Escape(file.name) + "</name> ");
                sBuild.Append("<year>" + file.year + "</year> ");
                sBuild.Append("<period>" + file.period + "</period> ");
                // Unlike Subject/type, this element always has the form "parent;type". Example: no
                // parent and type "T" give ";T".
                sBuild.Append("<typeParent_PL>" + parentType + ";" + file.type + "</typeParent_PL> ");
                // loaiTK carries the record's loaiToKhai. GetTrinhKy reads the same element from
                // received messages.
                sBuild.Append("<loaiTK>" + file.loaiToKhai + "</loaiTK> ");
                sBuild.Append("</AdditionalInformation>");
                sBuild.Append("<AttachDocuments>");
                sBuild.Append("<AttachDocumentItem><sequence>1</sequence>");
                // The attachment issue date is the record's dateCreate, as stored.
                sBuild.Append("<issuer>ETAX</issuer><issue>" + file.dateCreate + "</issue>");
                sBuild.Append("<reference>" + file.REF + "</reference>");
                sBuild.Append("<description></description>");
                sBuild.Append("<AttachedFiles>");
                sBuild.Append(" <AttachedFile>");
                sBuild.Append("<fileName>" + System.Security.SecurityElement.Escape(file.name) + "</fileName>");
                // The receiver uses fileType to choose the extension, as GetTrinhKy does with "0"
                // to "3".
                sBuild.Append("<fileType>" + file.fileType + "</fileType>");
                // The file content is not placed in the envelope. GuiToKhai sends the bytes
                // separately and compressed.
                sBuild.Append("<content></content>");
                sBuild.Append("<description></description>");
                sBuild.Append("</AttachedFile></AttachedFiles>");
                sBuild.Append("</AttachDocumentItem>");
                sBuild.Append("</AttachDocuments>");
                sBuild.Append("</Declaration>");

            }

            sBuild.Append("</Content>");
            // The Body signature elements stay empty, as in the header.
            sBuild.Append("<Signature><data></data><fileCert></fileCert> ");
            sBuild.Append("</Signature> </Body></Envelope>");
            // The finished envelope text becomes item 0 of the returned list.
            string initMessage = sBuild.ToString();


            // Stays an empty array when the path is empty or the read fails.
            Byte[] datafilecontent = new byte[] { };
            try
            {
                // An empty path or an unreadable file leaves the content empty instead of failing.
                if (filePath.Length > 0)
                    datafilecontent = File.ReadAllBytes(filePath);
            }
            catch { }

            // The order is fixed: GuiToKhai reads index 0 for the envelope, 1 for the bytes, 2 for
            // the name and 3 for the message id.
            ArrayList values = new ArrayList
            {
                
                initMessage, datafilecontent, file.name, messageID
            };
            
            return values;
        }

        /// <summary>
        /// Imports a single PDF picked by the user through ImportFromHTKK. The pending list is
        /// reloaded only when the import returns true.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {

            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = false;
            // Only files with the .pdf extension are listed in the dialog.
            openFile.Filter = "Adobe PDF files|*.pdf";
            string fileName = "";
            if (openFile.ShowDialog() == DialogResult.OK)
                fileName = openFile.FileName;
            // A cancelled dialog leaves fileName empty, and nothing else runs.
            if (fileName.Length > 0)
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TVANClientXmlDBUtility.ImportFromHTKK(fileName, Application.StartupPath))
                    {
                        Declarationdata();
                    }
                }
                catch (Exception ex)
                {
                    TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi import tờ khai từ HTKK.");
                }
                Cursor = Cursors.Default;
            }
        }

        private void btnViewFileGet_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // Errors are shown with their own caption instead of ending the form.
                XemKetQua();
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi xem tệp kết quả");
            }
            Cursor = Cursors.Default;
        }
        private void XemKetQua()
        {
            Cursor = Cursors.WaitCursor;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens the selected completed declaration. The wait cursor is reset after the catch.
        /// </summary>
        private void btnDetail_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                XemTKHoanThanh();
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi xem tờ khai hoàn thành");
            }
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Same as XemTKChuaNop, but for the completed grid and with a finally block that restores
        /// the cursor.
        /// </summary>
        private void XemTKHoanThanh()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // Does nothing when no row is selected.
                if (dtgDeclarationSend.SelectedRows.Count > 0)
                {
                    TVANClientXmlDBUtility.ViewFile(Application.StartupPath + dtgDeclarationSend.SelectedRows[0].Cells["filePath"].Value.ToString()
                        , dtgDeclarationSend.SelectedRows[0].Cells["fileType"].Value.ToString(), dtgDeclarationSend.SelectedRows[0].Cells["type"].Value.ToString(), dtgDeclarationSend.SelectedRows[0].Cells["sendType"].Value.ToString().Split(';')[0]);
                }
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi xem nội dung tệp");
            }
            finally { Cursor = Cursors.Default; }
        }

        /// <summary>
        /// Reads a folder path from the registry value named by strValue and passes it to
        /// getSubFolderName. When the subkey is absent, strGetReg stays as it was.
        /// </summary>
        private void getPathFromReg()
        {
            RegistryKey Key = Registry.LocalMachine;
            RegistryKey myKey = Key.OpenSubKey(strSignKey);
            if (myKey != null)
            {
                // GetValue returns an object, so ToString turns it into the parent path string.
                string strPath = myKey.GetValue(strValue).ToString();
                getSubFolderName(strPath);
                // The key is closed only on this branch, which is the only one that opened it.
                myKey.Close();
            }
        }

        /// <summary>
        /// Picks the subfolder named after the current year. If there is none, it keeps the last
        /// subfolder that GetDirectories lists. Every subfolder name must parse as an integer,
        /// because Convert.ToInt32 throws FormatException otherwise.
        /// </summary>
        private string getSubFolderName(string strParentPath)
        {
            // An empty parent path or one without subfolders leaves strGetReg unchanged, and that
            // value is returned.
            if (strParentPath.Length > 0)
            {
                DirectoryInfo strDir = new DirectoryInfo(strParentPath);
                DirectoryInfo[] subFolder = strDir.GetDirectories();
                if (subFolder.Length > 0)
                {
                    foreach (DirectoryInfo s in subFolder)
                    {
                        string strFolder = s.Name;
                        // Example: in year N with subfolders N-1 and N, the loop stops at N. With
                        // only N-2 and N-1, it ends on whichever one GetDirectories lists last.
                        if (Convert.ToInt32(strFolder) == System.DateTime.Now.Year)
                        {
                            strGetReg = strParentPath + "\\" + s.Name;
                            break; ;
                        }
                        else
                            strGetReg = strParentPath + "\\" + s.Name;

                    }
                }
            }
            // Also stored in the strGetReg field, so the caller in getPathFromReg ignores the
            // return value.
            return strGetReg;

        }
        /// <summary>
        /// Static so code without a form instance can show the same message box.
        /// </summary>
        public static void MsgBox(string strMess)
        {
            TVANClientXmlDBUtility.MsgBox(strMess);
        }
        /// <summary>
        /// Returns true when any running process name contains strName. Contains is ordinal and
        /// case-sensitive, so "abc" does not match "ABC".
        /// </summary>
        private bool IsProcessOpen(string strName)
        {
            Process[] processlist = Process.GetProcesses();
            foreach (Process theprocess in processlist)
            {
                if (theprocess.ProcessName.Contains(strName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the file loads as an X.509 certificate. Only CryptographicException is
        /// turned into false, and any other exception reaches the caller.
        /// </summary>
        public bool Issigned(string filename)
        {
            X509Certificate x509 = null;
            try
            {
                x509 = X509Certificate.CreateFromCertFile(filename);
            }
            catch (CryptographicException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ignored while isInit is set, so rebinding does not reset the remembered selection.
        /// </summary>
        private void dtgDeclaration_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indexes clear the remembered row even while the grid is being rebound.
            if (e.RowIndex >= 0)
            {
                if (!isInit)
                {
                    currentIndex = e.RowIndex;
                }
            }
            else
            {
                currentIndex = -1;
            }
        }
        /// <summary>
        /// Keeps a copy of the entered completed row's record. GetFileFromGridRow throws if any
        /// named cell is null.
        /// </summary>
        private void dtgDeclarationSend_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                currentSentFile = GetFileFromGridRow(((DataGridView)sender).Rows[e.RowIndex]);
            else currentSentFile = null;
        }

        private void dtgDeclarationGetData_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                currentResultFile = GetTraVeFromGridRow(((DataGridView)sender).Rows[e.RowIndex]);
            else currentResultFile = null;
        }
        /// <summary>
        /// Layout for the pending grid. Column 0 is the tick column read with Convert.ToBoolean,
        /// and it is the only editable column.
        /// </summary>
        private void HieuChinhGiaoDienGridToKhai(DataGridView grv)
        {
            // Every column after the first becomes read-only. Column 0 is made editable next so
            // ticks can change.
            for (int i = 1; i < grv.Columns.Count; i++)
                grv.Columns[i].ReadOnly = true;
            grv.Columns[0].ReadOnly = false;
            // Stays 0 when the vertical scroll bar is hidden, so the widths then use the full grid
            // width.
            int sb = 0;
            // Relies on the grid's second child control being its vertical scroll bar.
            if ((grv.Controls[1] as VScrollBar).Visible)
            {
                sb = (grv.Controls[1] as VScrollBar).Width;
            }
            // Widths are computed for at least 800 pixels. Example: at 878 pixels with no scroll
            // bar, cWidth is 878-335-40-115 = 388, so name gets 224 and toName 164.
            int grvWidth = grv.Width < 800 ? 800 : grv.Width;
            int cWidth = grvWidth - 335 - 40 - 115 - sb;

            // The tick column is 40 pixels wide with an empty header.
            grv.Columns[0].Width = 40; grv.Columns[0].HeaderText = "";
            grv.Columns["STT"].HeaderText = "STT"; grv.Columns["STT"].Width = 40;
            grv.Columns["name"].HeaderText = "Tờ khai"; grv.Columns["name"].Width = cWidth / 2 + 30;
            grv.Columns["period"].HeaderText = "Kỳ khai"; grv.Columns["period"].Width = 60;
            grv.Columns["year"].HeaderText = "Năm"; grv.Columns["year"].Width = 60;
            grv.Columns["isSign"].HeaderText = "T.Thái ký"; grv.Columns["isSign"].Width = 70;
            // name gets half plus 30 and toName half minus 30, so together they fill cWidth.
            grv.Columns["toName"].HeaderText = "Nơi nộp"; grv.Columns["toName"].Width = cWidth / 2 - 30;
            grv.Columns["loaiToKhai"].Width = 40;
            // lanKeKhai is shown with a fixed width of 60.
            grv.Columns["lanKeKhai"].Visible = true;
            grv.Columns["lanKeKhai"].HeaderText = "Lần khai"; grv.Columns["lanKeKhai"].Width = 60;
            grv.Columns["ngayKeKhai"].Width = 115;

            grv.Columns["statusText"].Visible = false;
            grv.Columns["fileType"].Visible = false;
            grv.Columns["sendType"].HeaderText = "Loại tờ khai";
            grv.Columns["pdfName"].HeaderText = "File PDF";
            grv.Columns["filePath"].HeaderText = "Đường dẫn";
            grv.Columns["dateSign"].Visible = false;
            grv.Columns["dateCreate"].Visible = false;
            grv.Columns["userCreate"].Visible = false;
            grv.Columns["dateEdit"].Visible = false;
            grv.Columns["userEdit"].Visible = false;
            grv.Columns["status"].HeaderText = "Trạng thái";
            // This later assignment replaces the "T.Thái ký" header set above, so the column reads
            // "Đã ký".
            grv.Columns["isSign"].HeaderText = "Đã ký";
            grv.Columns["REF"].HeaderText = "REF";
            grv.Columns["loaiToKhai"].HeaderText = "Loại";
            grv.Columns["ngayKeKhai"].HeaderText = "Ngày trình";
           
            // Columns the user does not need, including id, paths and REF, stay bound and readable
            // in code but hidden.
            grv.Columns["id"].Visible = false;
            grv.Columns["xmlName"].Visible = false;
            grv.Columns["xmlPath"].Visible = false;
            grv.Columns["filePath"].Visible = false;
            grv.Columns["pdfName"].Visible = false;
            grv.Columns["REF"].Visible = false;
            grv.Columns["sendType"].Visible = false;
            grv.Columns["sendFunction"].Visible = false;
            grv.Columns["toCode"].Visible = false;
            grv.Columns["status"].Visible = false;
            grv.Columns["soPhanHoi"].Visible = false;
            grv.Columns["statusText"].Visible = false;
            grv.Columns["statusText"].Visible = false;
            grv.Columns["idParent"].Visible = false;
            grv.Columns["type"].Visible = false;
            grv.Columns["isImport"].Visible = false;
            // ngayKeKhai stays visible, under the header "Ngày trình".
            grv.Columns["ngayKeKhai"].Visible = true;
            grv.Columns["ghiChu"].Visible = false;
            grv.Columns["version"].Visible = false;
            grv.Columns["dateCreate"].Visible = false;
            return;
        }


        /// <summary>
        /// Layout for the completed grid, sorted by ngayKeKhai in descending order.
        /// </summary>
        private void HieuChinhGiaoDienGridToKhaiHoanThanh(DataGridView grv)
        {

            // Column 0 is hidden on this grid, so there is no tick column to keep editable.
            for (int i = 1; i < grv.Columns.Count; i++)
                grv.Columns[i].ReadOnly = true;
            grv.Columns[0].Visible = false;
            int sb = 0;
            if ((grv.Controls[1] as VScrollBar).Visible)
            {
                sb = (grv.Controls[1] as VScrollBar).Width;
            }
            int grvWidth = grv.Width < 800 ? 800 : grv.Width;
            // Example: at 878 pixels with no scroll bar, cWidth is 878-325-60 = 493, so name and
            // toName get 246 each.
            int cWidth = grvWidth - 325 - 60 - sb;
            // Column 0 still gets a width and an empty header, although it is hidden above.
            grv.Columns[0].Width = 40; grv.Columns[0].HeaderText = "";
            grv.Columns["STT"].HeaderText = "STT"; grv.Columns["STT"].Width = 40;
            // Example: at 878 pixels, name and toName each get 246.
            grv.Columns["name"].HeaderText = "Tờ khai"; grv.Columns["name"].Width = cWidth / 2;
            grv.Columns["period"].HeaderText = "Kỳ khai"; grv.Columns["period"].Width = 60;
            grv.Columns["year"].HeaderText = "Năm"; grv.Columns["year"].Width = 60;

            grv.Columns["loaiToKhai"].Width = 40;
            grv.Columns["ngayKeKhai"].Width = 120;

            grv.Columns["toName"].HeaderText = "Nơi nộp";
            grv.Columns["toName"].Width = cWidth / 2;

            grv.Columns["statusText"].Visible = false;
            // The return count lanKeKhai stays visible here as well.
            grv.Columns["lanKeKhai"].Visible = true;
            grv.Columns["lanKeKhai"].HeaderText = "Lần khai"; grv.Columns["lanKeKhai"].Width = 60;
            grv.Columns["sendType"].HeaderText = "Loại tờ khai";
            grv.Columns["pdfName"].HeaderText = "File PDF";
            grv.Columns["filePath"].HeaderText = "Đường dẫn";
            grv.Columns["dateSign"].Visible = false;
            grv.Columns["dateCreate"].Visible = false;
            grv.Columns["userCreate"].Visible = false;
            grv.Columns["dateEdit"].Visible = false;
            grv.Columns["userEdit"].Visible = false;
            grv.Columns["status"].HeaderText = "Trạng thái";
            grv.Columns["isSign"].HeaderText = "Đã ký";
            grv.Columns["REF"].HeaderText = "REF";
            // Wrapping is set for statusText, which is then hidden below.
            grv.Columns["statusText"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            grv.Columns["id"].Visible = false;
            grv.Columns["xmlName"].Visible = false;
            grv.Columns["xmlPath"].Visible = false;
            grv.Columns["filePath"].Visible = false;
            grv.Columns["pdfName"].Visible = false;
            grv.Columns["REF"].Visible = false;
            grv.Columns["sendType"].Visible = false;
            grv.Columns["sendFunction"].Visible = false;
            grv.Columns["toCode"].Visible = false;
            grv.Columns["status"].Visible = false;
            // Every row here is already signed, so the isSign column is hidden.
            grv.Columns["isSign"].Visible = false;
            grv.Columns["soPhanHoi"].HeaderText = "Số kết quả";
            grv.Columns["statusText"].HeaderText = "Kết quả";
            grv.Columns["loaiToKhai"].HeaderText = "Loại";
            grv.Columns["ngayKeKhai"].HeaderText = "Ngày trả t.ký";
            grv.Columns[0].Visible = false;
            // soPhanHoi is computed per row in DeclarationSendData and also gets a header, but the
            // column stays hidden here.
            grv.Columns["soPhanHoi"].Visible = false;
            grv.Columns["fileType"].Visible = false;
            grv.Columns["idParent"].Visible = false;
            grv.Columns["type"].Visible = false;
            grv.Columns["isImport"].Visible = false;
            grv.Columns["ghiChu"].Visible = false;
            grv.Columns["version"].Visible = false;
            grv.Columns["dateCreate"].Visible = false;
            // The sort raises Sorted, and its handler renumbers STT to match the displayed order.
            grv.Sort(grv.Columns["ngayKeKhai"], System.ComponentModel.ListSortDirection.Descending);
        }
        /// <summary>
        /// Lays out a result grid with fixed widths, and toName takes what remains. Fewer than 4
        /// columns returns at once, because the named lookups would fail on an unbound grid.
        /// </summary>
        private void HieuChinhGiaoDienGridKetQua(DataGridView grv)
        {
            if (grv.Columns.Count < 4) return;
            for (int i = 1; i < grv.Columns.Count; i++)
                grv.Columns[i].ReadOnly = true;
            int sb = 0;
            if ((grv.Controls[1] as VScrollBar).Visible)
            {
                sb = (grv.Controls[1] as VScrollBar).Width;
            }
            int grvWidth = grv.Width < 800 ? 800 : grv.Width;
            // The minimum of 800 applies here too, and only the scroll bar width is subtracted.
            int cWidth = grvWidth - sb;



            grv.Columns["STT"].Width = 35;
            grv.Columns["ngaynhan"].Width = 100;
            grv.Columns["sendFunction"].Width = 240;
            grv.Columns["name"].Width = 260;
            grv.Columns["year"].Width = 50;
            grv.Columns["period"].Width = 50;

            grv.Columns["loaiToKhai"].Width =50;
            grv.Columns["ngayKeKhai"].Width = 120;

            grv.Columns["ResultText"].Width = 280;
            grv.Columns["ResultText"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // The fixed widths add up to 1190. At the 800 minimum the remainder is -390, so the
            // check below raises it to 200, and any width under 1390 ends at 200. At 1500 with no
            // scroll bar, toName gets 310.
            grv.Columns["toName"].Width = cWidth - grv.Columns["STT"].Width - grv.Columns["ngaynhan"].Width - grv.Columns["sendFunction"].Width - grv.Columns["name"].Width
                - grv.Columns["year"].Width - grv.Columns["period"].Width - grv.Columns["ResultText"].Width - grv.Columns["ngayKeKhai"].Width
                - grv.Columns["loaiToKhai"].Width - 5;
            if (grv.Columns["toName"].Width < 200)
            {
                grv.Columns["toName"].Width = 200;
            }
            grv.Columns["Root"].HeaderText = "Tệp trả về";
            grv.Columns["ngaynhan"].HeaderText = "Ngày thông báo";

            grv.Columns["sendFunction"].HeaderText = "Loại thông báo";
            grv.Columns["name"].HeaderText = "Tờ khai tương ứng";
            grv.Columns["period"].HeaderText = "Kỳ";

            grv.Columns["year"].HeaderText = "Năm";
            grv.Columns["status"].HeaderText = "Kết quả";
            grv.Columns["REF"].HeaderText = "REF";
            grv.Columns["toName"].HeaderText = "Nơi nộp";

            grv.Columns["ResultText"].HeaderText = "Nội dung thông báo";
            grv.Columns["loaiToKhai"].HeaderText = "Loại";
            grv.Columns["ngayKeKhai"].HeaderText = "Ngày nộp";
            // Code and error columns stay bound but hidden, and only the readable texts are shown.
            grv.Columns["ErrorText"].Visible = false;
            grv.Columns["status"].Visible = false;
            grv.Columns["REF"].Visible = false;
            grv.Columns["path"].Visible = false;
            grv.Columns["Root"].Visible = false;
            grv.Columns["type"].Visible = false;
            grv.Columns["ResultCode"].Visible = false;
            grv.Columns["ErrorCode"].Visible = false;
            // Newest notices first, sorted by ngaynhan.
            grv.Sort(grv.Columns["ngaynhan"], System.ComponentModel.ListSortDirection.Descending);
           
        }

        /// <summary>
        /// Layout for a grid of declarations waiting for a reply. The tick column stays editable
        /// and the rows are sorted by ngayKeKhai in ascending order.
        /// </summary>
        private void HieuChinhGiaoDienGridToKhaiChoPhanHoi(DataGridView grv)
        {
            for (int i = 1; i < grv.Columns.Count; i++)
                grv.Columns[i].ReadOnly = true;
            grv.Columns[0].ReadOnly = false;

            int sb = 0;
            if ((grv.Controls[1] as VScrollBar).Visible)
            {
                sb = (grv.Controls[1] as VScrollBar).Width;
            }
            int grvWidth = grv.Width < 800 ? 800 : grv.Width;
            // Example: at 878 pixels with no scroll bar, cWidth is 513, so name gets 171, toName
            // 191 and status 151.
            int cWidth = grvWidth - 365 - sb;



            grv.Columns[0].Width = 40; grv.Columns[0].HeaderText = "";
            grv.Columns["STT"].HeaderText = "STT"; grv.Columns["STT"].Width = 40;
            grv.Columns["name"].HeaderText = "Tờ khai"; grv.Columns["name"].Width = cWidth / 3;
            grv.Columns["period"].HeaderText = "Kỳ khai"; grv.Columns["period"].Width = 60;
            grv.Columns["year"].HeaderText = "Năm"; grv.Columns["year"].Width = 60;

            grv.Columns["loaiToKhai"].Width = 40;
            grv.Columns["ngayKeKhai"].Width = 120;
            grv.Columns["toName"].HeaderText = "Nơi nộp";
            grv.Columns["toName"].Width = cWidth / 3 + 20;
            grv.Columns["status"].Width = cWidth / 3 - 20;
            grv.Columns["statusText"].Visible = false;
            grv.Columns["sendType"].HeaderText = "Loại tờ khai";
            grv.Columns["pdfName"].HeaderText = "File PDF";
            grv.Columns["filePath"].HeaderText = "Đường dẫn";
            grv.Columns["dateSign"].Visible = false;
            grv.Columns["dateCreate"].Visible = false;
            grv.Columns["userCreate"].Visible = false;
            grv.Columns["dateEdit"].Visible = false;
            grv.Columns["userEdit"].Visible = false;
            grv.Columns["status"].HeaderText = "Trạng thái";
            grv.Columns["isSign"].HeaderText = "Đã ký";
            grv.Columns["REF"].HeaderText = "REF";
            grv.Columns["soPhanHoi"].HeaderText = "Số kết quả";
            grv.Columns["loaiToKhai"].HeaderText = "Loại";
            grv.Columns["ngayKeKhai"].HeaderText = "Ngày nộp";
            // The reply count soPhanHoi gets a header but stays hidden.
            grv.Columns["soPhanHoi"].Visible = false;
            grv.Columns["id"].Visible = false;
            grv.Columns["xmlName"].Visible = false;
            grv.Columns["xmlPath"].Visible = false;
            grv.Columns["filePath"].Visible = false;
            grv.Columns["pdfName"].Visible = false;
            grv.Columns["REF"].Visible = false;
            grv.Columns["sendType"].Visible = false;
            grv.Columns["sendFunction"].Visible = false;
            grv.Columns["toCode"].Visible = false;
            grv.Columns["isSign"].Visible = false;
            grv.Columns["fileType"].Visible = false;
            grv.Columns["idParent"].Visible = false;
            grv.Columns["type"].Visible = false;
            grv.Columns["isImport"].Visible = false;
            // Ascending, so the oldest submission comes first, unlike the descending sorts on the
            // other grids.
            grv.Sort(grv.Columns["ngayKeKhai"], System.ComponentModel.ListSortDirection.Ascending);


        }

        private void dtgDeclaration_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {

        }

        /// <summary>
        /// Applies the current filter boxes to the completed list.
        /// </summary>
        private void btLoc_Click(object sender, EventArgs e)
        {
            DeclarationSendDataWithFilter();
        }
         /// <summary>
         /// Builds the completed-list filter from the three combo boxes.
         /// </summary>
         private Boolean DeclarationSendDataWithFilter()
        {
            // The year and period values use the boxes' display text, not their indexes.
            string nam = cmbNam.Text;
            string ky = cmbKy.Text;
            // Combo position i maps to key "G"+i, the same keys KhoiTaoDanhMuc loads the items
            // from. "G0" means no type filter.
            string loaiTK = "G" + cmbLoaiTK.SelectedIndex.ToString();
            // Index 0 in the year and period boxes is "Tất cả" and maps to an empty value, which
            // gives the fragment "=''".
            if (cmbNam.SelectedIndex == 0) nam = "";
            if (loaiTK.Equals("G0")) loaiTK = "";
            if (cmbKy.SelectedIndex == 0) ky = "";
            String status = "";
            
                // Selects records from status '2' up to below '10'.
                status = "<'10' and status >='2'";
            // Example: year "Tất cả", period "Q1" and the type at index 3 give the arguments
            // "=''", "='Q1'" and "='G3'".
            return DeclarationSendData("='" + nam + "'", "='" + ky + "'", "='" + loaiTK + "'", status, "");
        }
         /// <summary>
         /// Releases the certificate handle when the form closes.
         /// </summary>
         private void frmDeclaration_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (card != null)
            {
                // Reset releases the certificate's handle before the reference is dropped.
                card.Reset();
                card = null;
            }

        }
         /// <summary>
         /// A click on any cell except the tick column toggles that row's tick. Clicks on the tick
         /// column itself are left to the grid's own check box editing.
         /// </summary>
         private void dtgDeclaration_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks report a negative row index and are ignored.
            if (e.RowIndex < 0) return;
            if (e.ColumnIndex == 0) return;
            DataGridView grv = (DataGridView)sender;
            grv[0, e.RowIndex].Value = !Convert.ToBoolean(grv[0, e.RowIndex].Value);
        }

         private void dtgDeclaration_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }
         private void dtgDeclaration_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

         private void dtgDeclaration_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
        }

         /// <summary>
         /// Runs before the tick changes, so an unticked cell is about to become ticked.
         /// </summary>
         private void dtgDeclaration_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView grv = (DataGridView)sender;
            // The running count changes only for real rows in column 0.
            if (e.ColumnIndex == 0 & e.RowIndex >= 0)
            {
                if (!Convert.ToBoolean(grv[e.ColumnIndex, e.RowIndex].Value)) soTKDaChon++;
                else soTKDaChon--;
            }

        }

        private void btLocKQ_Click(object sender, EventArgs e)
        {
             DeclarationGetDataWithFilter();
        }
        /// <summary>
        /// Returns false without loading anything.
        /// </summary>
        private Boolean DeclarationGetDataWithFilter()
        {
            return false;
        }

        private void frmDeclaration_Resize(object sender, EventArgs e)
        {
        }

        private void frmDeclaration_ResizeEnd(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reloads the list of the tab just selected, so a switch always shows current data.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The pending tab reloads through Declarationdata, which keeps the remembered
            // selection.
            if (tabControl1.SelectedIndex == 0){ 
                Declarationdata();
            }
            else
                if (tabControl1.SelectedIndex == 1)
                {
                    DeclarationSendDataWithFilter();
                    // Layout runs again because the filter has just rebound the grid.
                    HieuChinhGiaoDienGridToKhaiHoanThanh(dtgDeclarationSend);
                }
                else if (tabControl1.SelectedIndex == 2)
                {
                    DeclarationGetDataWithFilter();
                }
        }

        private void tabControl1_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Before binding, the grids have too few columns for the layout methods, which look
        /// columns up by name.
        /// </summary>
        private void tabControl1_ClientSizeChanged(object sender, EventArgs e)
        {
            if (dtgDeclaration.ColumnCount > 5)
            {
                HieuChinhGiaoDienGridToKhai(dtgDeclaration);
                HieuChinhGiaoDienGridToKhaiHoanThanh(dtgDeclarationSend);
            }
        }

        /// <summary>
        /// Opens the update form modally.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            ETAXSIGNManualUpdate.frmSYS_UpdateOnline f = new ETAXSIGNManualUpdate.frmSYS_UpdateOnline();
            f.ShowDialog();
        }

        private void btXemKetQuaTKHoanThanh_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                XemKetQuaTKHoanThanh();
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi xem tờ khai hoàn thành");
            }
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Opens the latest result file of the selected completed declaration. The REF names the
        /// index file. Example: REF "R1" looks for "R1.xml" in xmlKetQuaDatabasePath.
        /// </summary>
        private void XemKetQuaTKHoanThanh()
        {
            if (dtgDeclarationSend.SelectedRows.Count > 0)
            {

                TVANClientXmlDB_File file = GetFileFromGridRow(dtgDeclarationSend.SelectedRows[0]);
                String filePathQDXML = xmlKetQuaDatabasePath + "\\" + file.REF + ".xml";
                XmlDocument xml = new XmlDocument();
                if (File.Exists(filePathQDXML))
                {
                    xml.Load(filePathQDXML);
                    // Each content node lists one result file, and its path is relative to the
                    // same folder.
                    XmlNodeList contentList = xml.SelectNodes("DeclarationGets/Contents/content");
                    String filePath = "";
                    // The last node in document order is taken as the latest result.
                    if (contentList.Count > 0) filePath = contentList[contentList.Count - 1].SelectSingleNode("path").InnerText;
                    if (filePath.Length > 0)
                    {
                        filePath = xmlKetQuaDatabasePath + "\\" + filePath;
                        // The result file is opened with fileType "0", the value used for PDF
                        // files elsewhere in this form.
                        TVANClientXmlDBUtility.ViewFile(filePath, "0");
                    }
                }
                else
                {
                    // A missing index file is reported with its full path.
                    TVANClientXmlDBUtility.MsgBox("Tệp kết quả " + filePathQDXML + " không tồn tại!");
                }
            }
        }

        private void dtgDeclaration_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Ticks or clears every row, then flips the flag so the next click does the opposite. An
        /// empty grid keeps the flag unchanged.
        /// </summary>
        private void CheckAll(DataGridView grv,ref bool checkAll)
        {
            for (int i = 0; i < grv.Rows.Count; i++)
                grv.Rows[i].Cells[0].Value = checkAll;
            if (grv.Rows.Count > 0)
                checkAll = !checkAll;
        }

        /// <summary>
        /// Ticks or clears every pending row, as checkAllToSend says.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CheckAll(dtgDeclaration,ref checkAllToSend);
        }

        private void btDong_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btXemTkChoPhanHoi_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi xem tờ khai phản hồi");
            }
            this.Cursor = Cursors.Default;
        }

        private void grvDanhSachChoPhanHoi_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            
        }

        /// <summary>
        /// A double-click on a data row opens that declaration. Header double-clicks report a
        /// negative row index and are ignored.
        /// </summary>
        private void dtgDeclaration_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            XemTKChuaNop();
        }

        private void grvDanhSachChoPhanHoi_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            
        }

        /// <summary>
        /// Same as the pending grid's double-click, for the completed grid.
        /// </summary>
        private void dtgDeclarationSend_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                XemTKHoanThanh();
        }

        private void dtgDeclarationGetData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                XemKetQua();
        }

        /// <summary>
        /// Each change of declaration type reloads the completed list at once with all three
        /// filters.
        /// </summary>
        private void cmbLoaiTK_SelectedIndexChanged(object sender, EventArgs e)
        {
            DeclarationSendDataWithFilter();
        }

        private void cmbNam_TextChanged(object sender, EventArgs e)
        {
            DeclarationSendDataWithFilter();
        }

        private void cmbNamKQ_TextChanged(object sender, EventArgs e)
        {
            DeclarationGetDataWithFilter();
        }

        private void cmbLoaiThongBao_SelectedIndexChanged(object sender, EventArgs e)
        {
            DeclarationGetDataWithFilter();
        }

        private void dtgDeclaration_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
        }

        private void txtTaiKhoan_TextChanged(object sender, EventArgs e)
        {

        }

        private void textBox3_TextChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Reads the TVAN service URL from the application configuration file. The named setting
        /// must exist, because a missing node returns null and InnerText then throws.
        /// </summary>
        private string GetWSUrl()
        //hàm để lấy giá trị url webservice giao dịch hiện tại
        {
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(config.FilePath);
            // The XPath picks the applicationSettings entry named ETAXSign_TVAN_TVANService.
            string xpath = "/configuration/applicationSettings/ObleRo.Properties.Settings/setting[@name = 'ETAXSign_TVAN_TVANService']";
            XmlNode node = xmlDoc.SelectSingleNode(xpath);
            return node.InnerText;
        }

        /// <summary>
        /// Opens the service's registration page in the default browser. Any failure to start it is
        /// shown as an error.
        /// </summary>
        private void btDangKyMoi_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("https://register.example/Default.aspx?chanel=register");
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Link không đúng!");
            }
        }


        private void chkViewPdf_CheckedChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Every Sorted handler renumbers STT so the numbers follow the new row order.
        /// </summary>
        private void grvDanhSachChoPhanHoi_Sorted(object sender, EventArgs e)
        {
            DataGridView grv = (DataGridView)sender;
            DienSTT(grv);
        }

        private void dtgDeclaration_Sorted(object sender, EventArgs e)
        {
            DataGridView grv = (DataGridView)sender;
            DienSTT(grv);
        }

        private void dtgDeclarationSend_Sorted(object sender, EventArgs e)
        {
            DataGridView grv = (DataGridView)sender;
            DienSTT(grv);
        }
        private void dtgDeclarationGetData_Sorted(object sender, EventArgs e)
        {
            DataGridView grv = (DataGridView)sender;
            DienSTT(grv);
        }
        /// <summary>
        /// Renumbers STT in display order after a sort.
        /// </summary>
        private void DienSTT(DataGridView grv)
        {
            // Writes 1 to n from the top down. Example: after a sort, the first displayed row
            // always shows STT 1.
            for (int i = 0; i < grv.Rows.Count; i++)
            {
                grv.Rows[i].Cells["STT"].Value = i + 1;
            }
        }

        /// <summary>
        /// Also runs once from frmDeclaration_Load. A fixed embedded document is signed with the
        /// chosen certificate, and the signed bytes are what GetTrinhKy sends to the service.
        /// </summary>
        private void btnLayTrinhky_Click(object sender, EventArgs e)
        {
            // Signs the fixed embedded content with a freshly chosen certificate and passes the
            // result to GetTrinhKy, then reloads the pending grid. A cancelled picker ends the
            // action quietly.
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The notice appears only during the load-time call and only on the first run,
                // because isFirstRun is cleared here.
                if (isLoad && frmMain.isFirstRun)
                {
                    // Cleared before the message is shown, so later loads in the same session skip
                    // it.
                    frmMain.isFirstRun = false;
                    TVANClientXmlDBUtility.MsgBox("Bạn phải có chữ ký số mới thực hiện được chức năng này!");
                }
                Cursor = Cursors.WaitCursor;
                // This certificate is used for this fetch only. It is not stored in card.
                X509Certificate2 cert1 = ESignLibrary.ESign.GetCertificate(this.Handle, title, message);
                // A closed picker returns before any service call, and the finally block restores
                // the cursor.
                if (cert1 == null)
                {
                    return;
                }
                // The local clock is used here, not the service time that the signing actions
                // fetch.
                ESignLibrary.ESign.currentDateTime = DateTime.Now;
                // The same base64 constant appears in TuChoiKy.
                byte[] byteArray = Convert.FromBase64String("JVBERi0xLjIgDQol4uPP0w0KIA0KOSAwIG9iag0KPDwNCi9MZW5ndGggMTAgMCBSDQovRmlsdGVyIC9GbGF0ZURlY29kZSANCj4+DQpzdHJlYW0NCkiJzZDRSsMwFIafIO/we6eyZuckTZPtbtIWBi0UjYKQGxFbJmpliuLb26QM8X6CJBfJyf99ycmFF6xJagWrrMxzwJeCEMd+gFjWBC1dLPeCJFkbl/fTKfwnTqt1CK0xIZyEwFYZ2T+fwT8KnmIxUmJinNKJyUiyW7mZVEQ6I54m2K3ZzFiupvgPaee7JHFuZqyDvxuGBbZdu8D1y+7jYf+2e//C2KOJm9dxfEqqTHMRXZlR0hRJuKwZau6EJa+MOdjpYN/gprq8xVW7aRp0ZY162ySbktoWvxpPZULGxJLSr+G4UuX+QHrcl/rz/2eqvPgGPPWhqg0KZW5kc3RyZWFtDQplbmRvYmoNCjEwIDAgb2JqDQoyNDYNCmVuZG9iag0KNCAwIG9iag0KPDwNCi9UeXBlIC9QYWdlDQovUGFyZW50IDUgMCBSDQovUmVzb3VyY2VzIDw8DQovRm9udCA8PA0KL0YwIDYgMCBSIA0KL0YxIDcgMCBSIA0KPj4NCi9Qcm9jU2V0IDIgMCBSDQo+Pg0KL0NvbnRlbnRzIDkgMCBSDQo+Pg0KZW5kb2JqDQo2IDAgb2JqDQo8PA0KL1R5cGUgL0ZvbnQNCi9TdWJ0eXBlIC9UcnVlVHlwZQ0KL05hbWUgL0YwDQovQmFzZUZvbnQgL0FyaWFsDQovRW5jb2RpbmcgL1dpbkFuc2lFbmNvZGluZw0KPj4NCmVuZG9iag0KNyAwIG9iag0KPDwNCi9UeXBlIC9Gb250DQovU3VidHlwZSAvVHJ1ZVR5cGUNCi9OYW1lIC9GMQ0KL0Jhc2VGb250IC9Cb29rQW50aXF1YSxCb2xkDQovRmlyc3RDaGFyIDMxDQovTGFzdENoYXIgMjU1DQovV2lkdGhzIFsgNzUwIDI1MCAyNzggNDAyIDYwNiA1MDAgODg5IDgzMyAyMjcgMzMzIDMzMyA0NDQgNjA2IDI1MCAzMzMgMjUwIA0KMjk2IDUwMCA1MDAgNTAwIDUwMCA1MDAgNTAwIDUwMCA1MDAgNTAwIDUwMCAyNTAgMjUwIDYwNiA2MDYgNjA2IA0KNDQ0IDc0NyA3NzggNjY3IDcyMiA4MzMgNjExIDU1NiA4MzMgODMzIDM4OSAzODkgNzc4IDYxMSAxMDAwIDgzMyANCjgzMyA2MTEgODMzIDcyMiA2MTEgNjY3IDc3OCA3NzggMTAwMCA2NjcgNjY3IDY2NyAzMzMgNjA2IDMzMyA2MDYgDQo1MDAgMzMzIDUwMCA2MTEgNDQ0IDYxMSA1MDAgMzg5IDU1NiA2MTEgMzMzIDMzMyA2MTEgMzMzIDg4OSA2MTEgDQo1NTYgNjExIDYxMSAzODkgNDQ0IDMzMyA2MTEgNTU2IDgzMyA1MDAgNTU2IDUwMCAzMTAgNjA2IDMxMCA2MDYgDQo3NTAgNTAwIDc1MCAzMzMgNTAwIDUwMCAxMDAwIDUwMCA1MDAgMzMzIDEwMDAgNjExIDM4OSAxMDAwIDc1MCA3NTAgDQo3NTAgNzUwIDI3OCAyNzggNTAwIDUwMCA2MDYgNTAwIDEwMDAgMzMzIDk5OCA0NDQgMzg5IDgzMyA3NTAgNzUwIA0KNjY3IDI1MCAyNzggNTAwIDUwMCA2MDYgNTAwIDYwNiA1MDAgMzMzIDc0NyA0MzggNTAwIDYwNiAzMzMgNzQ3IA0KNTAwIDQwMCA1NDkgMzYxIDM2MSAzMzMgNTc2IDY0MSAyNTAgMzMzIDM2MSA0ODggNTAwIDg4OSA4OTAgODg5IA0KNDQ0IDc3OCA3NzggNzc4IDc3OCA3NzggNzc4IDEwMDAgNzIyIDYxMSA2MTEgNjExIDYxMSAzODkgMzg5IDM4OSANCjM4OSA4MzMgODMzIDgzMyA4MzMgODMzIDgzMyA4MzMgNjA2IDgzMyA3NzggNzc4IDc3OCA3NzggNjY3IDYxMSANCjYxMSA1MDAgNTAwIDUwMCA1MDAgNTAwIDUwMCA3NzggNDQ0IDUwMCA1MDAgNTAwIDUwMCAzMzMgMzMzIDMzMyANCjMzMyA1NTYgNjExIDU1NiA1NTYgNTU2IDU1NiA1NTYgNTQ5IDU1NiA2MTEgNjExIDYxMSA2MTEgNTU2IDYxMSANCjU1NiBdDQovRW5jb2RpbmcgL1dpbkFuc2lFbmNvZGluZw0KL0ZvbnREZXNjcmlwdG9yIDggMCBSDQo+Pg0KZW5kb2JqDQo4IDAgb2JqDQo8PA0KL1R5cGUgL0ZvbnREZXNjcmlwdG9yDQovRm9udE5hbWUgL0Jvb2tBbnRpcXVhLEJvbGQNCi9GbGFncyAxNjQxOA0KL0ZvbnRCQm94IFsgLTI1MCAtMjYwIDEyMzYgOTMwIF0NCi9NaXNzaW5nV2lkdGggNzUwDQovU3RlbVYgMTQ2DQovU3RlbUggMTQ2DQovSXRhbGljQW5nbGUgMA0KL0NhcEhlaWdodCA5MzANCi9YSGVpZ2h0IDY1MQ0KL0FzY2VudCA5MzANCi9EZXNjZW50IDI2MA0KL0xlYWRpbmcgMjEwDQovTWF4V2lkdGggMTAzMA0KL0F2Z1dpZHRoIDQ2MA0KPj4NCmVuZG9iag0KMiAwIG9iag0KWyAvUERGIC9UZXh0ICBdDQplbmRvYmoNCjUgMCBvYmoNCjw8DQovS2lkcyBbNCAwIFIgXQ0KL0NvdW50IDENCi9UeXBlIC9QYWdlcw0KL01lZGlhQm94IFsgMCAwIDYxMiA3OTIgXQ0KPj4NCmVuZG9iag0KMSAwIG9iag0KPDwNCi9DcmVhdG9yICgxNzI1LmZtKQ0KL0NyZWF0aW9uRGF0ZSAoMS1KYW4tMyAxODoxNVBNKQ0KL1RpdGxlICgxNzI1LlBERikNCi9BdXRob3IgKFVua25vd24pDQovUHJvZHVjZXIgKEFjcm9iYXQgUERGV3JpdGVyIDMuMDIgZm9yIFdpbmRvd3MpDQovS2V5d29yZHMgKCkNCi9TdWJqZWN0ICgpDQo+Pg0KZW5kb2JqDQozIDAgb2JqDQo8PA0KL1BhZ2VzIDUgMCBSDQovVHlwZSAvQ2F0YWxvZw0KL0RlZmF1bHRHcmF5IDExIDAgUg0KL0RlZmF1bHRSR0IgIDEyIDAgUg0KPj4NCmVuZG9iag0KMTEgMCBvYmoNClsvQ2FsR3JheQ0KPDwNCi9XaGl0ZVBvaW50IFswLjk1MDUgMSAxLjA4OTEgXQ0KL0dhbW1hIDAuMjQ2OCANCj4+DQpdDQplbmRvYmoNCjEyIDAgb2JqDQpbL0NhbFJHQg0KPDwNCi9XaGl0ZVBvaW50IFswLjk1MDUgMSAxLjA4OTEgXQ0KL0dhbW1hIFswLjI0NjggMC4yNDY4IDAuMjQ2OCBdDQovTWF0cml4IFswLjQzNjEgMC4yMjI1IDAuMDEzOSAwLjM4NTEgMC43MTY5IDAuMDk3MSAwLjE0MzEgMC4wNjA2IDAuNzE0MSBdDQo+Pg0KXQ0KZW5kb2JqDQp4cmVmDQowIDEzDQowMDAwMDAwMDAwIDY1NTM1IGYNCjAwMDAwMDIxNzIgMDAwMDAgbg0KMDAwMDAwMjA0NiAwMDAwMCBuDQowMDAwMDAyMzYzIDAwMDAwIG4NCjAwMDAwMDAzNzUgMDAwMDAgbg0KMDAwMDAwMjA4MCAwMDAwMCBuDQowMDAwMDAwNTE4IDAwMDAwIG4NCjAwMDAwMDA2MzMgMDAwMDAgbg0KMDAwMDAwMTc2MCAwMDAwMCBuDQowMDAwMDAwMDIxIDAwMDAwIG4NCjAwMDAwMDAzNTIgMDAwMDAgbg0KMDAwMDAwMjQ2MCAwMDAwMCBuDQowMDAwMDAyNTQ4IDAwMDAwIG4NCnRyYWlsZXINCjw8DQovU2l6ZSAxMw0KL1Jvb3QgMyAwIFINCi9JbmZvIDEgMCBSDQovSUQgWzw0NzE0OTUxMDQzM2RkNDg4MmYwNWY4YzEyNDIyMzczND48NDcxNDk1MTA0MzNkZDQ4ODJmMDVmOGMxMjQyMjM3MzQ+XQ0KPj4NCnN0YXJ0eHJlZg0KMjcyNg0KJSVFT0YNCg==");
                // The byte overload writes the signed output back into byteArray through the out
                // parameter, and that is what GetTrinhKy receives.
                var result = ESignLibrary.ESign.ETAXSign(cert1, byteArray, out byteArray);
                // When signing fails, nothing is requested from the service.
                if (result)
                {
                    GetTrinhKy(byteArray);
                    // GetTrinhKy already reloads after each declaration. This call also covers the
                    // case where none arrived.
                    Declarationdata();
                }
                else
                {
                    // A failed signature ends the action without contacting the service.
                    TVANClientXmlDBUtility.MsgBox("Không xác thực được chữ ký!");
                    return;
                }

            }
            catch (Exception ex)
            {
                // Any error ends the action with an empty caption in the error box.
                TVANClientXmlDBUtility.ErrorBox(ex, "");
            }
            finally { Cursor = Cursors.Default; }
        }

        /// <summary>
        /// Pulls declarations waiting for signature from the TVAN service, one message per request,
        /// until the service answers with type ";102". signedToken is the signed byte array made in
        /// btnLayTrinhky_Click, and it is passed unchanged to every request.
        /// </summary>
        public void GetTrinhKy(byte[] signedToken)
        {
            try
            {
                string messageID = "";
                byte[] fileContent = new byte[] { };
                // Starts as "1" so the loop runs at least once.
                string replyType = "1";
                string valuesResult = "";
                string messageGet = "";
                TVANService TVAN_Service = TVANClientXmlDBUtility.CreateTVANService();
                MessageBox.Show("t.Url " + TVAN_Service.Url);
                // Counts declaration replies, whether or not their receipt is later confirmed.
                int soLuongTK = 0;
                MessageBox.Show("funtion " + replyType);
                // Each pass handles one reply. ";102" and ";103" end the loop, and any other type
                // is stored as a declaration.
                while (replyType != ";102")
                {
                    Cursor = Cursors.WaitCursor;
                    // kqGui restarts at 0 on every pass, so the progress dialog always shows "0 /
                    // 1" while a stored declaration is on screen.
                    int kqGui = 0;
                    // The same signed token is sent with every request. The service returns one
                    // message per call.
                    valuesResult = TVAN_Service.RequestMsgByTaxCode(signedToken, 1);

                    // The reply arrives compressed and entity-escaped. It is decompressed first,
                    // then the angle brackets are restored so the text parses as XML.
                    valuesResult = ObveDex.Compression.DeCompress(valuesResult);
                    Cursor = Cursors.Default;
                    valuesResult = valuesResult.Replace("&gt;", ">").Replace("&lt;", "<");
                    XmlDocument xmlMessageGet = new XmlDocument();
                    xmlMessageGet.Load(new System.IO.StringReader(valuesResult));
                    // The reply is saved in the current working directory under today's long date.
                    // Each reply therefore overwrites the one before it on the same day.
                    xmlMessageGet.Save(System.DateTime.Today.ToLongDateString() + ".xml");
                    // The reply type decides the branch: ";999" is an error, ";102" and ";103" end
                    // the loop, and anything else is a declaration.
                    replyType = xmlMessageGet.SelectSingleNode("Envelope/Header/Subject/type").InnerText;
                    // ";999" carries an error text from the service. The text is shown and the
                    // whole fetch stops.
                    if (replyType == ";999")
                    {
                        // The service's error text from Body/Content is shown as is.
                        MsgBox(xmlMessageGet.SelectSingleNode("Envelope/Body/Content").InnerText);
                        return;
                    }
                    string MST = "";
                    // For ";102" and ";103" the tax code comes from the To part, and for
                    // declarations from the From part. The subject reference is used when that
                    // value is empty.
                    if (replyType == ";102" || replyType == ";103")
                    {
                        // For the closing types the company's code is read from the To part.
                        MST = xmlMessageGet.SelectSingleNode("Envelope/Header/To/identity").InnerText;
                    }
                    else MST = xmlMessageGet.SelectSingleNode("Envelope/Header/From/identity").InnerText;

                    // The Subject reference is used as a fallback when the identity element is
                    // empty.
                    if (MST.Length == 0) MST = xmlMessageGet.SelectSingleNode("Envelope/Header/Subject/reference").InnerText;
                    // A reply for another tax code switches this form, and frmMain, to that
                    // company's data before the reply is processed.
                    if (MST != frmMain.MSTDoanhNghiep & MST.Length > 0)
                    {
                        // The tax code becomes a folder name in the paths below. It must hold no
                        // invalid file-name characters and must not consist only of dots, such as
                        // "..".
                        if (!IsFolderName(MST))
                        {
                            // An invalid code ends the fetch before any path or static field
                            // changes.
                            TVANClientXmlDBUtility.MsgBox("Mã số thuế không hợp lệ: " + MST);
                            return;
                        }
                        TVANClientXmlDBUtility.MsgBox("Chữ ký số bạn dùng để lấy tờ khai trình có MST: " + MST + "." + Environment.NewLine + "Chương trình sẽ tự động chuyển sang đăng nhập với MST này.");
                        if (MST.Length > 0)
                        {
                            // The caption is written to MdiParent, so the form must have been
                            // opened as an MDI child when a tax code switch happens.
                            MdiParent.Text = "Tờ khai trình ký Update: " + frmMain.LastUpdate + " - MST: " + MST;
                        }
                        else
                        {
                            MdiParent.Text = "Tờ khai trình ký Update: " + frmMain.LastUpdate + "";
                        }
                        // The true flag selects the same SetTitleFont variant used for the
                        // picker's text in frmDeclaration_Load.
                        myApp.SetTitleFont(MdiParent, true);
                        // Only the "\<current tax code>\" segment is replaced. If a path does not
                        // contain it, that path stays as it is while MSTDoanhNghiep still changes.
                        // Both fields are static, so every later read in the form uses the new
                        // paths.
                        xmlDatabasePath = xmlDatabasePath.Replace("\\" + frmMain.MSTDoanhNghiep + "\\", "\\" + MST + "\\");
                        // Example: with current code "A", "\Data\A\FilePDF\" becomes
                        // "\Data\B\FilePDF\" for code "B".
                        filePDFpath = filePDFpath.Replace("\\" + frmMain.MSTDoanhNghiep + "\\", "\\" + MST + "\\");
                        // Updated only after both paths are rewritten, since the Replace calls
                        // search for the old code.
                        frmMain.MSTDoanhNghiep = MST;
                        // The new company's database is created on first use, the same way
                        // frmDeclaration_Load does it.
                        if (!File.Exists(xmlDatabasePath))
                        {
                            if (!TVANClientXmlDBUtility.CreateDataXml(xmlDatabasePath))
                            {
                                TVANClientXmlDBUtility.MsgBox("Không tìm thấy tệp dữ liệu " + xmlDatabasePath + "!");
                                return;
                            }
                        }
                        // The PDF folder under the new code is created the same way as at load.
                        if (!Directory.Exists(Application.StartupPath + filePDFpath)) Directory.CreateDirectory(Application.StartupPath + filePDFpath);

                    }
                    if (replyType == ";102" || replyType == ";103")
                    {
                        // This content is kept only so it can be shown for ";103" after the loop.
                        messageGet = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/content").InnerText;
                        // Leaving the loop here covers ";103" as well, which the while condition
                        // alone would not stop.
                        break;
                    }
                    else
                    {
                        // Counted as soon as a declaration arrives, before its receipt is
                        // confirmed. A failed confirm still prevents the "Không có tờ khai trình
                        // ký" message.
                        soLuongTK++;
                        // The attached file arrives base64-encoded inside the reply.
                        Byte[] dataFile = Convert.FromBase64String(xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AttachDocuments/AttachDocumentItem/AttachedFiles/AttachedFile/content").InnerText);

                        // The reply's own message id, used below to confirm receipt.
                        messageID = xmlMessageGet.SelectSingleNode("Envelope/Header/Reference/messageId").InnerText;
                        // Read before the file is written, because it chooses the file extension.
                        string fileType = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AttachDocuments/AttachDocumentItem/AttachedFiles/AttachedFile/fileType").InnerText;
                        //Luu tam thoi vao file
                        TVANClientXmlDB_File tvanFile = new TVANClientXmlDB_File();

                        // Each stored file gets a new GUID name, so fetching the same declaration
                        // twice never overwrites the first file. fileType picks the extension: "0"
                        // .pdf, "1" .xlsx, "2" .docx, "3" .xml. Any other value leaves the name
                        // without an extension.
                        string filePath = filePDFpath + System.Guid.NewGuid().ToString();
                        if (fileType == "0")
                            filePath += ".pdf";
                        else
                            if (fileType == "1")
                                filePath += ".xlsx";
                        else
                                if (fileType == "2")
                                    filePath += ".docx";
                        else if (fileType == "3")
                            filePath += ".xml";
                        // The file is written before the receipt is confirmed. When the confirm
                        // result is non-zero, the file stays on disk but no record is added.
                        File.WriteAllBytes(Application.StartupPath + filePath, dataFile);
                        // The receipt is confirmed with an empty serial. Only a result of 0 leads
                        // to a stored record.
                        int kqNhanTVAN = TVAN_Service.ConfirmGotMsgByRefWithType(messageID, "", DefaultPass, 2);
                        if (kqNhanTVAN == 0)
                        {

                            tvanFile.filePath = filePath;
                            // Like name, the elements read below have no null check, so each must
                            // be present in a declaration reply. Only createMessageIssue and
                            // lanKeKhai are checked first.
                            tvanFile.name = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/name").InnerText;
                            tvanFile.year = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/year").InnerText;
                            tvanFile.period = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/period").InnerText;
                            // The local record keeps the service's reference. Ky later finds the
                            // record by this REF when it marks it as signed.
                            tvanFile.REF = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/reference").InnerText;
                            // Subject/type must have the form "sendType;type". Without a ';',
                            // index [1] throws and the outer catch ends the fetch.
                            tvanFile.sendType = xmlMessageGet.SelectSingleNode("Envelope/Header/Subject/type").InnerText.Split(';')[0];
                            tvanFile.type = xmlMessageGet.SelectSingleNode("Envelope/Header/Subject/type").InnerText.Split(';')[1];
                            tvanFile.sendFunction = xmlMessageGet.SelectSingleNode("Envelope/Header/Subject/function").InnerText;
                            // The receiving office's code and name come from the To part of the
                            // header.
                            tvanFile.toCode = xmlMessageGet.SelectSingleNode("Envelope/Header/To/identity").InnerText;
                            tvanFile.toName = xmlMessageGet.SelectSingleNode("Envelope/Header/To/name").InnerText;
                            tvanFile.fileType = fileType;
                            // New records start unsigned with status "0", which places them in the
                            // pending list.
                            tvanFile.isSign = "0";
                            tvanFile.status = "0";
                            // loaiTK is the element TaoMsg writes from loaiToKhai, read back into
                            // the same field.
                            tvanFile.loaiToKhai = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/loaiTK").InnerText;
                             // The local id is a fresh GUID, independent of the REF the service
                             // sent.
                             tvanFile.id = System.Guid.NewGuid().ToString();
                            // A missing createMessageIssue leaves ngayKeKhai empty instead of
                            // failing.
                            if (xmlMessageGet.SelectSingleNode("Envelope/Header/SendApplication/createMessageIssue") != null)
                                tvanFile.ngayKeKhai = xmlMessageGet.SelectSingleNode("Envelope/Header/SendApplication/createMessageIssue").InnerText;
                            else tvanFile.ngayKeKhai = "";
                            if (xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/lanKeKhai") != null)
                            {
                                string value = xmlMessageGet.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/lanKeKhai").InnerText;
                                int lanke = 1;
                                // A non-numeric lanKeKhai counts as the first filing, so "x" gives
                                // 1. When the element is absent, the field is left unset.
                                if (!int.TryParse(value, out lanke)) lanke = 1;
                                tvanFile.lanKeKhai = lanke.ToString().Trim();
                            }
                            // Uses the default DateTime format of the current culture, unlike the
                            // fixed pattern used for dateSign.
                            tvanFile.dateCreate = System.DateTime.Now.ToString();
                            // The record is appended to the database at the current, possibly
                            // switched, path.
                            TVANClientXmlDBUtility.AppendFileToDataTraVeXML(xmlDatabasePath, tvanFile);
                            // A modal progress dialog appears for every stored declaration. Its
                            // stop flag ends the whole fetch, not just this message.
                            frmTienTrinhGui ftTrinh = new frmTienTrinhGui(); //form cho biet tien trinh gui
                            ftTrinh.Text = "Tiến trình lấy tờ khai";
                            // The dialog always shows one declaration, because a new one is made
                            // for each reply.
                            ftTrinh.soTK = 1;
                            ftTrinh.lbTKDangGui.Text = tvanFile.name;
                            kqGui++;
                            ftTrinh.SoTKHoanThanh = kqGui;
                            ftTrinh.lbKetQua.Text = string.Format("Đã lấy thành công: {0} / {1} tờ khai", ftTrinh.SoTKHoanThanh - 1, ftTrinh.soTK);
                            ftTrinh.ShowDialog();
                            // Stopping ends the fetch at once. The pending list is then not
                            // reloaded until the caller reloads it.
                            if (ftTrinh.stop)
                            {
                                break;
                            }
                        }
                        // The pending list is reloaded after every declaration reply, so new
                        // declarations appear as they arrive.
                        Declarationdata();
                    }
                }
                // ";102" with nothing stored means the queue was empty from the start.
                if (replyType == ";102" && soLuongTK <= 0)
                {
                    // Shown only after a ";102" reply when no declaration arrived during this
                    // fetch.
                    TVANClientXmlDBUtility.MsgBox("Không có tờ khai trình ký");
                }
                if (replyType == ";103")
                {
                    // For ";103" the content text read before the loop ended is shown to the user.
                    TVANClientXmlDBUtility.MsgBox(messageGet);
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a missing element or a decompression failure, ends the
                // fetch here with an error box.
                TVANClientXmlDBUtility.ErrorBox(ex, "lỗi khi lấy tờ khai");
            }
            finally { Cursor = Cursors.Default; }

        }

        /// <summary>
        /// Example: "12345" passes, "a/b" fails because '/' is an invalid file name character, and
        /// "..." fails because nothing is left once dots are trimmed.
        /// </summary>
        private static bool IsFolderName(string name)
        {
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.Trim('.').Length > 0;
        }

        /// <summary>
        /// Returns the ticked declarations to the TVAN service. If the user agrees, unsigned ones
        /// are signed first. Ticked rows whose file is missing count as unsigned.
        /// </summary>
        private void btnGuiketQua_Click(object sender, EventArgs e)
        {
            try
            {

                Cursor = Cursors.WaitCursor;

                // Makes sure the "data" folder under the startup path exists, the same as in
                // btnSend_Click.
                if (!Directory.Exists(Application.StartupPath + "\\data")) Directory.CreateDirectory(Application.StartupPath + "\\data");
                SortedList mangToKhaiChuaKy = new SortedList();
                // Splits the ticked rows into those ready to send and those still to be signed,
                // and recounts soTKDaChon.
                SortedList mangToKhaiGui = MangToKhaiGui(ref mangToKhaiChuaKy);
                // Becomes false only after the test-mode dialog is accepted. No certificate is
                // asked for after that.
                bool showPassCertificate = true;
                bool isGetCurentTime = false;
                // The difference is the number of ticked rows that are not yet signed.
                if (soTKDaChon - mangToKhaiGui.Count > 0)
                {
                    frmMsgBox fMsg = new frmMsgBox();
                    fMsg.TopMost = true;
                    fMsg.StyleMessage = (int)MsgBoxStyle.MsgBoxQuestion;
                    fMsg.Message = (soTKDaChon - mangToKhaiGui.Count).ToString() + " tờ khai chưa ký. Bạn có ký để tiếp tục tiến hành gửi các tờ khai này không?";
                    myApp.SetTitleFont(fMsg, false);
                    fMsg.ShowDialog();
                    if (fMsg.ResultMessage == (int)System.Windows.Forms.DialogResult.Yes)
                    {
                        XmlDocument xml = new XmlDocument();
                        xml.Load(xmlDatabasePath);
                        for (int i = 0; i < mangToKhaiChuaKy.Count; i++)
                        {
                            string filePath = string.Empty;                            
                            // The record must exist in the database, because the chained lookup
                            // throws otherwise.
                            string fileType = xml.SelectSingleNode("Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']").SelectSingleNode("fileType").InnerText;
                            
                                // Unlike btnSend_Click, the stored file is signed as it is,
                                // without being rebuilt first.
                                filePath = Application.StartupPath + xml.SelectSingleNode("Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']").SelectSingleNode("filePath").InnerText;
                            
                            // A missing file skips the record with a message, and the record is
                            // left unchanged.
                            if (!File.Exists(filePath))
                            {
                                TVANClientXmlDBUtility.MsgBox("Tệp nội dung của tờ khai " + ((ArrayList)mangToKhaiChuaKy.GetByIndex(i))[2].ToString() + " không tồn tại.");
                                continue;
                            }
                            // Service time is fetched once for the whole batch. On failure the
                            // user can choose the local clock or stop.
                            if (!isTest && !isGetCurentTime)
                            {
                                try
                                {
                                    // The proxy is made with its constructor here, while the other
                                    // service calls in this form use CreateTVANService.
                                    TVANService TVAN_Service = new TVANService();
                                    ESignLibrary.ESign.currentDateTime = TVAN_Service.GetCurrentDateTime();
                                    isGetCurentTime = true;
                                }
                                catch (Exception ex)
                                {
                                    frmMsgBox fmsgbox = new frmMsgBox();
                                    fmsgbox.TopMost = true;
                                    fmsgbox.StyleMessage = (int)TSD.Util.MsgBoxStyle.MsgBoxQuestion;
                                    fmsgbox.Message = "Không kết nối được với TVAN để lấy giờ ký." + Environment.NewLine + "Bạn có tiếp tục ký các tờ khai đã chọn với giờ hiện tại của máy không?";
                                    myApp.SetTitleFont(fmsgbox, false);
                                    fmsgbox.ShowDialog();
                                    if (fmsgbox.ResultMessage == (int)System.Windows.Forms.DialogResult.Yes)
                                    {
                                        ESignLibrary.ESign.currentDateTime = DateTime.Now;
                                        isGetCurentTime = true;
                                    }
                                    else
                                    {
                                        Cursor = Cursors.Default;
                                        return;
                                    }
                                }

                            }
                            // Looks up a cached certificate again by serial number and keeps the
                            // cached object when nothing is found.
                            if (card != null)
                            {
                                X509Certificate2 cert1 = ESign.FindCertificate(StoreLocation.CurrentUser, StoreName.My, X509FindType.FindBySerialNumber, card.SerialNumber);
                                if (cert1 != null)
                                {
                                    card = cert1;
                                }
                            }
                            // The certificate is asked for once. A cancelled prompt leaves card
                            // null, and the loop stops with a message.
                            if (card == null & showPassCertificate)
                            {
                                if (isTest & ESignLibrary.ESign.NumberOfWindowCertificate() == 0)
                                {
                                    frmChonChuKySo f = new frmChonChuKySo();
                                    f.ShowDialog();
                                    if (f.OK)
                                    {
                                        card = null;
                                        showPassCertificate = false;
                                    }
                                    else
                                    {
                                        Cursor = Cursors.Default;
                                        // break ends signing, but declarations already signed in
                                        // this run are still returned below.
                                        break;
                                    }
                                }
                                else
                                    card = ESignLibrary.ESign.GetCertificate(this.Handle);
                            }
                            if (card == null & showPassCertificate)
                            {
                                TVANClientXmlDBUtility.MsgBox("Bạn phải chọn chữ ký số để ký.");
                                break;
                            }
                            // kyTK starts true, so a null card or an unknown fileType still counts
                            // as signed below.
                            bool kyTK = true;
                            // Types "0" to "2" are signed here. Type "3" goes through Ky, which
                            // finds the record by id and updates it by ref.
                            if (fileType == "0" & card != null)
                                kyTK = ESignLibrary.ESign.ETAXSign(card, filePath, filePath);
                            else
                                if (fileType == "1" & card != null)
                                    kyTK = ESignLibrary.ESign.SignOfficeDocument(filePath, card);
                                else
                                    if (fileType == "2" & card != null)
                                        kyTK = ESignLibrary.ESign.SignOfficeDocument(filePath, card);
                                    else
                                        if (fileType == "3" & card != null)
                                            kyTK = Ky("", filePath, mangToKhaiChuaKy.GetKey(i).ToString(), xml.SelectSingleNode("Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']").SelectSingleNode("ref").InnerText, fileType);
                            if (kyTK)
                            {
                                String expression = "Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']";
                                // The database is reloaded because Ky, or an earlier pass, may
                                // have saved it since it was first loaded.
                                xml.Load(xmlDatabasePath);
                                XmlNode node = xml.SelectSingleNode(expression);
                                node.SelectSingleNode("isSign").InnerText = "1";
                                node.SelectSingleNode("status").InnerText = "1";
                                // The stored path is kept relative to StartupPath, because every
                                // reader prepends it.
                                node.SelectSingleNode("filePath").InnerText = filePath.Replace(Application.StartupPath, "");
                                node.SelectSingleNode("dateSign").InnerText = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                                xml.Save(xmlDatabasePath);
                                // The freshly signed file is packed and joins the send list under
                                // its id.
                                ArrayList msg = TaoMsg(mangToKhaiChuaKy.GetKey(i).ToString(), filePath, false);
                                mangToKhaiGui.Add(mangToKhaiChuaKy.GetKey(i).ToString(), msg);
                            }
                            else
                            {
                                // Shows the declaration name taken from item 2 of the unsigned
                                // entry.
                                TVANClientXmlDBUtility.MsgBox("Không ký được tờ khai " + ((ArrayList)mangToKhaiChuaKy.GetByIndex(i))[2].ToString());
                                String expression = "Envelope/Database/Years/File[id='" + mangToKhaiChuaKy.GetKey(i).ToString() + "']";
                                xml.Load(xmlDatabasePath);
                                XmlNode node = xml.SelectSingleNode(expression);
                                // A failed signature only clears isSign. Status is left as it was.
                                node.SelectSingleNode("isSign").InnerText = "0";
                                xml.Save(xmlDatabasePath);
                            }
                        }

                    }
                    else
                    {
                        Cursor = Cursors.Default;
                        return;
                    }
                }
                // Reloading clears the ticks. Rows are re-ticked by id, so a change in row order
                // does not matter here.
                Declarationdata();
                // The cell name is "ID", matched against the ids used as send-list keys.
                for (int i = 0; i < dtgDeclaration.Rows.Count; i++)
                {
                    if (mangToKhaiGui.ContainsKey(dtgDeclaration.Rows[i].Cells["ID"].Value.ToString()))
                    {
                        dtgDeclaration.Rows[i].Cells[0].Value = true;
                    }
                }

                // Checked after signing. With nothing ticked, both lists were empty and no signing
                // took place.
                if (soTKDaChon == 0)
                {
                    TVANClientXmlDBUtility.MsgBox("Bạn phải chọn các tờ khai trả về.");
                    Cursor = Cursors.Default;
                    return;
                }
                // Returns without a message when the ticked rows were neither signed nor signable.
                if (mangToKhaiGui.Count == 0) return;
                this.mangToKhaiGui = mangToKhaiGui;
                int tkHoanThanh = 0;
                // GuiToKhai reports its results in its own dialogs, and its return value is
                // ignored.
                GuiToKhai(mangToKhaiGui, GuiSerial, ref tkHoanThanh);
                // Returned records now have status "2" and drop out of the pending list.
                Declarationdata();
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                // The error box names the return action. The finally block resets the cursor
                // again.
                Cursor = Cursors.Default;
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi trả tờ khai.");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void btTuChoi_Click(object sender, EventArgs e)
        {
            TuChoiKy();
        }
        /// <summary>
        /// Refuses the ticked declarations. Their REFs go to the service in one call, and on
        /// success each record gets status "-3", which keeps it out of both lists.
        /// </summary>
        private void TuChoiKy()
        {
            try
            {
                // The finally block restores the cursor on every return below.
                Cursor = Cursors.WaitCursor;
                // The tick count is rebuilt from the grid here rather than taken from the running
                // count kept in CellBeginEdit.
                soTKDaChon = 0;
                SortedList mangToKhaiChuaKy = new SortedList();
                XmlDocument xml = new XmlDocument();
                xml.Load(xmlDatabasePath);
                // Walks the pending grid in row order. The REF cell of each ticked row becomes a
                // key.
                for (int i = 0; i < dtgDeclaration.Rows.Count; i++)
                {
                    if (Convert.ToBoolean(dtgDeclaration.Rows[i].Cells[0].Value))
                    {
                        soTKDaChon++;
                        
                        // Keys are REFs. Two ticked rows with the same REF make Add throw, and the
                        // action then ends with the error shown.
                        mangToKhaiChuaKy.Add(dtgDeclaration.Rows[i].Cells["REF"].Value.ToString(), ""); 
                    }
                }
                // Nothing ticked ends the action with a message before any confirmation.
                if (soTKDaChon == 0)
                {
                    Cursor = Cursors.Default;
                    TVANClientXmlDBUtility.MsgBox("Bạn phải chọn các tờ khai từ chối ký.");
                    return;
                }
                frmMsgBox fMsg = new frmMsgBox();
                fMsg.TopMost = true;
                fMsg.StyleMessage = (int)MsgBoxStyle.MsgBoxQuestion;
                fMsg.Message = "Các tờ khai từ chối ký sẽ được xóa khỏi hệ thống." + Environment.NewLine + "Kết quả [Từ chối ký] được trả về cho người trình ký." + Environment.NewLine + "Bạn có tiếp tục tiến hành từ chối ký các tờ khai đã chọn không?";
                myApp.SetTitleFont(fMsg, false);
                fMsg.ShowDialog();
                // Any answer other than Yes ends the action, and no certificate is asked for.
                if (fMsg.ResultMessage != (int)System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
                // A cached certificate is looked up again in the CurrentUser personal store by
                // serial number. When nothing is found, the cached object is kept.
                if (card != null)
                {
                    X509Certificate2 cert1 = ESign.FindCertificate(StoreLocation.CurrentUser, StoreName.My, X509FindType.FindBySerialNumber, card.SerialNumber);
                    if (cert1 != null)
                    {
                        card = cert1;
                    }
                }
                if (card == null)
                {
                    
                    // The certificate picked here stays in card and is reused by later signing in
                    // this form until it closes.
                    card = ESignLibrary.ESign.GetCertificate(this.Handle,title,message);
                    
                }
                // A closed picker ends the action without a message.
                if (card == null)
                {
                    return;
                }

                // As in btnLayTrinhky_Click, the fixed embedded document is signed with the local
                // clock, and the signed bytes go with the request.
                ESignLibrary.ESign.currentDateTime = DateTime.Now;
                // The same embedded constant that btnLayTrinhky_Click signs.
                byte[] byteArray = Convert.FromBase64String("JVBERi0xLjIgDQol4uPP0w0KIA0KOSAwIG9iag0KPDwNCi9MZW5ndGggMTAgMCBSDQovRmlsdGVyIC9GbGF0ZURlY29kZSANCj4+DQpzdHJlYW0NCkiJzZDRSsMwFIafIO/we6eyZuckTZPtbtIWBi0UjYKQGxFbJmpliuLb26QM8X6CJBfJyf99ycmFF6xJagWrrMxzwJeCEMd+gFjWBC1dLPeCJFkbl/fTKfwnTqt1CK0xIZyEwFYZ2T+fwT8KnmIxUmJinNKJyUiyW7mZVEQ6I54m2K3ZzFiupvgPaee7JHFuZqyDvxuGBbZdu8D1y+7jYf+2e//C2KOJm9dxfEqqTHMRXZlR0hRJuKwZau6EJa+MOdjpYN/gprq8xVW7aRp0ZY162ySbktoWvxpPZULGxJLSr+G4UuX+QHrcl/rz/2eqvPgGPPWhqg0KZW5kc3RyZWFtDQplbmRvYmoNCjEwIDAgb2JqDQoyNDYNCmVuZG9iag0KNCAwIG9iag0KPDwNCi9UeXBlIC9QYWdlDQovUGFyZW50IDUgMCBSDQovUmVzb3VyY2VzIDw8DQovRm9udCA8PA0KL0YwIDYgMCBSIA0KL0YxIDcgMCBSIA0KPj4NCi9Qcm9jU2V0IDIgMCBSDQo+Pg0KL0NvbnRlbnRzIDkgMCBSDQo+Pg0KZW5kb2JqDQo2IDAgb2JqDQo8PA0KL1R5cGUgL0ZvbnQNCi9TdWJ0eXBlIC9UcnVlVHlwZQ0KL05hbWUgL0YwDQovQmFzZUZvbnQgL0FyaWFsDQovRW5jb2RpbmcgL1dpbkFuc2lFbmNvZGluZw0KPj4NCmVuZG9iag0KNyAwIG9iag0KPDwNCi9UeXBlIC9Gb250DQovU3VidHlwZSAvVHJ1ZVR5cGUNCi9OYW1lIC9GMQ0KL0Jhc2VGb250IC9Cb29rQW50aXF1YSxCb2xkDQovRmlyc3RDaGFyIDMxDQovTGFzdENoYXIgMjU1DQovV2lkdGhzIFsgNzUwIDI1MCAyNzggNDAyIDYwNiA1MDAgODg5IDgzMyAyMjcgMzMzIDMzMyA0NDQgNjA2IDI1MCAzMzMgMjUwIA0KMjk2IDUwMCA1MDAgNTAwIDUwMCA1MDAgNTAwIDUwMCA1MDAgNTAwIDUwMCAyNTAgMjUwIDYwNiA2MDYgNjA2IA0KNDQ0IDc0NyA3NzggNjY3IDcyMiA4MzMgNjExIDU1NiA4MzMgODMzIDM4OSAzODkgNzc4IDYxMSAxMDAwIDgzMyANCjgzMyA2MTEgODMzIDcyMiA2MTEgNjY3IDc3OCA3NzggMTAwMCA2NjcgNjY3IDY2NyAzMzMgNjA2IDMzMyA2MDYgDQo1MDAgMzMzIDUwMCA2MTEgNDQ0IDYxMSA1MDAgMzg5IDU1NiA2MTEgMzMzIDMzMyA2MTEgMzMzIDg4OSA2MTEgDQo1NTYgNjExIDYxMSAzODkgNDQ0IDMzMyA2MTEgNTU2IDgzMyA1MDAgNTU2IDUwMCAzMTAgNjA2IDMxMCA2MDYgDQo3NTAgNTAwIDc1MCAzMzMgNTAwIDUwMCAxMDAwIDUwMCA1MDAgMzMzIDEwMDAgNjExIDM4OSAxMDAwIDc1MCA3NTAgDQo3NTAgNzUwIDI3OCAyNzggNTAwIDUwMCA2MDYgNTAwIDEwMDAgMzMzIDk5OCA0NDQgMzg5IDgzMyA3NTAgNzUwIA0KNjY3IDI1MCAyNzggNTAwIDUwMCA2MDYgNTAwIDYwNiA1MDAgMzMzIDc0NyA0MzggNTAwIDYwNiAzMzMgNzQ3IA0KNTAwIDQwMCA1NDkgMzYxIDM2MSAzMzMgNTc2IDY0MSAyNTAgMzMzIDM2MSA0ODggNTAwIDg4OSA4OTAgODg5IA0KNDQ0IDc3OCA3NzggNzc4IDc3OCA3NzggNzc4IDEwMDAgNzIyIDYxMSA2MTEgNjExIDYxMSAzODkgMzg5IDM4OSANCjM4OSA4MzMgODMzIDgzMyA4MzMgODMzIDgzMyA4MzMgNjA2IDgzMyA3NzggNzc4IDc3OCA3NzggNjY3IDYxMSANCjYxMSA1MDAgNTAwIDUwMCA1MDAgNTAwIDUwMCA3NzggNDQ0IDUwMCA1MDAgNTAwIDUwMCAzMzMgMzMzIDMzMyANCjMzMyA1NTYgNjExIDU1NiA1NTYgNTU2IDU1NiA1NTYgNTQ5IDU1NiA2MTEgNjExIDYxMSA2MTEgNTU2IDYxMSANCjU1NiBdDQovRW5jb2RpbmcgL1dpbkFuc2lFbmNvZGluZw0KL0ZvbnREZXNjcmlwdG9yIDggMCBSDQo+Pg0KZW5kb2JqDQo4IDAgb2JqDQo8PA0KL1R5cGUgL0ZvbnREZXNjcmlwdG9yDQovRm9udE5hbWUgL0Jvb2tBbnRpcXVhLEJvbGQNCi9GbGFncyAxNjQxOA0KL0ZvbnRCQm94IFsgLTI1MCAtMjYwIDEyMzYgOTMwIF0NCi9NaXNzaW5nV2lkdGggNzUwDQovU3RlbVYgMTQ2DQovU3RlbUggMTQ2DQovSXRhbGljQW5nbGUgMA0KL0NhcEhlaWdodCA5MzANCi9YSGVpZ2h0IDY1MQ0KL0FzY2VudCA5MzANCi9EZXNjZW50IDI2MA0KL0xlYWRpbmcgMjEwDQovTWF4V2lkdGggMTAzMA0KL0F2Z1dpZHRoIDQ2MA0KPj4NCmVuZG9iag0KMiAwIG9iag0KWyAvUERGIC9UZXh0ICBdDQplbmRvYmoNCjUgMCBvYmoNCjw8DQovS2lkcyBbNCAwIFIgXQ0KL0NvdW50IDENCi9UeXBlIC9QYWdlcw0KL01lZGlhQm94IFsgMCAwIDYxMiA3OTIgXQ0KPj4NCmVuZG9iag0KMSAwIG9iag0KPDwNCi9DcmVhdG9yICgxNzI1LmZtKQ0KL0NyZWF0aW9uRGF0ZSAoMS1KYW4tMyAxODoxNVBNKQ0KL1RpdGxlICgxNzI1LlBERikNCi9BdXRob3IgKFVua25vd24pDQovUHJvZHVjZXIgKEFjcm9iYXQgUERGV3JpdGVyIDMuMDIgZm9yIFdpbmRvd3MpDQovS2V5d29yZHMgKCkNCi9TdWJqZWN0ICgpDQo+Pg0KZW5kb2JqDQozIDAgb2JqDQo8PA0KL1BhZ2VzIDUgMCBSDQovVHlwZSAvQ2F0YWxvZw0KL0RlZmF1bHRHcmF5IDExIDAgUg0KL0RlZmF1bHRSR0IgIDEyIDAgUg0KPj4NCmVuZG9iag0KMTEgMCBvYmoNClsvQ2FsR3JheQ0KPDwNCi9XaGl0ZVBvaW50IFswLjk1MDUgMSAxLjA4OTEgXQ0KL0dhbW1hIDAuMjQ2OCANCj4+DQpdDQplbmRvYmoNCjEyIDAgb2JqDQpbL0NhbFJHQg0KPDwNCi9XaGl0ZVBvaW50IFswLjk1MDUgMSAxLjA4OTEgXQ0KL0dhbW1hIFswLjI0NjggMC4yNDY4IDAuMjQ2OCBdDQovTWF0cml4IFswLjQzNjEgMC4yMjI1IDAuMDEzOSAwLjM4NTEgMC43MTY5IDAuMDk3MSAwLjE0MzEgMC4wNjA2IDAuNzE0MSBdDQo+Pg0KXQ0KZW5kb2JqDQp4cmVmDQowIDEzDQowMDAwMDAwMDAwIDY1NTM1IGYNCjAwMDAwMDIxNzIgMDAwMDAgbg0KMDAwMDAwMjA0NiAwMDAwMCBuDQowMDAwMDAyMzYzIDAwMDAwIG4NCjAwMDAwMDAzNzUgMDAwMDAgbg0KMDAwMDAwMjA4MCAwMDAwMCBuDQowMDAwMDAwNTE4IDAwMDAwIG4NCjAwMDAwMDA2MzMgMDAwMDAgbg0KMDAwMDAwMTc2MCAwMDAwMCBuDQowMDAwMDAwMDIxIDAwMDAwIG4NCjAwMDAwMDAzNTIgMDAwMDAgbg0KMDAwMDAwMjQ2MCAwMDAwMCBuDQowMDAwMDAyNTQ4IDAwMDAwIG4NCnRyYWlsZXINCjw8DQovU2l6ZSAxMw0KL1Jvb3QgMyAwIFINCi9JbmZvIDEgMCBSDQovSUQgWzw0NzE0OTUxMDQzM2RkNDg4MmYwNWY4YzEyNDIyMzczND48NDcxNDk1MTA0MzNkZDQ4ODJmMDVmOGMxMjQyMjM3MzQ+XQ0KPj4NCnN0YXJ0eHJlZg0KMjcyNg0KJSVFT0YNCg==");
                // The signed bytes replace byteArray and go to RefuseSignMsg as proof of the
                // refusing certificate.
                var result = ESignLibrary.ESign.ETAXSign(card, byteArray, out byteArray);
                if (result)
                {
                    string chuoiRef = "";
                    // Builds a comma-separated REF list. Example: keys "A" and "B" give "A,B".
                    for (int i = 0; i < mangToKhaiChuaKy.Count; i++)
                    {
                        // SortedList returns keys in sorted order, so REFs "B" and "A" are sent as
                        // "A,B".
                        chuoiRef = (chuoiRef == "") ? mangToKhaiChuaKy.GetKey(i).ToString() : chuoiRef + "," + mangToKhaiChuaKy.GetKey(i).ToString();
                    }
                    TVANService TVAN_Service =TVANClientXmlDBUtility.CreateTVANService();
                    // One call refuses every ticked declaration. The reply comes back compressed.
                    string kq = TVAN_Service.RefuseSignMsg(byteArray,chuoiRef);
                    // The reply is decompressed and parsed directly, without the entity unescaping
                    // that GuiToKhai and GetTrinhKy apply.
                    kq = ObveDex.Compression.DeCompress(kq);
                    XmlDocument xmlKQ = new XmlDocument();
                    xmlKQ.Load(new System.IO.StringReader(kq));
                    // Only reply type ";100" counts as accepted. Otherwise the declaration content
                    // is shown if present, else the whole body text, and no record changes.
                    if (xmlKQ.SelectSingleNode("Envelope/Header/Subject/type").InnerText != ";100")
                    {
                        Cursor = Cursors.Default;
                        // Prefers the declaration content text when it is present, and otherwise
                        // shows the whole Body/Content.
                        if (xmlKQ.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/content")!=null)
                        MsgBox(xmlKQ.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/content").InnerText);
                        else
                            MsgBox(xmlKQ.SelectSingleNode("Envelope/Body/Content").InnerText);
                        return;
                    }
                   
                        // Records are updated by REF, one call per ticked declaration, in sorted
                        // key order.
                        for (int i = 0; i < mangToKhaiChuaKy.Count; i++)
                        {
                            // Status "-3" is excluded by the pending query in Declarationdata and
                            // lies below the '2' floor of the completed filter.
                            TVANClientXmlDBUtility.UpdateStatusDataFromXMLByRef(xmlDatabasePath, mangToKhaiChuaKy.GetKey(i).ToString(), "-3");

                            // The pause adds 100 ms per record. Example: refusing 5 declarations
                            // adds half a second.
                            Thread.Sleep(100);

                        }
                        Cursor = Cursors.Default;
                        // The confirmation comes before the reload, so the refused rows disappear
                        // only after the user closes it.
                        MsgBox("Đã từ chối ký các tờ khai được chọn");
                        Declarationdata();
                }
                else
                {
                    Cursor = Cursors.Default;
                    // A failed signature ends the action without contacting the service, and no
                    // record changes.
                    TVANClientXmlDBUtility.MsgBox("Không xác thực được chữ ký!");
                    return;
                }

            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi từ chối ký tờ khai.");
            }
            finally { Cursor = Cursors.Default; }
        
        }
    }
}
