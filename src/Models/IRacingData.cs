/*
 * Connects to iRacing through the SDK wrapper and relays live telemetry to WebSocket clients.
 * IRStart must run first: it creates the wrapper and the WebSocketClass, attaches handlers, then
 * starts the wrapper. The WebSocket server starts on connect and stops on disconnect. On each
 * telemetry update while the car is on track, LiveData builds a JSON-shaped string and broadcasts
 * it, and InCar reports "Active" or "Idle".
 */
using iRacingSdkWrapper;
using iRacingSdkWrapper.Bitfields;
using System;
using System.Text;

namespace BrakeBiasHelper.Models
{
    public class IRacingData
    {
        /// <summary>
        /// Carries only "Idle" or "Active", raised at start, on connect and disconnect and on every
        /// telemetry update, so subscribers receive the same value repeatedly.
        /// </summary>
        public event EventHandler<string> InCar;
        public event EventHandler<string> IRConnection;
        public SdkWrapper wrapper;
        public WebSocketClass webSocketClass;
        /// <summary>
        /// Null until a checked flag bit is first seen, and never reset afterwards, so it keeps the
        /// last matched flag even after that bit clears.
        /// </summary>
        public string Flag { get; private set; }
        public void IRStart()
        {
            InCar?.Invoke(this, "Idle");

            this.wrapper = new SdkWrapper();
            this.webSocketClass = new WebSocketClass();

            this.wrapper.EventRaiseType = SdkWrapper.EventRaiseTypes.External;

            // Telemetry events are requested ten times per second, which caps how often LiveData
            // broadcasts.
            this.wrapper.TelemetryUpdateFrequency = 10;

            this.wrapper.Connected += this.wrapper_Connected;
            this.wrapper.Disconnected += this.wrapper_Disconnected;
            this.wrapper.TelemetryUpdated += this.wrapper_TelemetryUpdated;

            // Start iRacing SDK wrapper... wrapper = iRacingSDKWrapper object  
            // To avoid unhandled exceptions, this should be called after adding a
            // handler for the Connected event.
            this.wrapper.Start();
        }
        public void wrapper_Connected(object sender, EventArgs e)
        {
            // The server is started before "Active" is raised, so listeners reacting to it can
            // already connect.
            this.webSocketClass.StartWSServer();
            InCar?.Invoke(this, "Active");

        }
        private void wrapper_Disconnected(object sender, EventArgs e)
        {
            InCar?.Invoke(this, "Idle");
            this.webSocketClass.StopWSServer();
        }
        private void wrapper_SessionInfoUpdated(object sender, SdkWrapper.SessionInfoUpdatedEventArgs e)
        {
        }

        private void wrapper_TelemetryUpdated(object sender, SdkWrapper.TelemetryUpdatedEventArgs e)
        {
            var sb = new StringBuilder();

            // Off track nothing is sent, so clients keep the last values they received.
            if (e.TelemetryInfo.IsOnTrack.Value)
            {
                LiveData(sb, e);
                InCar?.Invoke(this, "Active");
            }
            else
            {
                InCar?.Invoke(this, "Idle");
            }
        }
        private long GetTimeMills()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }
        private void LiveData(StringBuilder sb, SdkWrapper.TelemetryUpdatedEventArgs e)
        {
            // Checks run in sequence and a later match overwrites an earlier one: with Green and
            // Yellow both set the result is "Yellow", and with Black and Checkered it is
            // "Checkered".
            var sessionFlags = e.TelemetryInfo.SessionFlags.Value;
            if (sessionFlags.Contains(SessionFlags.Black))
            {
                Flag = "Black Flag";
            }
            if (sessionFlags.Contains(SessionFlags.Disqualify))
            {
                Flag = "DQ";
            }
            if (sessionFlags.Contains(SessionFlags.Repair))
            {
                Flag = "Repair";
            }
            if (sessionFlags.Contains(SessionFlags.Checkered))
            {
                Flag = "Checkered";
            }
            if (sessionFlags.Contains(SessionFlags.Green))
            {
                Flag = "Green";
            }
            if (sessionFlags.Contains(SessionFlags.Blue))
            {
                Flag = "Blue";
            }
            if (sessionFlags.Contains(SessionFlags.White))
            {
                Flag = "White";
            }
            if (sessionFlags.Contains(SessionFlags.Yellow) ||
                sessionFlags.Contains(SessionFlags.YellowWaving) ||
                sessionFlags.Contains(SessionFlags.Caution))
            {
                Flag = "Yellow";
            }

            // Each value is written as a quoted string formatted with the current culture, so
            // numbers reach clients as text, and a null Flag becomes an empty string.
            sb.Append("{");
            // Brake bias is read by variable name through the wrapper rather than from
            // TelemetryInfo.
            sb.Append(string.Format("\"BrakeBias\": \"{0}\",", this.wrapper.GetTelemetryValue<float>("dcBrakeBias").Value));
            sb.Append(string.Format("\"Gear\": \"{0}\",", e.TelemetryInfo.Gear.Value));
            sb.Append(string.Format("\"Speed\": \"{0}\",", e.TelemetryInfo.Speed.Value));
            sb.Append("\"Flag\": \"" + Flag + "\",");
            sb.Append(string.Format("\"WindDir\": \"{0}\",", e.TelemetryInfo.WindDir.Value));
            sb.Append(string.Format("\"WindVel\": \"{0}\",", e.TelemetryInfo.WindVel.Value));
            sb.Append(string.Format("\"AirTemp\": \"{0}\",", e.TelemetryInfo.AirTemp.Value));
            sb.Append(string.Format("\"TrackTemp\": \"{0}\",", e.TelemetryInfo.TrackTemp.Value));
            sb.Append(string.Format("\"FuelLevel\": \"{0}\",", e.TelemetryInfo.FuelLevel.Value));
            // The fraction is turned into a whole percent, for example 0.456 becomes 45.6 and then
            // rounds to 46.
            sb.Append(string.Format("\"FuelLevelPct\": \"{0}\",", Math.Round(e.TelemetryInfo.FuelLevelPct.Value * 100)));
            // The last field has no trailing comma, which keeps the object valid JSON.
            sb.Append(string.Format("\"TimeRemain\": \"{0}\"", e.TelemetryInfo.SessionTimeRemain.Value));
            sb.Append("}");
            this.webSocketClass.SendLiveData(sb.ToString());
        }
    }

}
