// Stand-in for SevenConverter.exe, the outside converter program that DubToolPage's 转换工具
// starts by name. The real program is not to be had; this one only says what it is.
using System;

namespace SevenConverter
{
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("SevenConverter stand-in: the outside converter program is not part of this build.");
        }
    }
}
