// Stand-in for UNet's UnityEngine.Networking.NetworkWriter (little-endian; strings as UTF-8 with a packed length).
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		byte[] m_Buffer;
		int m_Pos;

		public NetworkWriter()
		{
			m_Buffer = new byte[64];
		}

		public NetworkWriter(byte[] buffer)
		{
			m_Buffer = buffer;
		}

		internal int Length { get { return m_Pos; } }

		internal byte[] Buffer { get { return m_Buffer; } }

		public byte[] ToArray()
		{
			var result = new byte[m_Pos];
			Array.Copy(m_Buffer, result, m_Pos);
			return result;
		}

		internal void SeekZero()
		{
			m_Pos = 0;
		}

		void Reserve(int count)
		{
			if (m_Pos + count <= m_Buffer.Length)
				return;
			Array.Resize(ref m_Buffer, Math.Max(m_Buffer.Length * 2, m_Pos + count));
		}

		// A frame on the wire: a 4-byte length, then the message id, then the message.
		public void StartMessage(short msgType)
		{
			SeekZero();
			Write(0);
			Write(msgType);
		}

		/// <summary>
		/// The 4-byte length written here counts the 2-byte id and the body, so a message with no
		/// body gives 2; UNet's header instead holds a 2-byte length that leaves the id out.
		/// </summary>
		public void FinishMessage()
		{
			int length = m_Pos - 4;
			m_Buffer[0] = (byte)length;
			m_Buffer[1] = (byte)(length >> 8);
			m_Buffer[2] = (byte)(length >> 16);
			m_Buffer[3] = (byte)(length >> 24);
		}

		public void WritePackedUInt32(uint value)
		{
			if (value <= 240)
			{
				Write((byte)value);
			}
			else if (value <= 2287)
			{
				Write((byte)((value - 240) / 256 + 241));
				Write((byte)((value - 240) % 256));
			}
			else if (value <= 67823)
			{
				Write((byte)249);
				Write((byte)((value - 2288) / 256));
				Write((byte)((value - 2288) % 256));
			}
			else if (value <= 16777215)
			{
				Write((byte)250);
				Write((byte)(value & 0xFF));
				Write((byte)((value >> 8) & 0xFF));
				Write((byte)((value >> 16) & 0xFF));
			}
			else
			{
				Write((byte)251);
				Write(value);
			}
		}

		public void Write(byte value)
		{
			Reserve(1);
			m_Buffer[m_Pos++] = value;
		}

		public void Write(sbyte value)
		{
			Write((byte)value);
		}

		public void Write(bool value)
		{
			Write((byte)(value ? 1 : 0));
		}

		/// <summary>
		/// Each char is written as two bytes here, unlike UNet, whose writer stores a char as a
		/// single byte.
		/// </summary>
		public void Write(char value)
		{
			Write((ushort)value);
		}

		public void Write(short value)
		{
			Write((ushort)value);
		}

		public void Write(ushort value)
		{
			Reserve(2);
			m_Buffer[m_Pos++] = (byte)value;
			m_Buffer[m_Pos++] = (byte)(value >> 8);
		}

		public void Write(int value)
		{
			Write((uint)value);
		}

		public void Write(uint value)
		{
			Reserve(4);
			for (int i = 0; i < 4; i++)
				m_Buffer[m_Pos++] = (byte)(value >> (8 * i));
		}

		public void Write(long value)
		{
			Write((ulong)value);
		}

		public void Write(ulong value)
		{
			Reserve(8);
			for (int i = 0; i < 8; i++)
				m_Buffer[m_Pos++] = (byte)(value >> (8 * i));
		}

		public void Write(float value)
		{
			Write(BitConverter.SingleToUInt32Bits(value));
		}

		public void Write(double value)
		{
			Write(BitConverter.DoubleToUInt64Bits(value));
		}

		/// <summary>
		/// The byte count is sent as a packed integer here, whereas UNet prefixes strings with a
		/// 2-byte length.
		/// </summary>
		public void Write(string value)
		{
			if (value == null)
			{
				WritePackedUInt32(0);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			WritePackedUInt32((uint)bytes.Length);
			Write(bytes, 0, bytes.Length);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			Reserve(count);
			Array.Copy(buffer, offset, m_Buffer, m_Pos, count);
			m_Pos += count;
		}

		public void Write(Vector2 value)
		{
			Write(value.x);
			Write(value.y);
		}

		public void Write(Vector3 value)
		{
			Write(value.x);
			Write(value.y);
			Write(value.z);
		}

		public void Write(Quaternion value)
		{
			Write(value.x);
			Write(value.y);
			Write(value.z);
			Write(value.w);
		}

		public void Write(Color value)
		{
			Write(value.r);
			Write(value.g);
			Write(value.b);
			Write(value.a);
		}

		public void Write(NetworkInstanceId value)
		{
			WritePackedUInt32(value.Value);
		}

		public void Write(NetworkIdentity value)
		{
			WritePackedUInt32(value == null ? 0 : value.netId.Value);
		}

		public void Write(GameObject value)
		{
			Write(value == null ? null : value.GetComponent<NetworkIdentity>());
		}
	}
}
