/*
 * Fires a weapon as a self-restarting coroutine. Shooting checks ammo and reload state, calls
 * Shoot, waits cadency seconds, then restarts while shooting stays true. Shoot spends a round from
 * charge, or starts Recharge, which refills charge from Munition after rechargeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
	[Header("Network Info")]
	public int id;
	[Header("General Info")]
	public string sname;
	[Header("Stats")]
	public float damage = 5f;
	public bool canShot = true;
	public Weapon rightGun;
	public RuntimeAnimatorController controller;

	public Rigidbody rb;
	public BoxCollider bc;
	public bool trowable;

	public Transform canon;
	public GameObject bulletPref;
	public float cadency;
	public bool shooting;

	public int MaxMunition;
	public int Munition;
	public int MaxCharge;
	public int charge;
	public float rechargeTime;
	bool recharging;

	public IEnumerator Shooting()
	{
		if(charge <= 0 && Munition <= 0)
        {
			canShot = false;
        }
		else
        {
			canShot = !recharging;
		}
		
		if(canShot)
		{
			canShot = false;
			Shoot(canon.position, Camera.main.transform.forward);
			yield return new WaitForSeconds(cadency);
			canShot = true;
			if(shooting)
            {
				StartCoroutine(Shooting());
            }
		}
	}

	void Shoot(Vector3 pos,Vector3 To)
    {
		if(charge > 0)
        {
			Instantiate(bulletPref, pos, Quaternion.LookRotation(To));
			// Hits are reported to the Network only outside safe zones; the bullet still spawns
			// and a round is spent.
			if (!FindObjectOfType<PlayerMove>().inSafeZone)
			{
				RaycastHit hit;
				if (Physics.Raycast(transform.position, To, out hit, 5f))
				{
					if (hit.transform.GetComponent<NetworkPlayer>() != null && hit.transform.GetComponent<NetworkPlayer>().healt <= damage)
					{
						// Kill reward uses integer division: target money 250 gives 250/100*5+10 =
						// 20.
						FindObjectOfType<PlayerMove>().AddMoney(((hit.transform.GetComponent<NetworkPlayer>().money / 100) * 5) + 10);
					}
				}
				FindObjectOfType<Network>().Shoot(pos, To, damage);
			}
			charge--;
        }
        else
        {
			StartCoroutine(Recharge());
        }
    }

	IEnumerator Recharge()
    {
		// The recharging flag stops reloads from overlapping.
		if(recharging)
			yield break;
		recharging = true;
		canShot = false;
		// With MaxCharge 10, Munition 30 gives charge 10 and Munition 20; Munition 4 gives charge
		// 4 and Munition 0.
		if(Munition > MaxCharge)
        {
			yield return new WaitForSeconds(rechargeTime);
			charge = MaxCharge;
			Munition -= MaxCharge;
		}
		else
        {
			yield return new WaitForSeconds(rechargeTime);
			charge = Munition;
			Munition = 0;
        }
		recharging = false;
		canShot = true;
    }
}
