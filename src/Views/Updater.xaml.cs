/*
 * Downloads an updater executable into the local Temp folder when its button is clicked, and
 * reports progress on progressBar1. If the download succeeds, it starts the downloaded file and
 * ends the current process. If it fails, it shows a message and stays open. The filename field
 * carries the target path from the click handler to the completion handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;

namespace BrakeBiasHelper.Views
{
    public partial class Updater : Window
    {
        string filename;

        public Updater(object viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Uri URL = new Uri("https://updates.example/updates/dranefen_driver_overlays/DRANEFENSimpleOverlaysUpdater.exe");
            filename = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\DRANEFENSimpleOverlaysUpdater.exe";

            try
            {
                // Any earlier copy is deleted first; a failed delete or a failed download start is
                // caught and shown as a message.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                WebClient client = new WebClient();
                client.DownloadFileAsync(URL, filename);
                client.DownloadProgressChanged += wc_DownloadProgressChanged;
                client.DownloadFileCompleted += wc_DownloadFileCompleted;
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }


        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar1.Visibility = Visibility.Visible;
            progressBar1.Value = e.ProgressPercentage;

            // When the value reaches the bar's Maximum, it is reset to zero, so a finished
            // download leaves the bar empty.
            if (progressBar1.Value == progressBar1.Maximum)
            {
                progressBar1.Value = 0;
            }
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();

            // A null Error means the file is complete on disk, so it can be started before this
            // process is killed.
            if (e.Error == null)
            {
                Process.Start(filename);
                Close();
                Process proc = Process.GetCurrentProcess();
                proc.Kill();
                Application.Current.Shutdown();
            }
            else
            {
                MessageBox.Show("Unable to download, please check your connection.");
            }
        }

    }

}
