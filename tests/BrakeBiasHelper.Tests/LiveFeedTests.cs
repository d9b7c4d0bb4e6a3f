using BrakeBiasHelper.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BrakeBiasHelper.Tests
{
    /// <summary>
    /// Drives the feed as the program starts it, on a telemetry file that plays the simulator.
    /// Port 9998 is fixed, so the tests share this one class, which xunit runs one test at a time.
    /// </summary>
    public class LiveFeedTests : IDisposable
    {
        const string Telemetry = "IsOnTrack={0}\nSessionFlags={1}\nGear=3\nSpeed=41.25\nWindDir=1.5\nWindVel=2.5\nAirTemp=21.5\nTrackTemp=30.25\nFuelLevel=12.5\nFuelLevelPct=0.456\nSessionTimeRemain=600\ndcBrakeBias=56.5\n";
        static readonly Uri Feed = new Uri("ws://localhost:9998/livedata");

        readonly string file = Path.Combine(Path.GetTempPath(), "telemetry-" + Guid.NewGuid() + ".txt");
        readonly IRacingData iRacingData = new IRacingData();
        readonly List<string> inCar = new List<string>();

        public LiveFeedTests()
        {
            Environment.SetEnvironmentVariable("IRSDK_TELEMETRY_FILE", file);
            iRacingData.InCar += (sender, state) => { lock (inCar) inCar.Add(state); };
        }

        public void Dispose()
        {
            iRacingData.wrapper.Stop();
            iRacingData.webSocketClass.StopWSServer();
            File.Delete(file);
        }

        [Fact]
        public async Task OnTrackTheFeedSendsTheFileValuesUntilTheSimulatorGoes()
        {
            Start(1);

            using var client = new ClientWebSocket();
            await client.ConnectAsync(Feed, CancellationToken.None);
            var buffer = new byte[4096];
            var received = await client.ReceiveAsync(buffer, new CancellationTokenSource(5000).Token);
            var json = JsonDocument.Parse(Encoding.UTF8.GetString(buffer, 0, received.Count)).RootElement;
            Assert.Equal(56.5f.ToString(), json.GetProperty("BrakeBias").GetString());
            Assert.Equal("3", json.GetProperty("Gear").GetString());
            Assert.Equal(41.25f.ToString(), json.GetProperty("Speed").GetString());
            Assert.Equal("46", json.GetProperty("FuelLevelPct").GetString());
            Assert.Equal("Active", LastInCar());

            File.Delete(file);
            Assert.True(SpinWait.SpinUntil(() => LastInCar() == "Idle", 5000));
            iRacingData.wrapper.Stop();
            using var late = new ClientWebSocket();
            await Assert.ThrowsAnyAsync<WebSocketException>(() => late.ConnectAsync(Feed, CancellationToken.None));
        }

        [Fact]
        public void FlagFollowsTheSessionFlagBitsWithYellowWinning()
        {
            var rules = new (int bits, string word)[]
            {
                (0x10000, "Black Flag"), (0x20000, "DQ"), (0x100000, "Repair"), (0x1, "Checkered"),
                (0x10000000, "Checkered"), (0x4, "Green"), (0x20, "Blue"), (0x8, "Yellow"), (0x2, "White"),
                (0x100, "Yellow"), (0x2, "White"), (0x4000, "Yellow"), (0x2, "White"), (0x10000 | 0x8, "Yellow"), (0, "Yellow")
            };
            Start(1);

            foreach (var (bits, word) in rules)
            {
                Write(1, bits);
                WaitForUpdates();
                Assert.Equal(word, iRacingData.Flag);
            }
        }

        [Fact]
        public async Task OffTrackNothingIsSent()
        {
            Start(0);

            using var client = new ClientWebSocket();
            await client.ConnectAsync(Feed, CancellationToken.None);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => client.ReceiveAsync(new byte[4096], new CancellationTokenSource(1000).Token));
            Assert.Equal("Idle", LastInCar());
        }

        /// <summary>
        /// Replaces the file whole, so that the simulator never reads half of it.
        /// </summary>
        void Write(int isOnTrack, int sessionFlags)
        {
            File.WriteAllText(file + ".new", string.Format(Telemetry, isOnTrack, sessionFlags));
            File.Move(file + ".new", file, true);
        }

        /// <summary>
        /// Waits for two more updates, so that at least one read the file as it is now.
        /// </summary>
        void WaitForUpdates()
        {
            int seen;
            lock (inCar) seen = inCar.Count;
            Assert.True(SpinWait.SpinUntil(() => { lock (inCar) return inCar.Count >= seen + 2; }, 5000));
        }

        /// <summary>
        /// Starts the feed as the program does and waits for the first "Active", which the simulator's
        /// Connected gives whether on track or not. xunit's context runs posts side by side, where the
        /// program's dispatcher runs them in turn, so the events are raised on the wrapper's own thread.
        /// </summary>
        void Start(int isOnTrack)
        {
            Write(isOnTrack, 0);
            SynchronizationContext.SetSynchronizationContext(null);
            iRacingData.IRStart();
            Assert.True(SpinWait.SpinUntil(() => { lock (inCar) return inCar.Contains("Active"); }, 5000));
        }

        string LastInCar()
        {
            lock (inCar) return inCar.Count == 0 ? null : inCar[inCar.Count - 1];
        }
    }
}
