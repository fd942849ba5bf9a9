/*
 * Placeholder component with no behaviour and an empty Start method.
 */
using UnityEngine;

namespace Oblerio
{
    public class PlayerWeapon01 : MonoBehaviour
    {

        void Start()
        {

        }
    }
}
