using BrakeBiasHelper.Lists;
using BrakeBiasHelper.Models;
using BrakeBiasHelper.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BrakeBiasHelper.ViewModels
{
    public class MainViewModel
    {
        /// <summary>
        /// The folder that holds WindowData.json (Widget.jsonPath) and the Resources folder (Main.FolderPath).
        /// </summary>
        readonly string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\11Tenths\DRANEFENDriverOverlays\";
        readonly string jsonPath;
        IRacingData iRacingData;

        public MainViewModel()
        {
            this.jsonPath = dataPath + "WindowData.json";
        }

        public void StartiRacing()
        {
            this.iRacingData = new IRacingData();
            this.iRacingData.IRStart();
        }

        /// <summary>
        /// Saves the new window to WindowData.json before showing it, since showing raises SizeChanged, which reads it back.
        /// </summary>
        public void AddNewWindow(string title, int height, int width, int left, int top, string type, string url)
        {
            var windowArray = ReadWindows();
            int id = windowArray.Count == 0 ? 1 : windowArray.Max(x => x.winID) + 1;

            Widget widget = new Widget(id, type, title, url) { Height = height, Width = width, Left = left, Top = top };
            widget.AddNewWindowToJson();
            widget.Show();
        }

        /// <summary>
        /// Installs the data folder and the overlay pages, then reopens every saved window; one saved while
        /// minimized (winLeft -32000) opens where it was before.
        /// </summary>
        public void PopulateWindows()
        {
            Directory.CreateDirectory(dataPath + "Resources");
            if (!File.Exists(jsonPath))
            {
                File.WriteAllText(jsonPath, "");
            }
            foreach (string page in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources")))
            {
                File.Copy(page, dataPath + @"Resources\" + Path.GetFileName(page), true);
            }

            foreach (WindowConf conf in ReadWindows())
            {
                bool minimized = conf.winLeft == -32000;
                Widget widget = new Widget(conf.winID, conf.winType, conf.winTitle, conf.winUrl)
                {
                    Height = conf.winHeight,
                    Width = conf.winWidth,
                    Left = minimized ? conf.lastLeft : conf.winLeft,
                    Top = minimized ? conf.lastTop : conf.winTop
                };
                widget.Show();
            }
        }

        /// <summary>
        /// Shows the updater when the server names a newer version; offline it does nothing.
        /// </summary>
        public async void CheckForUpdates()
        {
            try
            {
                string version = await new HttpClient().GetStringAsync("https://updates.example/updates/dranefen_driver_overlays/version.txt");
                if (Version.TryParse(version.Trim(), out Version latest) && latest > Assembly.GetExecutingAssembly().GetName().Version)
                {
                    new Updater(this).Show();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
            }
        }

        public void ClosingWindow()
        {
            this.iRacingData.wrapper.Stop();
            this.iRacingData.webSocketClass.StopWSServer();
        }

        private List<WindowConf> ReadWindows()
        {
            var jsonObj = File.ReadAllText(jsonPath);
            return JsonConvert.DeserializeObject<List<WindowConf>>(jsonObj) ?? new List<WindowConf>();
        }
    }
}
