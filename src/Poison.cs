using UnityEngine;

public class Poison : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// 3D trigger callback, so it needs 3D colliders and a rigidbody on one side.
	/// </summary>
	protected void OnTriggerEnter(Collider other)
	{
		//Damage player on contact
		if (Level.singleton.currentMode == LevelMode.Active && other.GetComponent<PlayerMechanic>() != null)
		{
			// Null source means a hit with no projectile behind it.
			PlayerMechanic.singleton.TakeHit(null);
		}
	}
}
