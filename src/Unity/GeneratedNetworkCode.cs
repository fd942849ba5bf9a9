/*
 * Writes a PlayerMoveInputState to a NetworkWriter field by field. A reader must read jump,
 * vector, forward, right, up and rotation_y in this order.
 */
using UnityEngine;
using UnityEngine.Networking;
using Oblerio;


namespace Unity
{
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class GeneratedNetworkCode
{
	public static void _WritePlayerMoveInputState_None(NetworkWriter writer, Oblerio.PlayerMoveInputState value)
	{
		writer.Write(value.jump);
		writer.Write(value.vector);
		writer.Write(value.forward);
		writer.Write(value.right);
		writer.Write(value.up);
		writer.Write(value.rotation_y);
	}
}
}
