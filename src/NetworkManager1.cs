/*
 * Abstract MonoBehaviour base class that declares no members of its own.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {
public abstract class NetworkManager1 : MonoBehaviour
{
}

} // namespace
