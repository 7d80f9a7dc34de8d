// Stands in for Microsoft.International.Converters.PinYinConverter (ChineseChar). A plain stand-in
// WITHOUT the pinyin table (no served package holds it): it knows no character, so it refuses each
// one (ArgumentException, as the library does for a character it does not know) and the caller
// copies the character unchanged.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        public ChineseChar(char ch)
        {
            throw new ArgumentException("No pinyin table in this stand-in.", "ch");
        }

        public ReadOnlyCollection<string> Pinyins { get; private set; }
    }
}
