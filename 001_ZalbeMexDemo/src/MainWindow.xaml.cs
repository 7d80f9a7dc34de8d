/*
 * Code-behind of the main window; it only loads the XAML.
 */
using System.Windows;

namespace ZalbeMex.Demo
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
