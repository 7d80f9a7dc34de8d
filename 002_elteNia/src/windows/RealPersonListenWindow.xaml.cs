/*
 * Window whose text link opens an external dubbing site in the default browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using elteNia.api;
using elteNia.util;

namespace elteNia.windows
{
    /// <summary>
    /// RealPersonListenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RealPersonListenWindow : Window
    {
        public RealPersonListenWindow()
        {
            InitializeComponent();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Marks the click handled so that it does not bubble further; any failure from
                // Process.Start is silently swallowed.
                e.Handled = true;
                System.Diagnostics.Process.Start("https://dubbing.example");
            }
            catch (Exception ex)
            {
            }
        }
    }
}
