// The start's scene builder, missions, challenges and achievements (example/): the achievements granter and the developers'
// cheat overlay in the game scene, and the challenge overlay beside the mission overlay in the tablet's UI container.
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameMissions()
		{
			// The voice-over panel the mission briefings play on.
			fill(s_session.GetComponentsInChildren<VoiceOverSystem>(true)[0]);
			add<AchievementsGranter>(obj("AchievementsGranter", s_session));
			add<CheatingGUI>(obj("CheatingGUI", s_session));
			fill(add<ChallengeOverlay>(obj("ChallengeOverlay", s_tablet.uiContainer)));
		}
	}
}
