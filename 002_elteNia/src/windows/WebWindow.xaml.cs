using System.Windows;

namespace elteNia.windows
{
    /// <summary>
    /// Shows one page of the site, e.g. new WebWindow("goumai.html").Show().
    /// </summary>
    public partial class WebWindow : Window
    {
        public WebWindow(string page)
        {
            InitializeComponent();
            webBrowser.Navigate(App.getMyWebsite() + "/" + page);
        }
    }
}
