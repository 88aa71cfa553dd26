using System.Collections.Generic;
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

namespace Blocksters.Terrain.collider
{
	public class TerrainColliderHit
	{
		public bool overlap;
		public Vector3 velocity;
		public Vector3i voxel;
		public Block block;
		/// <summary>
		/// Points away from the block face that was hit, or out of the block the box is inside.
		/// </summary>
		public Vector3 normal;
	}

	public delegate void CollideHandler(TerrainColliderHit hit);

	public abstract class TerrainCollider
	{
		public bool debug;
		public event CollideHandler OnCollide;

		/// <summary>
		/// Returns the part of delta that can be moved from position without entering a solid block.
		/// </summary>
		public abstract Vector3 ClipMove(Vector3 position, Vector3 delta, out CollisionFlags flags);

		protected void Collide(TerrainColliderHit hit)
		{
			if (debug)
			{
				Debug.Log(string.Format("hit {0} at ({1},{2},{3}), overlap {4}, normal {5}",
					hit.block.type.name, hit.voxel.X, hit.voxel.Y, hit.voxel.Z, hit.overlap, hit.normal));
			}
			if (OnCollide != null)
			{
				OnCollide(hit);
			}
		}
	}

	/// <summary>
	/// A box centred on the position, moved one axis at a time: Y, then X, then Z.
	/// </summary>
	public class AABBTerrainCollider : TerrainCollider
	{
		// Faces closer than this to a cell border count as touching it, not entering it.
		const float epsilon = 0.001f;
		static readonly int[] axes = { 1, 0, 2 };
		AABB box;
		IWorld world;

		public AABBTerrainCollider(AABB box, IWorld world)
		{
			this.box = box;
			this.world = world;
		}

		public override Vector3 ClipMove(Vector3 position, Vector3 delta, out CollisionFlags flags)
		{
			flags = CollisionFlags.None;
			Vector3 min = position + box.min;
			Vector3 max = position + box.max;
			PushOut(min, max, delta);
			Vector3 result = Vector3.zero;
			foreach (int axis in axes)
			{
				float d = ClipAxis(axis, min, max, delta);
				if (d != delta[axis])
				{
					flags |= axis != 1 ? CollisionFlags.Sides : delta[axis] < 0 ? CollisionFlags.Below : CollisionFlags.Above;
				}
				min[axis] += d;
				max[axis] += d;
				result[axis] = d;
			}
			return result;
		}

		/// <summary>
		/// Each solid block the box is already inside raises a hit whose normal points out of it
		/// along the axis of least penetration.
		/// </summary>
		void PushOut(Vector3 min, Vector3 max, Vector3 delta)
		{
			foreach (Vector3i cell in Cells(min, max))
			{
				Block block = world[cell.X, cell.Y, cell.Z];
				if (!block.type.solid)
				{
					continue;
				}
				Vector3 corner = new Vector3(cell.X, cell.Y, cell.Z);
				Vector3 normal = Vector3.zero;
				float least = float.MaxValue;
				for (int axis = 0; axis < 3; axis++)
				{
					float up = corner[axis] + 1 - min[axis];
					float down = max[axis] - corner[axis];
					if (up < least || down < least)
					{
						least = Mathf.Min(up, down);
						normal = Vector3.zero;
						normal[axis] = up <= down ? 1 : -1;
					}
				}
				Collide(new TerrainColliderHit { overlap = true, velocity = delta, voxel = cell, block = block, normal = normal });
			}
		}

		/// <summary>
		/// Walks the layers of cells the box would enter along one axis and stops at the face of the
		/// first layer that holds a solid block.
		/// </summary>
		float ClipAxis(int axis, Vector3 min, Vector3 max, Vector3 delta)
		{
			float d = delta[axis];
			if (d == 0)
			{
				return 0;
			}
			int step = d > 0 ? 1 : -1;
			int first = d > 0 ? Mathf.CeilToInt(max[axis] - epsilon) : Mathf.FloorToInt(min[axis] + epsilon) - 1;
			int last = d > 0 ? Mathf.CeilToInt(max[axis] + d - epsilon) - 1 : Mathf.FloorToInt(min[axis] + d + epsilon);
			for (int k = first; k * step <= last * step; k += step)
			{
				Vector3 layerMin = min;
				Vector3 layerMax = max;
				layerMin[axis] = k;
				layerMax[axis] = k + 1;
				bool blocked = false;
				foreach (Vector3i cell in Cells(layerMin, layerMax))
				{
					Block block = world[cell.X, cell.Y, cell.Z];
					if (block.type.solid)
					{
						blocked = true;
						Vector3 normal = Vector3.zero;
						normal[axis] = -step;
						Collide(new TerrainColliderHit { overlap = false, velocity = delta, voxel = cell, block = block, normal = normal });
					}
				}
				if (blocked)
				{
					return d > 0 ? k - max[axis] : k + 1 - min[axis];
				}
			}
			return d;
		}

		static IEnumerable<Vector3i> Cells(Vector3 min, Vector3 max)
		{
			for (int x = Mathf.FloorToInt(min.x + epsilon); x < max.x - epsilon; x++)
			{
				for (int y = Mathf.FloorToInt(min.y + epsilon); y < max.y - epsilon; y++)
				{
					for (int z = Mathf.FloorToInt(min.z + epsilon); z < max.z - epsilon; z++)
					{
						yield return new Vector3i(x, y, z);
					}
				}
			}
		}
	}
}
