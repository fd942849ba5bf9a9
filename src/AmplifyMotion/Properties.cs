/*
 * Declares the quality levels and object kinds as two enums.
 */
namespace AmplifyMotion
{
	public enum Quality { Mobile, Standard, Standard_SM3, SoftEdge_SM3 }
	public enum ObjectType { None, Solid, Skinned, Cloth, Particle }
}
