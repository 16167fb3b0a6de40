// Stand-in for Bolt.NetworkId (Photon Bolt): an entity's id, unique while Bolt runs.
namespace Bolt
{
    public struct NetworkId
    {
        public readonly ulong PackedValue;

        public NetworkId(ulong value) { PackedValue = value; }

        public static bool operator ==(NetworkId a, NetworkId b) { return a.PackedValue == b.PackedValue; }

        public static bool operator !=(NetworkId a, NetworkId b) { return a.PackedValue != b.PackedValue; }

        public override bool Equals(object obj) { return obj is NetworkId && ((NetworkId)obj).PackedValue == PackedValue; }

        public override int GetHashCode() { return PackedValue.GetHashCode(); }

        public override string ToString() { return "[NetworkId " + PackedValue + "]"; }
    }
}
