/*
 * Holds the state of one gui notification built from a raised event. It has open, unread and
 * visible flags whose setters fire a change event only on a real change, plus a priority and the
 * panel type used to open it. LoadEvent stores the event, and by default the event's name is the
 * key for the title's GuiElement. ReleaseEvent clears the flags and drops the event. Clicking an
 * item asks the gui service to show the notification's panel.
 */
namespace Cyrotor.Unity.Gui
{
	using Cyrotor.Unity.Event;
	using Cyrotor.Unity.Framework;
	using System;
	using UnityEngine;
	
	public class GuiNotification
	{
		/// <summary>
		/// The constructor raises no change events. Open starts false and unread and visible start
		/// true, so each setter sees no change. Both services are read from the registry at
		/// construction.
		/// </summary>
		public GuiNotification()
		{
			Open = false;
			Unread = true;
			Visible = true;
			this.GuiService = Services.GetService<IGuiService>();
			this.GuiNotificationService = Services.GetService<IGuiNotificationService>();
			Priority = GuiNotificationPriority.Informative;
		}

		public enum GuiNotificationPriority
		{
			Informative,
			Warning,
			Urgent
		}

		protected bool autoshow;

		private bool open;

		private bool unread = true;

		private bool visible = true;

		public event EventHandler OpenChange;

		public event EventHandler UnreadChange;

		public event EventHandler VisibleChange;

		public static StaticString OnLoadEvent = "OnLoadEvent";

		public static StaticString OnFirstShow = "OnFirstShow";

		public static StaticString OnShow = "OnShow";

		public static StaticString OnHide = "OnHide";

		public Type GuiNotificationPanelType { get; protected set; }

		public bool Autoshow 
		{
			get
			{
				return this.autoshow;
			}
			set
			{
				this.autoshow = value;
			}
		}

		public bool Open
		{
			get
			{
				return this.open;
			}

			set
			{
				if (this.open != value)
				{
					this.open = value;
					this.OnOpenChange();
				}
			}
		}

		public GuiNotificationPriority Priority { get; protected set; }
		public Cyrotor.Unity.Event.Event RaisedEvent { get; protected set; }

		public bool Unread 
		{
			get
			{
				return this.unread;
			}
			set
			{
				if (this.unread != value)
				{
					this.unread = value;
					this.OnUnreadChange();
				}
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}

			set
			{
				if (this.visible != value)
				{
					this.visible = value;
					this.OnVisibleChange();
				}
			}
		}

		public bool SortNotifications { get; set; }

		/// <summary>
		/// Looks up the GuiElement named by GetGuiElementName. When it is absent, the title is
		/// "Missing GuiElement " followed by that name.
		/// </summary>
		public virtual string Title
		{
			get
			{
				IGuiService gs = Services.GetService<IGuiService>();
				GuiElement element;
				if (gs.GuiPanelHelper.TryGetGuiElement(GetGuiElementName(), out element))
				{
					return element.Title;
				}
				return string.Format("Missing GuiElement {0}", GetGuiElementName());
			}
		}

		protected IGuiService GuiService { get; set; }

		protected IGuiNotificationService GuiNotificationService { get; set; }

		public virtual bool CanDismiss()
		{
			return true;
		}

		public virtual bool CanProcessEndTurn()
		{
			return true;
		}

		public virtual string FormatDescription(string baseFormat, IGuiService guiService)
		{
			return AgeLocalizer.Instance.LocalizeString(baseFormat);
		}

		public virtual string GetGuiElementName()
		{
			return RaisedEvent.EventName;
		}

		public virtual object GetClientData()
		{
			return this;
		}

		/// <summary>
		/// The panel is matched by exact type through IGuiService.Show. It receives two parameters:
		/// first GetClientData(), which is this notification unless overridden, then itemData.
		/// </summary>
		public virtual void OnItemClick(object itemData)
		{
			IGuiService gs = Services.GetService<IGuiService>();
			gs.Show(this.GuiNotificationPanelType, new object[]
			{
				this.GetClientData(),
				itemData
			});
		}

		/// <summary>
		/// Each flag that actually changes fires its event. An open, unread and visible
		/// notification fires OpenChange, UnreadChange and VisibleChange, in that order.
		/// </summary>
		public virtual void ReleaseEvent()
		{
			Open = false;
			Unread = false;
			Visible = false;
			RaisedEvent = null;
		}

		public virtual bool LoadEvent(Cyrotor.Unity.Event.Event notification)
		{
			this.RaisedEvent = notification;
			return true;
		}

		private void OnOpenChange()
		{
			if (this.OpenChange != null)
			{
				this.OpenChange(this, new EventArgs());
			}
		}

		private void OnUnreadChange()
		{
			if (this.UnreadChange != null)
			{
				this.UnreadChange(this, new EventArgs());
			}
		}

		private void OnVisibleChange()
		{
			if (this.VisibleChange != null)
			{
				this.VisibleChange(this, new EventArgs());
			}
		}
	}
}
