/*
 * Dialog that adds a custom voice entry to myselfvoice.json in the application base directory. The
 * save button checks the name and id fields, loads the existing list, appends an entry whose id is
 * "ali_" plus the typed id, writes the list back as indented JSON, and closes with DialogResult
 * true. Cancel closes with false, and the hyperlink opens the dub help page on the website.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using elteNia.model;

namespace elteNia.windows
{
    /// <summary>
    /// Interaction logic for MyselfVoicceWindow.xaml
    /// </summary>
    public partial class MyselfVoicceWindow : Window
    {
        public MyselfVoicceWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears any earlier message before validating.
                MsgTBox.Text = "...";
                // The name is checked first, so when both fields are blank only the name message
                // appears.
                if (string.IsNullOrWhiteSpace(NameTBox.Text.Trim()))
                {
                    MsgTBox.Text = "发音人名称不能为空";
                    return;
                }
                if (string.IsNullOrWhiteSpace(IdTBox.Text.Trim()))
                {
                    MsgTBox.Text = "发音人Id不能为空";
                    return;
                }
                var li = new System.Collections.ObjectModel.ObservableCollection<AuditionPerson>();
                // If the file yields null or an empty list, the new entry starts a fresh
                // collection.
                var json = sing_broadcast.JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "myselfvoice.json");
                var os = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<AuditionPerson>>(json);
                if (os != null && os.Count>0)
                {
                    li = os;    
                }
                AuditionPerson audition = new AuditionPerson("李四", "myself", null);
                // Ids typed here are stored with the "ali_" prefix. No existing entry is checked,
                // so saving the same id twice adds two entries.
                audition.id = "ali_"+IdTBox.Text.Trim();
                audition.name = NameTBox.Text.Trim();
                audition.scene = "个性化";
                audition.type = "个性化定制";
                li.Add(audition);

                // The whole list is rewritten, so existing entries are kept and the new one goes
                // at the end.
                json = Newtonsoft.Json.JsonConvert.SerializeObject(li, Newtonsoft.Json.Formatting.Indented);
                sing_broadcast.JsonFileHelper.Write(AppDomain.CurrentDomain.BaseDirectory + "myselfvoice.json", json);
                // The caller sees true only after the file write has succeeded. If anything above
                // throws, the dialog stays open and shows the error.
                DialogResult = true;

                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    // Failures to start the browser are ignored, so the click simply does nothing.
                    System.Diagnostics.Process.Start(App.getMyWebsite() + "/helpDub.html?个性化人声定制");
                }
                catch (Exception)
                {

                }
            }
            catch
            {

            }
        }
    }
}
