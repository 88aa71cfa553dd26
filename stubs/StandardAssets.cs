// Stand-ins for scripts of the engine's standard assets (MouseLook, CharacterMotor) and of a
// game-controller SDK (MogaManager): only the members the project names.
using UnityEngine;

public class MouseLook : MonoBehaviour { }

public class MogaManager : MonoBehaviour { }

public class CharacterMotor : MonoBehaviour
{
	public class Swimming
	{
		public bool headUnderwater;
	}

	public Swimming swimming = new Swimming();
}
