/*
 * Holds one dubbing work as settable properties: an id and descriptive strings, a float price and
 * a dubber string; the class is internal to the assembly and has no behavior.
 */
using System.Data.SQLite;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using elteNia.windows;
namespace elteNia.model
{
    class DubWork
    {
        public string id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string remark { get; set; }
        public string machine { get; set; }
        public string languages { get; set; }
        public float price { get; set; }
        public string dubber { get; set; }
    }
}
