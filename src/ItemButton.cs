/*
 * Lets an inventory icon be dragged with the left mouse button and dropped on another slot, and
 * drops one unit into the world on a right click. origin is the slot index read from the parent
 * slot's name at Start, and to is the index of the last slot collider the icon touched. On release
 * the two slots are swapped through InventoryManager and the inventory is rendered again.
 */
using UnityEngine;

public class ItemButton : MonoBehaviour
{
    private int origin;
    private int to;
    private bool target;
    private bool Starget;

    // Start is called before the first frame update
    void Start(){
        origin = int.Parse(transform.parent.name);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log(Input.mousePosition);
            // The hit test is a 64-pixel square centred on the icon, and it compares the icon's
            // position directly with the screen mouse coordinates.
            if (transform.position.x - 32 <= Input.mousePosition.x && transform.position.x + 32 >= Input.mousePosition.x && transform.position.y - 32 <= Input.mousePosition.y && transform.position.y + 32 >= Input.mousePosition.y)
            {
                target = true;
            }
            else {
                target = false;
                return;
            }
            // Reparenting to the slot's parent lifts the icon out of its slot so it can follow the
            // cursor.
            transform.parent = transform.parent.parent;
            transform.position = Input.mousePosition;
        }

        if (Input.GetMouseButton(0))
        {
            if(!target){
                return;
            }
            transform.position = Input.mousePosition;

        }

        if (Input.GetMouseButtonUp(0))
        {
            if (!target) {
                return;
            }
            // If no slot trigger was entered, to is still 0, so the swap is made with slot 0.
            FindObjectOfType<InventoryManager>().ChangeItemOnInventory(origin, to);
            // Puts the icon back under its own slot; Render then redraws both slots with the
            // swapped contents.
            transform.parent = transform.parent.Find(origin.ToString());
            transform.position = transform.parent.position;
            FindObjectOfType<InventoryManager>().Render();
        }

        if (Input.GetMouseButtonDown(1)) {
            Debug.Log(Input.mousePosition);
            if (transform.position.x - 32 <= Input.mousePosition.x && transform.position.x + 32 >= Input.mousePosition.x && transform.position.y - 32 <= Input.mousePosition.y && transform.position.y + 32 >= Input.mousePosition.y)
            {
                // A right click uses the same square test and drops one unit from this icon's
                // slot.
                FindObjectOfType<InventoryManager>().Drop(origin);
            }
            return;
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other){
        // Slot colliders are named by their index, so the name parses to the target slot number.
        to = int.Parse(other.name);
    }
}
