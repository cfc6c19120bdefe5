// Stand-in for UnitySocketIO's SocketIOComponent: a socket.io-style client over a WebSocket
// (System.Net.WebSockets.ClientWebSocket) to `url`, speaking JSON text frames:
//   sent:      {"event": NAME, "data": DATA}            plus "id": N when Emit has a callback
//   received:  {"event": NAME, "data": DATA}            handlers of NAME get it
//              {"ack": N, "data": DATA}                  the callback of the Emit with "id": N gets DATA
// A received "connect" event whose data holds "sid" sets `sid`. The component itself raises "open"
// when the WebSocket opens, "close" when it closes and "error" (data {"message": ...}) when it
// fails. Frames are received on a background task and handed to handlers from Update, on the
// player loop. Emits made before the socket opens are sent once it does. Like a web request, the
// opening of the socket and each awaited acknowledgement hold the player loop's next frame until
// they arrive (within Engine.RequestTimeout), so frames of game time do not outrun the server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        public string url;
        public bool autoConnect = true;
        public string sid;

        /// <summary>Something the player loop waits for before its next frame.</summary>
        sealed class Wait : IPendingRequest
        {
            readonly TaskCompletionSource<bool> done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            readonly DateTime started = DateTime.UtcNow;
            public Task Task { get { return done.Task; } }
            public DateTime Started { get { return started; } }
            public void Finish() { }
            public void Done() { done.TrySetResult(true); }

            public static Wait Track()
            {
                var w = new Wait();
                Engine.TrackRequest(w);
                return w;
            }
        }

        sealed class Packet
        {
            public int generation;
            public string name;
            public JSONObject data;
            public int ack;
        }

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly Dictionary<int, Action<JSONObject>> acks = new Dictionary<int, Action<JSONObject>>();
        readonly ConcurrentDictionary<int, Wait> ackWaits = new ConcurrentDictionary<int, Wait>();
        readonly ConcurrentQueue<Packet> inbox = new ConcurrentQueue<Packet>();
        readonly ConcurrentQueue<string> outbox = new ConcurrentQueue<string>();
        readonly SemaphoreSlim outboxSignal = new SemaphoreSlim(0);
        ClientWebSocket ws;
        CancellationTokenSource stopSending, stopAll;
        int generation;
        int nextAck;
        bool connected;

        public bool IsConnected { get { return connected; } }

        public void Start()
        {
            if (autoConnect) Connect();
        }

        /// <summary>Opens the WebSocket to url in the background; does nothing while one is open.</summary>
        public void Connect()
        {
            if (ws != null) return;
            int gen = ++generation;
            var socket = ws = new ClientWebSocket();
            var sending = stopSending = new CancellationTokenSource();
            var all = stopAll = new CancellationTokenSource();
            string target = url;
            var opening = Wait.Track();
            foreach (int id in acks.Keys) ackWaits.TryAdd(id, Wait.Track());
            Task.Run(() => Run(socket, target, gen, opening, sending, all.Token));
        }

        /// <summary>Drops unsent emits, closes the WebSocket and raises "close".</summary>
        public void Close()
        {
            var socket = ws;
            var sending = stopSending;
            var all = stopAll;
            ws = null;
            connected = false;
            while (outbox.TryDequeue(out _)) { }
            ReleaseAckWaits();
            if (socket == null) return;
            sending.Cancel();
            Task.Run(async () =>
            {
                try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
                catch (Exception) { }
                all.Cancel();
            });
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev, out list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (handlers.TryGetValue(ev, out list)) list.Remove(callback);
        }

        public void Emit(string ev) { Send(ev, null, null); }
        public void Emit(string ev, Action<JSONObject> action) { Send(ev, null, action); }
        public void Emit(string ev, JSONObject data) { Send(ev, data == null ? null : data.ToString(), null); }
        public void Emit(string ev, JSONObject data, Action<JSONObject> action) { Send(ev, data == null ? null : data.ToString(), action); }
        /// <summary>The game also emits SimpleJSON nodes; they are sent as their JSON text.</summary>
        public void Emit(string ev, SimpleJSON.JSONNode data) { Send(ev, data == null ? null : data.ToString(), null); }

        void Send(string ev, string dataJson, Action<JSONObject> action)
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw))
            {
                w.WriteStartObject();
                w.WritePropertyName("event");
                w.WriteValue(ev);
                w.WritePropertyName("data");
                if (dataJson == null) w.WriteNull(); else w.WriteRawValue(dataJson);
                if (action != null)
                {
                    int id = ++nextAck;
                    acks[id] = action;
                    if (ws != null) ackWaits.TryAdd(id, Wait.Track());
                    w.WritePropertyName("id");
                    w.WriteValue(id);
                }
                w.WriteEndObject();
            }
            outbox.Enqueue(sw.ToString());
            outboxSignal.Release();
        }

        /// <summary>Hands the frames received since the last frame to their handlers.</summary>
        public void Update()
        {
            Packet p;
            while (inbox.TryDequeue(out p))
            {
                if (p.generation != generation) continue;
                if (p.ack > 0)
                {
                    Action<JSONObject> action;
                    if (acks.TryGetValue(p.ack, out action)) { acks.Remove(p.ack); Invoke(() => action(p.data)); }
                    continue;
                }
                if (p.name == "open") connected = true;
                else if (p.name == "close") { connected = false; ws = null; }
                else if (p.name == "connect" && p.data != null && p.data["sid"] != null) sid = p.data["sid"].str;
                List<Action<SocketIOEvent>> list;
                if (!handlers.TryGetValue(p.name, out list)) continue;
                var e = new SocketIOEvent(p.name, p.data);
                foreach (var h in list.ToArray()) Invoke(() => h(e));
            }
        }

        /// <summary>A failing handler is logged and does not stop the others.</summary>
        static void Invoke(Action a)
        {
            try { a(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        public void OnDestroy() { Close(); }

        public void OnApplicationQuit() { Close(); }

        void ReleaseAckWaits()
        {
            foreach (int id in ackWaits.Keys)
            {
                Wait w;
                if (ackWaits.TryRemove(id, out w)) w.Done();
            }
        }

        async Task Run(ClientWebSocket socket, string target, int gen, Wait opening, CancellationTokenSource sending, CancellationToken ct)
        {
            try
            {
                await socket.ConnectAsync(new Uri(target), ct);
                inbox.Enqueue(new Packet { generation = gen, name = "open" });
                opening.Done();
                _ = SendLoop(socket, sending.Token);
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (socket.State == WebSocketState.Open)
                {
                    var r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), ct);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);
                    var packet = Parse(text, gen);
                    inbox.Enqueue(packet);
                    Wait w;
                    if (packet.ack > 0 && ackWaits.TryRemove(packet.ack, out w)) w.Done();
                }
            }
            catch (Exception ex)
            {
                if (!ct.IsCancellationRequested) inbox.Enqueue(Error(gen, ex.Message));
            }
            sending.Cancel();
            socket.Dispose();
            inbox.Enqueue(new Packet { generation = gen, name = "close" });
            opening.Done();
            ReleaseAckWaits();
        }

        async Task SendLoop(ClientWebSocket socket, CancellationToken ct)
        {
            try
            {
                while (true)
                {
                    await outboxSignal.WaitAsync(ct);
                    string text;
                    if (!outbox.TryDequeue(out text)) continue;
                    await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, ct);
                }
            }
            catch (Exception) { }
        }

        static Packet Parse(string text, int gen)
        {
            try
            {
                var frame = new JSONObject(text);
                var data = frame["data"];
                if (data != null && data.IsNull) data = null;
                var ack = frame["ack"];
                if (ack != null) return new Packet { generation = gen, ack = (int)ack.i, data = data };
                return new Packet { generation = gen, name = frame["event"].str, data = data };
            }
            catch (Exception ex)
            {
                return Error(gen, "bad frame: " + ex.Message);
            }
        }

        static Packet Error(int gen, string message)
        {
            var data = new JSONObject();
            data.AddField("message", message);
            return new Packet { generation = gen, name = "error", data = data };
        }
    }
}
