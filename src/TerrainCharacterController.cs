/*
 * Moves a character through block terrain by asking a terrain collider to clip each requested
 * move, then applying the result through a CharacterController when one is enabled or straight on
 * the transform otherwise. Start finds the object tagged Terrain, builds the collider from the
 * subclass's getCollider and subscribes to its hits; OnReloadWorld rebuilds it for a new world.
 * Hits run OnCollisionHandler, which reports interactive blocks to OnTouching, pushes the
 * character out along the hit normal when it overlaps a block and sends OnTerrainColliderHit. Move
 * clears the overlap flag before ClipMove and skips the clipped move if a hit set it.
 */
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.collider;
using Blocksters.Terrain.chunk;

public abstract class TerrainCharacterController : MonoBehaviour {

	public bool useFixedUpdate = false;
	
	public bool debug = false;
	
	public bool isGrounded;
	/// <summary>
	/// Half-size of the character's box on each axis; Move and the AABB subclass use position minus
	/// and plus it as the box corners.
	/// </summary>
	public Vector3 eRadius = new Vector3(0.4f, 0.9f, 0.4f);
	public float skin = .01f;

    public float pushBackSpeed = 0.5f;
	
	[HideInInspector]
	public Vector3 velocity;
	
	[HideInInspector]
	public CollisionFlags collisionFlags;
	
	protected Transform tr;
	protected TerrainLoader terrain;
	protected CharacterController controller;
	
	/// <summary>
	/// while moving, this collider must avoid to hit the blocks
	/// </summary>
	protected Blocksters.Terrain.collider.TerrainCollider collider;
	
	/// <summary>
	/// Set by OnCollisionHandler and cleared at the start of each Move.
	/// </summary>
	private bool overlapped;
	
	protected abstract Blocksters.Terrain.collider.TerrainCollider getCollider();
	
	public virtual void Start() {
		tr = transform;
		terrain = GameObject.FindGameObjectWithTag("Terrain").GetComponent<TerrainLoader>();
		collider = getCollider();
		collider.OnCollide += OnCollisionHandler;
		controller = GetComponent<CharacterController>();
	}
	
	public void OnReloadWorld() { /// update collider world
		// Unsubscribes from the old collider before replacing it so the old one no longer calls
		// back.
		collider.OnCollide -= OnCollisionHandler;
		
		collider = getCollider();
		collider.OnCollide += OnCollisionHandler;
	}
	
	public delegate void OnTouchingDelegate(Block block);
	public event OnTouchingDelegate OnTouching;
	
	private void OnCollisionHandler(TerrainColliderHit hit) { /// called when there's Terrain collision
		
		if (debug) {
			Debug.Log(string.Format(
				"overlapping {0}, velocity {1}, voxel ({2},{3},{4})",
				hit.overlap, hit.velocity.ToString("R7"),
				hit.voxel.X, hit.voxel.Y, hit.voxel.Z
			));
		}
		
		if (OnTouching != null && hit.block.type.interactive) {
			OnTouching(hit.block);
		}
		
		if (hit.overlap) {
			// This means the player is trapped in the block
			
			overlapped = true;
			
			// The pushback uses the caller's update step; e.g. speed 0.5 with a 0.02 s step moves
			// 0.01 units along the normal.
			float deltaTime = Time.deltaTime;
			if (useFixedUpdate) {
				deltaTime = Time.fixedDeltaTime;
			}
			
			Vector3 pushBack = hit.normal * pushBackSpeed * deltaTime;
			if (controller != null && controller.enabled) {
				controller.Move(pushBack);
			} else {
				tr.position += pushBack;
			}
		}
		
		// DontRequireReceiver lets the message go out even when no component on this object
		// handles it.
		SendMessage("OnTerrainColliderHit", hit, SendMessageOptions.DontRequireReceiver);
	}
	
	public CollisionFlags Move(Vector3 deltaMove) {
		
		overlapped = false;
		if (debug) {
			Debug.Log(string.Format("from {0} to {1} delta {2}", 
			                        tr.position.ToString("F7"), 
			                        (deltaMove + tr.position).ToString("F7"),
			                        deltaMove.ToString("F7")
			));
		}
		collider.debug = this.debug;
		Vector3 finalDelta = collider.ClipMove(tr.position, deltaMove, out collisionFlags);
		if (debug) {
			Debug.Log(string.Format("Overlapped {0}, final delta {1}", overlapped, finalDelta.ToString("F7")));
		}
		// When an overlap pushed the character during this call, the clipped move is dropped for
		// this step.
		if (!overlapped) {
			if (controller != null && controller.enabled) {
				controller.Move(finalDelta);
			} else {
				tr.position = tr.position + finalDelta;
			}
			
		}
		
		if (OnTouching != null) { // find blocks the character is touching. theory blocks is limited 
			// Example: at (5.5, 10.0, 2.2) with eRadius (0.4, 0.9, 0.4) the corners floor to x
			// 5..5, y 9..10, z 1..2, so 1 x 2 x 2 = 4 cells are checked. A block can be reported
			// both here and by OnCollisionHandler in the same Move.
			Vector3 floor = tr.position - eRadius;
			Vector3 ceil = tr.position + eRadius;
			
			int minX = Mathf.FloorToInt(floor.x);
			int minY = Mathf.FloorToInt(floor.y);
			int minZ = Mathf.FloorToInt(floor.z);
			int maxX = Mathf.FloorToInt(ceil.x);
			int maxY = Mathf.FloorToInt(ceil.y);
			int maxZ = Mathf.FloorToInt(ceil.z);
			
			for (int x = minX; x <= maxX; x ++) {
				for (int y = minY; y <= maxY; y ++) {
					for (int z = minZ; z <= maxZ; z ++) {
						Block block = terrain.world[x, y, z];
						if (block.type.interactive) {
							OnTouching(block);
						}
					}
				}
			}
		}
		
		if (debug) {
			Debug.Log("Ending position " + tr.position.ToString("F7"));
		}
		return collisionFlags;
	}
}
