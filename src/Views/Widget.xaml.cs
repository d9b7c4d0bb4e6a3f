/*
 * Overlay window that shows the given URL in a WebView on a transparent background, with its id,
 * type and URL kept in text elements. Its geometry lives in a JSON list of WindowConf records at
 * jsonPath. AddNewWindowToJson appends a record, the move and resize handlers rewrite the matching
 * record, and the close button removes it. Each of these reads the whole file, edits the list and
 * writes all of it back, matching records by the id parsed from windowId. Hovering shows the close
 * button and drag bar.
 */
using BrakeBiasHelper.Lists;
using BrakeBiasHelper.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BrakeBiasHelper.Views
{
    public partial class Widget : Window
    {
        /// <summary>
        /// One file holds the records of every widget window, each keyed by winID.
        /// </summary>
        public string jsonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\11Tenths\DRANEFENDriverOverlays\WindowData.json";
        readonly WidgetViewModel widgetViewModel = new WidgetViewModel();

        public Widget(int Id, string type, string title, string url)
        {
            InitializeComponent();

            // Set before Source is assigned, because assigning Source starts the WebView2
            // environment, which reads this variable.
            Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\11Tenths\DRANEFENDriverOverlays\");

            this.windowId.Text = Id.ToString();
            this.windowType.Text = type;
            this.Title = title;
            this.windowUrl.Text = url;
            // UriKind.Absolute makes a relative or malformed url throw UriFormatException here.
            this.webView.Source = new Uri(url, UriKind.Absolute);
            this.webView.DefaultBackgroundColor = System.Drawing.Color.Transparent;
        }

        public void AddNewWindowToJson()
        {
            // FileInfo.Length requires the file to exist; a zero-length file means no records yet,
            // so a new one-element list is written instead of parsing.
            if (new FileInfo(jsonPath).Length == 0)
            {
                var wOptions = new List<WindowConf>();

                // The double sizes and positions are truncated by the int casts, so a Left of
                // 120.7 is stored as 120.
                WindowConf winOptions = new WindowConf()
                {
                    winID = int.Parse(windowId.Text),
                    winType = windowType.Text,
                    winTitle = this.Title,
                    winHeight = (int)this.Height,
                    winWidth = (int)this.Width,
                    winLeft = (int)this.Left,
                    winTop = (int)this.Top,
                    winUrl = windowUrl.Text
                };

                wOptions.Add(winOptions);
                string windowString = JsonConvert.SerializeObject(wOptions, Newtonsoft.Json.Formatting.None);
                File.WriteAllText(jsonPath, windowString);
            }
            else
            {
                var jsonObj = File.ReadAllText(jsonPath);
                var windowArray = JsonConvert.DeserializeObject<List<WindowConf>>(jsonObj);

                WindowConf winOptions = new WindowConf()
                {
                    winID = int.Parse(windowId.Text),
                    winType = windowType.Text,
                    winTitle = this.Title,
                    winHeight = (int)this.Height,
                    winWidth = (int)this.Width,
                    winLeft = (int)this.Left,
                    winTop = (int)this.Top,
                    winUrl = windowUrl.Text
                };

                // Appends without checking ids; with a duplicate id, the move and resize handlers
                // update only the first match, while closing removes all matches.
                windowArray.Add(winOptions);
                string windowString = JsonConvert.SerializeObject(windowArray, Newtonsoft.Json.Formatting.None);
                File.WriteAllText(jsonPath, windowString);
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Runs first, copying the stored winLeft and winTop into lastLeft and lastTop, so the
            // last fields keep the position from before this move; the file is then read again for
            // the new position.
            Window_LastLocation();

            var jsonObj = File.ReadAllText(jsonPath);
            var windowArray = JsonConvert.DeserializeObject<List<WindowConf>>(jsonObj);
            var selWindow = windowArray.FirstOrDefault(x => x.winID == int.Parse(windowId.Text));

            if (selWindow != null)
            {
                selWindow.winLeft = (int)this.Left;
                selWindow.winTop = (int)this.Top;

                // This check runs after the new position is set, so in this case the last and
                // current fields end up equal.
                if (selWindow.lastLeft == -32000)
                {
                    selWindow.lastLeft = selWindow.winLeft;
                    selWindow.lastTop = selWindow.winTop;
                }
            }

            string windowString = JsonConvert.SerializeObject(windowArray, Newtonsoft.Json.Formatting.None);
            File.WriteAllText(jsonPath, windowString);
        }

        private void Window_LastLocation()
        {
            var jsonObj = File.ReadAllText(jsonPath);
            var windowArray = JsonConvert.DeserializeObject<List<WindowConf>>(jsonObj);
            var selWindow = windowArray.FirstOrDefault(x => x.winID == int.Parse(windowId.Text));

            // With no matching record, the list is written back unchanged.
            if (selWindow != null)
            {
                selWindow.lastLeft = selWindow.winLeft;
                selWindow.lastTop = selWindow.winTop;
            }

            string windowString = JsonConvert.SerializeObject(windowArray, Newtonsoft.Json.Formatting.None);
            File.WriteAllText(jsonPath, windowString);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var jsonObj = File.ReadAllText(jsonPath);
            var windowArray = JsonConvert.DeserializeObject<List<WindowConf>>(jsonObj);
            var selWindow = windowArray.FirstOrDefault(x => x.winID == int.Parse(windowId.Text));

            if (selWindow != null)
            {
                // Resizing updates only the height and width; the position fields are left alone.
                selWindow.winHeight = (int)this.Height;
                selWindow.winWidth = (int)this.Width;
            }

            string windowString = JsonConvert.SerializeObject(windowArray, Newtonsoft.Json.Formatting.None);
            File.WriteAllText(jsonPath, windowString);
        }

        private void Control_MouseEnter(object sender, MouseEventArgs e)
        {
            closeButton.Opacity = .8;
            dragBar.Opacity = .8;
        }

        private void Control_MouseLeave(object sender, MouseEventArgs e)
        {
            // At opacity 0 these controls are invisible, but WPF still hit-tests them, so they can
            // still be clicked.
            closeButton.Opacity = 0;
            dragBar.Opacity = 0;
        }

        private void Window_Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, hence the
            // check.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            var jsonObj = File.ReadAllText(jsonPath);
            var windowArray = JsonConvert.DeserializeObject<List<WindowConf>>(jsonObj);
            // Removes every record with this id before closing, so the window is not in the file
            // afterwards.
            windowArray.RemoveAll(s => s.winID == int.Parse(windowId.Text));
            string windowString = JsonConvert.SerializeObject(windowArray, Newtonsoft.Json.Formatting.None);
            File.WriteAllText(jsonPath, windowString);

            Close();
        }
    }
}
