/*
 * Wire encodings for the game's enums: message, object and room types as one byte, room object IDs
 * as a 32-bit int.
 */
using UnityEngine.Networking;

namespace Oblerio {
	public static class NetworkReaderWriterExtensions {
		public static NetworkMessageType ReadMessageType (this NetworkReader reader) {
			// No range check: any byte is cast, even one with no enum member.
			return (NetworkMessageType)reader.ReadByte ();
		}

		public static RoomObjectID ReadRoomObjectID (this NetworkReader reader) {
			return (RoomObjectID)reader.ReadInt32 ();
		}

		public static RoomObjectType ReadSpawnedType (this NetworkReader reader) {
			return (RoomObjectType)reader.ReadByte ();
		}

		public static RoomType ReadRoomType (this NetworkReader reader) {
			return (RoomType)reader.ReadByte ();
		}

		public static void Write (this NetworkWriter writer, NetworkMessageType type) {
			// Rewinds the writer first, so the message type must be the first write; anything
			// written before it is overwritten.
			writer.SeekZero ();
			writer.Write ((byte)type);
		}

		public static void Write (this NetworkWriter writer, RoomObjectID uid) {
			writer.Write ((int)uid);
		}

		public static void Write (this NetworkWriter writer, RoomObjectType type) {
			writer.Write ((byte)type);
		}

		public static void Write (this NetworkWriter writer, RoomType type) {
			writer.Write ((byte)type);
		}
	}
}
