using UnityEngine;

public class GunShoot : MonoBehaviour
{
	public GameObject projectile;

	/// <summary>
	/// Puts a copy of the projectile at the gun's position and rotation.
	/// </summary>
	public void Fire()
	{
		Instantiate(projectile, transform.position, transform.rotation);
	}
}
