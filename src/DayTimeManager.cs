using UnityEngine;

public class DayTimeManager : MonoBehaviour
{
	/// <summary>
	/// The height of the player.
	/// </summary>
	public float PlayerAltitude()
	{
		return GameObject.FindGameObjectWithTag("Player").transform.position.y;
	}
}
