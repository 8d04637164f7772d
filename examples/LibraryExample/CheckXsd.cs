using System;
using System.IO;

namespace LibraryExample
{
    /// <summary>
    /// L7: a declaration checked against its schema with ValidXSD, once as it fits and once with
    /// an element missing.
    /// </summary>
    static class CheckXsd
    {
        /// <summary>
        /// elementFormDefault='qualified' puts the child elements in the target namespace as well;
        /// the default xmlns in the test XML supplies it.
        /// </summary>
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

        public static bool Run(string startupPath)
        {
            // Both files are overwritten on every run.
            string xsd = Path.Combine(startupPath, "example.xsd"), xml = Path.Combine(startupPath, "example_tk.xml");
            File.WriteAllText(xsd, Xsd);

            File.WriteAllText(xml, "<HSoThueDTu xmlns='http://kekhaithue.gdt.gov.vn/TKhaiThue'><TTinChung><mst>" + Program.MST + "</mst><kyKKhai>05/2013</kyKKhai></TTinChung><ct21>1500</ct21></HSoThueDTu>");
            ValidXSD.Check(xml, xsd);
            // The count is saved now because the second Check is read through the same
            // ValidXSD.listError.
            int okErrors = ValidXSD.listError.Count;
            Console.WriteLine("   fitting declaration: " + okErrors + " error(s)");

            File.WriteAllText(xml, "<HSoThueDTu xmlns='http://kekhaithue.gdt.gov.vn/TKhaiThue'><TTinChung><mst>" + Program.MST + "</mst></TTinChung><ct21>1500</ct21></HSoThueDTu>");
            ValidXSD.Check(xml, xsd);
            Console.WriteLine("   declaration without kyKKhai: " + ValidXSD.listError.Count + " error(s)");

            // Passes only when the fitting file gives no errors and the file without kyKKhai gives
            // at least one.
            return okErrors == 0 && ValidXSD.listError.Count > 0;
        }
    }
}
