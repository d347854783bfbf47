using UnityEngine;

/// <summary>
/// Only a PlayerMechanic entering the trigger completes the level.
/// </summary>
public class LevelGoal : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<PlayerMechanic>() != null)
		{
			Level.singleton.Complete();
			print ("Reached goal.");
		}
	}
}
