namespace TSD.Util
{
    /// <summary>
    /// Styles of frmMsgBox: plain OK, or a question answered Yes or No.
    /// </summary>
    public enum MsgBoxStyle
    {
        MsgBoxOK = 0,
        MsgBoxQuestion = 4
    }

    public static class MessageBoxStyle
    {
        public const int MsgBoxOK = (int)MsgBoxStyle.MsgBoxOK;
        public const int MsgBoxYesNo = (int)MsgBoxStyle.MsgBoxQuestion;
    }

    /// <summary>
    /// The answers frmMsgBox.ResultMessage holds; the same numbers as DialogResult.
    /// </summary>
    public static class MessageBoxResult
    {
        public const int OK = 1;
        public const int Yes = 6;
        public const int No = 7;
    }
}
