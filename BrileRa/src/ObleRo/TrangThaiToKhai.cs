using System.Collections;

namespace ObleRo
{
    /// <summary>
    /// Processing states of a tax return. Negative codes mark failures or rejections, and the codes
    /// jump from "4" to "10".
    /// </summary>
    public struct TrangThaiToKhai
    {
        //“-3”: “TCT không chấp nhận tờ khai”
        //“-2”: “TVAN thông báo tờ khai không hợp lệ”
        //“-1” : “Quá trình gửi gặp lỗi”
        //“0” : “Chưa in”
        //“1”: “Đã in”
        //“2” : “Đã nộp tờ khai”
        //“3” : “TVAN xử lý xong, chờ phản hồi từ TCT”
        //“4” : “Tờ khai trình ký”
        //“10” : “Đã nhận kết quả từ TCT”
        private static Hashtable _hashTable = null;
        public static Hashtable HashTable
        {
            get
            {
                if (_hashTable == null)
                {
                    // Keys are strings, so a state must be looked up as "10". The number 10 would
                    // not match and returns null.
                    _hashTable = new Hashtable();
                    _hashTable.Add("-3", "TCT không chấp nhận tờ khai");
                    _hashTable.Add("-2", "TVAN-Sao Việt thông báo tờ khai không hợp lệ");
                    _hashTable.Add("-1", "Quá trình gửi gặp lỗi");
                    _hashTable.Add("0", "Chưa in");
                    _hashTable.Add("1", "Đã in");
                    _hashTable.Add("2", "Đã nộp tờ khai");
                    _hashTable.Add("3", "TVAN xử lý xong, chờ phản hồi từ TCT");
                    _hashTable.Add("4", "Tờ khai trình ký");
                    _hashTable.Add("10", "Đã nhận kết quả từ TCT");
                }

                return _hashTable;
            }
        }
    }
}
