/*
 * Holds the empire a player controls, together with an identifier for the player. It raises
 * EmpireChange whenever the empire reference actually changes.
 */
namespace Cyrotor.Unity.Game
{
	using System;

	public class PlayerController
	{
		private Empire empire;

		public PlayerController()
		{
		}

		public event EventHandler<PlayerControllerEmpireChangeEventArgs> EmpireChange;

		public Empire Empire
		{
			get
			{
				return this.empire;
			}
			set
			{
				// Assigning the same reference raises no event. A change to or from null does
				// raise one.
				if (value != this.empire)
				{
					this.empire = value;
					this.OnEmpireChange(new PlayerControllerEmpireChangeEventArgs(this.empire));
				}
			}
		}

		public StaticString PlayerID { get; set; }

		protected virtual void OnEmpireChange(PlayerControllerEmpireChangeEventArgs e)
		{
			if (this.EmpireChange != null)
			{
				this.EmpireChange(this, e);
			}
		}
	}

	public class PlayerControllerEmpireChangeEventArgs : EventArgs
	{
		public PlayerControllerEmpireChangeEventArgs(Empire empire)
		{
			this.Empire = empire;
		}

		public Empire Empire { get; private set; }
	}
}
