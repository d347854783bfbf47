/*
 * Jitters this object's position randomly within plus or minus amount for the given time, dividing
 * amount by 1.1 each frame, then holds it at the origin; Shake replaces any shake already running.
 */
using UnityEngine;

public class Shaker : MonoBehaviour
{
	public static Shaker singleton;
	public float time;
	public float amount;
	
	// Use this for initialization
	void Start ()
	{
		singleton = this;	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(time > 0)
		{
			time -= Time.smoothDeltaTime;
			transform.position = new Vector3(Random.Range(-amount,amount),Random.Range(-amount,amount),transform.position.z);
			amount/=1.1f;	
		}
		else
		{
			transform.position = new Vector3(0,0,0);
			amount=0;	
		}
	}
	public void Shake(float amount, float time)
	{
		this.time = time;
		this.amount = amount;
	}
}
