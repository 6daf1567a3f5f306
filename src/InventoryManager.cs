/*
 * Holds a fixed 25-slot inventory of item ids and amounts, loads it from GameManager's inventory
 * string at Start, and writes it back out in the same text format after each change. Adding,
 * swapping and dropping items update the array and send the new string to the Network component.
 * Render mirrors the array into UI slots found by the names "0" to "24". itemsDB maps an item id
 * to its name, sprite and flags, so every stored SpriteId must be a valid index into it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class InventoryManager : MonoBehaviour
{

    /// <summary>
    /// A slot whose Amount is 0 counts as empty whatever its SpriteId, so a zeroed default struct
    /// is an empty slot.
    /// </summary>
    public struct Item {
        public int SpriteId;
        public int Amount;
        public Item(int SpriteId, int Amount) {
            this.SpriteId = SpriteId;
            this.Amount = Amount;
        }
    }
    [Serializable]
    public struct ItemPref {
        public string name;
        public Sprite sprite;
        public bool stackeable;
        public bool droppable;
        public ItemType type;
    }
    public enum ItemType {
        Normal,Consumable,Equipment,
    }
    public List<Item> Itemss = new List<Item>();
    public ItemPref[] itemsDB;
    public Item[] inventory = new Item[25];
    public GameObject ItemPrefab;

    public void Start()
    {
        // Reallocated so there are always 25 slots, whatever size the inspector serialised.
        inventory = new Item[25];
        Debug.Log(FindObjectOfType<GameManager>().Inventory);
        FromStringInventory(FindObjectOfType<GameManager>().Inventory);
    }
    public void EmitInventory() {
        FindObjectOfType<Network>().RefreshInventoryC(ToStringInventory());
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// A stackable item first merges into a non-empty slot with the same id, and otherwise goes
    /// into the first empty slot; adding 3 of stackable id 2 to a slot holding 5 of id 2 gives 8.
    /// </summary>
    public void AddItem(int id, int Amount) {
        if (itemsDB[id].stackeable) {
            for (int i = 0; i < inventory.Length; i++) {
                if (inventory[i].SpriteId == id && inventory[i].Amount != 0) {
                    inventory[i] = new Item(id, inventory[i].Amount+Amount);
                    EmitInventory();
                    return;
                }
            }
        }
        
        for (int i = 0; i < inventory.Length; i++){
            if (inventory[i].Amount == 0) {
                inventory[i] = new Item(id, Amount);
                EmitInventory();
                return;
            }
        }
        // When every slot is full the item is not stored, but the unchanged inventory is still
        // sent.
        FindObjectOfType<Network>().RefreshInventoryC(ToStringInventory());
    }

    public void Render() {
        for (int i = 0; i < inventory.Length;i++) {
            if (inventory[i].Amount > 0 )
            {
                // Slot objects are found by using their index as the name; a slot's first child is
                // the item icon, whose two child Texts show the amount and the name.
                if (GameObject.Find(i.ToString()).transform.childCount > 0)
                {
                    GameObject.Find(i.ToString()).transform.GetChild(0).GetComponent<Image>().sprite = itemsDB[inventory[i].SpriteId].sprite;
                    GameObject.Find(i.ToString()).transform.GetChild(0).GetChild(0).GetComponent<Text>().text = inventory[i].Amount.ToString();
                    GameObject.Find(i.ToString()).transform.GetChild(0).GetChild(1).GetComponent<Text>().text = itemsDB[inventory[i].SpriteId].name;
                }
                else {
                    // For an empty slot holding an item, a new icon is created under the slot and
                    // then filled the same way as in the branch above.
                    Instantiate(ItemPrefab, GameObject.Find(i.ToString()).transform.position, Quaternion.identity, GameObject.Find(i.ToString()).transform);
                    GameObject.Find(i.ToString()).transform.GetChild(0).GetComponent<Image>().sprite = itemsDB[inventory[i].SpriteId].sprite;
                    GameObject.Find(i.ToString()).transform.GetChild(0).GetChild(0).GetComponent<Text>().text = inventory[i].Amount.ToString();
                    GameObject.Find(i.ToString()).transform.GetChild(0).GetChild(1).GetComponent<Text>().text = itemsDB[inventory[i].SpriteId].name;
                }
            } else
            {
                if (GameObject.Find(i.ToString()).transform.childCount > 0)
                {
                    // A slot whose amount is 0 loses its icon.
                    Destroy(GameObject.Find(i.ToString()).transform.GetChild(0).gameObject);
                }
            }
        }
    }

    public void ChangeItemOnInventory(int i1, int i2) {
        // The swap goes through a copy, so swapping a slot with itself leaves it unchanged.
        Item it1 = new Item(inventory[i1].SpriteId, inventory[i1].Amount);
        inventory[i1] = inventory[i2];
        inventory[i2] = it1;
        FindObjectOfType<Network>().RefreshInventoryC(ToStringInventory());
    }

    public string ToStringInventory() {
        string _return = "";
        for (int i = 0; i < inventory.Length; i++) {
            // Example: if the first two slots hold id 3 with amount 2 and then nothing, the string
            // begins "SID:3|AM:2|;SID:0|AM:0|", and there is no ';' after the last slot.
            _return += string.Format("SID:{0}|AM:{1}|", inventory[i].SpriteId, inventory[i].Amount);
            if (i != inventory.Length - 1) {
                _return += ";";
            }
        }
        return _return;
    }

    public void Drop( int itemIndex) {
        if (inventory[itemIndex].Amount == 0)
        {
            return;
        }
        // Each call takes one unit from the slot and hands it to Network as a new item of amount
        // 1; when the amount reaches 0, the next Render clears the slot.
        inventory[itemIndex].Amount -= 1;
        FindObjectOfType<Network>().AddItem(inventory[itemIndex].SpriteId, 1);
        FindObjectOfType<Network>().RefreshInventoryC(ToStringInventory());
        Render();
        return;
    }

    public void FromStringInventory(string value)
    {
        // An empty string leaves all 25 slots empty.
        if (value == "") { 
            return;
        }
        string[] _split = value.Split(';');
        Debug.Log(_split.Length);
        for (int i = 0; i < inventory.Length; i++)
        {
            // The string needs at least 25 ';'-separated entries, and each value must be numeric,
            // or the index or int.Parse throws.
            int SID = int.Parse(GetDataValue(_split[i], "SID:"));
            int AM = int.Parse(GetDataValue(_split[i], "AM:"));
            inventory[i] = new Item(SID, AM);
            Debug.Log(inventory[i].SpriteId);
        }
    }

    public string GetDataValue(string data, string index)
    {
        // Returns the text after the label up to the next '|'; for "SID:3|AM:2|" with label "AM:",
        // the result is "2".
        string value = data.Substring(data.IndexOf(index) + index.Length);
        return value.Remove(value.IndexOf('|'));
    }
}
