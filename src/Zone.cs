using UnityEngine;

/// <summary>
/// A trigger volume. PlayerMove reads its name and pvp flag while the player stays inside.
/// </summary>
public class Zone : MonoBehaviour
{
	public string zoneName;
	public bool zonePvpActive;
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
