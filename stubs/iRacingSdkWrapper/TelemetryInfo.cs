// Stand-in for the iRacing SDK wrapper: the telemetry of one update, read from the telemetry file.
using iRacingSdkWrapper.Bitfields;
using System.Collections.Generic;

namespace iRacingSdkWrapper
{
    public class TelemetryInfo
    {
        private readonly Dictionary<string, string> values;

        public TelemetryInfo(Dictionary<string, string> values)
        {
            this.values = values;
        }

        /// <summary>
        /// Each property parses the file's text again on every read and throws when the name is
        /// absent, instead of reading the simulator's typed variables.
        /// </summary>
        public TelemetryValue<bool> IsOnTrack => TelemetryValue<bool>.From(this.values, "IsOnTrack");
        public TelemetryValue<SessionFlags> SessionFlags => TelemetryValue<SessionFlags>.From(this.values, "SessionFlags");
        public TelemetryValue<int> Gear => TelemetryValue<int>.From(this.values, "Gear");
        public TelemetryValue<float> Speed => TelemetryValue<float>.From(this.values, "Speed");
        public TelemetryValue<float> WindDir => TelemetryValue<float>.From(this.values, "WindDir");
        public TelemetryValue<float> WindVel => TelemetryValue<float>.From(this.values, "WindVel");
        public TelemetryValue<float> AirTemp => TelemetryValue<float>.From(this.values, "AirTemp");
        public TelemetryValue<float> TrackTemp => TelemetryValue<float>.From(this.values, "TrackTemp");
        public TelemetryValue<float> FuelLevel => TelemetryValue<float>.From(this.values, "FuelLevel");
        public TelemetryValue<float> FuelLevelPct => TelemetryValue<float>.From(this.values, "FuelLevelPct");
        public TelemetryValue<double> SessionTimeRemain => TelemetryValue<double>.From(this.values, "SessionTimeRemain");
    }
}
