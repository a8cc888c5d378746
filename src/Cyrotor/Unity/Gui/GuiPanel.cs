/*
 * A Unity behaviour that takes a GUI panel through initialize, load, show and hide stages. Each
 * stage runs as a coroutine, and its handle field is non-null while it runs. Later stages pull in
 * earlier ones: ShowAsync calls Load and LoadAsync calls Initialize, and each waits until the
 * earlier handle is cleared. The public entry points start work only while the game object is
 * active in the hierarchy and otherwise return at once. Subclasses hook in through the On*
 * overrides, while the game service subscription loads or drops the current game as games are
 * created and released.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor.Unity;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Game;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    [Diagnostics.Tag("Gui")]
    public class GuiPanel : Cyrotor.Unity.Framework.Behaviour
    {
        /// <summary>
        /// Each handle is cleared either by its own coroutine at the end or right after start when
        /// the coroutine finished synchronously.
        /// </summary>
        private UnityCoroutine hiding;
        private UnityCoroutine initializing;
        private bool initialized;
        private UnityCoroutine loading;
        private bool loaded;
        /// <summary>
        /// When false, OnShow and OnHide leave the AgeTransform modifiers alone; Refresh switches
        /// it off for a moment.
        /// </summary>
        protected bool autoPlayModifiers = true;
        /// <summary>
        /// Together with delayedShowParameters, this holds a Show queued by ShowWhenFinishedHiding;
        /// HideAsync replays it when it ends.
        /// </summary>
        private bool showWhenFinishedHiding;
        private object[] delayedShowParameters;
        /// <summary>
        /// Together with delayedHideInstant, this holds a Hide queued by HideWhenFinishedShowing;
        /// ShowAsync replays it when it ends.
        /// </summary>
        private bool hideWhenFinishedShowing;
        private bool delayedHideInstant;
        private UnityCoroutine showing;
        private bool visible;
        private IGameService gameService;

        /// <summary>
        /// The child is named panelName, or the name of T when panelName is null or empty; for
        /// example, Instanciate&lt;GuiScreen&gt; names it "GuiScreen". The result is null when the
        /// panel is not a T.
        /// </summary>
        public static T Instanciate<T>(AgeTransform parent, Transform prefab, string panelName = null) where T: class
        {
            AgeTransform transform;
            if (!string.IsNullOrEmpty(panelName))
            {
                transform = parent.InstanciateChild(prefab, panelName);
            }
            else
            {
                transform = parent.InstanciateChild(prefab, typeof(T).Name);
            }
            GuiPanel component = transform.GetComponent<GuiPanel>();
            component.Initialize();
            // Setting IsVisible directly hides the AgeTransform without running OnHide or any
            // modifiers.
            component.IsVisible = false;
            return (component as T);
        }

        public virtual void Disable()
        {
            if (this.AgeTransform != null)
            {
                if (this.AgeTransform.Enable)
                {
                    this.AgeTransform.Enable = false;
                }
            }
        }

        public virtual void Enable()
        {
            if ((this.AgeTransform != null) && !this.AgeTransform.Enable)
            {
                this.AgeTransform.Enable = true;
            }
        }

        private void ExceptionHandler(object sender, CoroutineExceptionEventArgs args)
        {
            Diagnostics.LogError("An exception was raised: " + args.Exception.ToString());
        }

        public virtual bool HandleCancelRequest()
        {
            return false;
        }

        public virtual bool HandleDownRequest()
        {
            return false;
        }

        public virtual bool HandleNextRequest()
        {
            return false;
        }

        public virtual bool HandlePreviousRequest()
        {
            return false;
        }

        public virtual bool HandleUpRequest()
        {
            return false;
        }

        public virtual void Hide(bool instant = false)
        {
            // Also runs while a show is still in progress, so the hide waits for that show or,
            // when instant, completes it first. A second Hide while one is already running does
            // nothing.
            if (this.visible || (this.showing != null))
            {
                this.SetLastError(0);
                if (base.gameObject.activeSelf && base.gameObject.activeInHierarchy)
                {
                    if (this.hiding == null)
                    {
                        this.hiding = UnityCoroutine.StartCoroutine(this, this.HideAsync(instant), new EventHandler<CoroutineExceptionEventArgs>(this.ExceptionHandler));
                        if (this.hiding.IsFinished)
                        {
                            this.hiding = null;
                        }
                        else if (instant)
                        {
                            // With instant, the rest of the hide runs synchronously, so the panel
                            // is hidden when Hide returns.
                            this.hiding.RunUntilIsFinished();
                            this.hiding = null;
                        }
                    }
                }
            }
        }

        private IEnumerator HideAsync(bool instant)
        {
            // A pending show is either completed synchronously (instant) or polled each frame
            // until ShowAsync clears its handle.
            if (this.showing != null)
            {
                if (instant)
                {
                    this.showing.RunUntilIsFinished();
                    this.showing = null;
                }
                else
                {
                    while (this.showing != null)
                    {
                        yield return null;
                    }
                }
            }
            yield return this.OnHide(instant);
            // The handle and visible are reset before the queued Show is replayed, because Show
            // does nothing while visible is true.
            this.hiding = null;
            this.visible = false;
            if (this.showWhenFinishedHiding)
            {
                this.showWhenFinishedHiding = false;
                this.Show(this.delayedShowParameters);
                this.delayedShowParameters = null;
            }
        }

        private IEnumerator InitializeAsync()
        {
            yield return this.OnInitialize();
            this.GuiService = Services.GetService<IGuiService>();
            // Polls each frame until IGuiService is registered; initialized is set only after
            // that, so Load and Show stay pending until then.
            while (this.GuiService == null)
            {
                yield return null;
                this.GuiService = Services.GetService<IGuiService>();
            }
            this.initializing = null;
            Diagnostics.Assert(this.LastError == 0, "The gui panel has encountered an error while initializing.\n\rError: {0}\n\tMessage: {1}", new object[] { this.LastError, this.LastMessage });
            this.initialized = true;
        }

        public virtual void Initialize()
        {
            // Initialization happens at most once; a call made while the object is inactive does
            // nothing and has to be repeated later, as Start does.
            if (!this.initialized && base.gameObject.activeSelf && base.gameObject.activeInHierarchy)
            {
                if (this.initializing == null)
                {
                    this.initializing = UnityCoroutine.StartCoroutine(this, this.InitializeAsync(), new EventHandler<CoroutineExceptionEventArgs>(this.ExceptionHandler));
                    if (this.initializing.IsFinished)
                    {
                        this.initializing = null;
                    }
                }
            }
        }

        public void HideWhenFinishedShowing(bool instant = false)
        {
            // IsShowing is also true while a visible panel's modifiers are still running, not only
            // while the show coroutine runs; the queued hide is replayed only at the end of
            // ShowAsync.
            if (this.IsShowing)
            {
                this.hideWhenFinishedShowing = true;
                this.delayedHideInstant = instant;
            }
            else
            {
                this.Hide(instant);
            }
        }

        public virtual void Load()
        {
            // Loads only once per Unload cycle, and resets LastError before trying.
            if (!this.loaded)
            {
                this.SetLastError(0);
                if (base.gameObject.activeSelf && base.gameObject.activeInHierarchy)
                {
                    if (this.loading == null)
                    {
                        this.loading = UnityCoroutine.StartCoroutine(this, this.LoadAsync(), new EventHandler<CoroutineExceptionEventArgs>(this.ExceptionHandler));
                        if (this.loading.IsFinished)
                        {
                            this.loading = null;
                        }
                    }
                }
            }
        }

        private IEnumerator LoadAsync()
        {
            // If initialization cannot start because the object is inactive, initializing stays
            // null, the loop exits at once and the load is skipped.
            if (!this.initialized)
            {
                this.Initialize();
                while (this.initializing != null)
                {
                    yield return null;
                }
            }
            if (this.initialized)
            {
                if (this.initializing != null)
                {
                    while (this.initializing != null)
                    {
                        yield return null;
                    }
                }
                yield return this.OnLoad();
                // Assigning GameService also subscribes to GameChange through the setter. A game
                // that already exists is loaded here; later games arrive through
                // GameService_GameChange.
                this.GameService = Services.GetService<IGameService>();
                Diagnostics.Assert(this.GameService != null);
                if ((this.GameService != null) && (this.GameService.Game != null))
                {
                    yield return this.LoadGameAsync(this.GameService.Game);
                }
                this.loading = null;
                // loaded is true only when no error was recorded, so after a failure the next Load
                // or Show tries again.
                this.loaded = this.LastError == 0;
            }
        }

        private IEnumerator LoadGameAsync(IGame game)
        {
            if (game == null)
            {
                throw new ArgumentNullException();
            }
            // Loading the same game again does nothing; switching games unloads the previous one
            // before OnLoadGame runs.
            if (this.Game != game)
            {
                if (this.Game != null)
                {
                    this.OnUnloadGame(this.Game);
                }
                this.Game = game;
                yield return this.OnLoadGame();
            }
        }

        public virtual void Refresh(params object[] parameters)
        {
            // Completes any pending show synchronously and fast-forwards a pending hide, hides
            // instantly if visible, and then shows with the new parameters.
            if (this.showing != null)
            {
                this.showing.RunUntilIsFinished();
                this.showing = null;
            }
            if (this.hiding != null)
            {
                // The local copy keeps the flag off only while the pending hide is forced to
                // finish, so that hide skips its modifiers; the flag is restored afterwards.
                bool autoPlayModifiers = this.autoPlayModifiers;
                this.autoPlayModifiers = false;
                this.AgeTransform.ResetAllModifiers(true, false);
                this.hiding.RunUntilIsFinished();
                this.hiding = null;
                this.autoPlayModifiers = autoPlayModifiers;
            }
            if (this.visible)
            {
                this.Hide(true);
            }
            this.Show(parameters);
        }

        public void ShowWhenFinishedHiding(params object[] parameters)
        {
            // Queues the show while a hide is running or hiding modifiers are still playing;
            // otherwise it shows at once.
            if (this.IsHiding)
            {
                this.showWhenFinishedHiding = true;
                this.delayedShowParameters = parameters;
            }
            else
            {
                this.Show(parameters);
            }
        }

        public virtual void Show(params object[] parameters)
        {
            // Does nothing while already visible; parameters are passed through to OnShow.
            if (!this.visible)
            {
                this.SetLastError(0);
                if (base.gameObject.activeSelf && base.gameObject.activeInHierarchy)
                {
                    if (this.showing == null)
                    {
                        this.showing = UnityCoroutine.StartCoroutine(this, this.ShowAsync(parameters), new EventHandler<CoroutineExceptionEventArgs>(this.ExceptionHandler));
                        if (this.showing.IsFinished)
                        {
                            this.showing = null;
                        }
                    }
                }
            }
        }

        private IEnumerator ShowAsync(params object[] parameters)
        {
            if (!this.loaded)
            {
                this.Load();
                while (this.loading != null)
                {
                    yield return null;
                }
            }
            if (this.loaded)
            {
                // visible is set before OnShow runs, so IsVisible, IsShowing and IsHiding read
                // correctly during the show animation.
                this.visible = true;
                yield return this.OnShow(parameters);
                this.showing = null;
                if (this.hideWhenFinishedShowing)
                {
                    this.hideWhenFinishedShowing = false;
                    this.Hide(this.delayedHideInstant);
                    this.delayedHideInstant = false;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The initial visibility is taken from the AgeTransform; when there is none, only a
            // warning is logged.
            this.AgeTransform = base.GetComponent<AgeTransform>();
            if (this.AgeTransform != null)
            {
                this.AgeTransform.StartNewMesh = true;
                this.visible = this.AgeTransform.Visible;
            }
            else
            {
                string[] textArray1 = new string[] { base.GetType().ToString() };
                Diagnostics.LogWarning("Cannot found an Age Transform component. Panel type = '{0}'.", textArray1);
            }
        }

        protected virtual IEnumerator OnHide(bool instant)
        {
            // The transform is disabled first. An instant hide resets the modifiers, while a
            // normal hide starts them with a first argument of false, where OnShow passes true.
            // Both wait until the modifiers stop before setting Visible to false.
            this.Disable();
            if (this.AgeTransform != null)
            {
                if (this.AgeTransform.HasModifiers && this.autoPlayModifiers)
                {
                    if (instant)
                    {
                        this.AgeTransform.ResetAllModifiers(true, false);
                        while (this.AgeTransform.ModifiersRunning)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        this.AgeTransform.StartAllModifiers(false, false);
                        while (this.AgeTransform.ModifiersRunning)
                        {
                            yield return null;
                        }
                    }
                }
                if (this.AgeTransform.Visible)
                {
                    this.AgeTransform.Visible = false;
                }
            }
        }

        protected virtual IEnumerator OnInitialize()
        {
            yield break;
        }

        protected virtual IEnumerator OnLoad()
        {
            yield break;
        }

        protected virtual IEnumerator OnLoadGame()
        {
            yield break;
        }

        protected virtual IEnumerator OnShow(params object[] parameters)
        {
            // The panel is made visible before its modifiers are reset and restarted, so the show
            // animation runs on a visible transform; Enable comes last.
            if (this.AgeTransform != null)
            {
                if (!this.AgeTransform.Visible)
                {
                    this.AgeTransform.Visible = true;
                }
                if (this.AgeTransform.HasModifiers && this.autoPlayModifiers)
                {
                    this.AgeTransform.ResetAllModifiers(true, false);
                    this.AgeTransform.StartAllModifiers(true, false);
                }
            }
            else
            {
                Diagnostics.LogError("AgeTransform of " + base.name + " is null");
            }
            this.Enable();
            yield break;
        }

        protected virtual void OnUnload()
        {
        }

        protected virtual void OnUnloadGame(IGame game)
        {
        }

        protected void SetLastError(int error)
        {
            this.LastError = error;
        }

        /// <summary>
        /// Unlike the one-argument overload, this one also logs the message when the error is
        /// non-zero.
        /// </summary>
        protected void SetLastError(int error, string message)
        {
            this.LastError = error;
            if (error != 0)
            {
                Diagnostics.LogError(message);
            }
        }

        /// <summary>
        /// Calls are removed at compile time unless ENABLE_PROFILER is defined, so LastMessage then
        /// stays null.
        /// </summary>
        [Conditional("ENABLE_PROFILER")]
        protected void SetLastMessage(string message)
        {
            this.LastMessage = message;
        }

        protected override IEnumerator Start()
        {
            // Initialization starts only after the base Start has finished, and Start then waits
            // until it completes.
            yield return base.StartCoroutine(base.Start());
            this.Initialize();
            while (this.initializing != null)
            {
                yield return null;
            }
        }

        public virtual void Unload()
        {
            // Stops every coroutine on this behaviour and clears the stage handles so later calls
            // can start fresh. The game is unloaded before OnUnload, and initialized stays true.
            if (this.loaded || (this.loading != null))
            {
                this.SetLastError(0);
                if (this.loading != null)
                {
                    this.loading = null;
                }
                base.StopAllCoroutines();
                this.showing = null;
                this.hiding = null;
                this.initializing = null;
                if (this.Game != null)
                {
                    this.OnUnloadGame(this.Game);
                    this.Game = null;
                }
                this.OnUnload();
                this.loaded = false;
            }
            Diagnostics.Assert(this.Game == null);
            this.Game = null;
            // Clearing GameService also unsubscribes from GameChange through the setter, even when
            // the panel was never loaded.
            this.GameService = null;
        }

        public IGame Game { get; private set; }

        protected IGameService GameService
        {
            get
            {
                return this.gameService;
            }
            private set
            {
                // Moves the GameChange subscription from the old service to the new one, so at
                // most one subscription exists.
                if (this.gameService != null)
                {
                    this.gameService.GameChange -= new EventHandler<GameChangeEventArgs>(this.GameService_GameChange);
                }
                this.gameService = value;
                if (this.gameService != null)
                {
                    this.gameService.GameChange += new EventHandler<GameChangeEventArgs>(this.GameService_GameChange);
                }
            }
        }

        private void GameService_GameChange(object sender, GameChangeEventArgs e)
        {
            switch (e.Action)
            {
                case GameChangeAction.Created:
                    // A newly created game is loaded only while the object is active; otherwise it
                    // is picked up by LoadAsync on the next load.
                    if (base.gameObject.activeSelf && base.gameObject.activeInHierarchy)
                    {
                        UnityCoroutine.StartCoroutine(this, this.LoadGameAsync(e.Game), null);
                    }
                    break;

                case GameChangeAction.Releasing:
                case GameChangeAction.Released:
                    // Both release actions are handled; the equality check makes the second one do
                    // nothing after the first has cleared Game.
                    if ((this.Game != null) && (this.Game == e.Game))
                    {
                        this.OnUnloadGame(this.Game);
                        this.Game = null;
                    }
                    break;
            }
        }

        protected bool HasBeenInitialized
        {
            get
            {
                return this.initialized;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.visible;
            }
            internal set
            {
                this.visible = value;
                if (this.AgeTransform != null)
                {
                    this.AgeTransform.Visible = value;
                }
            }
        }

        public bool IsLoaded
        {
            get
            {
                return this.loaded;
            }
        }

        public bool IsShowing
        {
            get
            {
                // Also true while the panel is visible and its modifiers are still running; this
                // branch needs a non-null AgeTransform.
                if (this.showing != null)
                {
                    return true;
                }
                return (this.IsVisible && this.AgeTransform.HaveModifiersRunning());
            }
        }

        public bool IsHiding
        {
            get
            {
                // Also true while the panel is invisible but its modifiers are still running.
                if (this.hiding != null)
                {
                    return true;
                }
                return (!this.IsVisible && this.AgeTransform.HaveModifiersRunning());
            }
        }

        public int LastError { get; private set; }

        public string LastMessage { get; private set; }

        public string Name
        {
            get
            {
                return base.name;
            }
        }

        public AgeTransform AgeTransform { get; private set; }

        protected IGuiService GuiService { get; private set; }
    }
}
