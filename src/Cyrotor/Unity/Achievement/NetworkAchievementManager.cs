/*
 * Keeps a local cache of achievement flags and statistics keyed by name, which Load fills from the
 * achievement and statistic databases and the abstract network getters. BindServices does not
 * finish until a Reloading runtime change has been seen, so the definitions are present by then.
 * The setters change the cache and the network only for names already loaded, and do nothing while
 * IsDisabled is set. Commit and ResetStatistics also hold off when disabled. Subclasses supply the
 * network reads, writes, commit and reset.
 */
namespace Cyrotor.Unity.Achievement
{
	using System.Collections;
	using System.Collections.Generic;

	using Cyrotor;
	using Cyrotor.Unity.Framework;
	using Cyrotor.Unity.Runtime;

	/// <summary>
	/// Keeps the achievements and statistics that the achievement databases define; a subclass reads and writes them on the network.
	/// </summary>
	public abstract class NetworkAchievementManager : Manager
	{
		private readonly Dictionary<StaticString, bool> achievements = new Dictionary<StaticString, bool>();

		private readonly Dictionary<StaticString, AchievementStatistic> statistics = new Dictionary<StaticString, AchievementStatistic>();

		/// <summary>
		/// Latched to true by the first Reloading runtime change; nothing shown sets it back to
		/// false.
		/// </summary>
		private bool hasRuntimeBeenLoaded;

		public bool IsDisabled { get; protected set; }

		/// <summary>
		/// Yields the base binding first, then the runtime service binding, then null on each step
		/// until the flag is set.
		/// </summary>
		public override IEnumerator BindServices()
		{
			yield return base.BindServices();

			// The definitions come with the runtime's databases: wait until the runtime has loaded them.
			yield return this.BindService<IRuntimeService>(service => service.RuntimeChange += this.RuntimeService_RuntimeChange);
			while (!this.hasRuntimeBeenLoaded)
			{
				yield return null;
			}
		}

		public void Commit()
		{
			if (!this.IsDisabled)
			{
				this.NetworkCommit();
			}
		}

		public bool GetAchievement(StaticString achievementName)
		{
			bool achieved;
			// A name with no definition reads as not achieved.
			return this.achievements.TryGetValue(achievementName, out achieved) && achieved;
		}

		public float GetStatisticValue(StaticString statisticName)
		{
			AchievementStatistic statistic;
			// -1 for a name that Load found in no statistic definition.
			return this.statistics.TryGetValue(statisticName, out statistic) ? statistic.Value : -1f;
		}

		public virtual void Load()
		{
			this.LoadAchievements();
			this.LoadStatistics();
		}

		public void ResetStatistics()
		{
			if (!this.IsDisabled)
			{
				this.ResetNetworkStatistics();
				// Reloads both caches so they hold the values as they now are on the network, not
				// the ones from before the reset.
				this.Load();
			}
		}

		public void SetAchievement(StaticString achievementName)
		{
			// Names that no definition loaded are ignored, so nothing is sent to the network for
			// them.
			if (!this.IsDisabled && this.achievements.ContainsKey(achievementName))
			{
				this.achievements[achievementName] = true;
				this.SetNetworkAchievement(achievementName);
			}
		}

		public void SetStatisticValue(StaticString statisticName, float value)
		{
			AchievementStatistic statistic;
			if (!this.IsDisabled && this.statistics.TryGetValue(statisticName, out statistic))
			{
				statistic.SetValue(value);
				// The type stored with the statistic picks the network setter and whether its
				// float or its integer value is sent.
				bool stored = statistic.Type == AchievementStatistic.StatisticType.Float ? this.SetNetworkStatisticFloat(statisticName, statistic.FloatValue) : this.SetNetworkStatisticInteger(statisticName, statistic.IntValue);
				if (!stored)
				{
					// A failed network write is only logged; no exception is raised.
					Diagnostics.LogWarning("Couldn't set statistic (name: '{0}').", statisticName);
				}
			}
		}

		protected abstract bool GetNetworkAchievement(string achievementName);

		protected abstract float GetNetworkStatisticFloat(StaticString statisticName);

		protected abstract int GetNetworkStatisticInteger(StaticString statisticName);

		protected virtual void LoadAchievements()
		{
			// Cleared first so that names no longer defined drop out; a missing database leaves
			// the cache empty.
			this.achievements.Clear();
			IDatabase<AchievementDefinition> database = Databases.GetDatabase<AchievementDefinition>(false);
			if (database != null)
			{
				foreach (AchievementDefinition achievementDefinition in database)
				{
					this.achievements[achievementDefinition.Name] = this.GetNetworkAchievement(achievementDefinition.Name);
				}
			}
		}

		protected virtual void LoadStatistics()
		{
			this.statistics.Clear();
			IDatabase<AchievementStatisticDefinition> database = Databases.GetDatabase<AchievementStatisticDefinition>(false);
			if (database != null)
			{
				foreach (AchievementStatisticDefinition statisticDefinition in database)
				{
					// An integer statistic is read as int and widened to float before it is
					// stored.
					float value = statisticDefinition.StatisticType == AchievementStatistic.StatisticType.Float ? this.GetNetworkStatisticFloat(statisticDefinition.Name) : this.GetNetworkStatisticInteger(statisticDefinition.Name);
					this.statistics[statisticDefinition.Name] = new AchievementStatistic(statisticDefinition, value);
				}
			}
		}

		protected abstract void NetworkCommit();

		protected abstract void ResetNetworkStatistics();

		protected abstract void SetNetworkAchievement(string achievementName);

		protected abstract bool SetNetworkStatisticFloat(StaticString statisticName, float value);

		protected abstract bool SetNetworkStatisticInteger(StaticString statisticName, int value);

		private void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
		{
			// Only a Reloading action sets the flag; any other action leaves it as it was.
			this.hasRuntimeBeenLoaded |= e.Action == RuntimeChangeAction.Reloading;
		}
	}
}
