using UnityEngine;

/// <summary>
/// Shows one message at a time on the text meshes under the scene's ErrorText, and clears it once
/// its time has passed in fixed frame steps.
/// </summary>
public class ErrorText : MonoBehaviour
{
	public static ErrorText singleton;
	public float timeLeft = 0.0f;
	
	void Awake()
	{
		singleton = this;
	}
	
	void Update()
	{
		if (timeLeft > 0.0f)
		{
			timeLeft -= MechFairy.FrameTimestep;
			if (timeLeft <= 0.0f)
			{
				SetText(string.Empty);
			}
		}
	}
	
	public static void SetMessage(string message, float seconds)
	{
		singleton.timeLeft = seconds;
		singleton.SetText(message);
	}
	
	void SetText(string text)
	{
		foreach (tk2dTextMesh textMesh in GetComponentsInChildren<tk2dTextMesh>())
		{
			textMesh.text = text;
		}
	}
}
