// Stand-in for Photon.Bolt.BoltRuntimeSettings and Bolt.BoltConfig (Photon Bolt): the settings the loopback reads (player slots per session).
namespace Bolt
{
    public class BoltConfig
    {
        /// <summary>Clients a server accepts; a session holds this many plus the host.</summary>
        public int serverConnectionLimit = 1;
    }
}

namespace Photon.Bolt
{
    public class BoltRuntimeSettings
    {
        static BoltRuntimeSettings s_Instance;

        public static BoltRuntimeSettings instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new BoltRuntimeSettings();
                return s_Instance;
            }
        }

        public global::Bolt.BoltConfig config = new global::Bolt.BoltConfig();
    }
}
