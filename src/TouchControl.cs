using UnityEngine;

/// <summary>
/// The touch controls; the quest manager only holds a reference to them.
/// </summary>
public class TouchControl : MonoBehaviour
{
}
