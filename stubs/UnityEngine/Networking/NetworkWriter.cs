// Engine stand-in: UnityEngine.Networking.NetworkWriter, a little-endian binary writer, written from the callers in src/.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
	// No Write(object) and no enum overload: the project's enum Write extensions must still bind.
	public class NetworkWriter
	{
		byte[] buffer = new byte[64];
		int position;

		public NetworkWriter() { }

		/// <summary>Write position; also the length of what AsArray/ToArray return.</summary>
		public int Position { get { return position; } }

		/// <summary>Rewinds: later writes overwrite, and the length becomes the position.</summary>
		public void SeekZero() { position = 0; }

		public byte[] AsArray() { return ToArray(); }

		public byte[] ToArray()
		{
			var copy = new byte[position];
			Array.Copy(buffer, copy, position);
			return copy;
		}

		Span<byte> Reserve(int size)
		{
			if (position + size > buffer.Length)
				Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + size));
			var span = new Span<byte>(buffer, position, size);
			position += size;
			return span;
		}

		public void Write(bool value) { Reserve(1)[0] = value ? (byte)1 : (byte)0; }
		public void Write(byte value) { Reserve(1)[0] = value; }
		public void Write(short value) { BinaryPrimitives.WriteInt16LittleEndian(Reserve(2), value); }
		public void Write(int value) { BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), value); }
		public void Write(long value) { BinaryPrimitives.WriteInt64LittleEndian(Reserve(8), value); }
		public void Write(float value) { BinaryPrimitives.WriteSingleLittleEndian(Reserve(4), value); }

		/// <summary>Int32 byte count, then UTF-8 bytes; null is written as the empty string.</summary>
		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			Write(bytes.Length);
			bytes.CopyTo(Reserve(bytes.Length));
		}

		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
	}
}
