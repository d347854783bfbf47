// Stand-in for 2D Toolkit (tk2d): only the members this project calls. Drawing is not rebuilt.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	
	public bool FlipX { get; set; }
}

/// <summary>
/// Plays clips by name; drawing their frames is not rebuilt.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public string CurrentClip { get; private set; }
	public bool Playing { get; private set; }
	
	/// <summary>
	/// Plays the current clip from its start.
	/// </summary>
	public void Play()
	{
		Playing = true;
	}
	
	/// <summary>
	/// A clip that is already playing keeps playing.
	/// </summary>
	public void Play(string name)
	{
		if (Playing && CurrentClip == name)
			return;
		CurrentClip = name;
		Play();
	}
	
	public void Stop()
	{
		Playing = false;
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
	public Color color2 = Color.white;
}

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth;
	public int nativeResolutionHeight;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
