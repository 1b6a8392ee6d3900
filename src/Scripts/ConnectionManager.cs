/*
 * Holds the single SmartFox connection in a static field and sends extension commands over it;
 * SendRequest needs Connection to be set first.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Scripts.Network
{
    public class ConnectionManager
    {
        public static SmartFox Connection;

        public static bool IsInitialized
        {
            get { return Connection != null; }
        }

        public static void SendRequest(string cmd, ISFSObject pms)
        {
            Connection.Send(new ExtensionRequest(cmd, pms));
        }
    }
}
