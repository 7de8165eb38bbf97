// Stand-in for UNet's UnityEngine.Networking.NetworkReader (reads what NetworkWriter writes).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		readonly byte[] m_Buffer;
		readonly int m_Length;
		int m_Pos;

		public NetworkReader()
		{
			m_Buffer = new byte[0];
		}

		public NetworkReader(byte[] buffer)
		{
			m_Buffer = buffer ?? new byte[0];
			m_Length = m_Buffer.Length;
		}

		public NetworkReader(NetworkWriter writer)
		{
			m_Buffer = writer.ToArray();
			m_Length = m_Buffer.Length;
		}

		internal NetworkReader(byte[] buffer, int start)
		{
			m_Buffer = buffer;
			m_Length = buffer.Length;
			m_Pos = start;
		}

		public uint Position { get { return (uint)m_Pos; } }

		public int Length { get { return m_Length; } }

		public byte ReadByte()
		{
			if (m_Pos >= m_Length)
				throw new EndOfStreamException("NetworkReader: read past the end of the message");
			return m_Buffer[m_Pos++];
		}

		public sbyte ReadSByte()
		{
			return (sbyte)ReadByte();
		}

		public bool ReadBoolean()
		{
			return ReadByte() != 0;
		}

		/// <summary>
		/// Reads two bytes to match the writer here; UNet's reader takes one byte per char.
		/// </summary>
		public char ReadChar()
		{
			return (char)ReadUInt16();
		}

		public short ReadInt16()
		{
			return (short)ReadUInt16();
		}

		public ushort ReadUInt16()
		{
			int value = ReadByte();
			value |= ReadByte() << 8;
			return (ushort)value;
		}

		public int ReadInt32()
		{
			return (int)ReadUInt32();
		}

		public uint ReadUInt32()
		{
			uint value = 0;
			for (int i = 0; i < 4; i++)
				value |= (uint)ReadByte() << (8 * i);
			return value;
		}

		public long ReadInt64()
		{
			return (long)ReadUInt64();
		}

		public ulong ReadUInt64()
		{
			ulong value = 0;
			for (int i = 0; i < 8; i++)
				value |= (ulong)ReadByte() << (8 * i);
			return value;
		}

		public float ReadSingle()
		{
			return BitConverter.UInt32BitsToSingle(ReadUInt32());
		}

		public double ReadDouble()
		{
			return BitConverter.UInt64BitsToDouble(ReadUInt64());
		}

		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 < 241)
				return a0;
			byte a1 = ReadByte();
			if (a0 <= 248)
				return (uint)(240 + 256 * (a0 - 241) + a1);
			byte a2 = ReadByte();
			if (a0 == 249)
				return (uint)(2288 + 256 * a1 + a2);
			byte a3 = ReadByte();
			if (a0 == 250)
				return a1 + ((uint)a2 << 8) + ((uint)a3 << 16);
			byte a4 = ReadByte();
			return a1 + ((uint)a2 << 8) + ((uint)a3 << 16) + ((uint)a4 << 24);
		}

		/// <summary>
		/// Reads a packed length here, where UNet reads a 2-byte length before the UTF-8 bytes.
		/// </summary>
		public string ReadString()
		{
			int count = (int)ReadPackedUInt32();
			if (count == 0)
				return "";
			if (m_Pos + count > m_Length)
				throw new EndOfStreamException("NetworkReader: read past the end of the message");
			string value = Encoding.UTF8.GetString(m_Buffer, m_Pos, count);
			m_Pos += count;
			return value;
		}

		public Vector2 ReadVector2()
		{
			return new Vector2(ReadSingle(), ReadSingle());
		}

		public Vector3 ReadVector3()
		{
			return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
		}

		public Quaternion ReadQuaternion()
		{
			return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
		}

		public Color ReadColor()
		{
			return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
		}

		public NetworkInstanceId ReadNetworkId()
		{
			return new NetworkInstanceId(ReadPackedUInt32());
		}

		public NetworkIdentity ReadNetworkIdentity()
		{
			return NetworkIdentity.Find(ReadNetworkId());
		}

		public GameObject ReadGameObject()
		{
			NetworkIdentity identity = ReadNetworkIdentity();
			return identity == null ? null : identity.gameObject;
		}

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			var msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}
	}
}
