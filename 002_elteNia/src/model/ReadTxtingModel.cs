using System.Collections.Generic;

namespace elteNia.model
{
    /// <summary>
    /// Text left unread and text replaced before conversion (ReadTxtingModel.json).
    /// </summary>
    public class ReadTxtingModel
    {
        public List<string> notReadTxts { get; set; }
        public List<ReplaceTxt> replaceTxts { get; set; }
    }

    public class ReplaceTxt
    {
        public string oldTxt { get; set; }
        public string newTxt { get; set; }
    }
}
