using UnityEngine;

/// <summary>
/// Slides in from the right when a level loads, then slides across again once the level has been
/// complete for 0.5 s. A quick restart skips the slide-in by placing it at its resting spot in
/// Awake.
/// </summary>
public class LevelTransitionExit : MonoBehaviour
{
	public float distanceCovered = 0;
	public bool finishedMovingAtStart = false;
	public float distanceCoveredStart = 0;

	void Awake()
	{
		// This must run in Awake, because Level.Update clears restartQuickly.
		if (Level.restartQuickly)
		{
			transform.localPosition = new Vector3(12.0f, 11.5f, transform.localPosition.z);
			finishedMovingAtStart = true;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Level.singleton && Level.singleton.levelCompleted && Level.singleton.timeLevelCompleted >= 0.5f)
		{
			if (!finishedMovingAtStart)
			{
				transform.localPosition = new Vector3(12.0f, 11.5f, transform.localPosition.z);
				finishedMovingAtStart = true;
			}
			
			float movementDistance = 10.0f;
			float movementRate = 24.0f;
			// Moves by whole steps, so it can pass the target distance by up to one step. At 24
			// units/s and a 1/60 step, each step is 0.4.
			if (distanceCovered <= movementDistance)
			{
				transform.localPosition += new Vector3(-movementRate * MechFairy.FrameTimestep, 0.0f, 0.0f);
				distanceCovered += movementRate * MechFairy.FrameTimestep;
			}
		}
		else
		{
			float movementDistance = 14.0f;
			float movementRate = 24.0f;
			if (!finishedMovingAtStart)
			{
				if (distanceCoveredStart <= movementDistance)
				{
					transform.localPosition += new Vector3(-movementRate * MechFairy.FrameTimestep, 0.0f, 0.0f);
					distanceCoveredStart += movementRate * MechFairy.FrameTimestep;
				}
				else
				{
					// Snaps to the resting spot to remove the last step's overshoot.
					transform.localPosition = new Vector3(12.0f, 11.5f, transform.localPosition.z);
					finishedMovingAtStart = true;
				}
			}
		}
	}
}
