// Stand-in for BoltLauncher (Photon Bolt): starts and stops the loopback Bolt on this machine.
using UdpKit;

public static class BoltLauncher
{
    internal static UdpPlatform s_Platform;

    public static void SetUdpPlatform(UdpPlatform platform)
    {
        s_Platform = platform;
    }

    public static void StartServer()
    {
        BoltNetwork.Start(BoltNetwork.Mode.Server);
    }

    public static void StartClient()
    {
        BoltNetwork.Start(BoltNetwork.Mode.Client);
    }

    public static void StartSinglePlayer()
    {
        BoltNetwork.Start(BoltNetwork.Mode.SinglePlayer);
    }

    public static void Shutdown()
    {
        BoltNetwork.Shutdown();
    }
}
