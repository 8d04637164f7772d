/*
 * Maps declaration group codes "G0" to "G12" to Vietnamese labels through a static Hashtable that
 * is created lazily on the first access of HashTable.
 */
using System.Collections;

namespace ObleRo
{
    public struct LoaiToKhai
    {
        private static Hashtable _hashTable = null;
        public static Hashtable HashTable
        {
            get
            {
                // The table is built once, and each later get returns this same table.
                if (_hashTable == null)
                {
                    _hashTable = new Hashtable();
                    // Keys are strings compared exactly, so HashTable["G1"] finds its label while
                    // "g1" or "1" gets null from the indexer.
                    _hashTable.Add("G0", "Tất cả");
                    _hashTable.Add("G1", "Thuế giá trị gia tăng");
                    _hashTable.Add("G2", "Thuế thu nhập doanh nghiệp");
                    _hashTable.Add("G3", "Thuế thu nhập cá nhân");
                    _hashTable.Add("G4", "Thuế tài nguyên");
                    _hashTable.Add("G5", "Thuế tiêu thụ đặc biệt");
                    _hashTable.Add("G6", "Báo cáo tài chính");
                    _hashTable.Add("G7", "Thuế môn bài");
                    _hashTable.Add("G8", "Phí, lệ phí");
                    _hashTable.Add("G9", "Báo cáo hóa đơn");
                    _hashTable.Add("G10", "Hồ sơ đính kèm");
                    _hashTable.Add("G11", "Phụ lục");
                    _hashTable.Add("G12", "Tờ khai đăng ký");
                }
               
                return _hashTable;
            }
        }
    }
}
