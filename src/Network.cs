/*
 * Keeps this client in step with a Socket.IO server by sending the local player's state and
 * applying remote state to scene objects. Start registers one handler per server event, and
 * OnConnected sets the connect flag that lets Update send position packets and, while driving,
 * vehicle packets. Remote players live in players keyed by server id, added in OnSpawned and
 * removed in OnDisconnected. Cars, ships and item drops are matched to the server only by their
 * index in their lists. Payloads built here quote every value and format numbers with
 * InvariantCulture.
 */
using SocketIO;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using System.Data;
using MySql.Data;
using MySql.Data.MySqlClient;


public class Network : MonoBehaviour
{
    public GameObject LocalPlayerPrefab;
    public GameObject PlayerPrefab;
    public GameObject ItemDropPrefab;
    public float timeToRefresh = 2.0f;
    /// <summary>
    /// Keys are server ids with quotes removed; OnPosRefresh, OnDisconnected and the vehicle
    /// handlers index it directly, so an id never spawned throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, NetworkPlayer> players = new Dictionary<string, NetworkPlayer>();
    /// <summary>
    /// Cars, ships and drops are named on the wire only by position in these lists, so local and
    /// remote lists have to be built in the same order for an id to mean the same object.
    /// </summary>
    public List<Car> cars = new List<Car>();
    public List<ship> ships = new List<ship>();
    public List<ItemDrop> items = new List<ItemDrop>();
    public List<GameObject> VehiclesPrebfs = new List<GameObject>();
    private static SocketIOComponent socket;
    bool connect = false;
    /// <summary>
    /// Frame number after which Update may send again; it is compared with Time.frameCount, not
    /// with seconds.
    /// </summary>
    float t = 0;

    void Start()
    {
        socket = GetComponent<SocketIOComponent>();
        socket.On("open", OnConnected);
        socket.On("spawn", OnSpawned);
        socket.On("disconnected", OnDisconnected);
        socket.On("PlayerPosRefresh", OnPosRefresh);
        socket.On("Shooting", OnShooting);
        socket.On("CarServerRefresh", OnCarRefresh);
        socket.On("ShipServerRefresh", OnShipRefresh);
        socket.On("DestroyItem", OnDestroyItem);
        socket.On("CreateItem", OnAddItem);
        socket.On("MoneyRefresh", OnMoneyRefresh);
    }
    void Update()
    {
        if (connect)
        {
            if (Time.frameCount > t)
            {
                // With timeToRefresh 2.0, a send at frame 100 sets t to 102, and frameCount > t
                // first holds at frame 103, so a packet goes out every third frame.
                t = Time.frameCount + timeToRefresh;
                Vector3 GOpos = LocalPlayerPrefab.transform.position;
                Vector3 GOrot = LocalPlayerPrefab.transform.eulerAngles;
                Vector3 GOsp = LocalPlayerPrefab.GetComponent<Rigidbody>().velocity;

                float GOspeed = LocalPlayerPrefab.GetComponent<Animator>().GetFloat("Speed");
                bool GOaim = LocalPlayerPrefab.GetComponent<Animator>().GetBool("Aiming");

                float GOhealt = LocalPlayerPrefab.GetComponent<PlayerMove>().healt;
                string GOnick = LocalPlayerPrefab.GetComponent<PlayerMove>().nick;
                bool GOinVehicle = LocalPlayerPrefab.GetComponent<PlayerMove>().inVehicle;
                int GOmoney = LocalPlayerPrefab.GetComponent<PlayerMove>().money;

                // Backslashes in the nick are escaped before quotes; in the other order the
                // backslashes added for quotes would be doubled. gun carries PlayerController.i,
                // which receivers hand to SetPlayer as a weapon index.
                string str = string.Format(CultureInfo.InvariantCulture, "{{\"x\":\"{0}\", \"y\":\"{1}\", \"z\":\"{2}\", \"rx\":\"{3}\", \"ry\":\"{4}\", \"rz\":\"{5}\", \"sx\":\"{6}\", \"sy\":\"{7}\", \"sz\":\"{8}\", \"speed\":\"{9}\", \"healt\":\"{10}\", \"nick\":\"{11}\", \"aim\":\"{12}\", \"inVehicle\":\"{13}\", \"money\":\"{14}\", \"gun\":\"{15}\"}}"
                    , GOpos.x, GOpos.y, GOpos.z, GOrot.x, GOrot.y, GOrot.z, GOsp.x, GOsp.y, GOsp.z, GOspeed, GOhealt, GOnick.Replace("\\", "\\\\").Replace("\"", "\\\""), GOaim, GOinVehicle, GOmoney, LocalPlayerPrefab.GetComponent<PlayerController>().i);
                socket.Emit("PosRefresh", new JSONObject(str));
                Debug.Log("Send");

                if (LocalPlayerPrefab.GetComponent<PlayerMove>().inVehicle==true)
                {
                    if (LocalPlayerPrefab.GetComponent<PlayerMove>().vehicleType==0)
                    {
                        GameObject car = LocalPlayerPrefab.GetComponent<PlayerMove>().car;
                        Vector3 Carpos = car.transform.position;
                        Vector3 Carrot = car.transform.eulerAngles;

                        // IndexOf gives -1 for a car not in cars, and OnCarRefresh drops any
                        // message whose id is negative.
                        int index = cars.IndexOf(car.GetComponent<Car>());

                        string c=String.Format(CultureInfo.InvariantCulture, "{{\"id\":\"{0}\", \"inUse\":\"true\", \"x\":\"{1}\", \"y\":\"{2}\", \"z\":\"{3}\", \"rx\":\"{4}\", \"ry\":\"{5}\", \"rz\":\"{6}\"}}"
                        ,index,Carpos.x, Carpos.y, Carpos.z, Carrot.x, Carrot.y, Carrot.z);
                        socket.Emit("CarRefresh", new JSONObject(c));
                    }
                    // vehicleType 1 is handled like the car branch, but indexed in ships and sent
                    // as ShipRefresh.
                    if (LocalPlayerPrefab.GetComponent<PlayerMove>().vehicleType==1)
                    {
                        GameObject car = LocalPlayerPrefab.GetComponent<PlayerMove>().car;
                        Vector3 Carpos = car.transform.position;
                        Vector3 Carrot = car.transform.eulerAngles;

                        int index = ships.IndexOf(car.GetComponent<ship>());

                        string c = String.Format(CultureInfo.InvariantCulture, "{{\"id\":\"{0}\", \"inUse\":\"true\", \"x\":\"{1}\", \"y\":\"{2}\", \"z\":\"{3}\", \"rx\":\"{4}\", \"ry\":\"{5}\", \"rz\":\"{6}\"}}"
                        , index, Carpos.x, Carpos.y, Carpos.z, Carrot.x, Carrot.y, Carrot.z);
                        socket.Emit("ShipRefresh", new JSONObject(c));
                    }
                    
                }
            }
        }
    }

