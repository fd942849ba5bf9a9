/*
 * Adds nothing to RespawnSequence; it is a distinct type carrying inherited behaviour only.
 */
using UnityEngine;

namespace Oblerio
{
	public class Survive01RespawnSequence : RespawnSequence
	{

	}
}
