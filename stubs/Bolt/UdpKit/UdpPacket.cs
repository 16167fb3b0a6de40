// Stand-in for UdpKit.UdpPacket (Photon Bolt / UdpKit): a byte buffer that protocol tokens write to and read from.
using System;
using System.Collections.Generic;
using System.Text;

namespace UdpKit
{
    public class UdpPacket
    {
        readonly List<byte> m_Data;
        int m_Read;

        public UdpPacket() { m_Data = new List<byte>(); }

        public UdpPacket(byte[] data) { m_Data = new List<byte>(data ?? new byte[0]); }

        public int Size { get { return m_Data.Count; } }

        public int Position { get { return m_Read; } }

        public byte[] ToArray() { return m_Data.ToArray(); }

        public void WriteByte(byte value) { m_Data.Add(value); }

        public byte ReadByte()
        {
            if (m_Read >= m_Data.Count) throw new InvalidOperationException("UdpPacket: read past the end");
            return m_Data[m_Read++];
        }

        /// <summary>
        /// Each bool takes up a whole byte in this stub, whereas UdpKit packs a bool into a single
        /// bit of the packet.
        /// </summary>
        public void WriteBool(bool value) { WriteByte(value ? (byte)1 : (byte)0); }

        public bool ReadBool() { return ReadByte() != 0; }

        public void WriteInt(int value) { m_Data.AddRange(BitConverter.GetBytes(value)); }

        public int ReadInt() { return BitConverter.ToInt32(ReadBytes(4), 0); }

        public void WriteFloat(float value) { m_Data.AddRange(BitConverter.GetBytes(value)); }

        public float ReadFloat() { return BitConverter.ToSingle(ReadBytes(4), 0); }

        public void WriteString(string value)
        {
            if (value == null)
            {
                WriteInt(-1);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteInt(bytes.Length);
            m_Data.AddRange(bytes);
        }

        public string ReadString()
        {
            int length = ReadInt();
            if (length < 0) return null;
            return Encoding.UTF8.GetString(ReadBytes(length));
        }

        public void WriteByteArray(byte[] value)
        {
            WriteInt(value.Length);
            m_Data.AddRange(value);
        }

        public byte[] ReadByteArray() { return ReadBytes(ReadInt()); }

        byte[] ReadBytes(int count)
        {
            if (m_Read + count > m_Data.Count) throw new InvalidOperationException("UdpPacket: read past the end");
            byte[] result = m_Data.GetRange(m_Read, count).ToArray();
            m_Read += count;
            return result;
        }
    }
}
