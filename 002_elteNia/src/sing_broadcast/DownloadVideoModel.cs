/*
 * A plain data holder exposing one settable string property, DownloadText.
 */
namespace sing_broadcast
{
    /// <summary>
    /// 下载转码计划按钮的文字
    /// </summary>
    public class DownloadVideoModel
    {
        public string DownloadText { get; set; }
    }
}
