/*
 * Base class for timed interface animations: it keeps a clock, steps it on each update and turns
 * it into a value between two endpoints, which subclasses apply to their element. Awake caches the
 * sibling AgeTransform, AgeControl and AgePrimitive. Start calls Init, which resets the clock
 * once. While the animation is started and not completed, UpdateModifier runs UpdateTiming and
 * then the subclass's SpecificUpdate. Forward play counts the clock up from -StartDelay to
 * Duration, and reverse play counts it down from Duration + ReverseStartDelay to 0. EvaluateValue
 * ignores the delay part and shapes the remaining fraction by AnimationMode.
 */
using Cyrotor;
using UnityEngine;

/// <summary>
/// Main Age modifier class. Children of this use callback from AgeControl to modify the properties of an object, such as
/// its position, its anchors attached to its parent, its color, etc. Typically, attaching a modifier to an object will
/// allow you to manipulate it either via code, or via the GUI Inspector of Unity3D.
/// </summary>
public class AgeModifier : MonoBehaviour
{
	/// <summary>
	/// The duration of an animation
	/// </summary>
	public float Duration = 1.0f;

	/// <summary>
	/// Whether this animation/modifier restarts itself once it has completed
	/// </summary>
	public bool Repeating;

	/// <summary>
	/// The delay of an animation when it starts or when it restarts itself
	/// </summary>
	public float StartDelay = 0.0f;

	/// <summary>
	/// The delay of an animation when it starts in reverse or when it restarts itself
	/// </summary>
	public float ReverseStartDelay = 0.0f;

	/// <summary>
	/// If enabled, the animation is started when the scene is started. It can also be started by sending the OnStartAnimation
	/// message to the object.
	/// </summary>
	public bool AutoTrigger;

	/// <summary>
	/// If enabled, the animation follows the Time.timeScale property, which modifies how time flows in the game.
	/// </summary>
	public bool TimeScaleDependant;

	/// <summary>
	/// The Interpolation mode of the animation
	/// </summary>
	public AgeInterpolationMode AnimationMode = AgeInterpolationMode.LINEAR;

	/// <summary>
	/// The Animation Curve of the animation, for LINEAR and CURVE AnimationMode only
	/// </summary>
	public AnimationCurve AnimationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

	/// <summary>
	/// Set by StartAnimation and StartAnimationReverse, or by a reset when AutoTrigger is on;
	/// UpdateModifier does nothing until it is true.
	/// </summary>
	protected bool started;
	/// <summary>
	/// Set by UpdateTiming when the clock reaches its end and cleared by every reset; once true,
	/// UpdateModifier stops stepping.
	/// </summary>
	protected bool completed;
	/// <summary>
	/// Lets only the first Init call reset the clock.
	/// </summary>
	protected bool initialized;

	/// <summary>
	/// Cached in Awake; the public accessors return these only in play mode.
	/// </summary>
	private AgeTransform privateTransform;
	private AgeControl privateControl;
	private AgePrimitive privatePrimitive;
	/// <summary>
	/// Seconds on the animation clock; negative while a forward start delay runs and above Duration
	/// while a reverse delay runs.
	/// </summary>
	private float currentTime;
	/// <summary>
	/// Picks the direction in which UpdateTiming moves the clock and the end that EvaluateValue
	/// clamps.
	/// </summary>
	private bool reverse;

	/// <summary>
	/// Copy of this object's AgeTransform, or its current AgeTransform if no copy available
	/// </summary>
	///
	public AgeTransform AgeTransform
	{
		// In play mode this returns the reference cached in Awake; outside play mode it looks the
		// component up on every read. The setter ignores assigned values.
		get => Application.isPlaying ? privateTransform : GetComponent<AgeTransform>();
		private set { }
	}

	/// <summary>
	/// Copy of this object's AgeControl, or its current AgeControl if no copy is available
	/// </summary>
	///
	public AgeControl AgeControl
	{
		// Same play-mode cache and edit-mode lookup as AgeTransform.
		get => Application.isPlaying ? privateControl : GetComponent<AgeControl>();
		private set { }
	}

	/// <summary>
	/// Copy of this object's AgePrimitive, or its current AgePrimitive if no copy is available
	/// </summary>
	///
	public AgePrimitive AgePrimitive
	{
		get => Application.isPlaying ? privatePrimitive : GetComponent<AgePrimitive>();
		private set { }
	}

