// Stands in for Microsoft.International.Converters.PinYinConverter (ChineseChar). It hands on to
// the served ICU4N.Transliterator ("Han-Latin; Latin-NumericPinyin", one instance for all calls):
// a Han character gets its reading as Pinyins[0] in the library's form (upper case, ü as V, the
// tone as a final digit, 5 for the neutral tone), e.g. ZHONG1, LV4, LE5. Any other character is
// refused with an ArgumentException, and the caller copies it unchanged.
using System;
using System.Collections.ObjectModel;
using ICU4N.Globalization;
using ICU4N.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        private static readonly Transliterator toPinyin = Transliterator.GetInstance("Han-Latin; Latin-NumericPinyin");

        public ChineseChar(char ch)
        {
            if (UScript.GetScript(ch) != UScript.Han)
                throw new ArgumentException("Not a Chinese character.", "ch");
            string reading;
            lock (toPinyin)
                reading = toPinyin.Transliterate(ch.ToString()).Trim();
            if (reading.Length == 0 || reading == ch.ToString())
                throw new ArgumentException("No reading for this character.", "ch");
            reading = reading.ToUpperInvariant().Replace('Ü', 'V');
            if (!char.IsDigit(reading[reading.Length - 1]))
                reading += "5";
            Pinyins = new ReadOnlyCollection<string>(new[] { reading });
        }

        public ReadOnlyCollection<string> Pinyins { get; private set; }
    }
}
