using Cyrotor.Extensions;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Unity.View
{
	[Diagnostics.Tag("View")]
	public abstract class View : Cyrotor.Unity.Framework.Behaviour, IView
	{
		protected View()
		{
		}

		public virtual ICameraController CameraController
		{
			get
			{
				return null;
			}
		}

		public ICameraService CameraService { get; private set; }
		
		public IGame Game { get; private set; }

		public virtual int CullingMask
		{
			get
			{
				return -1;
			}
		}

		public bool HasBeenLoaded { get; private set; }

		public bool HasGameBeenLoaded { get; private set; }

		public bool IsActive
		{
			get
			{
				return base.gameObject.activeSelf;
			}
			private set
			{
				if (base.gameObject.activeSelf != value)
				{
					base.gameObject.SetActive(value);
				}
			}
		}

		public bool IsFocused { get; private set; }

		public virtual StaticString LayerMaskName
		{
			get
			{
				return string.Empty;
			}
		}

		public object[] Parameters { get; private set; }

		public bool Static { get; protected set; }

		public virtual void Activate(bool active, params object[] parameters)
		{
			if (this.IsActive != active)
			{
				this.Parameters = parameters;
				if (!active)
				{
					this.Focus(false);
				}
				this.IsActive = active;
			}
		}

		public virtual void Focus(bool focused)
		{
			if (this.IsFocused != focused)
			{
				this.IsFocused = focused;
				ICameraService service = Services.GetService<ICameraService>();
				if (service != null)
				{
					service.CameraController = (focused ? this.CameraController : null);
					if (service.Camera != null && this.CullingMask >= 0 && !string.IsNullOrEmpty(this.LayerMaskName))
					{
						int num = 1 << this.CullingMask;
						if (focused)
						{
							service.Camera.cullingMask |= num;
							#if UNITY_EDITOR
							this.gameObject.SetLayerRecursively(LayerMask.NameToLayer(this.LayerMaskName));
							#endif
						}
						else
						{
							service.Camera.cullingMask ^= num;
						}
					}
				}
			}
		}

		public virtual void Reactivate(params object[] parameters)
		{
			this.Parameters = parameters;
		}

		protected override void Awake()
		{
			base.Awake();
			this.Activate(false, new object[0]);
		}

		protected virtual IEnumerator Load()
		{
			IGameService gameService = Services.GetService<IGameService>();
			if (gameService != null)
			{
				gameService.GameChange += this.GameService_GameChange;
				if (gameService.Game != null)
				{
					yield return this.LoadGame(gameService.Game);
				}
			}

			yield return null;
		}

		protected virtual IEnumerator LoadGame(IGame game)
		{
			if (game == null)
			{
				throw new ArgumentNullException();
			}
			if (this.Game == game)
			{
				yield break;
			}
			if (this.Game != null)
			{
				this.UnloadGame(this.Game);
			}
			this.Game = game;
			yield return null;
		}

		protected override IEnumerator Start()
		{
			yield return base.StartCoroutine(base.Start());
			while (this.CameraService == null)
			{
				this.CameraService = Services.GetService<ICameraService>();
				yield return null;
			}
			if (!this.HasBeenLoaded)
			{
				base.enabled = true;
				UnityCoroutine coroutine = UnityCoroutine.StartCoroutine(this, this.Load(), null);
				yield return coroutine.Coroutine;
				if (coroutine.LastException != null)
				{
					Diagnostics.LogError("Exception while loading view: {0}. Exception:{1}", new object[]
					{
						base.GetType().ToString(),
						coroutine.LastException.ToString()
					});
				}
				else
				{
					this.HasBeenLoaded = true;
					base.enabled = true;
				}
			}
		}

		protected virtual void UnloadGame(IGame game)
		{
		}

		protected virtual void OnDestroy()
		{
			IGameService gameService = Services.GetService<IGameService>();
			if (gameService != null)
			{
				gameService.GameChange -= this.GameService_GameChange;
			}
		}

		private void GameService_GameChange(object sender, GameChangeEventArgs e)
		{
			switch (e.Action)
			{
			case GameChangeAction.Created:
			{
				Coroutine coroutine = Coroutine.StartCoroutine(this.LoadGame(e.Game), null);
				coroutine.RunUntilIsFinished();
				break;
			}
			case GameChangeAction.Releasing:
			case GameChangeAction.Released:
				if (this.Game != null && this.Game == e.Game)
				{
					this.UnloadGame(this.Game);
					this.Game = null;
				}
				break;
			}
		}
	}
}