	/// <summary>
	/// The current time of the animation, from [-StartDelay, Duration + ReverseStartDelay]
	/// </summary>
	///
	public float CurrentTime
	{
		get => currentTime;
		set => currentTime = value;
	}

	/// <summary>
	/// Initialize the modifier
	/// </summary>
	public virtual void Init()
	{
		// Only the first call resets the clock, so later calls keep the current progress; every
		// call still runs one UpdateModifier step, which already advances an AutoTrigger
		// animation.
		if (!initialized)
		{
			initialized = true;
			Reset();
		}

		UpdateModifier();
	}

	/// <summary>
	///  Called when the AgeControl attached to this object's interaction state changes
	/// </summary>
	/// <param name="state">The state variables to which the object has been changed to or from, check AgeControl.AgeControlInteractionState for more info.</param>
	public virtual void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
	{
	}

	/// <summary>
	/// Called when the AgeControl attached to this object's is visible or not.
	/// </summary>
	/// <param name="visible">Whether the object is now visible or not</param>
	public virtual void OnVisible(bool visible)
	{
	}

	/// <summary>
	/// Reset the animation to its beginning, i.e. -StartDelay, in non-reverse mode
	/// </summary>
	public void Reset()
	{
		// Starting at -StartDelay makes the delay pass before the clock reaches 0, which is where
		// EvaluateValue starts to move away from min.
		currentTime = -StartDelay;
		completed = false;
		started = false;
		reverse = false;

		// Every reset marks an AutoTrigger animation as started, so the Init called from Start
		// sets it playing without any StartAnimation call.
		if (AutoTrigger)
		{
			started = true;
		}
	}

	/// <summary>
	/// Reset the animation to its end, i.e. Duration + ReverseStartDelay, in reverse mode
	/// </summary>
	public void ResetToEnd()
	{
		// Mirrors Reset: the clock counts down, so ReverseStartDelay passes before the clock drops
		// below Duration.
		currentTime = Duration + ReverseStartDelay;
		completed = false;
		started = false;
		reverse = true;

		if (AutoTrigger)
		{
			started = true;
		}
	}

	/// <summary>
	/// Start playing the animation from its beginning
	/// </summary>
	public virtual void StartAnimation()
	{
		if (!initialized)
		{
			Init();
		}

		// Reset rewinds the clock even right after the first Init, and started is set whether or
		// not AutoTrigger is on.
		Reset();
		started = true;
	}

	/// <summary>
	/// Start playing the animation from its end
	/// </summary>
	public virtual void StartAnimationReverse()
	{
		if (!initialized)
		{
			Init();
		}

		ResetToEnd();
		reverse = true;

		started = true;
	}

	/// <summary>
	/// Check if the animation is halfway through
	/// </summary>
	/// <returns>Whether the animation has elapsed halfway</returns>
	public bool IsHalfComplete()
	{
		// Compares the raw clock, so in reverse mode, where the clock starts at Duration or above,
		// this stays true until the clock falls below half.
		return currentTime >= 0.5f * Duration;
	}

	/// <summary>
	/// Check if the animation is completed
	/// </summary>
	/// <returns>Whether the animation has completed</returns>
	public bool IsComplete()
	{
		return completed;
	}

	/// <summary>
	/// Check if the animation has been started
	/// </summary>
	/// <returns>Whether the animation has been started</returns>
	public bool IsStarted()
	{
		return started;
	}

	/// <summary>
	/// Check if the animation is in reverse mode
	/// </summary>
	/// <returns>Whether the animation has a reverse playback</returns>
	public bool IsReverse()
	{
		return reverse;
	}

	/// <summary>
	/// Manually update this modifier, for use in a scene where the Unity Update mechanism isn't active (like in a test-case scene)
	/// </summary>
	public void UpdateModifier()
	{
		if (Application.isPlaying)
		{
			// SpecificUpdate runs after the timing step even on the step that sets completed, so
			// the clamped end value is applied once before updates stop.
			if (started && !completed)
			{
				UpdateTiming();
				SpecificUpdate();
			}
		}
	}

	/// <summary>
	/// Actually called Update per frame, to update the object corresponding to this modifier. This method still exists to provides a
	/// way to differentiate a Unity Update from this AgeModifier's Update.
	/// </summary>
	protected virtual void SpecificUpdate()
	{
	}

