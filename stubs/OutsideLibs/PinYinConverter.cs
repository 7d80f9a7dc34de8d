// Stands in for Microsoft.International.Converters.PinYinConverter (ChineseChar). A plain stand-in
// WITHOUT the pinyin table: it refuses characters that are not CJK ideographs (ArgumentException,
// as the library does) and gives an ideograph no readings (an empty Pinyins collection).
using System;
using System.Collections.ObjectModel;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        public ChineseChar(char ch)
        {
            if (ch < '\u4e00' || ch > '\u9fff')
            {
                throw new ArgumentException("Not a Chinese character.", "ch");
            }
            Pinyins = new ReadOnlyCollection<string>(new string[0]);
        }

        public ReadOnlyCollection<string> Pinyins { get; private set; }
    }
}
