using UnityEngine;

// Stand-in for the SENBDL bloom plug-in's main cube; src/ only names the type.
public class SENBDLMainCube : MonoBehaviour
{
}
