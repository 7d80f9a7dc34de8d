/*
 * Shows an AuditionPerson passed to the constructor as a "name(remark)" heading, followed by one
 * text line for each of their works.
 */
using System.Windows;
using System.Windows.Controls;
using elteNia.model;

namespace elteNia.control {
    /// <summary>
    /// AuditionUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class AuditionUserControl:System.Windows.Controls.UserControl {
        private AuditionPerson ap;
        public AuditionUserControl(AuditionPerson ap) {
            InitializeComponent();
            this.ap = ap;
        }
        /// <summary>
        /// Loaded can fire again after an unload, and each time it appends another full set of work
        /// lines to sp.
        /// </summary>
        private void UserControl_Loaded(object sender,RoutedEventArgs e) {
            TBlockMy.Text = ap.name + "("+ap.remark+")";
            foreach(var item in ap.works) {
                TextBlock TB = new TextBlock();
                TB.Text = item.name;
                sp.Children.Add(TB);
            }
        }
    }
}
