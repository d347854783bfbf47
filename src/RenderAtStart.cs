using UnityEngine;

public class RenderAtStart : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		//Turn on all renderers belonging to us or our children at Awake()
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		// Includes inactive-renderer children too, so renderers switched off in the scene become
		// visible at runtime.
		foreach (Renderer renderer in renderers)
		{
			renderer.enabled = true;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
