using System.Windows;

namespace ZalbeMex.Demo
{
    /// <summary>
    /// 剪辑工具 (AudioClip.exe, started by DubToolPage from elteNia.exe's folder).
    /// </summary>
    public partial class App : Application
    {
    }
}
