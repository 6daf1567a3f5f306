// The rules the game rests on, through the scripts on the engine stand-in.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts on an empty world; the
    /// assembly attribute above keeps tests from running at once on this shared static list.
    /// </summary>
    public RulesTests() => Engine.all.Clear();

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    [Fact]
    public void InventoryStacksStackableItemsAndReadsBackItsString()
    {
        var net = new GameObject("Network");
        net.AddComponent<SocketIO.SocketIOComponent>().url = "http://127.0.0.1:1";
        net.AddComponent<Network>();
        Frames(1);
        var im = new GameObject("Player").AddComponent<InventoryManager>();
        // Item 0 stacks and item 1 does not.
        im.itemsDB = new[] { new InventoryManager.ItemPref { stackeable = true }, new InventoryManager.ItemPref() };
        // Traced: 2 of item 0 go to slot 0, item 1 to slot 1, 3 more of item 0 join slot 0 to make
        // 5, and the second item 1 takes slot 2 of its own.
        im.AddItem(0, 2);
        im.AddItem(1, 1);
        im.AddItem(0, 3);
        im.AddItem(1, 1);
        Assert.Equal(new[] { new InventoryManager.Item(0, 5), new InventoryManager.Item(1, 1), new InventoryManager.Item(1, 1) }, im.inventory[..3]);

        var read = new GameObject("Other").AddComponent<InventoryManager>();
        // Writing the inventory to its string and reading it into another manager must give equal
        // slots.
        read.FromStringInventory(im.ToStringInventory());
        Assert.Equal(im.inventory, read.inventory);
    }

    [Fact]
    public void WeaponShootsItsChargeThenRechargesOnceFromTheAmmunition()
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var pm = new GameObject("Player").AddComponent<PlayerMove>();
        pm.enabled = false;
        pm.inSafeZone = true;
        var w = new GameObject("Gun").AddComponent<Weapon>();
        w.canon = w.transform;
        w.bulletPref = new GameObject("Bullet");
        w.cadency = 0.1f;
        w.rechargeTime = 0.5f;
        w.MaxCharge = 2;
        w.charge = 1;
        w.Munition = 3;
        w.shooting = true;
        // The first shot happens at once, dropping charge from 1 to 0; after 40 frames (0.8 s at
        // Time.deltaTime's 0.02), longer than the 0.5 s recharge, ammunition falls from 3 to 1,
        // one refill of MaxCharge 2.
        w.StartCoroutine("Shooting");
        Assert.Equal(0, w.charge);
        Frames(40);
        Assert.Equal(1, w.Munition);

        w.charge = w.Munition = 0;
        w.StartCoroutine("Shooting");
        // With nothing charged and no ammunition left, the weapon cannot shoot.
        Assert.False(w.canShot);
    }

    [Fact]
    public void PlayerControllerSwitchesAndThrowsOnlyTrowableWeapons()
    {
        var player = new GameObject("Player");
        player.AddComponent<Animator>();
        var pc = player.AddComponent<PlayerController>();
        pc.hand = new GameObject("Hand").transform;
        pc.hand.parent = player.transform;
        Weapon pistol = new GameObject("Pistol").AddComponent<Weapon>();
        Weapon knife = new GameObject("Knife").AddComponent<Weapon>();
        knife.trowable = true;
        knife.rb = knife.gameObject.AddComponent<Rigidbody>();
        knife.bc = knife.gameObject.AddComponent<BoxCollider>();
        pc.arsenal = new List<Weapon> { pistol };
        Frames(1);
        pc.SetWeaponHand(knife);
        pc.arsenal.Add(knife);
        Assert.True(knife.rb.isKinematic && !knife.bc.enabled && !knife.gameObject.activeSelf);

        pc.NextWeapon();
        Assert.Same(knife, pc.currentWeaponR);
        Assert.False(pistol.gameObject.activeSelf);
        pc.TrowWeapon();
        Assert.Equal(new[] { pistol }, pc.arsenal);
        Assert.Same(pistol, pc.currentWeaponR);
        Assert.True(!knife.rb.isKinematic && knife.bc.enabled && knife.transform.parent == null);

        // The pistol is not trowable, so throwing it changes nothing.
        pc.TrowWeapon();
        Assert.Equal(new[] { pistol }, pc.arsenal);
    }
}