	/// <summary>
	/// Steps the current time by either the detla time or the time elapsed since the last frame, then stops the animation
	/// if it has finished it's full Duration. 
	/// </summary>
	protected void UpdateTiming()
	{
		if (started && !completed)
		{
			if (!reverse)
			{
				if (TimeScaleDependant)
				{
					currentTime += Time.deltaTime;
				}
				else
				{
					// Without time scaling the step is the real time since
					// AgeManager.LastRealtimeSinceStartup, so changing Time.timeScale does not
					// slow or stop the animation.
					currentTime += Time.realtimeSinceStartup - AgeManager.LastRealtimeSinceStartup;
				}

				// Overshoot is dropped: the clock is clamped to Duration, so the last applied
				// value is exactly max.
				if (currentTime >= Duration)
				{
					currentTime = Duration;
					completed = true;
				}

				// StartAnimation rewinds to -StartDelay and adding StartDelay puts the clock back
				// at 0, so a repeat starts at once. Example: StartDelay 0.5 gives -0.5, then 0.
				// StartAnimation is virtual, so subclass overrides also run on every repeat.
				if (Repeating && completed)
				{
					StartAnimation();
					currentTime += StartDelay;
				}
			}
			else
			{
				if (TimeScaleDependant)
				{
					currentTime -= Time.deltaTime;
				}
				else
				{
					currentTime -= Time.realtimeSinceStartup - AgeManager.LastRealtimeSinceStartup;
				}

				// Reverse play ends at 0, where EvaluateValue returns min.
				if (currentTime <= 0.0f)
				{
					currentTime = 0.0f;
					completed = true;
				}

				// ResetToEnd sets the clock to Duration + ReverseStartDelay and the subtraction
				// leaves it at Duration, so reverse repeats also start at once.
				if (Repeating && completed)
				{
					StartAnimationReverse();
					currentTime -= ReverseStartDelay;
				}
			}
		}
	}

	/// <summary>
	/// Evaluate the value of an animated property by interpolating two values according to the animation interpolation mode
	/// </summary>
	/// <param name="min">The start value</param>
	/// <param name="max">The end value</param>
	/// <returns>A value in the range [min, max]</returns>
	protected float EvaluateValue(float min, float max)
	{
		// min is returned unchanged when Duration is not positive or when AnimationMode matches
		// none of the four modes below.
		var value = min;

		if (Duration > 0.0f)
		{
			var newTime = currentTime;

			// Only the delay side is clamped: below 0 in forward play and above Duration in
			// reverse play, so the value holds at min or max during a delay.
			if (!reverse)
			{
				if (currentTime < 0.0f)
				{
					newTime = 0.0f;
				}
			}
			else
			{
				if (currentTime > Duration)
				{
					newTime = Duration;
				}
			}

			// Worked example with Duration 2, clock 0.5, min 10 and max 20: the fraction is 0.25,
			// so LINEAR gives 12.5, SQUARE gives 10.625 and SQUARE_ROOT gives 15.
			if (AnimationMode == AgeInterpolationMode.LINEAR)
			{
				value = (newTime / Duration) * (max - min) + min;
			}
			else if (AnimationMode == AgeInterpolationMode.SQUARE)
			{
				value = (newTime / Duration) * (newTime / Duration) * (max - min) + min;
			}
			else if (AnimationMode == AgeInterpolationMode.SQUARE_ROOT)
			{
				value = Mathf.Sqrt(newTime / Duration) * (max - min) + min;
			}
			else if (AnimationMode == AgeInterpolationMode.CURVE)
			{
				// The curve gets the 0 to 1 fraction and its output scales max - min, so curve
				// values outside 0 to 1 go past the range.
				value = AnimationCurve.Evaluate(newTime / Duration) * (max - min) + min;
			}
		}
		else if (Duration <= 0.0f)
		{
			Diagnostics.LogWarning("Non positive duration for modifier of object " + name);
		}

		return value;
	}

	/// <summary>
	/// Called by Unity to initialize the modifier.
	/// </summary>
	protected virtual void Awake()
	{
		// Subclass Awake overrides call this first because their later steps read these cached
		// components.
		privateTransform = GetComponent<AgeTransform>();
		privateControl = GetComponent<AgeControl>();
		privatePrimitive = GetComponent<AgePrimitive>();
	}

	/// <summary>
	/// Called by Unity at the Start frame to complete the initialization of the modifier.
	/// </summary>
	protected virtual void Start()
	{
		Init();
	}
}
