/*
 * Models one AMAS agent: it holds a bounded float Value, scores how critical that value is through
 * a constraint curve, and nudges the value with an adaptive step size. Initialize sets up the
 * agent before use, Reset prepares each cycle, and Run performs one step: compute value, compute
 * its own criticity, pick the strongest criticity, adjust the value, then send feedback to
 * influencing agents. Influences are stored on the destination agent. Adding one subscribes the
 * origin agent to the destination's InfluenceRefreshed event and gives the origin a criticity
 * entry keyed by the destination. When the destination runs it raises that event for each
 * influence, and only the origin named as owner copies the back-propagated intensity and trend
 * into that entry, for use on its own next Run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Unity.Framework;
using AnimationCurve = Cyrotor.Unity.Framework.AnimationCurve;


namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// Represents an AMAS agent.
    /// </summary>
    public class Agent : IEquatable<Agent>
    {
        /// <summary>
        /// Occurs when the influence is refreshed.
        /// </summary>
        public event InfluenceRefreshedEventHandler InfluenceRefreshed;

        /// <summary>
        /// Raised by a destination agent with itself as sender; owner names the origin agent that
        /// should record the intensity and trend, and every other subscriber ignores the call.
        /// </summary>
        public delegate void InfluenceRefreshedEventHandler(object sender, Agent owner, float intensity, float trend);
        
        /// <summary>
        /// An enumeration of feedbacks used by the adaptative value tracker.
        /// </summary>
        private enum AdaptativeValueTrackerFeedback
        {
            Lower,
            Greater,
            /// <summary>
            /// Good is produced for a zero trend and makes the tracker return without stepping and
            /// without updating lastFeedback.
            /// </summary>
            Good,
            None
        }

        /// <summary>
        /// Starts as Lower, the enum default, and ResetAdaptativeValueTracker does not clear it, so
        /// a first Lower feedback counts as a repeat and grows the step.
        /// </summary>
        private AdaptativeValueTrackerFeedback lastFeedback;

        /// <summary>
        /// Current step size, clamped into [lowerDeltaBound, upperDeltaBound] after every
        /// adjustment.
        /// </summary>
        private float currentDelta;

        /// <summary>
        /// Repeating the same direction multiplies the step by this factor.
        /// </summary>
        private float increaseDeltaFactor = 2;

        /// <summary>
        /// A change of direction divides the step by 3, so a value swinging around a target shrinks
        /// its step faster than a steady run grows it.
        /// </summary>
        private float decreaseDeltaFactor = 3;

        /// <summary>
        /// Fraction of the value range used as the smallest step.
        /// </summary>
        private float avtPrecision = 0.0001f;

        /// <summary>
        /// Number of doublings allowed above the smallest step, which fixes the largest step.
        /// </summary>
        private int maximumNumberOfIncreaseStep = 7;

        private float upperDeltaBound;

        private float lowerDeltaBound;

        #region Fields

        private AgentGroup parentGroup;

        private List<IInfluence> influenceModule = new List<IInfluence>();

        #endregion

        #region Constructors / Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Agent"/> class.
        /// </summary>
        protected Agent()
        {
            this.influenceModule = new List<IInfluence>();
            this.CriticityList = new List<ICriticity>();
            this.Enable = true;
            this.CriticityMax = new Criticity();
            this.ConstraintCurve = null;
        }

        ~Agent()
        {
        }

        #endregion

        #region AdaptativeValueTracker

        /// <summary>
        /// Initializes the values of the adaptive value tracker according the current constraint curve.
        /// </summary>
        private void ResetAdaptativeValueTracker()
        {
            // With ValueMin 0 and ValueMax 10 the range is 10, the smallest step 10 × 0.0001 =
            // 0.001, the largest 0.001 × 2^7 = 0.128, and the starting step 0.001 × 2^3 = 0.008
            // because floor(7 / 2) is 3. ValueMin and ValueMax must already be set, which is why
            // Initialize calls this after copying them.
            float valueRange = ValueMax - ValueMin;
            lowerDeltaBound = valueRange * avtPrecision;
            upperDeltaBound = lowerDeltaBound * Mathf.Pow(increaseDeltaFactor, maximumNumberOfIncreaseStep);
            // Holds only when the range is positive, which Initialize also asserts.
            Diagnostics.Assert(lowerDeltaBound < upperDeltaBound);
            currentDelta = lowerDeltaBound * Mathf.Pow(increaseDeltaFactor, Mathf.FloorToInt(maximumNumberOfIncreaseStep / 2f));
        }

        /// <summary>
        /// Adjusts the value when the criticity Max is selected according to the value of the constraint. Allows the adaptative value tracker.
        /// </summary>
        private void AdjustValueWithAdaptativeValueTracker()
        {
            if (this.AgentDefinition.DisableAdjustValueTracker)
            {
                return;
            }

            Diagnostics.Assert(this.CriticityMax != null);
            // With no origin on CriticityMax the tracker has nothing to follow and returns without
            // changing the value.
            if (this.CriticityMax.Origin != null)
            {
                Diagnostics.Assert(this.CriticityMax.Origin != null);
            }
            else
            {
                return;
            }

            AdaptativeValueTrackerFeedback currentFeedback = AdaptativeValueTrackerFeedback.Good;

            // A negative trend means lowering the value reduces criticity, so the step goes down;
            // a positive trend steps up, and zero ends the adjustment.
            if (this.CriticityMax.Trend < 0)
            {
                currentFeedback = AdaptativeValueTrackerFeedback.Lower;
            }
            else if (this.CriticityMax.Trend > 0)
            {
                currentFeedback = AdaptativeValueTrackerFeedback.Greater;
            }
            else
            {
                currentFeedback = AdaptativeValueTrackerFeedback.Good;
            }

            if (currentFeedback == AdaptativeValueTrackerFeedback.Good)
            {
                return;
            }

            // Example with step 0.008: if the last feedback was Greater, another Greater doubles
            // the step to 0.016 and adds it to Value; a Lower one next divides 0.016 by 3 to about
            // 0.0053 and subtracts that.
            if (currentFeedback == lastFeedback)
            {
                currentDelta *= increaseDeltaFactor;
            }
            else
            {
                currentDelta /= decreaseDeltaFactor;
            }

            // Clamping stops repeated doublings from passing the largest step and repeated
            // divisions from falling below the smallest.
            currentDelta = Mathf.Clamp(currentDelta, lowerDeltaBound, upperDeltaBound);
            lastFeedback = currentFeedback;

            float sign = 1;
            if (currentFeedback == AdaptativeValueTrackerFeedback.Lower)
            {
                sign = -1;
            }

            float newValue = Value + (currentDelta * sign);
            // The stepped value is always kept inside [ValueMin, ValueMax].
            Value = Mathf.Clamp(newValue, ValueMin, ValueMax);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the agent definition.
        /// </summary>
        /// <value>The agent definition.</value>
        public AgentDefinition AgentDefinition { get; private set; }

        /// <summary>
        /// Gets or sets the constraint curve.
        /// </summary>
        /// <value>The constraint curve.</value>
        public AnimationCurve ConstraintCurve { get; set; }

        /// <summary>
        /// Gets the criticity list.
        /// </summary>
        /// <value>The criticity list.</value>
        public List<ICriticity> CriticityList { get; private set; }

        /// <summary>
        /// Gets the criticity max.
        /// </summary>
        /// <value>The criticity max.</value>
        public ICriticity CriticityMax { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Agent"/> is active.
        /// </summary>
        /// <value><c>true</c> if enable; otherwise, <c>false</c>.</value>
        public bool Enable { get; protected set; }

        /// <summary>
        /// Gets the influence list.
        /// </summary>
        /// <value>The influence list.</value>
        public List<IInfluence> InfluenceList
        {
            get
            {
                return this.influenceModule;
            }
        }

        /// <summary>
        /// Gets the agent's name.
        /// </summary>
        /// <value>The agent's name.</value>
        public StaticString Name
        {
            get
            {
                // Falls back to StaticString.Empty, so Path and log messages get a name even
                // before Initialize sets the definition.
                return this.AgentDefinition == null || this.AgentDefinition.Name == null ? StaticString.Empty : this.AgentDefinition.Name;
            }
        }

        /// <summary>
        /// Gets the agent's parent group.
        /// </summary>
        /// <value>The parent group.</value>
        public AgentGroup ParentGroup
        {
            get
            {
                return this.parentGroup;
            }

            // Setting the group also rebuilds Path as the group's path, a slash and the agent's
            // Name, so AgentDefinition must be assigned first for Name to be meaningful.
            private set
            {
                this.parentGroup = value;
                if (ParentGroup == null)
                {
                    Path = Name;
                }

                Path = string.Format("{0}/{1}", ParentGroup.Path, Name);
            }
        }

        /// <summary>
        /// Gets the agent's path.
        /// </summary>
        /// <value>The path.</value>
        public StaticString Path { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public float Value { get; protected set; }

        /// <summary>
        /// Copy of Value taken at the end of Run; Initialize and Reset set it to NaN, so NaN means
        /// no Run has finished since then.
        /// </summary>
        public float ValueFinal { get; protected set; }
    
        /// <summary>
        /// Gets the value init.
        /// </summary>
        /// <value>The value init.</value>
        public float ValueInit { get; protected set; }

        /// <summary>
        /// Gets the value max.
        /// </summary>
        /// <value>The value max.</value>
        public float ValueMax { get; private set; }

        /// <summary>
        /// Gets the value min.
        /// </summary>
        /// <value>The value min.</value>
        public float ValueMin { get; private set; }

        /// <summary>
        /// Taken from the parent group and null without one; together with Path it defines agent
        /// identity in Equals and GetHashCode.
        /// </summary>
        public object ContextObject
        {
            get
            {
                return this.ParentGroup == null ? null : this.ParentGroup.ContextObject;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a zero criticity entry keyed by the given agent. AddInfluence calls this on the
        /// origin so it has a slot for feedback from the destination, and Initialize calls it with
        /// the agent itself for its own constraint.
        /// </summary>
        public void AddCriticity(Agent agentDestinationOfInfluence)
        {
            Diagnostics.Assert(agentDestinationOfInfluence != null);
            var criticity = new Criticity(agentDestinationOfInfluence, 0f, 0f);
            this.CriticityList.Add(criticity);
        }

        /// <summary>
        /// Adds an influence by an agent origin according to an influence description.
        /// </summary>
        /// <param name="agentOrigin">The agent origin.</param>
        /// <param name="agentDestination">The destination.</param>
        /// <param name="influenceDescription">The influence description.</param>
        public void AddInfluence(Agent agentOrigin, Agent agentDestination, InfluenceDefinition influenceDescription)
        {
            Diagnostics.Assert(agentOrigin != null);
            Diagnostics.Assert(influenceDescription != null);
            // Influences live on the destination, so this must be called on agentDestination
            // itself.
            Diagnostics.Assert(agentDestination == this);

            if (string.IsNullOrEmpty(influenceDescription.AssemblyQualifiedName))
            {
                Diagnostics.LogError("Assembly qualified name is null for influence {0}.", influenceDescription.GetType().ToString());
                return;
            }

            IInfluence influence = null;

            try
            {
                // The concrete influence class is resolved from the definition's
                // assembly-qualified name. A name that does not resolve, or a type that does not
                // implement IInfluence, logs an error and adds nothing.
                Type influenceType = Type.GetType(influenceDescription.AssemblyQualifiedName);
                if (influenceType == null)
                {
                    Diagnostics.LogError("Can't instantiate type {0}.", influenceDescription.AssemblyQualifiedName);
                    return;
                }

                influence = Activator.CreateInstance(influenceType) as IInfluence;
                if (influence == null)
                {
                    Diagnostics.LogError("Can't instantiate type {0}.", influenceDescription.AssemblyQualifiedName);
                    return;
                }

                // Only a successful Initialize registers the influence, and three steps go
                // together: store it here, subscribe the origin to this agent's feedback event,
                // and give the origin a criticity entry for this agent, which OnInfluenceRefreshed
                // later fills.
                if (influence.Initialize(agentOrigin, agentDestination, influenceDescription))
                {
                    Diagnostics.Assert(agentDestination.InfluenceList != null);
                    Diagnostics.Assert(agentDestination.influenceModule != null);
                    this.influenceModule.Add(influence);
                    this.InfluenceRefreshed += agentOrigin.OnInfluenceRefreshed;
                    agentOrigin.AddCriticity(agentDestination);
                }
            }
            catch (Exception e)
            {
                Diagnostics.LogError("Instantiate type {0} (for influence {3}) throw exception {1}.\n{2}", influenceDescription.AssemblyQualifiedName, e.Message, e.StackTrace, influenceDescription.GetType().ToString());
                // Exceptions from resolution, construction or Initialize are logged with the stack
                // trace and then rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Cyrotor.Unity.AI.Amas.Agent"/> is equal to the current <see cref="Cyrotor.Unity.AI.Amas.Agent"/>.
        /// </summary>
        /// <param name="otherAgent">The <see cref="Cyrotor.Unity.AI.Amas.Agent"/> to compare with the current <see cref="Cyrotor.Unity.AI.Amas.Agent"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="Cyrotor.Unity.AI.Amas.Agent"/> is equal to the current
        /// <see cref="Cyrotor.Unity.AI.Amas.Agent"/>; otherwise, <c>false</c>.</returns>
        public bool Equals(Agent otherAgent)
        {
            if (otherAgent == null)
            {
                return false;
            }

            // Two agents are equal when they hold the same context object reference and equal
            // Paths, so separate instances for the same context and path compare equal.
            return ContextObject == otherAgent.ContextObject && Path == otherAgent.Path;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="object"/>.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to the current <see cref="object"/>; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The exact runtime types must match, so an instance of a subclass never equals a
            // plain Agent with the same context and path.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var agent = (Agent)obj;
            return (this.ContextObject == agent.ContextObject) && (Path == agent.Path);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Combines the same two fields Equals compares, with null counted as 0, so equal
            // agents hash alike.
            int contextHashCode = this.ContextObject == null ? 0 : this.ContextObject.GetHashCode();
            int pathHashCode = Path == null ? 0 : Path.GetHashCode();
            return contextHashCode ^ pathHashCode;
        }

        /// <summary>
        /// Gets the relativee path of the current agent.
        /// </summary>
        /// <param name="referenceGroup">The reference agent group.</param>
        /// <returns>The relative path of the current agent against the reference group.</returns>
        public string GetRelativePath(AgentGroup referenceGroup)
        {
            // Each climb up the reference group's parents adds one "./" in front of the full Path.
            // For example, a reference group whose Parent is this agent's group gives "./"
            // followed by Path, and a null reference returns Path unchanged.
            if (referenceGroup == null || ParentGroup == referenceGroup)
            {
                return Path;
            }

            return string.Format("./{0}", GetRelativePath(referenceGroup.Parent));
        }

        /// <summary>
        /// Gets the relativee path of the current agent.
        /// </summary>
        /// <param name="referenceAgent">The reference agent.</param>
        /// <returns>The relative path of the current agent against the reference agent.</returns>
        public string GetRelativePath(Agent referenceAgent)
        {
            if (referenceAgent == null)
            {
                throw new ArgumentNullException("referenceAgent");
            }

            // Returns "this" for an equal agent and the bare Name for a sibling in the same group.
            // Otherwise it asks the group overload for the path against its own ParentGroup, which
            // returns Path. It adds a "./" prefix when that group is the root and appends the
            // context object in parentheses.
            if (Equals(referenceAgent))
            {
                return "this";
            }

            if (ParentGroup == referenceAgent.ParentGroup)
            {
                return Name;
            }

            Diagnostics.Assert(ParentGroup != null);
            return string.Format("{0}{1} ({2})", ParentGroup.IsRoot ? "./" : string.Empty, GetRelativePath(ParentGroup), ContextObject);
        }

        /// <summary>
        /// True when any stored influence comes from an agent equal to source under the
        /// context-and-path equality.
        /// </summary>
        public bool InfluenceExist(Agent source)
        {
            Diagnostics.Assert(influenceModule != null);

            return influenceModule.Exists(match => match.Origin.Equals(source));
        }

        /// <summary>
        /// Initializes the agent.
        /// </summary>
        /// <param name="agentDefinition">The agent definition.</param>
        /// <param name="parentGroup">The agent's parent group.</param>
        /// <exception cref="ArgumentNullException">agentDefinition is null.</exception>
        public virtual void Initialize(AgentDefinition agentDefinition, AgentGroup parentGroup)
        {
            if (agentDefinition == null)
            {
                throw new ArgumentNullException("agentDefinition");
            }

            if (parentGroup == null)
            {
                throw new ArgumentNullException("parentGroup");
            }

            // Values start as NaN; Reset computes the real starting value before the first Run.
            this.ValueInit = float.NaN;
            this.Value = float.NaN;
            this.ValueFinal = float.NaN;

            // The definition is assigned before ParentGroup because the group setter builds Path
            // from Name, which reads the definition.
            this.AgentDefinition = agentDefinition;
            this.ParentGroup = parentGroup;
            this.ValueMin = agentDefinition.ValueMin;
            this.ValueMax = agentDefinition.ValueMax;
            Diagnostics.Assert(!float.IsInfinity(ValueMin), "Minimum value ({0}) is an infinity value for agent {1}.", ValueMin, Path);
            Diagnostics.Assert(!float.IsNaN(ValueMin), "Minimum value is not a number for agent {0}.", Path);
            Diagnostics.Assert(!float.IsInfinity(ValueMax), "Maximum value ({0}) is an infinity value for agent {1}.", ValueMax, Path);
            Diagnostics.Assert(!float.IsNaN(ValueMax), "Maximum value is not a number for agent {0}.", Path);
            // The range must be finite and strictly positive, because ComputeMyCriticity divides
            // by ValueMax minus ValueMin and the tracker derives its step bounds from it.
            Diagnostics.Assert(ValueMax > ValueMin, "Maximum value ({0}) must be greater than minimum value {1} for agent {2}.", ValueMax, ValueMin, Path);
            
            // Curve loading, the tracker reset and the self criticity all need the range; the self
            // entry is the one ComputeMyCriticity writes to on each Run.
            LoadCurve(agentDefinition.AnimationCurveReference);

            this.ResetAdaptativeValueTracker();
            AddCriticity(this);
        }

        public virtual void Load()
        {
        }

        /// <summary>
        /// An empty reference, a missing curve database or an unknown curve all end with a default
        /// flat curve; the last two also log an error.
        /// </summary>
        public void LoadCurve(StaticString curveReference)
        {
            AnimationCurve curve = null;
            if (StaticString.IsNullOrEmpty(curveReference) == false)
            {
                IDatabase<AnimationCurve> animationCurveDatabase = Databases.GetDatabase<AnimationCurve>(throwException: false);
                if (animationCurveDatabase != null)
                {
                    if (animationCurveDatabase.TryGetValue(curveReference, out curve) == false)
                    {
                        Diagnostics.LogError("Can't retrieve the animation curve {0} in database.", curveReference);
                    }
                }
                else
                {
                    Diagnostics.LogError("Can't retrieve animation curve database.");
                }
            }

            if (curve == null)
            {
                Diagnostics.LogWarning("Agent {0} has no curve defined. A default flat curve will be setted.", Path);
                // The flat zero curve gives zero intensity and zero trend at every value, since
                // both estimated slopes are 0, so the agent's own constraint never moves the
                // value.
                curve = new AnimationCurve((StaticString)"DefaultFlatCurve", new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 0) });
            }

            ConstraintCurve = curve;
        }

        /// <summary>
        /// Releases this instance.
        /// </summary>
        public virtual void Release()
        {
            // Reverses AddInfluence for each stored influence by unsubscribing its origin and
            // releasing it, then drops every list and reference. Afterwards the lists are null, so
            // Run, Reset and the influence methods cannot be used on the instance.
            Diagnostics.Assert(influenceModule != null);
            foreach (IInfluence influence in influenceModule)
            {
                Diagnostics.Assert(influence != null);
                InfluenceRefreshed -= influence.Origin.OnInfluenceRefreshed;
                influence.Release();
            }

            influenceModule.Clear();
            influenceModule = null;

            CriticityList.Clear();
            CriticityList = null;

            CriticityMax = null;
            ConstraintCurve = null;

            parentGroup = null;
        }

        /// <summary>
        /// Removes the influence.
        /// </summary>
        /// <param name="influence">The influence.</param>
        public void RemoveInfluence(IInfluence influence)
        {
            if (influence == null)
            {
                throw new ArgumentNullException("influence");
            }

            Diagnostics.Assert(InfluenceList != null);
            Diagnostics.Assert(influenceModule != null);

            // Reverses the registration in AddInfluence: drop the influence, unsubscribe its
            // origin from this agent's feedback, remove the origin's criticity slot for this
            // agent, then release the influence.
            influenceModule.Remove(influence);
            InfluenceRefreshed -= influence.Origin.OnInfluenceRefreshed;
            influence.Origin.RemoveCriticity(this);
            influence.Release();
        }

        public void RemoveCriticity(Agent agentDestinationOfInfluence)
        {
            // Removes every entry whose origin equals the given agent; a null agent, a released
            // list or no match does nothing.
            if (agentDestinationOfInfluence != null && CriticityList != null && CriticityList.Exists(match => match.Origin.Equals(agentDestinationOfInfluence)))
            {
                CriticityList.RemoveAll(match => match.Origin.Equals(agentDestinationOfInfluence));
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public virtual void Reset()
        {
            // Any exception during the reset is logged and not rethrown, which can leave the agent
            // partly reset.
            try
            {
                this.ValueFinal = float.NaN;
                this.CriticityMax.Reset();
                Diagnostics.Assert(CriticityList != null);
                // Intensities are zeroed so stale criticities from the last cycle cannot win the
                // next selection.
                for (int i = 0; i < this.CriticityList.Count; i++)
                {
                    CriticityList[i].Intensity = 0;
                }

                this.ComputeInitValue();

                // A NaN ValueInit fails both comparisons and passes through here untouched, so the
                // check below handles it. Example: with range [2, 8], an init of 10 is clamped to
                // 8.
                if (this.ValueInit < this.ValueMin || this.ValueInit > this.ValueMax)
                {
                    Diagnostics.LogWarning("The computed init value of agent {3} is out of range. {0} not in [{1},{2}].", this.ValueInit, this.ValueMin, this.ValueMax, this.Name);
                    this.ValueInit = Mathf.Clamp(this.ValueInit, this.ValueMin, this.ValueMax);
                }

                if (float.IsNaN(ValueInit))
                {
                    Diagnostics.LogError("The computed init value of agent {0} (context: {1}) is NaN it will be forced to 0.",this.Name,ContextObject!=null?ContextObject.ToString():"null");
                    // A NaN init becomes 0 clamped into range, so a range of [2, 8] gives 2.
                    this.ValueInit =Mathf.Clamp(0, this.ValueMin, this.ValueMax);
                }

                for (int i = 0; i < this.InfluenceList.Count; i++)
                {
                    InfluenceList[i].Reset();
                }

                // Value starts from the cleaned init value, and the tracker step returns to its
                // middle size for the new cycle.
                this.Value = Mathf.Clamp(this.ValueInit, this.ValueMin, this.ValueMax);

                this.ResetAdaptativeValueTracker();
                this.Enable = true;
            }
            catch (Exception ex)
            {
                Diagnostics.LogError("Agent error. {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Runs the AMAS algorithm.
        /// </summary>
        public void Run()
        {
            // The order matters. The agent's own criticity needs the fresh Value. Selection needs
            // every criticity, including those received through OnInfluenceRefreshed since the
            // last Run. The adjustment follows the selected trend, and feedback is sent from that
            // same selection before ValueFinal records the result.
            this.ComputeValue();
            this.ComputeMyCriticity();
            this.SelectCriticityMax();
            this.AdjustValueWithAdaptativeValueTracker();
            this.ComputeInfluenceFeedback();
            this.ValueFinal = this.Value;
        }

        /// <summary>
        /// Computes the init value.
        /// </summary>
        protected virtual void ComputeInitValue()
        {
            // Subclasses override this to supply a starting value; the base gives 0, which Reset
            // then clamps into range.
            this.ValueInit = 0;
        }

        /// <summary>
        /// Computes the value.
        /// </summary>
        protected virtual void ComputeValue()
        {
        }

        private void ComputeInfluenceFeedback()
        {
            Diagnostics.Assert(CriticityMax != null);
            // When no criticity origin was selected there is no feedback to send to influencing
            // agents.
            if (CriticityMax.Origin == null)
            {
                return;
            }

            Diagnostics.Assert(influenceModule != null);
            // Raises one event per stored influence; each call names that influence's origin as
            // owner, so only that agent records the feedback.
            for (int index = 0; index < influenceModule.Count; index++)
            {
                IInfluence influence = influenceModule[index];
                Diagnostics.Assert(influence != null);
                RefreshInfluence(influence.Origin, CriticityMax);
            }
        }

        private void ComputeMyCriticity()
        {
            // Maps Value into the curve's 0 to 1 domain: with range [0, 10] and Value 5 the curve
            // is read at 0.5, and the slope on each side is estimated from samples 0.001 away.
            float percentValue = Mathf.Clamp(this.Value, this.ValueMin, this.ValueMax);
            float valueRange = this.ValueMax - this.ValueMin;
            percentValue = (percentValue - this.ValueMin) / valueRange;

            Diagnostics.Assert(this.ConstraintCurve != null);
            float value = this.ConstraintCurve.Evaluate(percentValue);

            float leftValue = this.ConstraintCurve.Evaluate(percentValue - 0.001f);
            float rightValue = this.ConstraintCurve.Evaluate(percentValue + 0.001f);
            float leftSlope = leftValue - value;
            float rightSlope = rightValue - value;
            float computedLeftSlope = leftSlope / -0.001f;
            float computedRightSlope = rightSlope / 0.001f;
            float trend = 0;
            // Opposite slopes mark a peak or valley, where trend is 0. A rising curve gives -1,
            // telling the tracker to lower the value, a falling curve gives 1, and a flat spot
            // leaves 0. Example: samples 0.4, 0.5 and 0.6 at 0.499, 0.5 and 0.501 give slopes 100
            // and 100, so trend is -1.
            if ((computedLeftSlope * computedRightSlope) < 0)
            {
                trend = 0;
            }
            else if ((computedLeftSlope > 0 && computedRightSlope >= 0) || (computedLeftSlope >= 0 && computedRightSlope > 0))
            {
                trend = -1;
            }
            else if ((computedLeftSlope < 0 && computedRightSlope <= 0) || (computedLeftSlope <= 0 && computedRightSlope < 0))
            {
                trend = 1;
            }

            // The intensity is limited to [0, 1] only after the trend has been taken from the
            // unclamped samples.
            value = Mathf.Clamp01(value);

            Diagnostics.Assert(this.CriticityList != null);
            for (int i = 0; i < this.CriticityList.Count; i++)
            {
                ICriticity criticity = this.CriticityList[i];
                Diagnostics.Assert(criticity != null && criticity.Origin != null);
                // Only the entry keyed by this agent receives the result; the assertion fires when
                // the loop reaches the last entry without finding it.
                if (criticity.Origin.Equals(this))
                {
                    criticity.Intensity = value;
                    criticity.Trend = trend;
                    break;
                }

                Diagnostics.Assert(i != this.CriticityList.Count - 1);
            }
        }

        /// <summary>
        /// Called when influence is refreshed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="influenceIntensity">The influence intensity.</param>
        /// <param name="influenceTrend">The influence trend.</param>
        private void OnInfluenceRefreshed(object sender, Agent owner, float influenceIntensity, float influenceTrend)
        {
            // Every origin subscribed to the sender's event is called; the owner check keeps all
            // but the named origin from changing anything. The matching entry is the one keyed by
            // the sender, created by AddCriticity during AddInfluence.
            Agent agent = sender as Agent;
            Diagnostics.Assert(agent != null);
            if (Equals(owner))
            {
                Diagnostics.Assert(CriticityList != null);
                for (int i = 0; i < this.CriticityList.Count; i++)
                {
                    ICriticity criticite = this.CriticityList[i];
                    Diagnostics.Assert(criticite != null && criticite.Origin != null);
                    if (criticite.Origin.Equals(sender as Agent))
                    {
                        criticite.Intensity = influenceIntensity;
                        criticite.Trend = influenceTrend;
                        break;
                    }

                    Diagnostics.Assert(i != this.CriticityList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Refreshes the influence.
        /// </summary>
        /// <param name="agentOwner">The agentOwner.</param>
        /// <param name="maxCriticity">The maximum criticity.</param>
        /// <exception cref="ArgumentNullException">agentOwner is null.</exception>
        private void RefreshInfluence(Agent agentOwner, ICriticity maxCriticity)
        {
            if (agentOwner == null)
            {
                throw new ArgumentNullException("agentOwner");
            }

            Diagnostics.Assert(influenceModule != null);
            // Finds the first influence whose origin equals agentOwner; its back-propagation
            // methods turn this agent's maximum criticity into the intensity and trend passed to
            // the owner.
            IInfluence influence = null;
            for (int i = 0; i < influenceModule.Count; i++)
            {
                if (influenceModule[i].Origin.Equals(agentOwner))
                {
                    influence = influenceModule[i];
                    break;
                }
            }

            if (influence == null)
            {
                Diagnostics.LogError("Influence Owner " + agentOwner.Path + "doens't exist ");
            }

            // The handler is copied to a local before the null check, the usual pattern for
            // raising an event.
            var handler = InfluenceRefreshed;
            if (handler != null && maxCriticity != null)
            {
                handler(this, agentOwner, influence.GetBackpropagationIntensity(maxCriticity), influence.GetBackpropagationTrend(maxCriticity));
            }
        }

        /// <summary>
        /// Selects the criticity max.
        /// </summary>
        private void SelectCriticityMax()
        {
            Diagnostics.Assert(CriticityList != null);
            // Copies the strongest entry into CriticityMax; only a strictly greater intensity
            // replaces the current pick, so on a tie the earliest entry in the list wins.
            if (this.CriticityList.Count == 0)
            {
                return;
            }

            Diagnostics.Assert(this.CriticityMax != null && this.CriticityList[0] != null);
            this.CriticityMax.Intensity = this.CriticityList[0].Intensity;
            this.CriticityMax.Trend = this.CriticityList[0].Trend;
            this.CriticityMax.Origin = this.CriticityList[0].Origin;

            Diagnostics.Assert(this.CriticityMax != null);

            for (int i = 1; i < this.CriticityList.Count; i++)
            {
                ICriticity criticity = this.CriticityList[i];
                Diagnostics.Assert(criticity != null);
                if (criticity.Intensity > this.CriticityMax.Intensity)
                {
                    this.CriticityMax.Intensity = criticity.Intensity;
                    this.CriticityMax.Trend = criticity.Trend;
                    this.CriticityMax.Origin = criticity.Origin;
                }
            }

            // A maximum with near-zero intensity counts as no criticity, and CriticityMax is
            // reset.
            if (System.Math.Abs(this.CriticityMax.Intensity) < float.Epsilon)
            {
                this.CriticityMax.Reset();
            }

            Diagnostics.Assert(CriticityList != null);
            // All intensities are zeroed after selection, so each Run chooses only from values
            // written since the previous Run by ComputeMyCriticity and OnInfluenceRefreshed.
            for (int i = 0; i < CriticityList.Count; i++)
            {
                Diagnostics.Assert(CriticityList[i] != null);
                CriticityList[i].Intensity = 0;
            }
        }

        #endregion
    }
}
