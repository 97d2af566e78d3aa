// Stand-in for the outside Zukor feedback library, which links the host to the installed Zukor
// games and is not part of this project. No Zukor game can connect to it: it keeps the source
// names, RPCs, status and the last values sent, and writes what it is asked to do to its log
// (OnLogEntry and Trace).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZukorFeedback
{
    public class ZukorFeedbackSystem
    {
        private readonly Dictionary<ZukorGlobals.SourceID, string> _sourceNames = new Dictionary<ZukorGlobals.SourceID, string>();
        private readonly Dictionary<ZukorGlobals.SourceID, float[]> _lastValues = new Dictionary<ZukorGlobals.SourceID, float[]>();
        private readonly List<RPC> _rpcs = new List<RPC>();
        private ZukorGlobals.Status _status = ZukorGlobals.Status.Stop;
        private bool _started;

        public static event ZukorGlobals.Event_String OnLogEntry;

        public static ZukorFeedbackSystem Instance { get; private set; }

        public static bool Created
        {
            get { return Instance != null; }
        }

        private ZukorFeedbackSystem()
        {
        }

        public static void Create(ZukorGlobals.SystemID system, string hostName, int version, bool log)
        {
            Instance = new ZukorFeedbackSystem();
            Log(string.Format("Created for {0} ({1}, {2})", system, hostName, version));
        }

        public static void Destroy()
        {
            Instance = null;
            Log("Destroyed");
        }

        public void SetSourceName(ZukorGlobals.SourceID source, string name)
        {
            _sourceNames[source] = name;
        }

        public void AddRPC(RPC rpc)
        {
            _rpcs.Add(rpc);
        }

        public void RemoveRPC(RPC rpc)
        {
            _rpcs.Remove(rpc);
        }

        public void Start()
        {
            _started = true;
            Log("Started; no game connected");
        }

        public void SendStatus(ZukorGlobals.Status status)
        {
            _status = status;
            Log("Status " + status);
        }

        public void SendData(ZukorGlobals.SourceID source, float threshold, float value)
        {
            if (_started)
                _lastValues[source] = new[] { threshold, value };
        }

        private static void Log(string entry)
        {
            Trace.WriteLine("ZukorFeedback: " + entry);
            OnLogEntry?.Invoke(entry);
        }
    }
}
