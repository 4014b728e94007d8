/*
 * Mesh vertex data plus HP, origHP, priority and bitten per vertex.
 */
using UnityEngine;

public struct mooseVert {
	public Vector3 vert;
	public Vector3 normal;
	public Vector2 UV;
	public float HP;
	public float origHP;
	public float priority;
	public bool bitten;
}
