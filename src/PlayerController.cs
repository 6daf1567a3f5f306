/*
 * Keeps a list of weapons under the hand, with only the current one active: SetWeapon shows it,
 * hides the rest, and swaps the Animator's controller when the weapon has one. Start selects
 * arsenal[i], so arsenal needs at least one weapon. TrowWeapon releases a throwable current weapon
 * with physics and falls back to arsenal[0].
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public List<Weapon> arsenal = new List<Weapon>();
    public int i;
    public Weapon currentWeaponR;
    public Transform hand;
    public float trowForce = 10f;

    // Start is called before the first frame update
    void Start()
    {
        SetWeapon(arsenal[i]);
    }

    public void SetWeapon(Weapon w)
    {
        foreach (Weapon a in arsenal)
        {
            a.gameObject.SetActive(a == w);
        }
        currentWeaponR = w;
        if (w.controller != null)
        {
            GetComponent<Animator>().runtimeAnimatorController = w.controller;
        }
    }

    public void SetWeaponHand(Weapon w)
    {
        w.rb.isKinematic = true;
        w.bc.enabled = false;
        w.transform.parent = hand;
        w.transform.position = hand.position;
        w.transform.rotation = hand.rotation;
        w.gameObject.SetActive(false);
    }

    public void NextWeapon()
    {
        // With three weapons, i = 2 wraps to (2 + 1) % 3 = 0.
        i = (i + 1) % arsenal.Count;
        SetWeapon(arsenal[i]);
    }

    public void TrowWeapon()
    {
        Weapon w = arsenal[i];
        if (!w.trowable)
        {
            return;
        }
        arsenal.Remove(w);
        w.transform.parent = null;
        w.rb.isKinematic = false;
        w.bc.enabled = true;
        w.rb.velocity = transform.forward * trowForce;
        i = 0;
        SetWeapon(arsenal[i]);
    }
}
