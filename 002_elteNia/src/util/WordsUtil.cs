namespace elteNia.util
{
    static class WordsUtil
    {
        /// <summary>
        /// The billable length: the same count as CommonTools.GetTxtLen.
        /// </summary>
        public static int GetLength(string text)
        {
            return CommonTools.GetTxtLen(text);
        }
    }
}
