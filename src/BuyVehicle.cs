/*
 * Labels a vehicle purchase point by writing the vehicle kind and price into the first child's
 * TextMesh at Start.
 */
using UnityEngine;

public class BuyVehicle : MonoBehaviour
{
    public int price;
    public int VehicleType;
    public GameObject SpawnPoint;
    // Start is called before the first frame update

    private void Start()
    {
        string str = "";
        // Type 0 shows "Car" and 1 shows "Ship", while any other value leaves the name empty;
        // price 500 with type 1 shows "Ship" above "x500".
        switch (VehicleType) {
            case 0:
                str = "Car";
                break;

            case 1:
                str = "Ship";
                break;
        }
        transform.GetChild(0).GetComponent<TextMesh>().text = str + "\nx"+price;
    }
}
