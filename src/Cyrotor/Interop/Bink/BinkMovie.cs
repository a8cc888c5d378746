/*
 * A Unity component that opens a movie file from the streaming assets folder through a native
 * plugin and shows it as a screen overlay, as a CPU-filled texture, or as separate Y, Cb, Cr and
 * optional alpha plane textures on the object's renderer. Awake creates the shared BinkMovieData
 * and counts the instance. Start runs BinkSetup, which does one-time global plugin setup and then
 * LoadMovie and texture creation, before starting the CallPluginAtEndOfFrames coroutine that
 * drives playback after each rendered frame. The static BinkInitialized flag and liveMovies
 * counter are shared by all instances, so the render queue is shut down only when the last
 * instance is destroyed. Whether the graphics device is OpenGL decides between Texture2D planes
 * bound by texture ID and RenderTexture planes passed by native pointer.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace Cyrotor.Interop.Bink
{
using Debug = UnityEngine.Debug;
using Path = System.IO.Path;
using String = System.String;

public class BinkMovie : MonoBehaviour
{
	/// <summary>
	/// Every DllImport in this class binds to this native library name.
	/// </summary>
	internal const string Dll = "bink_unity_plugin64";

    /// <summary>
    /// BinkSetup calls this once, asking for 1 full-screen movie and 64 movies in total, going by
    /// the parameter names.
    /// </summary>
    [DllImport(Dll)]
    public static extern bool BinkRenderQueueInit(int maxSimultaneousFullScreenMovies, int maxSimultaneousMovies);

    [DllImport(Dll)]
    public static extern bool BinkRenderQueueCreateShaders();

	[DllImport(Dll)]
	public static extern void BinkRenderQueueDestroyShaders();

    [DllImport(Dll)]
    public static extern void BinkGetFrameBufferDimensions(IntPtr bink, ref uint texture_width, ref uint texture_height);

	[DllImport(Dll)]
	public static extern bool BinkRenderNeedToRegenerateGPUTextureSet(IntPtr texture_set);

	[DllImport(Dll)]
	public static extern bool BinkRenderMovieHasAlpha(IntPtr bink);

    /// <summary>
    /// The texture pointers are nonzero only in GPUTexture mode on non-OpenGL devices. The returned
    /// handle is stored in BinkMovieData.TextureSet, and zero is treated as failure by LoadMovie
    /// and CallPluginOverlay.
    /// </summary>
    [DllImport(Dll)]
    public static extern IntPtr BinkRenderQueueCreateTextureSet(IntPtr bink, IntPtr yTexturePtr, IntPtr cBTexturePtr, IntPtr cRTexturePtr, IntPtr aTexturePtr);

    /// <summary>
    /// OnDestroy passes true for external_textures exactly when MovieType is GPUTexture.
    /// </summary>
    [DllImport(Dll)]
    public static extern void BinkRenderQueueDestroyTextureSet(IntPtr texture_set, bool external_textures);

    [DllImport(Dll)]
    public static extern void BinkRenderFrameInit();

    [DllImport(Dll)]
    public static extern void BinkRenderPreUpdate(IntPtr bink, IntPtr texture_set, IntPtr yTexturePtr, IntPtr cBTexturePtr, IntPtr cRTexturePtr, IntPtr aTexturePtr);

    [DllImport(Dll)]
    public static extern void BinkRenderPostUpdate(IntPtr bink);

    /// <summary>
    /// CallPluginOverlay calls this every frame with auto_tick_movie true, full draw alpha and the
    /// premultiplied flag set to 0.
    /// </summary>
    [DllImport(Dll)]
    public static extern bool BinkRenderQueueAdd(IntPtr bink, IntPtr texture_set, bool auto_tick_movie, int draw_width, int draw_height, int screen_width, int screen_height, float draw_x_offset, float draw_y_offset, float draw_x_scale, float draw_y_scale, float draw_alpha_level, int draw_is_premultiplied_alpha);

    /// <summary>
    /// Called only in GPUTexture mode on OpenGL, with -1 as textureIDa when alpha is not in use.
    /// </summary>
    [DllImport(Dll)]
    public static extern void BindTextureToBinkFrame(IntPtr bink, int textureIDy, int textureIDCb, int textureIDCr, int textureIDa, uint binkFormat, int width, int height);

    [DllImport(Dll)]
    public static extern void BinkGetTexturePtrs(IntPtr texture_set, ref IntPtr texturePtry, ref IntPtr texturePtrCb, ref IntPtr texturePtrCr, ref IntPtr texturePtra);

    [DllImport(Dll)]
    public static extern void BinkRenderQueueShutdown();

	[DllImport(Dll)]
	private static extern bool BinkVersionsMatch(StringBuilder binkVersion, StringBuilder minimumBinkVersion, System.Int32 stringBufferSize);

    /// <summary>
    /// Set by the first BinkSetup and cleared when the last live instance is destroyed, so a later
    /// instance performs the global setup again.
    /// </summary>
    public static bool BinkInitialized { get; private set; }

    /// <summary>
    /// Incremented in Awake and decremented in OnDestroy; the render queue is shut down only when
    /// this count drops to zero or below.
    /// </summary>
    private static int liveMovies = 0;

	/// <summary>
	/// Relative to Application.streamingAssetsPath. When empty, BinkSetup does only the global
	/// setup, Bink stays zero, and the coroutine does no decoding.
	/// </summary>
	public string MovieName = string.Empty;

    public BinkMovieType MovieType = BinkMovieType.Overlay;
    public BinkOverlayType OverlayType = BinkOverlayType.Centered;
    /// <summary>
    /// A request only: useAlpha becomes true only when this is set and the opened movie reports an
    /// alpha plane.
    /// </summary>
    public bool Alpha = false;

    /// <summary>
    /// Read once in LoadMovie and multiplied by 32768, so 1.0 becomes 32768 and 0.5 becomes 16384.
    /// </summary>
    public float Volume = 1.000f;
	/// <summary>
	/// When false, the playback coroutine ends after the first completion message.
	/// </summary>
	public bool Loop = false;

    public BinkMovieData BinkMovieData { get; private set; }

	/// <summary>
	/// Decides whether alpha textures are created, assigned to the material and passed to the
	/// plugin. LoadMovie sets it before any texture is created.
	/// </summary>
	private bool useAlpha = false;

    // overlay support
    private int overlayScreenWidth;
    private int overlayScreenHeight;
    /// <summary>
    /// Overlay offsets are in pixels and are recomputed every frame. CallPluginOverlay resets both
    /// scales to 1 before each recompute.
    /// </summary>
    private float overlayXOffset;
    private float overlayYOffset;
    private float overlayXScale = 1.0f;
    private float overlayYScale = 1.0f;

    // texture support
    public Texture2D CPUTexture { get { return this.cpuTexture; } }
    private Texture2D cpuTexture = null;
    /// <summary>
    /// This array is pinned by cpuPixelsHandle so that BinkCopyToBuffer can write into it by
    /// address. OnDestroy frees the pin.
    /// </summary>
    private Color32[] cpuPixels = null;
    private GCHandle cpuPixelsHandle;

    /// <summary>
    /// Used on OpenGL only. The Y and A planes are full movie size, and the Cb and Cr planes are
    /// half size in each dimension.
    /// </summary>
    private Texture2D gpuYTexture = null;
    private Texture2D gpuCBTexture = null;
    private Texture2D gpuCRTexture = null;
    private Texture2D gpuATexture = null;

    /// <summary>
    /// Used on non-OpenGL devices. These are single-channel R8 textures sized from the plugin's
    /// frame buffer dimensions and passed to it by native pointer.
    /// </summary>
    private RenderTexture gpuYRenderTexture = null;
    private RenderTexture gpuCBRenderTexture = null;
    private RenderTexture gpuCRRenderTexture = null;
    private RenderTexture gpuARenderTexture = null;

    // cache of renderer
    private Renderer cachedRenderer = null;

    /// <summary>
    /// The next completion fires when TotalPlayedFrames reaches TotalFrames * (completedPasses +
    /// 1). For a 100-frame looping movie that happens at 100, then 200, and so on.
    /// </summary>
    private long completedPasses = 0;

    /// <summary>
    /// Returns 0. It is added to every overlay Y offset.
    /// </summary>
    public static float GetExtraEditorYOffset()
    {
        float extraYOffset = 0.0f;
		return extraYOffset;
    }

    /// <summary>
    /// Reads the editor game view size through reflection on an editor-only internal method. It is
    /// called only when Application.isEditor is true, from the fit-to-screen layout.
    /// </summary>
    public static Vector2 GetMainGameViewSize()
    {
        Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
        MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
        return (Vector2)Res;
    }

	/// <summary>
	/// The volume is passed to the plugin unscaled, unlike the Volume field, which is multiplied by
	/// 32768. This does nothing until a movie is open.
	/// </summary>
	public void SetVolume(int volume, uint trackNumber = 0)
	{
        if (this.BinkMovieData != null && this.BinkMovieData.Bink != IntPtr.Zero)
		{
			Cyrotor.Interop.Bink.Bink.BinkSetVolume(this.BinkMovieData.Bink, trackNumber, volume);
		}
	}

    protected virtual void Awake()
    {
		// Created here so that OnDestroy and the coroutine can read its handles even when no movie
		// was loaded. The cached renderer may be null and is checked before use.
		this.BinkMovieData = new BinkMovieData();
        this.cachedRenderer = this.GetComponent<Renderer>();
        liveMovies++;
    }

    /// <summary>
    /// A RenderTexture has its GPU resource released before the object is destroyed. Null is
    /// skipped because, depending on mode and graphics API, most of these fields are never created.
    /// </summary>
    private static void ReleaseTexture(Texture texture)
    {
        if (texture == null)
        {
            return;
        }

        RenderTexture renderTexture = texture as RenderTexture;
        if (renderTexture != null)
        {
            renderTexture.Release();
        }

        Destroy(texture);
    }

    protected virtual void OnDestroy()
    {
        liveMovies--;

        // The texture set is destroyed before BinkClose because it was created from this handle.
        // Zeroing Bink stops any later use of the closed handle.
        if (this.BinkMovieData.Bink != IntPtr.Zero)
        {
            if (this.BinkMovieData.TextureSet != IntPtr.Zero)
            {
                BinkRenderQueueDestroyTextureSet(this.BinkMovieData.TextureSet, this.MovieType == BinkMovieType.GPUTexture);
            }

            Cyrotor.Interop.Bink.Bink.BinkClose(this.BinkMovieData.Bink);
            this.BinkMovieData.Bink = IntPtr.Zero;
        }

        // Global teardown is reversed only if it was done and no other instance remains.
        if (BinkInitialized && liveMovies <= 0)
        {
            BinkRenderQueueShutdown();
            BinkRenderQueueDestroyShaders();

			BinkInitialized = false;
        }

        // The pin exists only in CPUTexture mode after a successful load, and IsAllocated guards
        // the case where loading failed.
        if(MovieType == BinkMovieType.CPUTexture && this.cpuPixelsHandle.IsAllocated)
        {
            this.cpuPixelsHandle.Free();
        }

        // Fields that were never created are null and are skipped by ReleaseTexture.
        ReleaseTexture(this.gpuYRenderTexture);
        ReleaseTexture(this.gpuCBRenderTexture);
        ReleaseTexture(this.gpuCRRenderTexture);
        ReleaseTexture(this.gpuARenderTexture);
        ReleaseTexture(this.gpuYTexture);
        ReleaseTexture(this.gpuCBTexture);
        ReleaseTexture(this.gpuCRTexture);
        ReleaseTexture(this.gpuATexture);
        ReleaseTexture(this.cpuTexture);
    }

    /// <summary>
    /// BinkSetup must finish before the loop starts, because the loop reads the handles and
    /// textures that setup creates.
    /// </summary>
    protected virtual IEnumerator Start()
    {
		this.BinkSetup();
        yield return this.StartCoroutine("CallPluginAtEndOfFrames");
    }

	private void BinkConvertToTexture(BinkMovieData movie)
	{
        // Called once per decoded frame for the texture modes. Overlay mode never reaches this
        // method, because the coroutine sends it to CallPluginOverlay instead.
        switch (this.MovieType)
        {
            case BinkMovieType.CPUTexture:
                {
					// Copies the decoded frame as 32-bit pixels into the pinned array with a row
					// pitch of width * 4 bytes, so a width of 640 gives 2560. The array is then
					// uploaded to the texture.
					Cyrotor.Interop.Bink.Bink.BinkCopyToBuffer(this.BinkMovieData.Bink,
                    this.cpuPixelsHandle.AddrOfPinnedObject(),
                    this.cpuTexture.width * 4,
                    (uint)this.cpuTexture.height,
                    0, 0,
                    Cyrotor.Interop.Bink.Bink.BINKSURFACE32RA | Cyrotor.Interop.Bink.Bink.BINKNOSKIP);
                this.cpuTexture.SetPixels32(cpuPixels);
                    this.cpuTexture.Apply();
					break;
                }
            case BinkMovieType.GPUTexture:
                {
                    // On OpenGL the plane textures are bound by native ID on every frame. Other
                    // APIs get their planes through BinkRenderPreUpdate in the coroutine, so
                    // nothing happens here for them.
                    if (UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
                    {
                        BindTextureToBinkFrame(this.BinkMovieData.Bink,
                            this.gpuYTexture.GetNativeTextureID(),
                            this.gpuCBTexture.GetNativeTextureID(),
                            this.gpuCRTexture.GetNativeTextureID(),
                            this.useAlpha ? this.gpuATexture.GetNativeTextureID() : -1,
                            Cyrotor.Interop.Bink.Bink.BINKSURFACE32RA,
                            this.gpuYTexture.width,
                            this.gpuYTexture.height);
                    }
                    break;
                }
            default:
                {
                    Debug.LogError(String.Format("BinkConvertToTexture called with unsupported Type '{0}'.",
                       this.MovieType.ToString()));
                    break;
                }
        }
	}

    private void BinkSetup()
    {
        // One-time global setup: sound output is selected before the render queue is initialized.
        if (!BinkInitialized)
        {
            Cyrotor.Interop.Bink.Bink.BinkSoundUseDirectSound(UIntPtr.Zero);
            BinkRenderQueueInit(1, 64);
            BinkInitialized = true;
        }

        if (string.IsNullOrEmpty(this.MovieName))
        {
            return;
        }

        var movieLocation = Path.Combine(Application.streamingAssetsPath, this.MovieName);

        // Shaders are created on each setup. If creation fails, no movie is loaded and Bink stays
        // zero.
        if (BinkRenderQueueCreateShaders())
        {
            LoadMovie(movieLocation);

            if (this.BinkMovieData.Bink != IntPtr.Zero)
            {
                if (this.MovieType == BinkMovieType.CPUTexture)
                {
                    // GetPixels32 gives a width * height array for the new texture. This array is
                    // then pinned and reused as the copy target for every frame.
                    TextureFormat format = TextureFormat.RGB24;
                    if (this.useAlpha)
                    {
                        format = TextureFormat.ARGB32;
                    }

                    this.cpuTexture = new Texture2D(this.BinkMovieData.BinkWidth, this.BinkMovieData.BinkHeight, format, false);
                    this.cpuPixels = cpuTexture.GetPixels32();
                    this.cpuPixelsHandle = GCHandle.Alloc(cpuPixels, GCHandleType.Pinned);

                    if (this.cachedRenderer)
                    {
                        this.cachedRenderer.material.mainTexture = this.cpuTexture;
                    }
                }
                // On non-OpenGL devices the RenderTextures were already created inside LoadMovie,
                // so only OpenGL creates planes here. The property names yTexture, cBTexture,
                // cRTexture and aTexture must match the material's shader.
                if(this.MovieType == BinkMovieType.GPUTexture)
                {
                    if (UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
                    {
                        this.gpuYTexture = new Texture2D(this.BinkMovieData.BinkWidth, this.BinkMovieData.BinkHeight, TextureFormat.ARGB32, false);
                        this.gpuCBTexture = new Texture2D(this.BinkMovieData.BinkWidth / 2, this.BinkMovieData.BinkHeight / 2, TextureFormat.RGBA32, false);
                        this.gpuCRTexture = new Texture2D(this.BinkMovieData.BinkWidth / 2, this.BinkMovieData.BinkHeight / 2, TextureFormat.RGBA32, false);
                        if (this.useAlpha)
                        {
                            this.gpuATexture = new Texture2D(this.BinkMovieData.BinkWidth, this.BinkMovieData.BinkHeight, TextureFormat.RGBA32, false);
                        }
                    }

					if (this.cachedRenderer)
                    {
                        if (UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
                        {
                            this.cachedRenderer.material.SetTexture("yTexture", this.gpuYTexture);
                            this.cachedRenderer.material.SetTexture("cBTexture", this.gpuCBTexture);
                            this.cachedRenderer.material.SetTexture("cRTexture", this.gpuCRTexture);
                            if (this.useAlpha)
                            {
                                this.cachedRenderer.material.SetTexture("aTexture", this.gpuATexture);
                            }
                        }
                        else
                        {
                            this.cachedRenderer.material.SetTexture("yTexture", this.gpuYRenderTexture);
                            this.cachedRenderer.material.SetTexture("cBTexture", this.gpuCBRenderTexture);
                            this.cachedRenderer.material.SetTexture("cRTexture", this.gpuCRRenderTexture);
                            if (this.useAlpha)
                            {
                                this.cachedRenderer.material.SetTexture("aTexture", this.gpuARenderTexture);
                            }
                        }
                    }
                    else
                    {
						Debug.Log("Game object has no renderer to assign the texture to!");
					}
	
				}
			}
        }
    }

    private IEnumerator CallPluginAtEndOfFrames()
	{
		// Runs after rendering on each frame. It first checks for completion, then either queues
		// the overlay or, in the texture modes, decodes a frame. Decoding follows this order:
		// BinkWait, PreUpdate, decode, catch-up skips, conversion, advance, PostUpdate.
		while (true)
		{
			// Wait until all frame rendering is done
			yield return new WaitForEndOfFrame();

            if (this.BinkMovieData.Bink != IntPtr.Zero)
            {
                var summary = new Cyrotor.Interop.Bink.Bink.BINKSUMMARY();
                Cyrotor.Interop.Bink.Bink.BinkGetSummary(this.BinkMovieData.Bink, ref summary);
                // Both sides are cast to long so the product cannot overflow int. With TotalFrames
                // 100 and completedPasses 0 the threshold is 100.
                if ((long)summary.TotalPlayedFrames >= (long)summary.TotalFrames * (this.completedPasses + 1))
                {
                    this.completedPasses++;
                    // movie is over, signal end
                    this.gameObject.SendMessage("OnBinkMoviePlaybackComplete", this);

					// Ending the coroutine stops overlay queuing and texture updates, so textures
					// keep their last frame.
					if (!this.Loop)
                    {
                        yield break;
                    }
                }
            }

            if (this.MovieType == BinkMovieType.Overlay)
            {
                this.CallPluginOverlay();
            }
            else
            {
                // Texture modes without an open movie skip straight to the next end-of-frame wait.
                if(this.BinkMovieData.Bink == IntPtr.Zero)
                {
                    continue;
                }

                // A frame is decoded on this pass only when BinkWait returns 0. Otherwise the
                // textures keep the previous frame.
                if (Cyrotor.Interop.Bink.Bink.BinkWait(this.BinkMovieData.Bink) == 0)
                {
                    if (this.MovieType == BinkMovieType.GPUTexture && !UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
                    {
                        // When the plugin reports that the set must be regenerated, the
                        // RenderTextures are created again before their native pointers are passed
                        // on.
                        if (BinkRenderNeedToRegenerateGPUTextureSet(this.BinkMovieData.TextureSet))
                        {
                            this.gpuYRenderTexture.Create();
                            this.gpuCBRenderTexture.Create();
                            this.gpuCRRenderTexture.Create();
                            if (this.useAlpha)
                            {
                                this.gpuARenderTexture.Create();
                            }
                        }

                        BinkRenderPreUpdate(this.BinkMovieData.Bink,
                            this.BinkMovieData.TextureSet,
                            this.gpuYRenderTexture.GetNativeTexturePtr(),
                            this.gpuCBRenderTexture.GetNativeTexturePtr(),
                            this.gpuCRRenderTexture.GetNativeTexturePtr(),
                            this.useAlpha ? this.gpuARenderTexture.GetNativeTexturePtr() : IntPtr.Zero);
                    }
                    else
                    {
                        BinkRenderPreUpdate(this.BinkMovieData.Bink, 
                            this.BinkMovieData.TextureSet,
							IntPtr.Zero,
                            IntPtr.Zero,
                            IntPtr.Zero,
                            IntPtr.Zero);
                    }

                    // decompress the movie
                    Cyrotor.Interop.Bink.Bink.BinkDoFrame(this.BinkMovieData.Bink);

                    // consume all frames requested to skip
                    while (Cyrotor.Interop.Bink.Bink.BinkShouldSkip(this.BinkMovieData.Bink) != 0)
                    {
                        // Each catch-up step advances and then decodes, so the frame converted
                        // below is the last one decoded.
                        Cyrotor.Interop.Bink.Bink.BinkNextFrame(this.BinkMovieData.Bink);
                        Cyrotor.Interop.Bink.Bink.BinkDoFrame(this.BinkMovieData.Bink);
                    }

                    this.BinkConvertToTexture(this.BinkMovieData);

                    // The advance happens after conversion so that the next pass decodes the
                    // following frame. PostUpdate pairs with the PreUpdate above.
                    Cyrotor.Interop.Bink.Bink.BinkNextFrame(this.BinkMovieData.Bink);
                    BinkRenderPostUpdate(this.BinkMovieData.Bink);
                }
            }
        }
    }

    private void CallPluginOverlay()
    {
        // Frame init and the plugin event at the end run every frame, whether or not a movie is
        // queued.
        BinkRenderFrameInit();

        if (this.BinkMovieData.Bink != IntPtr.Zero)
        {
            // If creating the texture set failed during loading, it is retried here on every frame
            // until it succeeds. The movie is not queued while the set is still zero.
            if (this.BinkMovieData.TextureSet == IntPtr.Zero)
            {
                this.CreateTextureSet();
                if (this.BinkMovieData.TextureSet == IntPtr.Zero)
                {
                    return;
                }
            }

            // Resetting the scales matters for UpperLeft, which sets offsets but no scale, so it
            // always draws at scale 1.
            this.overlayXScale = 1.0f;
            this.overlayYScale = 1.0f;
            this.UpdateBinkOverlayRenderParameters(this.BinkMovieData.BinkWidth, this.BinkMovieData.BinkHeight);

            bool auto_tick_movie = true;
            // The screen size is passed multiplied by the scale, so a 1920-pixel width at scale
            // 0.5 becomes 960.
            BinkRenderQueueAdd(this.BinkMovieData.Bink, 
                this.BinkMovieData.TextureSet,
                auto_tick_movie,
                this.BinkMovieData.BinkWidth, 
                this.BinkMovieData.BinkHeight,
                (int)(Screen.width * this.overlayXScale), 
                (int)(Screen.height * this.overlayYScale),   
                this.overlayXOffset, 
                this.overlayYOffset, 
                this.overlayXScale, 
                this.overlayYScale, 
                1.0f, 
                0);
        }

        GL.IssuePluginEvent(1);
    }

    private void CreateRenderTextures()
    {
        // Sizes come from the plugin's frame buffer dimensions. The chroma planes use integer
        // halving, so a width of 1281 gives 640.
        uint width = 0;
        uint height = 0;
        
        BinkGetFrameBufferDimensions(this.BinkMovieData.Bink, ref width, ref height);

        this.gpuYRenderTexture = new RenderTexture((int)width, (int)height, 0, RenderTextureFormat.R8);
        this.gpuYRenderTexture.isPowerOfTwo = false;
        this.gpuYRenderTexture.Create();
        this.gpuCBRenderTexture = new RenderTexture((int)width / 2, (int)height / 2, 0, RenderTextureFormat.R8);
        this.gpuCBRenderTexture.isPowerOfTwo = false;
        this.gpuCBRenderTexture.Create();
        this.gpuCRRenderTexture = new RenderTexture((int)width / 2, (int)height / 2, 0, RenderTextureFormat.R8);
        this.gpuCRRenderTexture.isPowerOfTwo = false;
        this.gpuCRRenderTexture.Create();
        if (this.useAlpha)
        {
            this.gpuARenderTexture = new RenderTexture((int)width, (int)height, 0, RenderTextureFormat.R8);
            this.gpuARenderTexture.isPowerOfTwo = false;
            this.gpuARenderTexture.Create();
        }
    }

    private void CreateTextureSet()
    {
        // Only GPUTexture mode on non-OpenGL devices registers its own RenderTextures. Every other
        // case lets the plugin hold the textures, passing zero pointers.
        if (this.MovieType == BinkMovieType.GPUTexture && !UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
        {
            this.BinkMovieData.TextureSet = BinkRenderQueueCreateTextureSet(this.BinkMovieData.Bink, 
                this.gpuYRenderTexture.GetNativeTexturePtr(),
                this.gpuCBRenderTexture.GetNativeTexturePtr(),
                this.gpuCRRenderTexture.GetNativeTexturePtr(),
                (this.useAlpha ? this.gpuARenderTexture.GetNativeTexturePtr() : IntPtr.Zero));
        }
        else
        {
            this.BinkMovieData.TextureSet = BinkRenderQueueCreateTextureSet(this.BinkMovieData.Bink, 
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero);
        }
    }

    private void LoadMovie(string name)
    {
        // BINKALPHA alone remains only if MovieType matches none of the cases below.
        long flags = Cyrotor.Interop.Bink.Bink.BINKALPHA;

        switch (this.MovieType)
        {
            case BinkMovieType.Overlay:
                flags = Cyrotor.Interop.Bink.Bink.BINKSNDTRACK | Cyrotor.Interop.Bink.Bink.BINKALPHA | Cyrotor.Interop.Bink.Bink.BINKIOPROCESSOR;
                
                // Overlay mode on non-OpenGL devices also asks the plugin to open without frame
                // buffers.
                if (!UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
                {
                    flags |= Cyrotor.Interop.Bink.Bink.BINKNOFRAMEBUFFERS;
                }

                break;
            case BinkMovieType.GPUTexture:
            case BinkMovieType.CPUTexture:
                flags = Cyrotor.Interop.Bink.Bink.BINKSNDTRACK | Cyrotor.Interop.Bink.Bink.BINKALPHA | Cyrotor.Interop.Bink.Bink.BINKIOPROCESSOR;
                break;
        }

		// A rooted name is converted with MakeRelativeToAssetPath, and the change is logged,
		// before the file is opened.
		if (Path.IsPathRooted(name))
		{
			string asset_path = Cyrotor.Unity.Framework.Path.MakeRelativeToAssetPath(name);

			Diagnostics.Log(string.Format("Rooted path '{0}' has been made relative into '{1}'.", name, asset_path));

			name = asset_path;
		}

		// If opening fails, only an error is logged. Callers detect the failure because Bink stays
		// zero.
		this.BinkMovieData.Bink = Cyrotor.Interop.Bink.Bink.BinkOpen(name, flags);
		if (this.BinkMovieData.Bink == IntPtr.Zero)
		{
			Debug.LogError(String.Format("BinkOpen failed to open bink movie '{0}'.",
					name));
		}

        if (this.BinkMovieData.Bink != IntPtr.Zero)
        {
            var summary = new Cyrotor.Interop.Bink.Bink.BINKSUMMARY();
            Cyrotor.Interop.Bink.Bink.BinkGetSummary(this.BinkMovieData.Bink, ref summary);
            this.BinkMovieData.BinkWidth = (int)summary.Width;
            this.BinkMovieData.BinkHeight = (int)summary.Height;

            // useAlpha must be set before the RenderTextures and the texture set are created,
            // because both depend on it.
            this.useAlpha = this.Alpha ? BinkRenderMovieHasAlpha(this.BinkMovieData.Bink) : false;

            // On non-OpenGL devices the RenderTextures are created for every movie type. They must
            // exist before CreateTextureSet reads their native pointers.
            if (!UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
            {
                CreateRenderTextures();
            }

            CreateTextureSet();
            if (this.BinkMovieData.TextureSet == IntPtr.Zero)
            {
				Debug.LogError(String.Format("Failed to create Bink texture set for '{0}'.", name));
            }

			// Sets the volume of track 0 from the Volume field. This is the same scaling shown at
			// the field.
			int volume = (int)((this.Volume) * 32768.0f);
           Cyrotor.Interop.Bink.Bink.BinkSetVolume(this.BinkMovieData.Bink, 0, volume);
		}
    }

    private void UpdateBinkOverlayRenderParameters(int movieWidth, int movieHeight)
    {
        // Both fit modes share one method, which reads OverlayType itself to choose between them.
        switch(this.OverlayType)
        {
            case BinkOverlayType.UpperLeft:
                this.overlayXOffset = 0.0f;
                this.overlayYOffset = BinkMovie.GetExtraEditorYOffset();
                this.overlayScreenWidth = Screen.width;
                this.overlayScreenHeight = Screen.height;
                break;
            case BinkOverlayType.FitToScreen:
                this.UpdateBinkOverlayRenderParameters_FitToScreen(movieWidth, movieHeight);
                break;
            case BinkOverlayType.FitToScreenBounds:
                this.UpdateBinkOverlayRenderParameters_FitToScreen(movieWidth, movieHeight);
                break;
            case BinkOverlayType.Centered:
                this.UpdateBinkOverlayRenderParameters_CenterOnScreen(movieWidth, movieHeight);
                break;
        }
    }

    /// <summary>
    /// For a 1920x1080 screen and a 1280x720 movie, the offsets come out as 320 and 180. A movie
    /// larger than the screen gets negative offsets.
    /// </summary>
    private void UpdateBinkOverlayRenderParameters_CenterOnScreen(int movieWidth, int movieHeight)
    {
        this.overlayScreenWidth = Screen.width;
        this.overlayScreenHeight = Screen.height;
        this.overlayXOffset = 0.5f * (overlayScreenWidth - movieWidth);
        this.overlayYOffset = 0.5f * (overlayScreenHeight - movieHeight) + BinkMovie.GetExtraEditorYOffset();
        this.overlayXScale = 1.0f;
        this.overlayYScale = 1.0f;
    }

    /// <summary>
    /// Scales the movie uniformly and centers it on the constrained axis. In the editor, the game
    /// view size is used instead of Screen. With a 1920x1080 screen and an 800x600 movie,
    /// FitToScreen scales by 1080/600 = 1.8 to 1440x1080, with an X offset of 240.
    /// FitToScreenBounds scales by 1920/800 = 2.4 to 1920x1440, with a Y offset of -180, so it
    /// fills the screen and crops the top and bottom.
    /// </summary>
    private void UpdateBinkOverlayRenderParameters_FitToScreen(int movieWidth, int movieHeight)
    {
        this.overlayXOffset = 0.0f;
        this.overlayYOffset = 0.0f;
        this.overlayScreenWidth = Screen.width;
        this.overlayScreenHeight = Screen.height;
        if (Application.isEditor)
        {
            Vector2 gameViewSize = BinkMovie.GetMainGameViewSize();
            this.overlayScreenWidth = (int)gameViewSize[0];
            this.overlayScreenHeight = (int)gameViewSize[1];
        }

        float moviePct = (float)(movieWidth) / (float)(movieHeight);
        float screenPct = (float)(this.overlayScreenWidth) / (float)(this.overlayScreenHeight);
        bool wider;
        if (this.OverlayType == BinkOverlayType.FitToScreenBounds)
        {
            // smaller content to bounding box
            wider = screenPct > moviePct;
        }
        else
        {
            // larget content to bounding box
            wider = screenPct < moviePct;
        }

        if (wider)
        {
            float pct = (float)(this.overlayScreenWidth) / (float)(movieWidth);
            movieWidth = Screen.width;
            movieHeight = (int)(pct * movieHeight);
            this.overlayYOffset = 0.5f * (this.overlayScreenHeight - movieHeight);
            this.overlayXScale = pct;
            this.overlayYScale = pct;
        }
        else
        {
            float pct = (float)(this.overlayScreenHeight) / (float)(movieHeight);
            movieHeight = this.overlayScreenHeight;
            movieWidth = (int)(pct * movieWidth);
            this.overlayXOffset = 0.5f * (this.overlayScreenWidth - movieWidth);
            this.overlayXScale = pct;
            this.overlayYScale = pct;
        }

        // The editor Y offset is added after both branches, whichever was chosen.
        this.overlayYOffset += BinkMovie.GetExtraEditorYOffset();
    }
}

/// <summary>
/// A mutable holder shared by setup, the playback coroutine and OnDestroy. A zero Bink means no
/// open movie, and a zero TextureSet means no texture set exists yet.
/// </summary>
public class BinkMovieData
{
    public IntPtr Bink = IntPtr.Zero;
    public IntPtr TextureSet = IntPtr.Zero;
    public int BinkWidth { get; set; }
    public int BinkHeight { get; set; }
}
}