    void OnConnected(SocketIOEvent e)
    {
        connect = true;
        // connect gates every send in Update; the inventory is pushed once per open event.
        FindObjectOfType<InventoryManager>().EmitInventory();
        Debug.Log("connected");
        socket.Emit("test");
    }

    void OnSpawned(SocketIOEvent e)
    {
        Debug.Log("Player Spawn, id:" + e.data["id"]);
        GameObject go = Instantiate(PlayerPrefab);

        NetworkPlayer np = go.GetComponent<NetworkPlayer>();

        // Add throws when the id is already present, leaving the object just instantiated without
        // an entry in players.
        players.Add(e.data["id"].ToString().Replace("\"", ""), np);
        go.GetComponent<NetworkPlayer>().ID = e.data["id"].ToString().Replace("\"", "");
    }

    void OnDisconnected(SocketIOEvent e)
    {
        Debug.Log("Player disconnected, id:" + e.data["id"]);
        // The GameObject is destroyed before the entry is removed; an unknown id throws at the
        // lookup and nothing is removed.
        Destroy(players[e.data["id"].ToString().Replace("\"", "")].gameObject);
        players.Remove(e.data["id"].ToString().Replace("\"", ""));
    }

    void OnPosRefresh(SocketIOEvent e)
    {
        string id = e.data["id"].ToString().Replace("\"", "");
        NetworkPlayer np = players[id];

        // Each field is read as text with quote characters stripped and parsed with
        // InvariantCulture, matching how Update formats the same keys.
        Vector3 posPacket = new Vector3(float.Parse(e.data["x"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["y"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["z"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        Vector3 rot = new Vector3(float.Parse(e.data["rx"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["ry"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["rz"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        Vector3 speedPacket = new Vector3(float.Parse(e.data["sx"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["sy"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["sz"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));

        float speed = float.Parse(e.data["speed"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture);
        float healt = float.Parse(e.data["healt"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture);
        string n = e.data["nick"].ToString().Replace("\"", "");
        // Update formats bools as True or False, which bool.Parse accepts.
        bool aim = bool.Parse(e.data["aim"].ToString().Replace("\"", ""));
        bool iV = bool.Parse(e.data["inVehicle"].ToString().Replace("\"", ""));
        int m = int.Parse(e.data["money"].ToString().Replace("\"", ""));
        int g = int.Parse(e.data["gun"].ToString().Replace("\"", ""));

        Debug.Log("Position: " + posPacket + " From "+id);
        np.SetPlayer(posPacket, rot, speedPacket, speed, healt, n, iV, aim, m, g);
    }
    /// <summary>
    /// Only announces the shot as origin, direction and damage; the hit is worked out by OnShooting
    /// on the receiving side, which raycasts against its own local player.
    /// </summary>
    public void Shoot(Vector3 from, Vector3 dir, float damage)
    {
        string str = string.Format(CultureInfo.InvariantCulture, "{{\"fx\":\"{0}\", \"fy\":\"{1}\", \"fz\":\"{2}\", \"dx\":\"{3}\", \"dy\":\"{4}\", \"dz\":\"{5}\", \"damage\":\"{6}\"}}"
                    , from.x, from.y, from.z, dir.x, dir.y, dir.z, damage);
        socket.Emit("Shoot", new JSONObject(str));
        Debug.Log("Shoot");
    }

    void OnShooting(SocketIOEvent e)
    {
        Debug.Log("Shooting");
        float damage = float.Parse(e.data["damage"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture);
        Vector3 from = new Vector3(float.Parse(e.data["fx"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["fy"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["fz"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        Vector3 dir = new Vector3(float.Parse(e.data["dx"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["dy"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["dz"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        RaycastHit hit;
        if (Physics.Raycast(from, dir, out hit, Mathf.Infinity))
        {
            // Only a ray that hits the local player's object counts; hits on anything else, remote
            // players included, are ignored.
            if (hit.transform.gameObject == LocalPlayerPrefab)
            {
                if (!LocalPlayerPrefab.GetComponent<PlayerMove>().inSafeZone)
                {
                    LocalPlayerPrefab.GetComponent<PlayerMove>().healt -= damage;
                    // At zero or below the player respawns at this object's position with full
                    // health and loses 5 percent of money by integer division: 250 gives 250/100*5
                    // = 10, and any amount under 100 loses nothing.
                    if (LocalPlayerPrefab.GetComponent<PlayerMove>().healt <= 0)
                    {
                        LocalPlayerPrefab.GetComponent<PlayerMove>().healt = LocalPlayerPrefab.GetComponent<PlayerMove>().maxHealt;
                        LocalPlayerPrefab.transform.position = this.transform.position;
                        LocalPlayerPrefab.GetComponent<PlayerMove>().SubtractMoney((LocalPlayerPrefab.GetComponent<PlayerMove>().money / 100) * 5);
                    }
                }
            }
        }
    }

    void OnCarRefresh(SocketIOEvent e)
    {
        Debug.Log(e.data);
        int id = int.Parse(e.data["id"].ToString().Replace("\"", ""));
        string driver = e.data["driver"].ToString().Replace("\"", "");

        bool inUse = bool.Parse(e.data["inUse"].ToString().Replace("\"", ""));
        Vector3 posPacket = new Vector3(float.Parse(e.data["x"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["y"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["z"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        Vector3 rot = new Vector3(float.Parse(e.data["rx"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["ry"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["rz"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        if (id < 0)
        {
            return;
        }
        // An id past the end grows cars by one car per message: with 3 cars, id 3 adds a fourth
        // and is applied, while id 5 adds a fourth, fails the next check and returns with the new
        // car unset.
        if (id >= cars.Count)
        {
            GameObject car = Instantiate(VehiclesPrebfs[0], this.transform.position, this.transform.rotation);
            cars.Add(car.GetComponent<Car>());
        }
        if (id >= cars.Count)
        {
            return;
        }
        Car car_car = cars[id];
        car_car.idDriver = driver;
        car_car.InUseNet = inUse;
        car_car.gameObject.transform.position = posPacket;
        car_car.gameObject.transform.eulerAngles = rot;
        // While in use the driver's remote avatar is moved onto the car, so driver has to be a key
        // in players.
        if(inUse)
        {
            players[driver].gameObject.transform.position = posPacket;
        }
    }

    void OnShipRefresh(SocketIOEvent e)
    {
        Debug.Log(e.data);
        int id = int.Parse(e.data["id"].ToString().Replace("\"", ""));
        string driver = e.data["driver"].ToString().Replace("\"", "");

        bool inUse = bool.Parse(e.data["inUse"].ToString().Replace("\"", ""));
        Vector3 posPacket = new Vector3(float.Parse(e.data["x"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["y"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["z"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        Vector3 rot = new Vector3(float.Parse(e.data["rx"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["ry"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["rz"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        if (id < 0)
        {
            return;
        }
        // Same growth rule as cars: at most one ship from VehiclesPrebfs[1] per message.
        if (id >= ships.Count)
        {
            GameObject shipGO = Instantiate(VehiclesPrebfs[1], this.transform.position, this.transform.rotation);
            ships.Add(shipGO.GetComponent<ship>());
        }
        if (id >= ships.Count)
        {
            return;
        }
        ship ship_car = ships[id];
        ship_car.idDriver = driver;
        ship_car.InUseNet = inUse;
        ship_car.gameObject.transform.position = posPacket;
        ship_car.gameObject.transform.eulerAngles = rot;
        if (inUse)
        {
            players[driver].gameObject.transform.position = posPacket;
        }
    }
    public void CloseCar(int carId)
    {
        // carId is an int, so no culture is needed; the event name follows the local player's
        // current vehicleType, and any other type sends nothing.
        string c = String.Format("{{\"id\":\"{0}\"}}", carId);
        if (LocalPlayerPrefab.GetComponent<PlayerMove>().vehicleType == 0)
        {
            socket.Emit("CloseCar", new JSONObject(c));
        }
        if (LocalPlayerPrefab.GetComponent<PlayerMove>().vehicleType == 1)
        {
            socket.Emit("CloseShip", new JSONObject(c));
        }
    }
    public void DestroyItems(ItemDrop itd)
    {
        // The index is read before removal, so the id sent is the item's old position;
        // OnDestroyItem on the receiving side removes the item at that same position, and later
        // items shift down in both lists.
        int id = items.IndexOf(itd);
        items.Remove(itd);
        Destroy(itd.gameObject);
        socket.Emit("DestroyItem", new JSONObject(string.Format("{{\"id\":\"{0}\"}}",id)));
    }
    public void AddVehicle(Vector3 pos, int type, int price)
    {
        // Vehicles are announced with no driver and zero rotation; type 0 goes as AddCar, type 1
        // as AddShip, and other types are dropped. No local object is made here; new cars and
        // ships appear through the refresh handlers once their id passes the list end.
        string c = String.Format(CultureInfo.InvariantCulture, "{{\"driver\":\"none\", \"inUse\":\"false\", \"x\":\"{0}\", \"y\":\"{1}\", \"z\":\"{2}\", \"rx\":\"{3}\", \"ry\":\"{4}\", \"rz\":\"{5}\", \"price\":\"{6}\"}}"
            , pos.x, pos.y, pos.z, 0, 0, 0, price);
        if (type == 0)
        {
            socket.Emit("AddCar", new JSONObject(c));
        }
        if (type == 1)
        {
            socket.Emit("AddShip", new JSONObject(c));
        }
    }
    public void RefreshInventoryC(string inventory) {
        // The inventory text goes between quotes unchanged and is sent as a single string value.
        string str = string.Format("{{\"inventory\":\"{0}\"}}", inventory);
        socket.Emit("RefreshInventory", new JSONObject(str));
    }
    void OnMoneyRefresh(SocketIOEvent e)
    {
        int money = int.Parse(e.data["money"].ToString().Replace("\"", ""));
        // The server value replaces money outright rather than going through SubtractMoney.
        LocalPlayerPrefab.GetComponent<PlayerMove>().money = (money);
    }
    void OnDestroyItem(SocketIOEvent e)
    {
        int id = int.Parse(e.data["id"].ToString().Replace("\"", ""));
        // Out-of-range ids, -1 included, are ignored.
        if (id < 0 || id >= items.Count)
        {
            return;
        }
        GameObject ido = items[id].gameObject;
        items.Remove(items[id]);
        Destroy(ido);
    }
    void OnAddItem(SocketIOEvent e)
    {
        Vector3 posPacket = new Vector3(float.Parse(e.data["x"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["y"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture), float.Parse(e.data["z"].ToString().Replace("\"", ""), CultureInfo.InvariantCulture));
        GameObject id = Instantiate(ItemDropPrefab, posPacket, Quaternion.identity);

        // SID and AM are the keys AddItem sends, so a drop made by another client arrives with its
        // sprite id and amount.
        id.GetComponent<ItemDrop>().SpriteId =int.Parse(e.data["SID"].ToString().Replace("\"",""));
        id.GetComponent<ItemDrop>().Amount = int.Parse(e.data["AM"].ToString().Replace("\"", ""));
        items.Add(id.GetComponent<ItemDrop>());
    }

    public void AddItem(int sid, int am)
    {
        // The drop sits one unit in front of the player; it is spawned and listed locally first,
        // then announced so other clients append it through OnAddItem.
        Vector3 pos = LocalPlayerPrefab.transform.position + LocalPlayerPrefab.transform.forward;
        string l = String.Format(CultureInfo.InvariantCulture, "{{\"SID\":\"{0}\",\"AM\":\"{1}\", \"x\":\"{2}\", \"y\":\"{3}\", \"z\":\"{4}\"}}"
         , sid,am,pos.x,pos.y,pos.z);
        GameObject id = Instantiate(ItemDropPrefab,pos,Quaternion.identity);
        id.GetComponent<ItemDrop>().SpriteId = sid;
        id.GetComponent<ItemDrop>().Amount = am;
        items.Add(id.GetComponent<ItemDrop>());

        socket.Emit("AddItem", new JSONObject(l));
    }
}
