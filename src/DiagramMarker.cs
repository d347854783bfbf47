/*
 * Fades every tk2dTextMesh under this object according to the level mode, keeping each color's RGB
 * and replacing only the alpha, and lets callers set all of their text at once.
 */
using UnityEngine;

public class DiagramMarker : MonoBehaviour
{
	protected virtual void Awake()
	{
	}
	
	protected virtual void Update()
	{
		//In active level mode, draw at low opacity
		if (Level.singleton.currentMode == LevelMode.Active)
		{
			// Alpha is written again every frame, so anything that restores a brighter alpha is
			// overwritten on the next Update while the mode is Active (0.2) or Preview (0.5);
			// other modes leave alpha as it was last set.
			tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>();
			foreach (tk2dTextMesh textMesh in textMeshes)
			{
				textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0.2f);
				textMesh.color2 = new Color(textMesh.color2.r, textMesh.color2.g, textMesh.color2.b, 0.2f);
			}
		}
		
		//In preview level mode, draw at medium opacity
		if (Level.singleton.currentMode == LevelMode.Preview)
		{
			tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>();
			foreach (tk2dTextMesh textMesh in textMeshes)
			{
				textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0.5f);
				textMesh.color2 = new Color(textMesh.color2.r, textMesh.color2.g, textMesh.color2.b, 0.5f);
			}
		}
	}
	
	public void SetText(string newText)
	{
		tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh textMesh in textMeshes)
		{
			textMesh.text = newText;
		}
	}
}
