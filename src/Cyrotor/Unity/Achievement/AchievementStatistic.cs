/*
 * Keeps one achievement statistic's value in either an int or a float field, chosen by Type, which
 * is copied from its definition. SetValue, AddToStat and Increment all route by Type, and Value
 * reads the stored number back as a float.
 */
namespace Cyrotor.Unity.Achievement
{
	using System;

	public class AchievementStatistic
	{
		public enum StatisticType
		{
			Int,
			Float,
		}

		//
		// Fields
		//

		public StaticString Name;

		public int IntValue;

		public float FloatValue;

		public AchievementStatistic.StatisticType Type;

		//
		// Constructors
		//

		public AchievementStatistic(AchievementStatisticDefinition statisticDefinition, float value)
		{
			// Type is set before SetValue because SetValue routes by it; the default Int would
			// otherwise receive a truncated value.
			this.Type = statisticDefinition.StatisticType;
			this.Name = statisticDefinition.Name;
			this.SetValue(value);
		}

		//
		// Properties
		//

		public float Value
		{
			get
			{
				if (this.Type == AchievementStatistic.StatisticType.Float)
				{
					return this.FloatValue;
				}
				if (this.Type == AchievementStatistic.StatisticType.Int)
				{
					return (float)this.IntValue;
				}
				// Reached only for a Type outside Int and Float.
				return -1f;
			}
		}

		//
		// Methods
		//

		public void SetValue(float value)
		{
			if (this.Type == AchievementStatistic.StatisticType.Float)
			{
				this.FloatValue = value;
				return;
			}
			if (this.Type == AchievementStatistic.StatisticType.Int)
			{
				// The cast truncates toward zero, so SetValue(2.7f) stores 2.
				this.IntValue = (int)value;
			}
		}

		public void AddToStat(float value)
		{
			if (this.Type == AchievementStatistic.StatisticType.Float)
			{
				this.FloatValue += value;
				return;
			}
			if (this.Type == AchievementStatistic.StatisticType.Int)
			{
				// Each addition is truncated separately, so calling AddToStat(0.5f) repeatedly
				// never changes an Int statistic.
				this.IntValue += (int)value;
			}
		}

		public void Increment()
		{
			if (this.Type == AchievementStatistic.StatisticType.Float)
			{
				this.FloatValue += 1f;
				return;
			}
			if (this.Type == AchievementStatistic.StatisticType.Int)
			{
				this.IntValue++;
			}
		}
	}
}
