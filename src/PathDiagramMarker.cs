/*
 * Path marker that lays a row of sub-markers from oldPosition to its current position, one every
 * 0.5 units, each rotated to point along the path.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathDiagramMarker : DiagramMarker
{
	public DiagramMarker subPathMarker;
	public Vector2 oldPosition;
	public List<SubPathDiagramMarker> subPathMarkers;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	public void CreateSubPathMarkers()
	{
		subPathMarkers = new List<SubPathDiagramMarker>();
		
		//Determine direction to our new position
		Vector2 direction = new Vector2(this.transform.position.x - oldPosition.x, this.transform.position.y - oldPosition.y);
		Vector2 normalized = direction.normalized;
		float distance = direction.magnitude;
		
		float traveled = 0;
		float increment = .5f;
		// Example: a distance of 1.2 gives traveled values 0.5, 1.0 and 1.5; subtracting
		// wrapDistance (0.5) places markers at 0, 0.5 and 1.0 from oldPosition. Markers sit 0.1
		// further back in z, and a zero distance creates none.
		while (traveled < distance)
		{
			traveled += increment;
			
			Vector3 marker = new Vector3(oldPosition.x + normalized.x * (traveled - SubPathDiagramMarker.wrapDistance), oldPosition.y + normalized.y * (traveled - SubPathDiagramMarker.wrapDistance), transform.position.z + 0.1f);
			SubPathDiagramMarker subMarker = (SubPathDiagramMarker)Object.Instantiate(subPathMarker, marker, Quaternion.identity);
			subMarker.transform.localEulerAngles = new Vector3(0f, 0f, MechFairy.Vector2ToDegrees(new Vector2(normalized[0], normalized[1])));
			subPathMarkers.Add(subMarker);
		}
	}
}
