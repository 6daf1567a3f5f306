/*
 * Opens a shared dialog box with this NPC's message and sets PlayerMove.Npc while it is open.
 * NPCStart fills the box's Text child and rebinds Close and OK; both hide the box and clear Npc,
 * and with useReward set OK first passes reward and rewardAmount to InventoryManager.AddItem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NPC : MonoBehaviour
{
	public GameObject box;
	public string msg;
	[Header("----")]
	public bool useReward;
	public int reward;
	public int rewardAmount;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
	public void NPCStart()
    {
		FindObjectOfType<PlayerMove>().Npc = true;
		box.SetActive(true);
		box.transform.Find("Text").GetComponent<Text>().text=msg;
		// Listeners are cleared before each binding because the box is one reused object;
		// otherwise handlers from earlier calls would stack and all run on one click.
		box.transform.Find("Close").GetComponent<Button>().onClick.RemoveAllListeners();
		box.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate 
		{
			box.SetActive(false);
			FindObjectOfType<PlayerMove>().Npc = false;
		});
		if (!useReward)
        {
			box.transform.Find("OK").GetComponent<Button>().onClick.RemoveAllListeners();
			box.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
			{
				box.SetActive(false);
				FindObjectOfType<PlayerMove>().Npc = false;
			});
		}
        else
		{
			box.transform.Find("OK").GetComponent<Button>().onClick.RemoveAllListeners();
			box.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
			{
				FindObjectOfType<InventoryManager>().AddItem(reward, rewardAmount);
				box.SetActive(false);
				FindObjectOfType<PlayerMove>().Npc = false;
			});
		}
	}
}
