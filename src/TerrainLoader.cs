using UnityEngine;
using Blocksters.Terrain.chunk;

/// <summary>
/// Holds the current world. The world starts empty and gets its blocks through its indexer.
/// </summary>
public class TerrainLoader : MonoBehaviour
{
	public static WorldMode Mode;
	public IWorld world;

	/// <summary>
	/// Made in Awake so the world exists before any Start asks for it.
	/// </summary>
	void Awake()
	{
		world = new World();
	}

	public IWorld getWorld()
	{
		return world;
	}

	/// <summary>
	/// Replaces the world with a new empty one and tells every object, so colliders and place steps
	/// take up the new world.
	/// </summary>
	public void ReloadWorld()
	{
		world = new World();
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
		{
			go.SendMessage("OnReloadWorld", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
