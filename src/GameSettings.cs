/*
 * Holds one flag, enableSound, which starts as true.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
	public bool enableSound = true;
}
