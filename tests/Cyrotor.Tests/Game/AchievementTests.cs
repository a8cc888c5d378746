/*
 * Boots with the Steam client running and waits for the stats and achievements to arrive. Set
 * values then stay local until Commit and are cleared by ResetStatistics. Without Steam the
 * manager is disabled, and SetAchievement leaves the achievement unset.
 */
using Cyrotor.Unity.Achievement;

using Xunit;

namespace Cyrotor.Tests.Game
{
	public class AchievementTests
	{
		[Fact]
		public void TheSteamAchievementManagerLoadsTheStatsOnceReceivedAndSetsCommitsAndResetsThem()
		{
			SteamAchievementManager achievementManager = SteamBoot.Boot<SteamAchievementManager>(true);
			Assert.True(SteamBoot.RunUntil(() => achievementManager.SteamStatsAndAchievementsReceived));
			Assert.False(achievementManager.GetAchievement("FirstGame"));
			Assert.Equal(0f, achievementManager.GetStatisticValue("GamesPlayed"));

			achievementManager.SetAchievement("FirstGame");
			// GamesPlayed is read back as an integer: 2.7 becomes 2 after Commit, both locally and
			// as the global integer, while TimePlayed keeps 1.5.
			achievementManager.SetStatisticValue("GamesPlayed", 2.7f);
			achievementManager.SetStatisticValue("TimePlayed", 1.5f);
			// Global values change only on Commit: before it GamesPlayed still reads 0.
			Assert.Equal(0L, achievementManager.GetNetworkGlobalStatisticInteger("GamesPlayed"));
			achievementManager.Commit();

			Assert.True(achievementManager.GetAchievement("FirstGame"));
			Assert.Equal(2f, achievementManager.GetStatisticValue("GamesPlayed"));
			Assert.Equal(1.5f, achievementManager.GetStatisticValue("TimePlayed"));
			Assert.Equal(2L, achievementManager.GetNetworkGlobalStatisticInteger("GamesPlayed"));
			Assert.Equal(1.5, achievementManager.GetNetworkGlobalStatisticFloat("TimePlayed"));

			achievementManager.ResetStatistics();

			Assert.False(achievementManager.GetAchievement("FirstGame"));
			Assert.Equal(0f, achievementManager.GetStatisticValue("TimePlayed"));
			Assert.Equal(0L, achievementManager.GetNetworkGlobalStatisticInteger("GamesPlayed"));
		}

		[Fact]
		public void WithoutSteamTheAchievementsAreDisabled()
		{
			SteamAchievementManager achievementManager = SteamBoot.Boot<SteamAchievementManager>(false);

			achievementManager.SetAchievement("FirstGame");

			Assert.True(achievementManager.IsDisabled);
			Assert.False(achievementManager.GetAchievement("FirstGame"));
		}
	}
}
