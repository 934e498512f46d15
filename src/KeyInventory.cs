using UnityEngine;


/// <summary>
/// Tracks which keys have been collected, in static state shared through the single Instance.
/// </summary>
public class KeyInventory : MonoBehaviour
{
	#region Fields
	// Image of Key
    [SerializeField]
    protected GameObject[] keyList;
	
	// count of keys 
	public static int numOfActiveKeys = 0;

	//true or false to check if i have that key
	public static bool[] myListOfKeyValues;

    public static KeyInventory Instance;

	#endregion
	
	#region MonoBehaviour Functions
	
	void Start ()
	{
        TurnEverythingOff();

		// Sized to match keyList, so index k-1 in both arrays belongs to key number k.
		myListOfKeyValues = new bool[keyList.Length];
	}

	void Awake () {
		// Set in Awake so that Start and the static helpers can use Instance.
		Instance = this;
	}

	void Update ()
	{

	}
		
	#endregion
	
	#region Methods
	
	//my reset functions
    //resets 
    public static void ResetAllKeys()
    {
        KeyInventory.TurnEverythingOff();

        KeyInventory.ResetAllBools();

        KeyInventory.numOfActiveKeys = 0;
    }

    //turns off all the sprites
    public static void TurnEverythingOff()
    {
        for (int i = 0; i < Instance.keyList.Length; i++)
        {
            Instance.keyList[i].SetActive(false);
        }
    }

    //turns everythng to false
    public static void ResetAllBools()
    {
        for(int i = 0; i < myListOfKeyValues.Length; i++)
        {
            myListOfKeyValues[i] = false;
        }
    }
	
	//check funcions
	public static void checkIfPlayerHasKeys(int keyNumber)
    {
		// keyNumber is 1-based. A key that is already shown is ignored, so picking it up twice
		// does not stack it.
		if(!Instance.keyList[keyNumber - 1].activeInHierarchy)
		{
            Instance.keyList[keyNumber - 1].SetActive(true);

            // Each new key sits 45 units below the last one, so the third key collected goes at y
            // = -90.
            Instance.keyList[keyNumber - 1].transform.localPosition = new Vector3(0, numOfActiveKeys * -45, 0);

            KeyInventory.myListOfKeyValues[keyNumber - 1] = true;
	
			KeyInventory.numOfActiveKeys++;
		}
	}



	#endregion
}
