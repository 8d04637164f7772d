/*
 * Maps returned status codes "1" to "3" to Vietnamese labels through a Hashtable that is built on
 * first access and shared afterwards.
 */
using System.Collections;

namespace ObleRo
{
    public struct TrangThaiTraVe
    {
        private static Hashtable _hashTable = null;
        public static Hashtable HashTable
        {
            get
            {
                if (_hashTable == null)
                {
                    _hashTable = new Hashtable();
                    // Keys are strings, so HashTable["2"] matches but an int 2 gets null.
                    _hashTable.Add("1", "Đang xử lý");
                    _hashTable.Add("2", "Giao dịch được chấp nhận");
                    _hashTable.Add("3", "Giao dịch bị từ chối");
                }

                return _hashTable;
            }
        }
    }
}
