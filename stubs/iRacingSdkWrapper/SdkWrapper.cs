// Stand-in for the iRacing SDK wrapper, written from its callers in BrakeBiasHelper. It plays the
// simulator from the file named by IRSDK_TELEMETRY_FILE: lines Name=Value, numbers in invariant
// culture. The session is connected while that file is there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace iRacingSdkWrapper
{
    public class SdkWrapper
    {
        public enum EventRaiseTypes
        {
            External
        }

        /// <summary>
        /// This stub declares these arguments but has no SessionInfoUpdated event and never raises
        /// one, unlike the real wrapper, which raises SessionInfoUpdated when the simulator's
        /// session info changes.
        /// </summary>
        public class SessionInfoUpdatedEventArgs : EventArgs
        {
        }

        public class TelemetryUpdatedEventArgs : EventArgs
        {
            public TelemetryUpdatedEventArgs(TelemetryInfo telemetryInfo)
            {
                this.TelemetryInfo = telemetryInfo;
            }

            public TelemetryInfo TelemetryInfo { get; }
        }

        private SynchronizationContext context;
        private Thread loop;
        private volatile bool running;
        private volatile Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// This stub stores EventRaiseType but never reads it. Raise posts to the context captured
        /// in Start whenever there is one, whereas the real wrapper chooses between direct and
        /// context raising from this setting.
        /// </summary>
        public EventRaiseTypes EventRaiseType { get; set; }

        /// <summary>
        /// Telemetry updates a second.
        /// </summary>
        public double TelemetryUpdateFrequency { get; set; } = 60;

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler<TelemetryUpdatedEventArgs> TelemetryUpdated;

        public void Start()
        {
            this.context = SynchronizationContext.Current;
            this.running = true;
            this.loop = new Thread(this.Run) { IsBackground = true };
            this.loop.Start();
        }

        /// <summary>
        /// Ends the loop; no event is raised from it after Stop returns.
        /// </summary>
        public void Stop()
        {
            this.running = false;
            if (this.loop != null && this.loop != Thread.CurrentThread)
            {
                this.loop.Join();
            }
        }

        public TelemetryValue<T> GetTelemetryValue<T>(string name)
        {
            return TelemetryValue<T>.From(this.values, name);
        }

        private void Run()
        {
            string path = Environment.GetEnvironmentVariable("IRSDK_TELEMETRY_FILE");
            bool connected = false;
            while (this.running)
            {
                var read = Read(path);
                if (read != null)
                {
                    this.values = read;
                    if (!connected)
                    {
                        connected = true;
                        this.Raise(() => this.Connected?.Invoke(this, EventArgs.Empty));
                    }
                    var e = new TelemetryUpdatedEventArgs(new TelemetryInfo(read));
                    this.Raise(() => this.TelemetryUpdated?.Invoke(this, e));
                }
                else if (connected)
                {
                    connected = false;
                    this.Raise(() => this.Disconnected?.Invoke(this, EventArgs.Empty));
                }
                Thread.Sleep(TimeSpan.FromSeconds(1 / this.TelemetryUpdateFrequency));
            }
        }

        /// <summary>
        /// The file's values, or null when it is not there.
        /// </summary>
        private static Dictionary<string, string> Read(string path)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception e) when (e is IOException || e is ArgumentException)
            {
                return null;
            }
            var read = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    read[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return read;
        }

        private void Raise(Action raise)
        {
            if (this.context != null)
            {
                this.context.Post(_ => raise(), null);
            }
            else
            {
                raise();
            }
        }
    }

    public class TelemetryValue<T>
    {
        private TelemetryValue(T value)
        {
            this.Value = value;
        }

        public T Value { get; }

        /// <summary>
        /// Reads the named value; a name the file lacks throws, as no value is made up.
        /// </summary>
        internal static TelemetryValue<T> From(Dictionary<string, string> values, string name)
        {
            if (!values.TryGetValue(name, out string text))
            {
                throw new KeyNotFoundException("The telemetry file has no " + name);
            }
            double number = double.Parse(text, CultureInfo.InvariantCulture);
            object value = typeof(T).IsEnum
                ? Enum.ToObject(typeof(T), (long)number)
                : Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
            return new TelemetryValue<T>((T)value);
        }
    }
}
