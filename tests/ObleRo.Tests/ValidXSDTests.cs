/*
 * Tests schema validation by writing a small schema and a wrapped XML document into a fresh temp
 * directory, passing both paths to ValidXSD.Check, and reading back the messages in
 * ValidXSD.listError. The constructor creates the directory and schema, Dispose deletes it
 * recursively, and each Check call overwrites the same tk.xml.
 */
using System;
using System.IO;
using Xunit;

namespace ObleRo.Tests
{
    // L7: ValidXSD.Check validates an HTKK declaration against its schema and lists the errors.
    public class ValidXSDTests : IDisposable
    {
        const string Xsd =
@"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='http://kekhaithue.gdt.gov.vn/TKhaiThue'
  targetNamespace='http://kekhaithue.gdt.gov.vn/TKhaiThue' elementFormDefault='qualified'>
 <xs:element name='HSoThueDTu'><xs:complexType><xs:sequence>
  <xs:element name='TTinChung'><xs:complexType><xs:sequence>
   <xs:element name='mst' type='xs:string'/>
   <xs:element name='kyKKhai' type='xs:string'/>
  </xs:sequence></xs:complexType></xs:element>
  <xs:element name='ct21' type='xs:decimal'/>
 </xs:sequence></xs:complexType></xs:element>
</xs:schema>";

        /// <summary>
        /// A new GUID per instance keeps each test's files apart from other runs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "oblero-xsd-" + Guid.NewGuid().ToString("N"));

        public ValidXSDTests() { Directory.CreateDirectory(dir); File.WriteAllText(Path.Combine(dir, "tk.xsd"), Xsd); }
        public void Dispose() { Directory.Delete(dir, true); }

        string Check(string body)
        {
            string xml = Path.Combine(dir, "tk.xml");
            File.WriteAllText(xml, "<HSoThueDTu xmlns='http://kekhaithue.gdt.gov.vn/TKhaiThue'>" + body + "</HSoThueDTu>");
            ValidXSD.Check(xml, Path.Combine(dir, "tk.xsd"));
            // Messages are joined by newlines, so an empty list yields "", which the passing test
            // expects.
            return string.Join("\n", ValidXSD.listError.ConvertAll(e => e.Message));
        }

        [Fact]
        public void DeclarationThatFitsItsSchemaPasses()
        {
            Assert.Equal("", Check("<TTinChung><mst>0100231226</mst><kyKKhai>05/2013</kyKKhai></TTinChung><ct21>1500</ct21>"));
        }

        [Fact]
        public void MissingOrWrongElementFailsWithItsErrorsListed()
        {
            Assert.Contains("kyKKhai", Check("<TTinChung><mst>0100231226</mst></TTinChung><ct21>1500</ct21>"));
            Assert.Contains("ct21", Check("<TTinChung><mst>0100231226</mst><kyKKhai>05/2013</kyKKhai></TTinChung><ct21>abc</ct21>"));
            // This reads the list after the second call: the non-decimal ct21 must give exactly
            // one error, so the list holds only that run's errors.
            Assert.Single(ValidXSD.listError);
        }
    }
}
