/*
 * Fires the gun only when a countdown timer is at zero and the inventory holds both bullets and
 * gunpowder, then restarts the countdown and spends one of each. Enabling waits for the frame's
 * end, finds the child gun and the tagged inventory, and shows the shoot button and count label.
 * Disabling hides them again.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof (AutoLoadResource))]
public class GunInput : MonoBehaviour {
    /// <summary>
    /// Seconds left before another shot is allowed; zero means ready.
    /// </summary>
    volatile float attackTimer = 0;
    public float coolDown = 0;
    public GameObject shootButton;
    public GameObject bulletsCountObj;
    public UILabel label;
    public GunShoot shoot;
    public Gun gun;
    public MouseLook mouse;
    public InventoryCollector inventory;
    public Cooldown indicator;
    public string iconName;
    public MogaManager moga;

    void Update() {
        if (attackTimer > 0)
            attackTimer -= Time.deltaTime;

        // Clamping to exactly zero matters because Shoot tests for equality with zero.
        if (attackTimer < 0) attackTimer = 0;
    }

    private int bulletsCount
    {
        get { return inventory.Count("Bullet", 0); }
    }
    private int gunPowderCount
    {
        get { return inventory.Count("GunPowder", 0); }
    }
    void Shoot() {
        Debug.Log("Trying to shoot");
        // With coolDown 2, a shot sets the timer to 2, and no further shot fires until about two
        // seconds of Update calls bring it back to 0.
        if (attackTimer == 0 && bulletsCount > 0 && gunPowderCount > 0)
        {
            attackTimer = coolDown;
            gun.ReloadGun(coolDown);
            AdjustBulletsCount(-1);
            shoot.Fire();
            if (indicator != null)
            {
                indicator.AutoIndicator(coolDown, iconName);
            }
        }
    }

    public void UpdateCount()
    {
        label.text = String.Format(Language.Get("Bullets_Counts"), bulletsCount, gunPowderCount);
    }

    void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        yield return new WaitForEndOfFrame();
        // Blocks firing for one second after each enable.
        attackTimer = 1f;
        gun =  GetComponentInChildren<Gun>();
        shoot = gun.GetComponent<GunShoot>();
        GameObject inv = GameObject.FindGameObjectWithTag("Inventory");
        inventory = inv.GetComponent<InventoryCollector>();
        UpdateCount();
        shootButton.SetActiveRecursively(true);
        bulletsCountObj.SetActiveRecursively(true);
    }

     void OnDisable()
    {
        if (bulletsCountObj != null)
        {
            bulletsCountObj.SetActiveRecursively(false);
        }
        if (shootButton != null)
        {
            shootButton.SetActiveRecursively(false);
        }
     }

    public void AdjustBulletsCount(int adj)
    {
        // The same amount applies to both items, and the label refreshes only when both collects
        // return true.
        if (inventory.Collect("Bullet", 0, adj))
        {
            if (inventory.Collect("GunPowder", 0,adj))
            UpdateCount();
        }
    }

  

}
