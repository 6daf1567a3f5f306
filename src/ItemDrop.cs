using UnityEngine.UI;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public int SpriteId;
    public int Amount;
    public Image image;
    // Start is called before the first frame update
    void Start()
    {
        // SpriteId indexes itemsDB, and an InventoryManager must exist when Start runs.
        image.sprite = FindObjectOfType<InventoryManager>().itemsDB[SpriteId].sprite;

    }

    // Update is called once per frame
    void Update()
    {

    }
}
