// Engine stand-in: UnityEngine.Networking.NetworkReader, reads what NetworkWriter wrote, written from the callers in src/.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		readonly byte[] buffer;
		int position;

		public NetworkReader(byte[] data) { buffer = data ?? Array.Empty<byte>(); }

		public int Position { get { return position; } }

		ReadOnlySpan<byte> Take(int size)
		{
			if (size < 0 || position + size > buffer.Length)
				throw new EndOfStreamException("NetworkReader: read of " + size + " bytes at " + position + " past the end (" + buffer.Length + ")");
			var span = new ReadOnlySpan<byte>(buffer, position, size);
			position += size;
			return span;
		}

		public bool ReadBoolean() { return Take(1)[0] != 0; }
		public byte ReadByte() { return Take(1)[0]; }
		public int ReadInt32() { return BinaryPrimitives.ReadInt32LittleEndian(Take(4)); }
		public long ReadInt64() { return BinaryPrimitives.ReadInt64LittleEndian(Take(8)); }
		public float ReadSingle() { return BinaryPrimitives.ReadSingleLittleEndian(Take(4)); }
		/// <summary>
		/// The length prefix here is an Int32, whereas Unity's reader reads a UInt16 byte count
		/// before the UTF-8 bytes.
		/// </summary>
		public string ReadString() { return Encoding.UTF8.GetString(Take(ReadInt32())); }

		public Vector3 ReadVector3() { var v = new Vector3(); v.x = ReadSingle(); v.y = ReadSingle(); v.z = ReadSingle(); return v; }
	}
}
