/*
 * Loads an additive Unity scene that holds the GUI, collects its panels into a table keyed by
 * name, and serves them to the rest of the program as the registered IGuiService. BindServices
 * must run first: it wires the camera and runtime services, creates the symbol cache and
 * subscribes to runtime changes. A Reloading change from the runtime service then starts
 * LoadGuiScene as a coroutine. Show and Hide requests are queued and applied one per frame by a
 * second coroutine, which waits while a load is in progress. Navigation requests pass down a chain
 * of key-exclusive focus, the top modal panel and the current screen, and symbol and element
 * lookups read the GuiElement database fetched during loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Event;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using UnityEngine;

namespace Cyrotor.Unity.Gui
{
	using String = System.String;

	/// <summary>
	/// Responsible for loading and supporting the Gui scenes.
	/// </summary>
	[Diagnostics.Tag("Gui")]
	public class GuiManager : Manager, IService, IGuiPanelHelper, IGuiService
	{
		/// <summary>
		/// Pending show and hide requests in arrival order. PushPanelOperation fills it and
		/// DoPanelOperationAsync empties it, one entry per frame.
		/// </summary>
		private Queue<GuiPanelOperation> panelOperations = new Queue<GuiPanelOperation>();

		/// <summary>
		/// Panels keyed by their GameObject name as found in the loaded scene. When two panels
		/// share a name, only the first is kept. A full load replaces this with a new table.
		/// </summary>
		private Dictionary<StaticString, GuiPanel> panels = new Dictionary<StaticString, GuiPanel>();

		/// <summary>
		/// The gui scene reference, this must be the root scene containing all the gui panels.
		/// </summary>
		public string GuiScene;

		/// <summary>
		/// Get a reference to the gui elements database.
		/// </summary>
		public IDatabase<GuiElement> GuiElementDatabase { get; private set; }

		/// <summary>
		/// Returns this instance, so callers holding only IGuiService reach the IGuiPanelHelper
		/// lookups below.
		/// </summary>
		public IGuiPanelHelper GuiPanelHelper { get { return this; } }

		/// <summary>
		/// The first AgeManager found under the loaded gui scene. The Handle*Request methods read
		/// its focused control, so they expect a completed load.
		/// </summary>
		protected AgeManager AgeManager { get; private set; }

		/// <summary>
		/// The modal manager instance.
		/// </summary>
		protected GuiModalManager modalManager;

		/// <summary>
		/// Gets the root of the gui scene.
		/// </summary>
		protected GameObject GuiSceneObject { get; private set; }

		/// <summary>
		/// Gets the panels found in the scene.
		/// </summary>
		protected GuiPanel[] Panels { get; private set; }

		/// <summary>
		/// Stores the blur components of the gui scene.
		/// </summary>
		protected BlurEffect[] blurComponents;

		/// <summary>
		/// Assigned in BindServices; null until then.
		/// </summary>
		[Service]
		private ICameraService cameraService = null;

		/// <summary>
		/// Its RuntimeChange event drives scene loading through RuntimeService_RuntimeChange.
		/// </summary>
		[Service]
		private IRuntimeService runtimeService = null;


		/// <summary>
		/// Stores the instance of the loading coroutine. If present it means that the loading is not finished.
		/// </summary>
		private UnityCoroutine loading;

		/// <summary>
		/// Stores the instance of the panel operation coroutine.
		/// </summary>
		private UnityCoroutine doPanelOperation;

		/// <summary>
		/// Set only through SetDefaultCursor. When it is null, ChangeCursorToDefault takes the zero
		/// hot spot branch of ChangeCursor.
		/// </summary>
		private Texture2D defaultCursorTexture;

		/// <summary>
		/// Each binding is awaited in order, because the runtime service must be assigned before
		/// its event can be subscribed. The symbol cache and string builder used by TryFormatSymbol
		/// are created here, so symbol formatting requires this to have run. Registering as
		/// IGuiService comes last, once the dependencies are in place.
		/// </summary>
		public override IEnumerator BindServices()
		{
			yield return base.BindServices();

			this.SetLastError(Error.SeverityInfo, "Waiting for service dependencies...");

			yield return BindService<ICameraService>(service => this.cameraService = service);

			yield return BindService<IRuntimeService>(service => this.runtimeService = service);

			// Nothing in this method loads the gui scene. Loading starts only when the runtime
			// later reports Reloading.
			this.runtimeService.RuntimeChange += RuntimeService_RuntimeChange;

			this.symbolStrings = new Dictionary<String, String>();

			this.format = new StringBuilder();
			// Preallocates room for 128 characters so typical formatted symbols fit without the
			// builder growing.
			this.format.Capacity = 128;

			//-------------------------------------------------------------------------------
			// then add ourself as the gui service
			Services.AddService<IGuiService>(this);
		}

		/// <summary>
		/// Forwards to Unity's cursor API. The hot spot is the pixel of the texture that marks the
		/// click point.
		/// </summary>
		public void ChangeCursor(UnityEngine.Texture2D cursorTexture, Vector2 cursorHotSpot, CursorMode mode = CursorMode.Auto)
		{
			UnityEngine.Cursor.SetCursor(cursorTexture, cursorHotSpot, mode);
		}

		/// <summary>
		/// Centers the hot spot on the texture, so a 32 by 24 texture gets (16, 12). A null texture
		/// is passed on with Vector2.zero.
		/// </summary>
		public void ChangeCursor(UnityEngine.Texture2D cursorTexture, CursorMode mode = CursorMode.Auto)
		{
			if (cursorTexture != null)
			{
				this.ChangeCursor(cursorTexture, new Vector2((float)cursorTexture.width / 2f, (float)cursorTexture.height / 2f), mode);
			}
			else
			{
				this.ChangeCursor(cursorTexture, Vector2.zero, mode);
			}
		}

		/// <summary>
		/// Reapplies whatever SetDefaultCursor last stored, with a centered hot spot when that
		/// texture is not null.
		/// </summary>
		public void ChangeCursorToDefault()
		{
			this.ChangeCursor(this.defaultCursorTexture, CursorMode.Auto);
		}

		public void SetDefaultCursor(UnityEngine.Texture2D cursorTexture)
		{
			this.defaultCursorTexture = cursorTexture;
		}

		/// <summary>
		/// Fetches the symbol from the GuiElement database and formats it.
		/// </summary>
		/// <param name="symbol">Symbol.</param>
		public String FormatSymbol(String symbol)
		{
			String ret = String.Empty;
			// TryFormatSymbol sets its output to String.Empty before any check, so every failure
			// returns an empty string. The lookup runs silently, so failures are not logged.
			TryFormatSymbol(symbol, out ret);

			return ret;
		}

		/// <summary>
		/// Matches by assignability, so asking for a base type or interface returns a panel of any
		/// derived type. With several matches, the first in the dictionary's enumeration wins.
		/// Returns null when nothing matches.
		/// </summary>
		public T GetGuiPanel<T>() where T : class
		{
			GuiPanel[] target = null;
			if (this.TryGetGuiPanelByType(typeof(T), out target) && target.Length > 0)
			{
				return (object)target[0] as T;
			}

			return null;
		}

		/// <summary>
		/// Queued rather than applied now. An unknown name is dropped without a message when the
		/// queue is processed.
		/// </summary>
		public void Hide(StaticString guiScreenName)
		{
			this.PushPanelOperation(false, guiScreenName, null);
		}

		/// <summary>
		/// Unlike GetGuiPanel, this matches the exact runtime type only, so a derived panel is not
		/// found through its base type. The match is then queued by its Name, like the name-based
		/// overload.
		/// </summary>
		public void Hide(Type guiPanelType)
		{
			if (this.panels == null)
			{
				return;
			}
			GuiPanel guiPanel = this.panels.Values.FirstOrDefault(match => match.GetType() == guiPanelType);
			if (guiPanel != null)
			{
				this.PushPanelOperation(false, guiPanel.Name, null);
			}
			else
			{
				Diagnostics.LogWarning("Cannot find the gui panel with type '{0}'.", new object[]
				{
					guiPanelType.ToString()
				});
			}
		}

		/// <summary>
		/// Inits the modal.
		/// </summary>
		protected virtual void InitModal()
		{
			// Hands the modal manager the blur components collected in LoadGuiScene. It then
			// publishes the manager through the static GuiModalPanel.GuiModalManager, so every
			// modal panel reports to this one instance. It must run after blurComponents is
			// filled.
			modalManager = new GuiModalManager();
			modalManager.Init(blurComponents);
			GuiModalPanel.GuiModalManager = modalManager;
		}

		/// <summary>
		/// Loads the gui scene.
		/// </summary>
		/// <returns>The gui scene.</returns>
		protected virtual IEnumerator LoadGuiScene()
		{
			// The database is fetched on every call, reloads included, before the branch on
			// whether the scene already exists.
			this.GuiElementDatabase = Databases.GetDatabase<GuiElement>(true);

			// A non-null root means an earlier load finished. In that case only the Reloaded state
			// is raised and nothing is rebuilt.
			if (GuiSceneObject == null)
			{
				// Step 00:
				// test the gui scene string to see if its null or empty
				if (String.IsNullOrEmpty(GuiScene))
				{
					this.SetLastError(Error.SeverityError, "The gui scene is null or empty.");

					// Clearing loading on each exit lets DoPanelOperationAsync stop waiting and
					// lets a later Reloading start a new load.
					this.loading = null;

					yield break;
				}

				this.OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState.Loading);

				// Step 01:
				// Tell the AgeManager not to autoinit (e.g. we want to control its initialization)
				AgeManager.AutoInit = false;

				// Step 02:
				// load the gui scene (asynchronously) and wait for the load to finish
				this.SetLastError(Error.SeverityInfo, "Loading the gui scene '{0}'...", GuiScene);

				// A null result means the load could not start and is handled just below.
				// Otherwise the loop that follows yields one frame at a time until isDone.
				AsyncOperation guiSceneLoading = UnityEngine.Application.LoadLevelAdditiveAsync(GuiScene);
				if (guiSceneLoading == null)
				{
					Diagnostics.LogError("The gui scene cannot be loaded");

					this.SetLastError(Error.SeverityError, "The gui scene cannot be loaded.");

					this.loading = null;

					yield break;
				}

				while (!guiSceneLoading.isDone)
				{
					yield return null;
				}

				// Step 03.1:
				// find the gui scene gameobject and rename it
				this.GuiSceneObject = GameObject.Find(GuiScene);
				// Retries once per frame, logging an error each time, until a root named exactly
				// GuiScene is found.
				while (this.GuiSceneObject == null)
				{
					Diagnostics.LogError("The gui root is not properly named / cannot be found");

					yield return null;

					this.GuiSceneObject = GameObject.Find(this.GuiScene);
				}

				this.SetLastError(Error.SeverityInfo, "Binding the gui scene...");

				// The root is renamed only after it has been found, so later Find calls by
				// GuiScene no longer match it. It is then parented under this manager and reset to
				// the local origin.
				this.GuiSceneObject.name += "(scene: additive, async)";
				this.GuiSceneObject.transform.parent = this.gameObject.transform;
				this.GuiSceneObject.transform.localPosition = Vector3.zero;
				this.GuiSceneObject.transform.localRotation = Quaternion.identity;

				// Step 03.2:
				// initialize a localization proxy so that the age manager can retrieve the default localization streams.
				AgeLocalizer.Instance = new Proxies.GuiLocalizationProxy();

				// Step 03.3:
				// find the first age manager
				this.SetLastError(Error.SeverityInfo, "Retrieving the age manager...");
				// Only children of the gui root are searched, so only an AgeManager inside the gui
				// scene is used. AutoInit was turned off above so that Init runs here, after the
				// localization proxy is set.
				this.AgeManager = this.GuiSceneObject.GetComponentInChildren<AgeManager>();

				Diagnostics.Assert(this.AgeManager != null, "Unable to locate the age manager.");

				// Step 03.4:
				// initialize the age manager
				this.AgeManager.Init();

				// Step 04:
				// find and initialize the first available gui panel in the scene
				this.SetLastError(Error.SeverityInfo, "Retrieving and initializing the gui panels...");

				// Panels keeps every GuiPanel found, duplicates included, while the dictionary
				// keeps only the first per name. Every panel is initialized and hidden either way.
				// For example, two panels named Menu both get Initialize, but a Show for Menu
				// reaches only the first.
				this.panels = new Dictionary<StaticString, GuiPanel>();
				this.Panels = this.GuiSceneObject.GetComponentsInChildren<GuiPanel>();
				for (int guiPanelIndex = 0; guiPanelIndex < this.Panels.Length; guiPanelIndex++)
				{
					GuiPanel guiPanel = this.Panels[guiPanelIndex];
					if (this.panels.ContainsKey(guiPanel.name))
					{
						Diagnostics.LogError("Trying to add panel " + guiPanel.name + " while a panel with the same name already exists");
					}

					guiPanel.Initialize();
					guiPanel.IsVisible = false;
					if (!this.panels.ContainsKey(guiPanel.name))
					{
						this.panels.Add(guiPanel.name, guiPanel);
					}
				}

				this.SetLastError(Error.SeverityInfo, "The scene has been loaded.");

				// Step 05:
				// initialize age proxies
				this.SetLastError(Error.SeverityInfo, "Setting up some age proxies...");

				AgeAudio.AgeAudioInterface = new Proxies.GuiAudioProxy();

				// Step 06:
				// Retrieve all the blur components of the scene
				blurComponents = this.GuiSceneObject.GetComponentsInChildren<BlurEffect>();

				// Step 07:
				// Init modal manager 
				InitModal();

				// Raised only after the panels, blur components and modal manager are ready, so
				// listeners can already query panels.
				this.OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState.Loaded);
			}
			else
			{
				Diagnostics.Assert(this.AgeManager != null);
				Diagnostics.Log("Reloaded?");

				this.OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState.Reloaded);
			}

			// One more frame passes before loading is cleared, so queued panel operations start at
			// least a frame after the Loaded or Reloaded event.
			yield return null;

			this.loading = null;
		}

		/// <summary>
		/// Tries the get gui panel by name.
		/// </summary>
		/// <param name="guiPanelName">Gui panel name.</param>
		/// <param name="guiPanel">Gui panel.</param>
		public bool TryGetGuiPanelByName(StaticString guiPanelName, out GuiPanel guiPanel)
		{
			if (this.panels == null)
			{
				guiPanel = null;
				return false;
			}

			return this.panels.TryGetValue(guiPanelName, out guiPanel);
		}

		/// <summary>
		/// Gets the gui panel by type.
		/// </summary>
		/// <param name="type">Type.</param>
		public bool TryGetGuiPanelByType(Type type, out GuiPanel[] guiPanels)
		{
			// Returns an empty array rather than null on failure, so callers can read Length
			// directly. Matching is by assignability, as in GetGuiPanel.
			if (this.panels == null)
			{
				guiPanels = new GuiPanel[0];
				return false;
			}

			guiPanels = this.panels.Values.Where(iterator => type.IsAssignableFrom(iterator.GetType())).ToArray();
			return guiPanels.Length > 0;
		}

		/// <summary>
		/// Releasing this instance.
		/// </summary>
		protected override void Releasing()
		{
			// Each panel is unloaded and its slot cleared before the array itself is dropped.
			base.Releasing();

			if (this.Panels != null) {
				for (int panelIndex = 0; panelIndex < this.Panels.Length; panelIndex++) {
					this.Panels [panelIndex].Unload ();
					this.Panels [panelIndex] = null;
				}
				this.Panels = null;
			}
		}

		/// <summary>
		/// Fetches a symbol from the GuiElement database, returning a formatted string, if not found silent controlls the promptness of debug logs
		/// </summary>
		/// <returns><c>true</c>, if format symbol was found, <c>false</c> otherwise.</returns>
		/// <param name="symbol">Symbol.</param>
		public bool TryFormatSymbol(string symbol, out string formattedsymbol, bool silent = true)
		{
			// The shared builder is emptied first because it is reused across calls. The output
			// starts empty, so every false return yields String.Empty.
			this.format.Length = 0;
			formattedsymbol = String.Empty;
			if (!String.IsNullOrEmpty(symbol))
			{
				// A cached result returns without touching the database or the localizer. Entries
				// are only ever added, so later changes to an element are not seen for a symbol
				// that was already formatted.
				if (this.symbolStrings.ContainsKey(symbol))
				{
					formattedsymbol = this.symbolStrings[symbol];
					return true;
				}
				else
				{
					GuiElement element;
					bool success = (this.GuiElementDatabase.TryGetValue(symbol, out element));
					if (success)
					{
						// Only an ExtendedGuiElement carries a color and a symbol string. A plain
						// GuiElement returns false and is not cached, so each later call for it
						// queries the database again.
						ExtendedGuiElement elem = element as ExtendedGuiElement;
						if (elem != null)
						{
							// The result is the color key, then the symbol text, then
							// ColorFormatRevert, so the color covers only the symbol.
							AgeUtils.ColorToHexaKey(elem.Color, ref format, true);
							// An empty symbol string still produces a colored empty result, which
							// is cached and returns true.
							if (String.IsNullOrEmpty(elem.SymbolString))
							{
								Diagnostics.LogWarning("Extented gui element symbol string is null or empty for gui element '{0}'.",
								                       element.Name);
							}
							else if (elem.SymbolString[0] == '%')
							{
								// A symbol string starting with '%' is treated as a localization
								// key and replaced by its localized text.
								format.Append(AgeLocalizer.Instance.LocalizeString(elem.SymbolString));
							}
							else
							{
								format.Append(elem.SymbolString);
							}

							format.Append(AgeUtils.ColorFormatRevert);
							formattedsymbol = format.ToString();
							// This branch is reached only when the symbol is not yet cached, so
							// Add never meets an existing key here.
							symbolStrings.Add(symbol, formattedsymbol);
							return true;
						}
						else
						{
							if (!silent)
							{
								Diagnostics.LogWarning("Trying to fetch symbol <" + symbol +"> while there is no ExtendedGuiElement in the database");
							}
						}
					}
					else
					{
						if (!silent)
						{
							Diagnostics.LogWarning("Trying to fetch symbol <" + symbol + "> while there is no GuiElement in the database");
						}
					}
				}
			}
			else
			{
				if (!silent)
				{
					Diagnostics.LogWarning("Trying to fetch empty symbol");
				}
			}
			return false;
		}

		protected virtual void Update()
		{
		}

		/// <summary>
		/// Offers the cancel to three stages in turn and stops at the first that reports true.
		/// First is a key-exclusive focused control, which loses focus. Next is the topmost modal
		/// panel, then the current screen. The result tells the caller whether any stage handled
		/// the request.
		/// </summary>
		public virtual bool HandleCancelRequest()
		{
			// The first check always sees false; it keeps the same shape as the later stages.
			bool rePropagation = false;

			if (rePropagation == false && this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive)
			{
				this.AgeManager.FocusedControl = null;
				rePropagation = true;
			}

			if (rePropagation == false && modalManager.CurrentModalPanel != null)
			{
				rePropagation = modalManager.CurrentModalPanel.HandleCancelRequest();
			}

			if (rePropagation == false && GuiScreen.CurrentScreen != null)
			{
				rePropagation = GuiScreen.CurrentScreen.HandleCancelRequest();
			}

			return rePropagation;
		}

		/// <summary>
		/// Same chain as HandleCancelRequest, except that a key-exclusive focused control keeps its
		/// focus and simply absorbs the request.
		/// </summary>
		public virtual bool HandleNextRequest()
		{
			bool rePropagation = false;

			if (rePropagation == false && this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive)
			{
				rePropagation = true;
			}

			if (rePropagation == false && this.modalManager.CurrentModalPanel != null)
			{
				rePropagation = this.modalManager.CurrentModalPanel.HandleNextRequest();
			}

			if (rePropagation == false && GuiScreen.CurrentScreen != null)
			{
				rePropagation = GuiScreen.CurrentScreen.HandleNextRequest();
			}

			return rePropagation;
		}

		/// <summary>
		/// Same chain and stopping rule as HandleNextRequest, applied to the previous request.
		/// </summary>
		public virtual bool HandlePreviousRequest()
		{
			bool rePropagation = false;

			if (rePropagation == false && this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive)
			{
				rePropagation = true;
			}

			if (rePropagation == false && this.modalManager.CurrentModalPanel != null)
			{
				rePropagation = this.modalManager.CurrentModalPanel.HandlePreviousRequest();
			}

			if (rePropagation == false && GuiScreen.CurrentScreen != null)
			{
				rePropagation = GuiScreen.CurrentScreen.HandlePreviousRequest();
			}

			return rePropagation;
		}

		/// <summary>
		/// Same chain and stopping rule as HandleNextRequest, applied to the up request.
		/// </summary>
		public virtual bool HandleUpRequest()
		{
			bool rePropagation = false;

			if (rePropagation == false && this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive)
			{
				rePropagation = true;
			}

			if (rePropagation == false && this.modalManager.CurrentModalPanel != null)
			{
				rePropagation = this.modalManager.CurrentModalPanel.HandleUpRequest();
			}

			if (rePropagation == false && GuiScreen.CurrentScreen != null)
			{
				rePropagation = GuiScreen.CurrentScreen.HandleUpRequest();
			}

			return rePropagation;
		}

		/// <summary>
		/// Same chain and stopping rule as HandleNextRequest, applied to the down request.
		/// </summary>
		public virtual bool HandleDownRequest()
		{
			bool rePropagation = false;

			if (rePropagation == false && this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive)
			{
				rePropagation = true;
			}

			if (rePropagation == false && this.modalManager.CurrentModalPanel != null)
			{
				rePropagation = this.modalManager.CurrentModalPanel.HandleDownRequest();
			}

			if (rePropagation == false && GuiScreen.CurrentScreen != null)
			{
				rePropagation = GuiScreen.CurrentScreen.HandleDownRequest();
			}

			return rePropagation;
		}

		/// <summary>
		/// Queued like Hide. The parameters reach GuiPanel.Show when the operation runs, and an
		/// unknown name is dropped.
		/// </summary>
		public void Show(StaticString guiScreenName, params object[] parameters)
		{
			this.PushPanelOperation(true, guiScreenName, parameters);
		}

		/// <summary>
		/// Matches the exact type, as Hide(Type) does. When no panel has that type, it logs a
		/// warning instead of queuing.
		/// </summary>
		public void Show(Type guiPanelType, params object[] parameters)
		{
			if (this.panels == null)
			{
				return;
			}
			GuiPanel guiPanel = this.panels.Values.FirstOrDefault(match => match.GetType() == guiPanelType);
			if (guiPanel != null)
			{
				this.PushPanelOperation(true, guiPanel.Name, parameters);
			}
			else
			{
				Diagnostics.LogWarning("Cannot find the gui panel with type '{0}'.", new object[]
				{
					guiPanelType.ToString()
				});
			}
		}

		/// <summary>
		/// Only Reloading is handled, and a load starts only when none is running.
		/// </summary>
		protected virtual void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
		{
			switch (e.Action)
			{
			case RuntimeChangeAction.Reloading:
			{
				Diagnostics.Log("RuntimeService_RuntimeChange, reloading ({0}).", new object[] {
					loading == null ? "null" : "!null",
				});

				if (loading == null)
				{
					loading = UnityCoroutine.StartCoroutine(this, this.LoadGuiScene());
					// The handle is stored only after StartCoroutine returns. If LoadGuiScene
					// ended without yielding, as it does when GuiScene is empty, loading would
					// otherwise hold a finished coroutine and block every later reload.
					if (loading.IsFinished)
					{
						loading = null;
					}
				}
				break;
			}
			}
		}

		/// <summary>
		/// The gui scene state change event args.
		/// </summary>
		public event EventHandler<GuiSceneStateChangedEventArgs> GuiSceneStateChange;

		/// <summary>
		/// Raises the gui scene state change event.
		/// </summary>
		/// <param name="sceneState">Scene state.</param>
		protected virtual void OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState sceneState)
		{
			// Raises the event only when there is a subscriber.
			if ((GuiSceneStateChange != null) == true)
			{
				GuiSceneStateChange(this, new GuiSceneStateChangedEventArgs(sceneState));
			}
		}

		/// <summary>
		/// Pushs the panel operation.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		/// <param name="guiPanelName">Gui panel name.</param>
		private void PushPanelOperation(bool show, StaticString guiPanelName, params object[] parameters)
		{
			// Enqueues first, then starts the draining coroutine only if none is running. A
			// running coroutine picks up the new entry because it loops until the queue is empty.
			this.panelOperations.Enqueue(new GuiPanelOperation
			{
				Show = show, 
				GuiPanelName = guiPanelName, 
				Parameters = parameters
			});

			if (this.doPanelOperation == null)
			{
				this.doPanelOperation = UnityCoroutine.StartCoroutine(this, this.DoPanelOperationAsync());
				// A coroutine that completed inside StartCoroutine cleared the field before this
				// assignment, so the finished handle is dropped here to let the next push start a
				// new run.
				if (this.doPanelOperation.IsFinished)
				{
					this.doPanelOperation = null;
				}
			}
		}

		/// <summary>
		/// Waits a frame at a time while a load runs, then applies queued operations in order, one
		/// per frame. Operations pushed meanwhile join the same run. For example, Show A, Hide B
		/// and Show C queued during loading are applied on three successive frames once loading
		/// clears.
		/// </summary>
		private IEnumerator DoPanelOperationAsync()
		{
			while (this.loading != null)
			{
				yield return null;
			}

			while (this.panelOperations.Count > 0)
			{
				GuiPanelOperation operation = this.panelOperations.Dequeue();
				GuiPanel guiPanel;
				// A name missing from the table is skipped without logging.
				if (TryGetGuiPanelByName(operation.GuiPanelName, out guiPanel))
				{
					if (operation.Show)
					{
						guiPanel.Show(operation.Parameters);
					}
					else
					{
						guiPanel.Hide(false);
					}
				}

				yield return null;
			}

			// Cleared only once the queue is empty, so the next PushPanelOperation starts a new
			// run.
			this.doPanelOperation = null;
		}

		/// <summary>
		/// Returns false until LoadGuiScene has fetched the database.
		/// </summary>
		bool IGuiPanelHelper.TryGetGuiElement(StaticString name, out GuiElement guiElement)
		{
			if (this.GuiElementDatabase == null)
			{
				guiElement = null;
				return false;
			}

			return this.GuiElementDatabase.TryGetValue(name, out guiElement);
		}

		/// <summary>
		/// Tries the suffixed key first and falls back to the bare name. For example, name Icon
		/// with suffix Large looks up Icon_Large, then Icon.
		/// </summary>
		bool IGuiPanelHelper.TryGetGuiElement(StaticString name, out GuiElement guiElement, StaticString suffixe)
		{
			guiElement = null;
			if (this.GuiElementDatabase == null)
			{
				return false;
			}
			string suffixedName = string.Format("{0}_{1}", name, suffixe);
			if (this.GuiElementDatabase.TryGetValue(suffixedName, out guiElement))
			{
				return true;
			}
			return this.GuiElementDatabase.TryGetValue(name, out guiElement);
		}

		/// <summary>
		/// Suffixes are tried in list order and the first hit wins. An empty list goes straight to
		/// the bare name.
		/// </summary>
		bool IGuiPanelHelper.TryGetGuiElement(StaticString name, out GuiElement guiElement, List<StaticString> suffixes)
		{
			guiElement = null;
			if (this.GuiElementDatabase == null)
			{
				return false;
			}
			for (int suffixIndex = 0; suffixIndex < suffixes.Count; suffixIndex++)
			{
				string suffixedName = string.Format("{0}_{1}", name, suffixes[suffixIndex]);
				if (this.GuiElementDatabase.TryGetValue(suffixedName, out guiElement))
				{
					return true;
				}
			}
			return this.GuiElementDatabase.TryGetValue(name, out guiElement);
		}

		/// <summary>
		/// A null element or an empty size returns false. Otherwise the element's icon entry for
		/// that size is resolved through the AgeManager singleton's dynamic textures, and the
		/// result is true only for a non-null texture.
		/// </summary>
		bool IGuiPanelHelper.TryGetTextureFromIcon(GuiElement guiElement, StaticString size, out Texture2D texture)
		{
			if (guiElement == null)
			{
				texture = null;
				return false;
			}
			if (StaticString.IsNullOrEmpty(size))
			{
				texture = null;
				return false;
			}
			texture = AgeManager.Instance.FindDynamicTexture(guiElement.Icons[size], false);
			return texture != null;
		}

		/// <summary>
		/// Represents an operation to submit for the panel changes.
		/// </summary>
		private struct GuiPanelOperation
		{
			public StaticString GuiPanelName;
			public object[] Parameters;
			/// <summary>
			/// When true, the panel's Show receives Parameters. When false, the panel is hidden
			/// non-instantly and Parameters is ignored.
			/// </summary>
			public bool Show;
		}

		/// <summary>
		/// Formatted symbols keyed by the raw symbol. Created in BindServices and only ever added
		/// to.
		/// </summary>
		private Dictionary<String, String> symbolStrings;
		
		/// <summary>
		/// Scratch builder shared by every TryFormatSymbol call and reset at the start of each one.
		/// </summary>
		private StringBuilder format;

	}
}
