// Stand-in for the Google Play Games plug-in: Activate makes its platform the active Social platform
// (sign-in and reports then go through the Social stand-in).
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Instance { get { if (instance == null) instance = new PlayGamesPlatform(); return instance; } }
		public static void Activate() { UnityEngine.Social.Active = Instance; }
	}
}
