using UnityEngine;

/// <summary>
/// Empty component; its presence on an object is all it currently provides.
/// </summary>
public class PlanningButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
