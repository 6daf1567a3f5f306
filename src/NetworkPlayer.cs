/*
 * Shows a remote player from data that Network pushes in. SetPlayer stores the latest position,
 * rotation, velocity, animation values and stats; Update then turns the nick label and health bar
 * toward the main camera each frame and hides the Soldier mesh while the player is in a vehicle.
 */
using SocketIO;
using System.Linq;
using UnityEngine;

public class NetworkPlayer : MonoBehaviour
{
    public string ID;
    public float speed;
    public float healt;
    public bool inVehicle;
    public string nick;
    public int money;
    private Rigidbody rb;
    private Animator anim;
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
    }

    private void Update()
    {
        this.transform.Find("Nick").GetComponent<TextMesh>().text = nick;
        this.transform.Find("Nick").LookAt(Camera.main.transform);

        this.transform.Find("LifeCanvas").LookAt(Camera.main.transform);
        RectTransform rectH = this.transform.Find("LifeCanvas").transform.GetChild(0).GetComponent<RectTransform>();
        // Bar width is 4.7 per health point: healt 100 gives 470, and healt 0 collapses the bar.
        rectH.sizeDelta = new Vector2(4.7f * healt, rectH.sizeDelta.y);
        if (inVehicle)
        {
            this.transform.Find("Soldier").GetComponent<SkinnedMeshRenderer>().enabled = false;
        }
        else
        {
            this.transform.Find("Soldier").GetComponent<SkinnedMeshRenderer>().enabled = true;
        }
    }

    public void SetPlayer(Vector3 pos, Vector3 rot, Vector3 vel, float s, float h, string n, bool iV, bool aim, int m, int g)
    {
        // A weapon index outside arsenal, such as -1, leaves the current weapon unchanged.
        if (g >= 0 && g < GetComponent<PlayerController>().arsenal.Count())
        {
            GetComponent<PlayerController>().i = g;
            GetComponent<PlayerController>().SetWeapon(GetComponent<PlayerController>().arsenal[GetComponent<PlayerController>().i]);
        }
        transform.position = pos;
        transform.eulerAngles = rot;
        rb.velocity = vel;
        anim.SetFloat("Speed", s);
        speed = s;
        healt = h;
        nick = n;
        inVehicle = iV;
        anim.SetBool("Aiming", aim);
        money = m;
    }

}
