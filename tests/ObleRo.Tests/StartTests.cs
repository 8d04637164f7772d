using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ObleRo;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// P2: logging in by tax code, as frmMain's KhoiTao runs it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ValidateTaxCode_ChecksTheTenthDigit()
        {
            Assert.True(TVANClientXmlDBUtility.ValidateTaxCode("0123456787"));
            Assert.False(TVANClientXmlDBUtility.ValidateTaxCode("0123456788"));
            Assert.True(TVANClientXmlDBUtility.ValidateTaxCode("0123456787-001"));
            Assert.False(TVANClientXmlDBUtility.ValidateTaxCode("0123456787-01"));
        }

        [Fact]
        public void Login_WithAValidTaxCode_CreatesTheRecordFile()
        {
            string mst = "0123456787";
            string dir = Path.Combine(Path.GetTempPath(), "oblero-login-" + Guid.NewGuid().ToString("N"));
            frmMain.MSTDoanhNghiep = "MST";
            frmDeclaration.myApp = new TSD.Util.clsMyApp();
            frmDeclaration.xmlDatabasePath = dir + @"\Data\MST\ManageDatabase.xml";
            using (FenroTix.frmLogin frm = new FenroTix.frmLogin())
            {
                frm.Show();
                ((ComboBox)Field(frm, "cmbMST")).Text = mst;
                ((Button)Field(frm, "btLogin")).PerformClick();
                Assert.False(frm.isClose);
            }
            Assert.Equal(mst, frmMain.MSTDoanhNghiep);
            string db = Path.Combine(dir, "Data", mst, "ManageDatabase.xml");
            Assert.True(File.Exists(db));
            XmlDocument doc = new XmlDocument();
            doc.Load(db);
            Assert.NotNull(doc.SelectSingleNode("/Envelope/Database/Years"));
            Directory.Delete(dir, true);
        }

        internal static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }
    }
}
