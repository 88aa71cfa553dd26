/*
 * Gives the terrain controller a box collider spanning minus to plus eRadius around the character,
 * and draws that box as a wire gizmo.
 */
using Blocksters.Terrain.collider;
using Blocksters.MathLib;
using UnityEngine;

public class AABBCharacterController : TerrainCharacterController {
	protected override Blocksters.Terrain.collider.TerrainCollider getCollider() {
		return new AABBTerrainCollider(new AABB(-eRadius, eRadius), terrain.getWorld());
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawWireCube(transform.position, eRadius * 2);
	}
}
