/*
 * Code-behind for the main window: it creates one MainViewModel as the data context and, in the
 * constructor, calls its update check, window population and start-up method in that order. Each
 * overlay button asks the view model to add a window. The request carries a title with a random
 * number, two fixed values, two random values, the "Standard" type and the path to an HTML page
 * under FolderPath. The exit button and window closing both call ClosingWindow before ending the
 * process. The update button opens an Updater window that shares the same view model.
 */
using BrakeBiasHelper.ViewModels;
using BrakeBiasHelper.Views;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace BrakeBiasHelper
{
    public partial class Main : Window
    {
        /// <summary>
        /// The single view model behind this window's bindings, also handed to every Updater window
        /// opened from here.
        /// </summary>
        readonly MainViewModel mainViewModel = new MainViewModel();

        /// <summary>
        /// Resource folder under roaming application data; it ends in a backslash so each handler
        /// can append a bare HTML file name to it.
        /// </summary>
        public string FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\11Tenths\DRANEFENDriverOverlays\Resources\";

        public Main()
        {
            InitializeComponent();
            DataContext = mainViewModel;

            // These three calls run inside the constructor, so they finish before the window is
            // first shown.
            mainViewModel.CheckForUpdates();
            mainViewModel.PopulateWindows();
            mainViewModel.StartiRacing();
        }

        private void WidgetButton(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            // Random.Next excludes its upper bound, so the title suffix is 100 to 998, for example
            // "Brake Bias Overlay 457".
            i = r.Next(100,999);
            int j, k;
            // j is drawn from 300 to 399 and k from 100 to 199; they are passed right after the
            // two fixed values.
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            // Across these handlers only the label, the fixed pair and the HTML file change; the
            // type stays "Standard".
            mainViewModel.AddNewWindow("Brake Bias Overlay " + i, 300, 500, j, k, "Standard", FolderPath + "BrakeBias.html");
        }

        private void WidgetButton2(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            i = r.Next(100, 999);
            int j, k;
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            mainViewModel.AddNewWindow("Gear Indicator " + i, 300, 300, j, k, "Standard", FolderPath + "Gear.html");
        }

        private void WidgetButton3(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            i = r.Next(100, 999);
            int j, k;
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            mainViewModel.AddNewWindow("Speed (MPH) Overlay " + i, 300, 300, j, k, "Standard", FolderPath + "SpeedMPH.html");
        }

        private void WidgetButton4(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            i = r.Next(100, 999);
            int j, k;
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            mainViewModel.AddNewWindow("Speed (KMH) Overlay " + i, 300, 300, j, k, "Standard", FolderPath + "SpeedKMH.html");
        }

        private void WidgetButton5(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            i = r.Next(100, 999);
            int j, k;
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            // The temp, fuel and blank overlays pass 160 and 300 as their fixed pair, while the
            // others pass 300 with 500 or 300.
            mainViewModel.AddNewWindow("Temp Overlay " + i, 160, 300, j, k, "Standard", FolderPath + "Temp.html");
        }
        private void WidgetButton6(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            i = r.Next(100, 999);
            int j, k;
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            mainViewModel.AddNewWindow("Fuel Level Overlay " + i, 160, 300, j, k, "Standard", FolderPath + "Fuel.html");
        }
        private void WidgetButton7(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            int i;
            i = r.Next(100, 999);
            int j, k;
            j = r.Next(300, 400);
            k = r.Next(100, 200);
            mainViewModel.AddNewWindow("Blank Overlay " + i, 160, 300, j, k, "Standard", FolderPath + "Blank.html");
        }

        private void WidgetButtonExit(object sender, RoutedEventArgs e)
        {
            // ClosingWindow runs before Kill so the view model's close work is done before the
            // process ends.
            mainViewModel.ClosingWindow();
            Process proc = Process.GetCurrentProcess();
            proc.Kill();
            Application.Current.Shutdown();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Same sequence as the exit button, so closing this window by any means ends the whole
            // process, overlay windows included.
            mainViewModel.ClosingWindow();
            Process proc = Process.GetCurrentProcess();
            proc.Kill();
            Application.Current.Shutdown();
        }

        private void Button_Click_Update(object sender, RoutedEventArgs e)
        {
            // The updater binds to the same view model instance as this window.
            Updater updater = new Updater(mainViewModel);
            updater.Show();
        }
    }
}
