// Stand-in for Unity's networking (host): one peer that hosts, and a writer and reader that
// keep what is written in order and read it back.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active => true;
    }

    public class NetworkWriter
    {
        internal readonly List<object> written = new List<object>();
        public void Write(Vector3 value) => written.Add(value);
        public void Write(GameObject value) => written.Add(value);
    }

    public class NetworkReader
    {
        readonly Queue<object> unread;
        public NetworkReader(NetworkWriter writer) { unread = new Queue<object>(writer.written); }
        public Vector3 ReadVector3() => (Vector3)unread.Dequeue();
        public GameObject ReadGameObject() => (GameObject)unread.Dequeue();
    }
}
