// Stand-in for the Google Play Games plugin (a sign-in and leaderboard service, not available here):
// Activate does nothing more (UnityEngine.Social's stand-in signs in), plus the types the plugin
// files in src name.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static void Activate()
		{
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}
