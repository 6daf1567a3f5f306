using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float damage;
    // Start is called before the first frame update
    void Start()
    {
        // Fires once at spawn at 100 units per second along the forward axis. Requires a
        // Rigidbody.
        transform.GetComponent<Rigidbody>().velocity = transform.forward * 100;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
