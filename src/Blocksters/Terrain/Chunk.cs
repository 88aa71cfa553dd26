/*
 * Stores only the cells that hold a non-air block, keyed by their integer coordinates. Reading any
 * other cell returns one shared air block. Writing null or air removes the cell and raises no
 * event; any other write stores the block and raises BlockPlacedEvent.
 */
using System.Collections.Generic;
using Blocksters.MathLib;

namespace Blocksters.Terrain.chunk
{
	public enum WorldMode { Story, Creative, Survival }

	public class BlockType
	{
		/// <summary>
		/// What a cell holds when nothing was placed there.
		/// </summary>
		public static readonly BlockType Air = new BlockType { name = "Air" };

		public string name;
		public bool solid;
		public bool liquid;
		public bool interactive;
	}

	public class Block
	{
		public BlockType type;
		public byte data;

		public Block(BlockType type, byte data)
		{
			this.type = type;
			this.data = data;
		}
	}

	public delegate void BlockPlacedHandler(Vector3i coord, Block block);

	public interface IWorld
	{
		Block this[int x, int y, int z] { get; set; }
		event BlockPlacedHandler BlockPlacedEvent;
	}

	/// <summary>
	/// The cells that hold a block; every other cell reads as air.
	/// </summary>
	public class World : IWorld
	{
		/// <summary>
		/// Every empty cell returns this same instance, so a change to its fields shows in all of
		/// them.
		/// </summary>
		static readonly Block air = new Block(BlockType.Air, 0);
		readonly Dictionary<Vector3i, Block> cells = new Dictionary<Vector3i, Block>();

		public event BlockPlacedHandler BlockPlacedEvent;

		public Block this[int x, int y, int z]
		{
			get
			{
				Block block;
				return cells.TryGetValue(new Vector3i(x, y, z), out block) ? block : air;
			}
			set
			{
				Vector3i coord = new Vector3i(x, y, z);
				// Clearing a cell that is already empty does nothing. An overwrite with a solid
				// block replaces the old one and still raises the event.
				if (value == null || value.type == BlockType.Air)
				{
					cells.Remove(coord);
					return;
				}
				cells[coord] = value;
				if (BlockPlacedEvent != null)
				{
					BlockPlacedEvent(coord, value);
				}
			}
		}
	}
}
