/*
 * Uploads a chosen database file and a JSON description of it to a WebDAV server, using the user
 * name and password typed into the window and the server address from the application settings.
 * The choose handler fills the path box from a file dialog. The upload handler checks the inputs,
 * disables the window, shows a busy state and hands off to uploadAsync. uploadAsync uploads the
 * file, then uploads a JSON sidecar named after it, reports the outcome and restores the UI.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using WebDAVClient;

namespace DBJsonUploader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnUploadClick(object sender, RoutedEventArgs e)
        {
            // Whitespace-only entries count as empty; both checks run before any UI state changes,
            // so returning here leaves the window enabled.
            if (DBFile.Text.Trim()=="")
            {
                MessageBox.Show("Bitte Datenbank auswählen!");
                return;
            }
            if (NCFolder.Text.Trim()=="")
            {
                MessageBox.Show("Bitte DB Verzeichnis auswählen!");
                return;
            }
            this.IsEnabled = false;
            Mouse.OverrideCursor = Cursors.Wait;
            UploadingState.Visibility = Visibility.Visible;
            // Not awaited, so this handler returns at once and the window stays responsive;
            // uploadAsync restores the UI itself.
            uploadAsync();            
        }

        private async Task uploadAsync()
        {
            NetworkCredential nc = new NetworkCredential() { UserName = Username.Text, Password = Passwort.Text };
            Client client = new Client(nc);
            // The server address is read from the "Server" key of the application's configuration
            // file.
            client.Server = System.Configuration.ConfigurationManager.AppSettings["Server"];
            client.BasePath = "/remote.php/webdav/";
            try
            {
                var successdb = false;
                // The file stream is disposed as soon as the upload call completes, before the
                // JSON is built.
                using (var f = System.IO.File.Open(DBFile.Text, FileMode.Open))
                    successdb = await client.Upload(NCFolder.Text, f, System.IO.Path.GetFileName(DBFile.Text));

                var prj = new ProjectData();
                var filename = System.IO.Path.GetFileName(DBFile.Text);
                // Trim('/') normalises the folder, so "/projects/" or "projects" with file "a.db"
                // both give "/projects/a.db".
                prj.filename = "/" + NCFolder.Text.Trim('/') + "/" + filename;
                prj.name = System.IO.Path.GetFileName(DBFile.Text);
                prj.description= Description.Text;
                var s = new JsonSerializerSettings();
                s.StringEscapeHandling=StringEscapeHandling.EscapeNonAscii;
                var dat = JsonConvert.SerializeObject(prj, s);
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(dat));
                // The JSON file shares the base name, so "a.db" is described by "a.json" in the
                // same folder.
                var jsonsuccess = successdb && await client.Upload(NCFolder.Text, ms, System.IO.Path.GetFileNameWithoutExtension(DBFile.Text) + ".json");
                ms.Close();

                // Both uploads must report success; the JSON upload runs only after the database
                // upload succeeded.
                if (successdb && jsonsuccess)
                    MessageBox.Show("Upload ok");
                else
                    MessageBox.Show("Upload failed");
            }
            catch (Exception)
            {
                // Any exception, such as a missing or locked file, lands here without being
                // rethrown, so the UI reset below still runs.
                MessageBox.Show("Upload failed");
            }
            this.IsEnabled = true;
            UploadingState.Visibility = Visibility.Hidden;
            Mouse.OverrideCursor = null;
        }

        private void OnChooseDBClick(object sender, RoutedEventArgs e)
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = "Datenbanken (*.db)|*.db|Alle Dateien (*.*)|*.*";
            if (ofd.ShowDialog() == true)
            {
                DBFile.Text = ofd.FileName;
            }

        }

        /// <summary>
        /// Field names are serialized as they stand, giving the JSON keys description, filename and
        /// name.
        /// </summary>
        private class ProjectData
        {
            public string description = "";
            public string filename = "";
            public string name = "";
        }
    }
}
