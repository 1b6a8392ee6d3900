// Replacement of the SmartFoxServer 2X client API: the calls that src/ makes, reaching the game-server stand-in in process.
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using Stubs;

namespace Sfs2X
{
    public class SmartFox
    {
        public bool ThreadSafeMode;
        public User MySelf;
        public Room LastJoinedRoom;
        public string CurrentZone;
        Dictionary<string, Action<BaseEvent>> listeners = new();
        Queue<BaseEvent> events = new();
        GameServer server;

        public void AddEventListener(string type, Action<BaseEvent> listener) => listeners[type] = listeners.GetValueOrDefault(type) + listener;

        public void RemoveAllEventListeners() => listeners.Clear();

        public void Connect(ConfigData cfg)
        {
            // Unlike the real client, which opens a socket and reports the outcome later, this
            // binds to a GameServer registered in process at the same host and port, and
            // dispatches CONNECTION at once, with success false when none is listening.
            server = GameServer.listening.GetValueOrDefault((cfg.Host, cfg.Port));
            server?.clients.Add(this, null);
            Dispatch(SFSEvent.CONNECTION, new() { ["success"] = server != null });
        }

        /// <summary>
        /// This only unregisters from the server. The real client also fires CONNECTION_LOST on a
        /// manual disconnect, which here only GameServer.Drop dispatches.
        /// </summary>
        public void Disconnect()
        {
            server?.clients.Remove(this);
            server = null;
        }

        public void Send(IRequest request) => server.Handle(this, request);

        public void ProcessEvents()
        {
            while (events.Count > 0)
                Fire(events.Dequeue());
        }

        internal void Dispatch(string type, Dictionary<string, object> parameters)
        {
            var e = new BaseEvent { Type = type, Params = parameters };
            if (ThreadSafeMode)
                events.Enqueue(e);
            else
                Fire(e);
        }

        void Fire(BaseEvent e) => listeners.GetValueOrDefault(e.Type)?.Invoke(e);
    }
}

namespace Sfs2X.Core
{
    public class SFSEvent
    {
        public const string CONNECTION = "connection", CONNECTION_LOST = "connectionLost", LOGIN = "login", LOGIN_ERROR = "loginError", EXTENSION_RESPONSE = "extensionResponse", INVITATION = "invitation";
    }

    public class BaseEvent
    {
        internal string Type;
        public Dictionary<string, object> Params;
    }
}

namespace Sfs2X.Entities
{
    public class User { }

    public class Room { }
}

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        void PutUtfString(string key, string value);
        void PutInt(string key, int value);
        string GetUtfString(string key);
        int GetInt(string key);
        double[] GetDoubleArray(string key);
        string[] GetUtfStringArray(string key);
    }

    public class SFSObject : ISFSObject
    {
        Dictionary<string, object> data = new();

        public static SFSObject NewInstance() => new SFSObject();

        T Get<T>(string key) => data.TryGetValue(key, out var v) ? (T)v : default;
        public void PutUtfString(string key, string value) => data[key] = value;
        public void PutInt(string key, int value) => data[key] = value;
        public void PutBool(string key, bool value) => data[key] = value;
        public void PutDoubleArray(string key, double[] value) => data[key] = value;
        public void PutUtfStringArray(string key, string[] value) => data[key] = value;
        public string GetUtfString(string key) => Get<string>(key);
        public int GetInt(string key) => Get<int>(key);
        public bool GetBool(string key) => Get<bool>(key);
        public double[] GetDoubleArray(string key) => Get<double[]>(key);
        public string[] GetUtfStringArray(string key) => Get<string[]>(key);
    }
}

namespace Sfs2X.Entities.Invitation
{
    public record Invitation(ISFSObject Params);
}

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public record ExtensionRequest(string Cmd, ISFSObject Params, Room Room = null) : IRequest;

    public record LoginRequest(string UserName, string Password, string ZoneName, ISFSObject Params) : IRequest;
}

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host, Zone;
        public int Port;
    }
}
