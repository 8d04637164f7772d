/*
 * Maps four-digit string function codes to Vietnamese display labels through one static Hashtable,
 * which is built on the first read of HashTable and reused afterwards.
 */
using System.Collections;

namespace ObleRo
{
    public struct LoaiFunction
    {
        private static Hashtable _hashTable = null;
        public static Hashtable HashTable
        {
            get
            {
                // The table is filled only on the first get. Later reads return the same instance,
                // so any change made through it is seen by every caller.
                if (_hashTable == null)
                {
                    _hashTable = new Hashtable();
                    _hashTable.Add("0001","Đăng ký sử dụng dịch vụ T-VAN");
                    _hashTable.Add("0002","Đăng ký hồ sơ khai thuế nộp qua dịch vụ T-VAN");
                    _hashTable.Add("0003","Đăng ký thay đổi chứng thư số");
                    _hashTable.Add("0004","Đăng ký hồ sơ khai thuế ngừng nộp qua dịch vụ T-VAN");
                    _hashTable.Add("0005","Đăng ký ngừng sử dụng dịch vụ T-VAN");
                    _hashTable.Add("0006","Nộp hồ sơ khai thuế");
                    _hashTable.Add("0007", "Nộp hồ sơ đính kèm hồ sơ khai thuế");
                }

                return _hashTable;
            }
        }
    }
}
