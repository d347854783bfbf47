/*
 * Sub-path marker that crawls forward along its own rotation from its spawn position, looping
 * every wrapDistance, and can recolor itself and change speed for a fairy form.
 */
using UnityEngine;

public class SubPathDiagramMarker : DiagramMarker
{
	public static float wrapDistance = 0.5f;
	
	public Vector3 startPosition;
	public float wrapSpeed;
	public float currentWrapDistanceCovered;
	
	protected override void Awake()
	{
		//Determine offset to crawl from our position along the way
		startPosition = transform.position;
		
		wrapSpeed = 1f;
		
		base.Awake();
	}
	
	protected override void Update()
	{
		base.Update();
		
		//Increase the distance we've covered since wrapping
		currentWrapDistanceCovered += wrapSpeed * MechFairy.FrameTimestep;
		// At wrapSpeed 1 and 1/60 s steps the offset grows about 0.0167 per frame and wraps after
		// 0.5, roughly every 30 frames.
		if (currentWrapDistanceCovered >= wrapDistance)
			currentWrapDistanceCovered = currentWrapDistanceCovered - wrapDistance;
		
		//Update our position
		transform.position = startPosition + transform.localRotation * new Vector3(currentWrapDistanceCovered, 0, 0);
	}
	
	/// <summary>
	/// Speed changes multiply the current wrapSpeed, so repeated calls compound, e.g. Comet twice
	/// gives 16; text meshes whose color is exactly black keep their color2.
	/// </summary>
	public void AdjustForForm(FairyForm form)
	{
		if (form == FairyForm.Shield)
		{
			tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>();
			foreach (tk2dTextMesh textMesh in textMeshes)
			{
				if (textMesh.color != Color.black)
					textMesh.color2 = Color.magenta;
			}
			
			wrapSpeed = wrapSpeed * 0.5f;
		}
		else if (form == FairyForm.Comet)
		{
			tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>();
			foreach (tk2dTextMesh textMesh in textMeshes)
			{
				if (textMesh.color != Color.black)
					textMesh.color2 = Color.yellow;
			}
			
			wrapSpeed = wrapSpeed * 4;
		}
	}
}
