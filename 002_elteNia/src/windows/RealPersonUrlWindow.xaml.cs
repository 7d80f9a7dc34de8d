/*
 * Plain window with no behaviour of its own beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace elteNia.windows
{
    /// <summary>
    /// RealPersonUrlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RealPersonUrlWindow : Window
    {
        public RealPersonUrlWindow()
        {
            InitializeComponent();
        }
    }
}
