using System;

namespace Oblerio
{
	/// <summary>
	/// Broadcast payloads as text: two bytes per char, as NetworkDiscovery writes them.
	/// </summary>
	public static class Bytes
	{
		public static string BytesToString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length / sizeof(char)];
			Buffer.BlockCopy(bytes, 0, chars, 0, chars.Length * sizeof(char));
			return new string(chars);
		}
	}
}
