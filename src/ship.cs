/*
 * Flies the ship while InUse: each frame velocity decays by 10%, the horizontal axis yaws, Q and E
 * pitch, and W adds forward thrust.
 */
using UnityEngine;

public class ship : MonoBehaviour
{
	[Header("Network")]
	public int id;

	public bool InUse;
	public bool InUseNet;
	public string idDriver;
	[Header("Car Config")]
	Rigidbody rb;
	public float Speed;
	public float RSpeed;
	// Use this for initialization
	void Start()
	{
		rb = GetComponent<Rigidbody>();
	}

	// Update is called once per frame
	void Update()
	{
		if (InUse)
		{
			Vector3 RF = rb.velocity;
			// Without W the ship keeps 90% of its speed each frame.
			RF *= 0.9f;

			Quaternion qi = Quaternion.Euler(Vector3.up * RSpeed * Input.GetAxis("Horizontal") * Time.deltaTime + Vector3.right*RSpeed*Roll()*Time.deltaTime);
			transform.rotation = transform.rotation * qi;

			RF += transform.forward * Speed * ForwardClick();

			rb.velocity = RF;
		}
	}

	int ForwardClick()
	{
		if (Input.GetKey(KeyCode.W)) return 1;
		return 0;
	}

	int Roll()
	{
		if (Input.GetKey(KeyCode.Q)) return -1;
		if (Input.GetKey(KeyCode.E)) return 1;
		return 0;
	}
}
