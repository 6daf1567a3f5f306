using UnityEngine;

public class CameraController : MonoBehaviour
{
    public bool Aim;
    public float mouseSensitivity = 1f;
    public float distance = 4f, aimDistance = 1.5f, height = 1.5f;
    Transform target;
    float yaw, pitch;

    // Start is called before the first frame update
    void Start()
    {
        target = FindObjectOfType<PlayerMove>().transform;
    }

    // LateUpdate is called after the player has moved
    void LateUpdate()
    {
        yaw += Input.GetAxis("Mouse X") * mouseSensitivity;
        pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * mouseSensitivity, -80f, 80f);
        transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        Vector3 offset = Aim ? transform.right * 0.5f - transform.forward * aimDistance : -transform.forward * distance;
        transform.position = target.position + Vector3.up * height + offset;
    }
}
