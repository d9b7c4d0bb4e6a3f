/*
 * Runs a WebSocket server on localhost port 9998 with one service, "/livedata", where IRacingData
 * pushes telemetry text. LiveData is the per-connection behavior. StartWSServer registers the
 * service and starts the server, SendLiveData broadcasts to every connected session, and
 * StopWSServer removes the service and stops.
 */
using WebSocketSharp;
using WebSocketSharp.Server;

namespace BrakeBiasHelper.Models
{
    public class LiveData : WebSocketBehavior
    {
        protected override void OnMessage(MessageEventArgs e)
        {
            if ("Hello" == e.Data)
            {
            }
        }
    }

    public class WebSocketClass
    {
        private WebSocketServer webSocketServer = new WebSocketServer("ws://localhost:9998");

        public void StartWSServer()
        {
            this.webSocketServer.AddWebSocketService<LiveData>("/livedata");
            this.webSocketServer.Start();
        }
        public void SendLiveData(string data)
        {
            // Null data is dropped without sending anything.
            if (data != null)
            {
                this.webSocketServer.WebSocketServices["/livedata"].Sessions.Broadcast(data);
            }
        }
        /// <summary>
        /// Removes the service before stopping, so a later StartWSServer can add "/livedata" again.
        /// </summary>
        public void StopWSServer()
        {
            this.webSocketServer.RemoveWebSocketService("/livedata");
            this.webSocketServer.Stop();
        }
    }
}
