using UnityEngine;

namespace Blocksters.MathLib
{
	/// <summary>
	/// Integer coordinates of a block cell.
	/// </summary>
	public struct Vector3i
	{
		public int X, Y, Z;

		public Vector3i(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	/// <summary>
	/// An axis-aligned box, relative to the position it is placed at.
	/// </summary>
	public class AABB
	{
		public Vector3 min;
		public Vector3 max;

		public AABB(Vector3 min, Vector3 max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
