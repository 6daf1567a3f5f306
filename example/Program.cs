// The start: does the engine's part of loading the two scenes (it creates the objects a scene would hold,
// with their fields set) and feeds the typed commands of standard input to the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads an environment variable and uses the default only when the variable is unset, so
    /// DB_SERVER, DB_NAME, DB_USER, DB_PASSWORD and GAME_SERVER can be changed without editing the
    /// code.
    /// </summary>
    static string Setting(string name, string value) => Environment.GetEnvironmentVariable(name) ?? value;

    /// <summary>
    /// Creates an object that the GameObject constructor adds to Engine.all, so it is live in the
    /// scene at once; typeof(RectTransform) in types gives it a RectTransform instead of a plain
    /// Transform.
    /// </summary>
    static GameObject Make(string name, Vector3 position, GameObject parent = null, params Type[] types)
    {
        var go = new GameObject(name, types);
        // Parenting comes before placing. The parent setter keeps the old world position, and the
        // position setter then turns the given world position into an offset from the parent. With
        // a null parent the object is a root, and its local and world positions agree.
        go.transform.parent = parent?.transform;
        go.transform.position = position;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.size = size;
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// Makes a named object with a RectTransform at (x, y, 0) and returns the added component so
    /// the caller can set it up. Any component type with a public parameterless constructor works,
    /// as the BoxCollider2D inventory slots below show.
    /// </summary>
    static T Ui<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component, new() =>
        Make(name, new Vector3(x, y, 0), parent, typeof(RectTransform)).AddComponent<T>();

    /// <summary>
    /// Builds the menu scene. The input fields, status texts and buttons are root objects, so the
    /// type and click commands can reach them by name through GameObject.Find.
    /// </summary>
    static void Menu()
    {
        GameObject manager = Make("GameManager", Vector3.zero);
        GameManager gm = manager.AddComponent<GameManager>();
        // The chained assignment starts both strings as empty rather than null.
        gm.NickName = gm.Inventory = "";
        AdminMySQL db = manager.AddComponent<AdminMySQL>();
        db.DBServer = Setting("DB_SERVER", "127.0.0.1");
        db.DBName = Setting("DB_NAME", "game");
        db.DBUser = Setting("DB_USER", "game");
        db.DBPassword = Setting("DB_PASSWORD", "game");
        foreach (string field in new[] { "Nick", "LoginNick", "LoginPassword", "RegisterNick", "RegisterPassword", "RegisterEmail" })
            Ui<InputField>(field);
        Ui<Text>("LoginStatus");
        Ui<Text>("RegisterStatus");
        // A click command on one of these buttons invokes its onClick, which calls the matching
        // GameManager method.
        Ui<Button>("SetNick").onClick.AddListener(gm.SetNick);
        Ui<Button>("Login").onClick.AddListener(gm.Login);
        Ui<Button>("Register").onClick.AddListener(gm.Register);
    }

    /// <summary>
    /// Builds a weapon with fixed stats: 20 damage, 0.2 cadency, 5 charge and 15 munition, the last
    /// two also set as their maximums. The Canon point sits 0.3 units further along world +z from
    /// the given position, whatever the parent's rotation.
    /// </summary>
    static Weapon Gun(string name, Vector3 position, GameObject parent, GameObject bullet, bool trowable)
    {
        GameObject go = Make(name, position, parent);
        Weapon w = go.AddComponent<Weapon>();
        w.sname = name;
        w.damage = 20;
        w.cadency = 0.2f;
        w.MaxCharge = w.charge = 5;
        w.MaxMunition = w.Munition = 15;
        w.rechargeTime = 1f;
        w.canon = Make("Canon", position + Vector3.forward * 0.3f, go).transform;
        w.bulletPref = bullet;
        w.trowable = trowable;
        // Only throwable weapons get a Rigidbody and a BoxCollider, kinematic until thrown.
        // PlayerController.SetWeaponHand and TrowWeapon use rb and bc, so they need a weapon built
        // with trowable set.
        if (trowable)
        {
            w.rb = go.AddComponent<Rigidbody>();
            w.rb.isKinematic = true;
            w.bc = Box(go, new Vector3(0.3f, 0.3f, 0.6f));
        }
        return w;
    }

    /// <summary>
    /// Builds a character: a 1x2x1 box with a Rigidbody, an Animator, a Soldier mesh child, and a
    /// PlayerController whose Hand sits at (0.4, 0.5, 0.4) from the body. Each gun name becomes a
    /// non-throwable weapon under the hand, added to arsenal in the given order, so the first name
    /// becomes arsenal[0], the weapon PlayerController.Start selects while i is 0.
    /// </summary>
    static GameObject Body(string name, Vector3 position, GameObject bullet, params string[] guns)
    {
        GameObject go = Make(name, position);
        Box(go, new Vector3(1, 2, 1));
        go.AddComponent<Rigidbody>();
        go.AddComponent<Animator>();
        Make("Soldier", position, go).AddComponent<SkinnedMeshRenderer>();
        PlayerController pc = go.AddComponent<PlayerController>();
        pc.hand = Make("Hand", position + new Vector3(0.4f, 0.5f, 0.4f), go).transform;
        foreach (string gun in guns)
            pc.arsenal.Add(Gun(gun, pc.hand.position, pc.hand.gameObject, bullet, false));
        return go;
    }

    /// <summary>
    /// Builds a purchase pad with a box, a label one unit up and a spawn point 4 units further from
    /// the world origin. For (0, 0, 10) the normalized direction is (0, 0, 1), so SpawnPoint lands
    /// at (0, 0, 14); a pad at the origin would get a zero direction and spawn on itself.
    /// </summary>
    static GameObject Pad(string name, Vector3 position, int type, int price)
    {
        GameObject go = Make(name, position);
        Box(go, new Vector3(2, 1, 2));
        BuyVehicle bv = go.AddComponent<BuyVehicle>();
        bv.VehicleType = type;
        bv.price = price;
        Make("Label", position + Vector3.up, go).AddComponent<TextMesh>();
        bv.SpawnPoint = Make("SpawnPoint", position + position.normalized * 4, go);
        return go;
    }

    static GameObject Vehicle(string tag, Vector3 size)
    {
        GameObject go = Make(tag, Vector3.zero);
        go.tag = tag;
        go.AddComponent<Rigidbody>();
        Box(go, size);
        return go;
    }

    /// <summary>
    /// Builds the main scene. The first part makes templates (bullet, remote player, item drop,
    /// inventory icon, car, spaceship) and takes them out of the scene. Only then are the live
    /// objects created, which refer to the templates through their prefab fields.
    /// </summary>
    static void World()
    {
        GameObject bullet = Make("Bullet", Vector3.zero);
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<Bullet>().damage = 20;

        GameObject remote = Body("RemotePlayer", Vector3.zero, bullet, "Pistol", "Rifle");
        remote.AddComponent<NetworkPlayer>();
        Make("Nick", Vector3.up * 1.5f, remote).AddComponent<TextMesh>();
        Ui<Image>("Bar", Make("LifeCanvas", Vector3.up * 1.3f, remote));

        GameObject drop = Make("ItemDrop", Vector3.zero);
        Box(drop, Vector3.one * 0.5f);
        drop.AddComponent<ItemDrop>().image = Ui<Image>("Icon", drop);

        GameObject icon = Make("ItemIcon", Vector3.zero, null, typeof(RectTransform));
        icon.AddComponent<Image>();
        icon.AddComponent<ItemButton>();
        icon.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
        Ui<Text>("Amount", icon);
        Ui<Text>("Name", icon);

        GameObject car = Vehicle("Car", new Vector3(2, 1, 4));
        Car c = car.AddComponent<Car>();
        c.maxMotorTorque = 5;
        c.maxSteeringAngle = 30;
        c.axleInfos = new List<AxleInfo>();
        // There are two axles. z = 1.5 is the front, which steers, and z = -1.5 is the rear, which
        // drives. Each axle gets a wheel at x = -1 as leftWheel and one at x = 1 as rightWheel, so
        // the car ends with four WheelColliders.
        foreach (float z in new[] { 1.5f, -1.5f })
        {
            var axle = new AxleInfo { steering = z > 0, motor = z < 0 };
            foreach (float x in new[] { -1f, 1f })
            {
                // The car is at the origin, so each wheel's world position (x, -0.5, z) is also
                // its offset from the car.
                WheelCollider wheel = Make("Wheel", new Vector3(x, -0.5f, z), car).AddComponent<WheelCollider>();
                Make("Visual", wheel.transform.position, wheel.gameObject);
                if (x < 0) axle.leftWheel = wheel; else axle.rightWheel = wheel;
            }
            c.axleInfos.Add(axle);
        }

        GameObject spaceship = Vehicle("Spaceship", new Vector3(3, 1, 4));
        spaceship.name = "Ship";
        ship s = spaceship.AddComponent<ship>();
        s.Speed = 0.5f;
        s.RSpeed = 90;
        // MakePrefab removes each template and all its children from Engine.all. Engine.Frame then
        // never calls their scripts, and GameObject.Find never returns them; they live on only
        // through the fields that reference them, for Instantiate to copy.
        foreach (GameObject prefab in new[] { bullet, remote, drop, icon, car, spaceship })
            Engine.MakePrefab(prefab);

        GameObject networkGO = Make("Network", Vector3.zero);
        networkGO.AddComponent<SocketIOComponent>().url = Setting("GAME_SERVER", "http://127.0.0.1:4567");
        Network network = networkGO.AddComponent<Network>();

        // The local player stays live in the scene, which CameraController needs, since its Start
        // looks up the PlayerMove with FindObjectOfType.
        GameObject player = Body("Player", Vector3.zero, bullet, "Pistol");
        PlayerMove pm = player.AddComponent<PlayerMove>();
        pm.vel = 5;
        pm.layer = -1;
        GameObject fps = Make("FPSCamera", new Vector3(0, 0.8f, 0), player);
        fps.AddComponent<Camera>();
        PlayerLook look = fps.AddComponent<PlayerLook>();
        look.playerBody = player.transform;
        look.mouseSensitivity = 1;
        pm.FPSCamera = fps;
        // The third-person camera is a root object, not a child of the player. CameraController
        // places it each LateUpdate from the player's position, by default 4 units back and 1.5
        // up.
        pm.TPSCamera = Make("TPSCamera", new Vector3(0, 1.5f, -4));
        pm.TPSCamera.AddComponent<Camera>();
        pm.TPSCamera.tag = "MainCamera";
        pm.TPSCamera.AddComponent<CameraController>();
        InventoryManager im = player.AddComponent<InventoryManager>();
        im.ItemPrefab = icon;
        im.itemsDB = new[] {
            new InventoryManager.ItemPref { name = "Coin", sprite = new Sprite(), stackeable = true, droppable = true },
            new InventoryManager.ItemPref { name = "Potion", sprite = new Sprite(), stackeable = true, droppable = true, type = InventoryManager.ItemType.Consumable },
            new InventoryManager.ItemPref { name = "Helmet", sprite = new Sprite(), droppable = true, type = InventoryManager.ItemType.Equipment },
        };
        network.LocalPlayerPrefab = player;
        network.PlayerPrefab = remote;
        network.ItemDropPrefab = drop;
        network.VehiclesPrebfs = new List<GameObject> { car, spaceship };

        Ui<Text>("HealtText");
        Ui<Image>("HealtBar");
        GameObject panel = Make("Inventory", Vector3.zero, null, typeof(RectTransform));
        // The panel starts inactive, so it and its Money text and slots fail activeInHierarchy:
        // their scripts get no messages, and GameObject.Find misses them until the panel is active
        // again.
        panel.SetActive(false);
        Ui<Text>("Money", panel);
        // Lays out 25 slots named 0 to 24 in a 5 by 5 grid of 64-unit cells, filled row by row
        // from the top. Slot 7 is in column 7 % 5 = 2 and row 7 / 5 = 1, so x = 100 + 128 = 228
        // and y = 400 - 64 = 336.
        for (int i = 0; i < 25; i++)
        {
            BoxCollider2D slot = Ui<BoxCollider2D>(i.ToString(), panel, 100 + 64 * (i % 5), 400 - 64 * (i / 5));
            slot.size = new Vector2(64, 64);
            slot.isTrigger = true;
        }
        pm.Menus = new[] { panel };

        GameObject box = Make("NPCBox", Vector3.zero, null, typeof(RectTransform));
        // The NPC dialog also starts inactive, with its text and its OK and Close buttons, and
        // reaches the NPC script through its box field.
        box.SetActive(false);
        Ui<Text>("Text", box);
        Ui<Button>("OK", box);
        Ui<Button>("Close", box);
        GameObject npcGO = Make("NPC", new Vector3(-3, 0, 0));
        npcGO.tag = "NPC";
        Box(npcGO, new Vector3(1, 2, 1));
        NPC npc = npcGO.AddComponent<NPC>();
        npc.box = box;
        npc.msg = "Take this potion, traveller.";
        npc.useReward = true;
        npc.reward = 1;
        npc.rewardAmount = 1;

        // The VehicleType values 0 and 1 are the positions that car and spaceship hold in
        // network.VehiclesPrebfs.
        Pad("CarPad", new Vector3(0, 0, 10), 0, 100);
        Pad("ShipPad", new Vector3(0, 0, -10), 1, 150);

        GameObject zone = Make("SafeZone", Vector3.zero);
        // A 6x4x6 trigger centred on the origin, where the player is placed.
        Box(zone, new Vector3(6, 4, 6), true);
        zone.AddComponent<Zone>().zoneName = "Spawn";

        // A loose throwable Rifle at (3, 0, 0) that belongs to no arsenal, with the kinematic
        // Rigidbody and collider that Gun gives it.
        Gun("Rifle", new Vector3(3, 0, 0), null, bullet, true);

        GameObject wheelGO = Make("Wheel", new Vector3(20, 0, 0));
        wheelGO.AddComponent<Rigidbody>();
        wheelGO.AddComponent<ExampleWheelController>().acceleration = 10;
    }

    /// <summary>
    /// Prints an object and then its children depth-first, indenting each level by two spaces.
    /// Positions and rotations are world values. Text comes from a Text, else an InputField, else a
    /// TextMesh, and size is shown only for a RectTransform whose sizeDelta.x is not zero.
    /// </summary>
    static void Show(GameObject go, string indent)
    {
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>()?.text ?? go.GetComponent<TextMesh>()?.text;
        Console.WriteLine($"{indent}{go.name} active={go.activeSelf} position={go.transform.position} rotation={go.transform.eulerAngles}" + (text == null ? "" : $" text=\"{text}\"") + (go.transform is RectTransform r && r.sizeDelta.x != 0 ? $" size={r.sizeDelta}" : ""));
        foreach (Transform child in Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild))
            Show(child.gameObject, indent + "  ");
    }

    // One typed command; answers how many frames to run before the next.
    static int Command(string line)
    {
        // Splits into at most three parts, so the last part keeps its spaces: "type LoginNick
        // hello world" gives w = [type, LoginNick, hello world]. A blank line leaves w empty and
        // runs no frames.
        string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return 0;
        // arg is everything after the command word, so "press left shift" passes "left shift" as
        // one key name.
        string arg = line.Substring(line.IndexOf(w[0]) + w[0].Length).Trim();
        // GameObject.Find sees only live, active objects. A type or click that names a template,
        // an object under an inactive parent, or nothing throws NullReferenceException; Main runs
        // each command inside Engine.Run, which prints the exception and goes on.
        GameObject named = w.Length > 1 ? GameObject.Find(w[1]) : null;
        switch (w[0])
        {
            // A type command with no text clears the field.
            case "type": named.GetComponent<InputField>().text = w.Length > 2 ? w[2] : ""; break;
            case "click": named.GetComponent<Button>().onClick.Invoke(); break;
            case "press": Input.Press(arg); Input.once.Add(arg); break;
            case "hold": Input.Press(arg); break;
            case "release": Input.Release(arg); break;
            case "mousedown": Input.Press("mouse " + arg); break;
            case "mouseup": Input.Release("mouse " + arg); break;
            case "mouse":
                // Moves to an absolute position and adds the step to mouseDelta. Going from (100,
                // 100, 0) to x = 130, y = 90 with a zero delta gives a delta of (30, -10, 0).
                var to = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
                Input.mouseDelta = Input.mouseDelta + to - Input.mousePosition;
                Input.mousePosition = to;
                break;
            // Tells Main to run n frames before taking the next command. A value that does not
            // parse throws inside Engine.Run before wait is assigned, so wait stays 0.
            case "frames": return int.Parse(arg);
            case "show":
                // When Find fails, as for an inactive object or a name with spaces, show searches
                // Engine.all by the full argument. That list includes inactive objects but not
                // templates.
                named ??= Engine.all.FirstOrDefault(g => g.name == arg);
                if (named == null) Console.WriteLine("no object " + arg); else Show(named, "");
                break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return 0;
    }

    public static void Main()
    {
        // World is registered under two scene names, so loading either one builds the same scene.
        SceneManager.scenes["menu"] = Menu;
        SceneManager.scenes["SampleScene"] = SceneManager.scenes["main"] = World;
        SceneManager.LoadScene("menu");

        var commands = new BlockingCollection<string>();
        // Standard input is read on a background thread, so a blocked ReadLine never stalls frames
        // and the thread does not keep the process alive. The null added at end of input tells the
        // loop that input has ended.
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) commands.Add(l); commands.Add(null); }) { IsBackground = true }.Start();
        var clock = Stopwatch.StartNew();
        int wait = 0;
        // Frames are paced at 20 ms each: frame n should end n * 20 ms after the start. If frame 3
        // finishes at 52 ms, the loop sleeps 8 ms; when it runs late, it skips the sleep to catch
        // up.
        for (long frame = 1; ; frame++)
        {
            Engine.Frame();
            // After "frames 5" sets wait to 5, each of the next five frames counts it down, and
            // the fifth reads commands again after its Frame, so exactly five frames run in
            // between.
            if (wait > 0) wait--;
            // Several queued commands run in the same frame, one after another, until one of them
            // asks for frames.
            while (wait == 0 && commands.TryTake(out string line))
            {
                // At end of input the scripts get OnApplicationQuit before the process exits.
                if (line == null)
                {
                    Engine.Quit();
                    Environment.Exit(0);
                }
                Engine.Run(() => wait = Command(line));
            }
            long ahead = frame * 20 - clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
        }
    }
}
