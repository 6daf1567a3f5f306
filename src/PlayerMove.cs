/*
 * Drives the local player each frame. Update refreshes the health HUD and camera mode, then
 * handles the inventory menu, vehicle entry and exit, the interaction raycast, weapon pickup and
 * firing, and builds the status text that OnGUI draws. FixedUpdate turns the v input sampled in
 * Update into Rigidbody velocity, so zeroing v in Update keeps the player from walking. The
 * vehicle fields car, carId, vehicleType and inVehicle are set on entry and read on every later
 * frame until exit. Money is read from the GameManager in Start and written back through
 * AdminMySQL when it changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMove : MonoBehaviour
{
	public int money;
	/// <summary>
	/// g sets how far along the camera forward OnAnimatorIK places the aiming look target; vel is
	/// the walking speed that multiplies the combined input.
	/// </summary>
	public float g = 100f, vel;
	public float maxVel;
	public string nick = "NO NAME";
	public float healt; public float maxHealt = 100f;
	public bool inVehicle;
	public bool fpsMode;
	public bool inSafeZone;
	public bool InMenu;
	public bool Npc;
	/// <summary>
	/// Name of the last Zone trigger stayed in, shown in the safe-zone status line.
	/// </summary>
	string zoneName;
	Rigidbody rb;
	Animator anim;
	Transform cam;
	CameraController cc;
	PlayerController pc;

	public LayerMask layer;

	public GameObject car;
	public int carId;
	public int vehicleType;

	public GameObject FPSCamera, TPSCamera;
	public GameObject[] Menus;
	/// <summary>
	/// Index into Menus of the open menu; the 'i' handler closes it and resets it to 0.
	/// </summary>
	int menuOpen;

	Network net;
	/// <summary>
	/// Rebuilt from scratch in every Update and drawn by OnGUI.
	/// </summary>
	string textPrint = "";

    /// <summary>
    /// Refreshes the cached Animator that Update and OnAnimatorIK use.
    /// </summary>
    public void setAnim()
    {
		anim = GetComponent<Animator>();
	}

	// Use this for initialization
	void Start()
	{
		healt = maxHealt;
		rb = GetComponent<Rigidbody>();
		anim = GetComponent<Animator>();
		net = FindObjectOfType<Network>();
		cc = FindObjectOfType<CameraController>();
		pc = GetComponent<PlayerController>();
		
		// Nick and money come from the object named GameManager; the nick is later the key when
		// saving money.
		nick = GameObject.Find("GameManager").GetComponent<GameManager>().NickName;
		money = GameObject.Find("GameManager").GetComponent<GameManager>().money;
	}

	/// <summary>
	/// Input and aim flag shared by Update, FixedUpdate, LookAtCam, Shift and OnAnimatorIK.
	/// </summary>
	float h, v;
	bool a;
	// Update is called once per frame
	void Update()
	{
		cam = Camera.main.transform;
		textPrint = "<size=16>";
		GameObject.Find("HealtText").GetComponent<Text>().text = healt.ToString();
		RectTransform HealtBar = GameObject.Find("HealtBar").GetComponent<RectTransform>();
		// The bar is 2.5 units wide per health point, so 100 health gives a width of 250 with the
		// height kept.
		HealtBar.sizeDelta = new Vector2(2.5f * healt, HealtBar.sizeDelta.y);

		if (inSafeZone)
		{
			textPrint += "<color=green><b>In safezone</b> '" + zoneName + "'</color>";
		}
		else
		{
			textPrint += "<color=red><b>[WARNING]</b> In pvp zone</color>";
		}
		// Camera mode is re-applied every frame; the MainCamera tag moves to the active camera,
		// and the Soldier mesh is hidden in first person.
		if (fpsMode)
		{
			FPSCamera.SetActive(true);
			TPSCamera.SetActive(false);
			cam = FPSCamera.transform;
			FPSCamera.tag = "MainCamera";
			TPSCamera.tag = "CameraOff";
			transform.Find("Soldier").GetComponent<SkinnedMeshRenderer>().enabled = false;
		}
		else
		{
			TPSCamera.SetActive(true);
			FPSCamera.SetActive(false);
			cam = TPSCamera.transform;
			TPSCamera.tag = "MainCamera";
			FPSCamera.tag = "CameraOff";
			transform.Find("Soldier").GetComponent<SkinnedMeshRenderer>().enabled = true;
		}

		if (Input.GetKeyDown("i"))
		{
			if (Npc)
			{
				GameObject.Find("NPCBox").SetActive(false);
				Npc = false;
			}

			// The new state is the inverse of the inventory menu's visibility, so 'i' toggles it
			// after closing whichever menu was open.
			InMenu = !Menus[0].active;

			Menus[menuOpen].SetActive(false);
			menuOpen = 0;
			Menus[0].SetActive(InMenu);

			if (InMenu)
			{
				GetComponent<InventoryManager>().Render();
				Menus[0].transform.Find("Money").GetComponent<Text>().text = money.ToString();
			}
		}

		// While a menu or NPC dialog is open, the cursor is freed and both horizontal velocity and
		// v are zeroed, so FixedUpdate holds the player still.
		if (InMenu || Npc)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			textPrint += "</size>";
			rb.velocity = new Vector3(0, rb.velocity.y, 0);
			v = 0;
			return;
		}

		Cursor.lockState = CursorLockMode.Locked;

		// Inside a vehicle the player is pinned to the vehicle's position each frame and skips
		// walking, aiming and shooting.
		if (inVehicle)
		{
			fpsMode = false;
			textPrint += "\n<color=black><b>Press 'SHIFT'</b> to close vehicle</color>";
			textPrint += "</size>";
			transform.position = car.transform.position;
			transform.Find("Soldier").GetComponent<SkinnedMeshRenderer>().enabled = false;

			if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
			{
				// Exiting puts the player 1.5 units to the vehicle's left, stops both bodies,
				// releases the vehicle according to its type and sends carId to the Network.
				transform.position -= car.transform.right * 1.5f;
				rb.velocity = Vector3.zero;
				car.GetComponent<Rigidbody>().velocity = Vector3.zero;
				if (vehicleType == 0)
				{
					car.GetComponent<Car>().InUse = false;
				}
				else if (vehicleType == 1)
				{
					car.GetComponent<ship>().InUse = false;
				}
				inVehicle = false;
				
				FindObjectOfType<Network>().CloseCar(carId);
			}
			return;
		}

		textPrint += "\n<color=blue><b>Press 'R'</b> to change perspective</color>";
		if (Input.GetKeyDown("r"))
		{
			fpsMode = !fpsMode;
		}
		h = Input.GetAxis("Horizontal");
		v = Input.GetAxis("Vertical");

		// Aiming needs the right mouse button held with no forward or back input.
		a = Input.GetMouseButton(1) && v == 0;

		RaycastHit hit;

		// The interaction ray runs 5 units from the player's position along the camera forward and
		// only hits layers in 'layer'.
		if (Physics.Raycast(transform.position, cam.forward, out hit, 5f, layer))
		{
			textPrint += "\n<color=black><b>Press E to use</b> " + hit.transform.tag + "</color>";
			if (Input.GetKeyDown("e"))
			{
				Debug.Log("E key");
				if (hit.transform.tag == "Car")
				{
					Car carAux = hit.transform.gameObject.GetComponent<Car>();
					Debug.Log(hit.transform.gameObject.GetComponent<Car>().InUse);
					// Entry is refused when InUseNet is set; carId is the vehicle's index in the
					// Network's list.
					if (!carAux.InUseNet && !inVehicle)
					{
						vehicleType = 0;
						hit.transform.gameObject.GetComponent<Car>().InUse = true;
						car = hit.transform.gameObject;
						carId = net.cars.IndexOf(car.GetComponent<Car>());
						inVehicle = true;
					}
				}
				if (hit.transform.tag == "Spaceship")
				{
					ship carAux = hit.transform.gameObject.GetComponent<ship>();
					Debug.Log(hit.transform.gameObject.GetComponent<ship>().InUse);
					if (!carAux.InUseNet && !inVehicle)
					{
						vehicleType = 1;
						hit.transform.gameObject.GetComponent<ship>().InUse = true;
						car = hit.transform.gameObject;
						carId = net.ships.IndexOf(car.GetComponent<ship>());
						inVehicle = true;
					}
				}

				if (hit.transform.tag == "NPC")
				{
					Debug.Log("npc");
					hit.transform.gameObject.GetComponent<NPC>().NPCStart();
				}
			}

			// A weapon in the ray is picked up without any key press. If it is already in the
			// arsenal the method returns, so firing, turning and animator updates are skipped for
			// this frame.
			if(hit.transform.gameObject.GetComponent<Weapon>() != null)
            {
				Weapon w = hit.transform.gameObject.GetComponent<Weapon>();
				if (pc.arsenal.Contains(w))
				{
					return;
				}
				pc.SetWeaponHand(w);
				pc.arsenal.Add(w);
            }
		}

		// Firing needs the left button, no movement input, the Fire state not playing and a ready
		// weapon. The else branch clears shooting, so the Shooting coroutine stops restarting
		// itself.
		if (Input.GetMouseButton(0) && !anim.GetCurrentAnimatorStateInfo(0).IsName("Fire") && v == 0 && h == 0 && pc.currentWeaponR.canShot)
		{
			h = 0;
			v = 0;
			a = true;
			anim.SetTrigger("Attack");
			pc.currentWeaponR.shooting = true;
			pc.currentWeaponR.StartCoroutine("Shooting");
		}
		else
		{
			pc.currentWeaponR.shooting = false;
		}

		LookAtCam();
		cc.Aim = a;

		// Sprint adds one in the direction of travel, e.g. v = 0.6 with Shift gives Speed 1.6.
		anim.SetFloat("Speed", v + Shift());
		anim.SetBool("Aiming", a);

		textPrint += "</size>";
	}

	void FixedUpdate()
	{
		if (inVehicle)
			return;

		// Velocity follows the facing direction scaled by vel and the sprint-adjusted input,
		// keeping the vertical part for gravity; e.g. vel 5 and v 1 with Shift gives speed 10.
		rb.velocity = new Vector3(transform.forward.x * vel * (v + Shift()), rb.velocity.y, transform.forward.z * vel * (v + Shift()));

		if (Input.GetKeyDown("1"))
        {
			pc.NextWeapon();
        }
		if(Input.GetKeyDown("q"))
        {
			pc.TrowWeapon();
        }
	}

	/// <summary>
	/// Gives the sign of v while Shift is held, and 0 when v is 0 or Shift is up.
	/// </summary>
	int Shift()
	{
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (v < 0)
				return -1;
			if (v > 0)
				return 1;
		}
		return 0;
	}

	void LookAtCam()
	{
		// The body snaps to the camera's yaw while moving, aiming or in first person.
		if (v != 0f || a || fpsMode)
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, cam.eulerAngles.y, transform.eulerAngles.z);
	}

	void OnAnimatorIK(int layerIndex)
	{
		if (a)
		{
			anim.SetLookAtWeight(1f, 1f, 1f, 1f, 1f);
			float angleFv = -30f;
			Debug.Log(transform.forward);
			Vector3 fvAux = new Vector3();
			// Offsets the aim target along the dominant horizontal axis. For example, forward
			// (1,0,0) gives (0,20,30), which is subtracted from a point g units along the camera
			// forward; first person drops the offset.
			if (Mathf.Abs(transform.forward.x) > Mathf.Abs(transform.forward.z))
			{
				fvAux = new Vector3(0f, 20f, -angleFv * transform.forward.x);
			}
			else
			{
				fvAux = new Vector3(angleFv * transform.forward.z, 20f);
			}

			if (fpsMode)
			{
				fvAux = new Vector3();
			}

			anim.SetLookAtPosition(transform.position + cam.forward * g - fvAux);
		}
		else
		{
			anim.SetLookAtWeight(.5f);
			anim.SetLookAtPosition(transform.position + cam.forward * 100);
		}
	}

    private void OnTriggerStay(Collider other)
    {
		Debug.Log("In zone");
		Zone zone = other.GetComponent<Zone>();
		if(zone != null)
        {
			// A Zone sets safe status to the inverse of its PvP flag, and leaving any Zone clears
			// it.
			inSafeZone = !zone.zonePvpActive;
			zoneName = zone.zoneName;
        }
    }

    private void OnTriggerExit(Collider other)
    {
		if (other.GetComponent<Zone>() != null)
			inSafeZone = false;
    }

    private void OnCollisionEnter(Collision other)
    {
		if (other.transform.GetComponent<BuyVehicle>() != null)
		{
			BuyVehicle bv = other.transform.GetComponent<BuyVehicle>();
			
			// Only affordability is checked; the price goes to Network.AddVehicle and no money is
			// deducted here.
			if(money >= bv.price)
            {
				net.AddVehicle(bv.SpawnPoint.transform.position, bv.VehicleType, bv.price);
            }
		}

		if (other.transform.GetComponent<ItemDrop>() != null)
        {
			ItemDrop id = other.transform.GetComponent<ItemDrop>();

			// The drop's sprite id and amount go to the inventory before the Network is asked to
			// destroy the drop.
			GetComponent<InventoryManager>().AddItem(id.SpriteId, id.Amount);
			FindObjectOfType<Network>().DestroyItems(id);
        }

	}

    private void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 400, 200), textPrint);
    }

    /// <summary>
    /// Updates the in-memory total, passes it and nick to UpdateRow for the users row, then closes
    /// the returned reader.
    /// </summary>
    public void AddMoney(int amount)
    {
        money += amount;
        AdminMySQL db = GameObject.Find("GameManager").GetComponent<AdminMySQL>();
        string query = "`users` SET `money`=@money WHERE `nickname`=@nick";
        MySql.Data.MySqlClient.MySqlDataReader result = db.UpdateRow(query, money, nick);
        result.Close();
    }

	/// <summary>
	/// Mirrors AddMoney with the amount subtracted; no lower bound is applied.
	/// </summary>
	public void SubtractMoney(int amount)
    {
        money -= amount;
        AdminMySQL db = GameObject.Find("GameManager").GetComponent<AdminMySQL>();
        string query = "`users` SET `money`=@money WHERE `nickname`=@nick";
        MySql.Data.MySqlClient.MySqlDataReader result = db.UpdateRow(query, money, nick);
        result.Close();
    }

}
