// Stand-in for Bolt's BoltGlobalBehaviourAttribute and BoltNetworkModes (Photon Bolt): listeners Bolt creates itself while it runs.
using System;

namespace Bolt
{
    [Flags]
    public enum BoltNetworkModes
    {
        None = 0,
        Server = 1,
        Client = 2,
        Shutdown = 4
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BoltGlobalBehaviourAttribute : Attribute
{
    public Bolt.BoltNetworkModes Mode { get; private set; }
    public string[] Scenes { get; private set; }

    public BoltGlobalBehaviourAttribute() : this(Bolt.BoltNetworkModes.Server | Bolt.BoltNetworkModes.Client) { }

    public BoltGlobalBehaviourAttribute(Bolt.BoltNetworkModes mode, params string[] scenes)
    {
        Mode = mode;
        Scenes = scenes;
    }
}
