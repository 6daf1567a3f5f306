// Stand-in for the engine's socket.io client (SocketIOComponent, SocketIOEvent, JSONObject), handing on to the NuGet package SocketIOClient.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient;
using UnityEngine;

namespace SocketIO
{
    public class JSONObject
    {
        internal readonly JsonElement element;
        public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement) { }
        JSONObject(JsonElement element) { this.element = element; }
        public JSONObject this[string key] => element.TryGetProperty(key, out JsonElement v) ? new JSONObject(v) : null;
        public override string ToString() => element.GetRawText();
    }

    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;
    }

    // A script on the Network object: connects when it starts and queues what arrives, so that the handlers run in its Update.
    public class SocketIOComponent : MonoBehaviour
    {
        public string url;
        SocketIOClient.SocketIO client;
        readonly ConcurrentQueue<(string name, string json)> queue = new ConcurrentQueue<(string, string)>();
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        SocketIOClient.SocketIO Client
        {
            get
            {
                if (client != null) return client;
                client = new SocketIOClient.SocketIO(new Uri(url), new SocketIOOptions { Reconnection = false });
                client.OnConnected += (s, e) => queue.Enqueue(("open", null));
                return client;
            }
        }

        void Start()
        {
            Client.ConnectAsync().ContinueWith(t => Debug.Log("Error connect to game server: " + t.Exception.InnerException.Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.ContainsKey(ev))
            {
                handlers[ev] = new List<Action<SocketIOEvent>>();
                if (ev != "open")
                    Client.On(ev, ctx => { queue.Enqueue((ev, ctx.GetValue<JsonElement>(0).GetRawText())); return Task.CompletedTask; });
            }
            handlers[ev].Add(callback);
        }

        public void Emit(string ev) => Client.EmitAsync(ev, new object[0]);
        public void Emit(string ev, JSONObject data) => Client.EmitAsync(ev, new object[] { data.element });

        void Update()
        {
            while (queue.TryDequeue(out var e))
                if (handlers.TryGetValue(e.name, out var list))
                    foreach (Action<SocketIOEvent> h in list.ToArray())
                        h(new SocketIOEvent { name = e.name, data = e.json == null ? null : new JSONObject(e.json) });
        }
    }
}
