// Engine stand-in: UnityEngine.Networking.Types ids that NetworkTransport.GetConnectionInfo hands out, written from the callers in src/.
namespace UnityEngine.Networking.Types
{
	/// <summary>Only handed out as an out value; always Invalid here.</summary>
	public enum NetworkID : ulong { Invalid = ulong.MaxValue }

	/// <summary>Only handed out as an out value; always Invalid here.</summary>
	public enum NodeID : ushort { Invalid = 0 }
}
