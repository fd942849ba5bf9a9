// Stand-in for the SENBDL bloom plug-in's main cube; src/ only names the type.
using UnityEngine;

public class SENBDLMainCube : MonoBehaviour
{
}
