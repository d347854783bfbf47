// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
namespace UnityEngine
{
	public static class Application
	{
		public static int levelCount
		{
			get { return Engine.levels.Count; }
		}
		
		public static int loadedLevel
		{
			get { return Engine.loadedLevel; }
		}
		
		/// <summary>
		/// The load happens at the end of the frame.
		/// </summary>
		public static void LoadLevel(int index)
		{
			Engine.pendingLevel = index;
		}
	}
	
	public static class RenderSettings
	{
		public static Color ambientLight;
	}
}
