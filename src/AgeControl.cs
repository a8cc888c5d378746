/*
 * Gives every interactive UI element a shared base that bubbles input up the hierarchy. Unless
 * PropagateInteraction is off, each mouse and key handler finds the nearest ancestor AgeTransform
 * that carries an AgeControl and calls the same handler on it, so a chain of controls each get a
 * turn. Subclasses override the handlers, do their own work, then call the base to continue the
 * bubbling. NotifyChange pushes a hover/on state to the modifiers of the direct children, and that
 * is how visual feedback follows interaction. Start runs Init once per instance.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AgeTransform))]
[ExecuteInEditMode]
public class AgeControl : MonoBehaviour
{
	protected bool initialized;

	private AgeTransform privateTransform;
	[SerializeField]
	private bool propagateInteraction = true;

	/// <summary>
	/// Outside play mode the component is looked up on every access instead of being read from the
	/// cache that Awake fills.
	/// </summary>
	public AgeTransform AgeTransform
	{
		get
		{
			if (Application.isPlaying)
			{
				return privateTransform;
			}
			return GetComponent<AgeTransform>();
		}
		private set { }
	}
	public virtual bool IsKeyExclusive { get { return false; } }
	public bool PropagateInteraction
	{
		get { return propagateInteraction; }
		set
		{
			if (value != propagateInteraction)
			{
				propagateInteraction = value;
			}
		}
	}

	// Public api
	public virtual bool Contains(Vector2 localCursorPos)
	{
		return AgeTransform.Position.Contains(localCursorPos);
	}

	public virtual void FocusGain() { }

	public virtual void FocusLoss() { }

	/// <summary>
	/// The initialized flag makes a second call do nothing here.
	/// </summary>
	public virtual void Init()
	{
		if (!initialized)
		{
			initialized = true;
		}
	}

	public virtual void KeyDown()
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.KeyDown();
		}
	}

	public virtual void KeyInput()
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.KeyInput();
		}
	}

	public virtual void MouseEnter(Vector2 cursor)
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.MouseEnter(cursor);
		}
	}

	public virtual void MouseLeave(Vector2 cursor)
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
			{
				Rect parentRect;
				parent.AgeTransform.ComputeGlobalPosition(out parentRect);
				// The leave is forwarded only when the cursor is also outside the parent's global
				// rectangle, so moving from this control onto its parent's surrounding area does
				// not end the parent's hover.
				if (!parentRect.Contains(cursor))
					parent.MouseLeave(cursor);
			}
		}
	}

	public virtual void MouseDrag(Vector2 offset)
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.MouseDrag(offset);
		}
	}

	public virtual void MouseDown(AgeMouseEventData mouseEventData)
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.MouseDown(mouseEventData);
		}
	}

	public virtual void MouseUp(AgeMouseEventData mouseEventData)
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.MouseUp(mouseEventData);
		}
	}

	public virtual void MouseWheel(float increment)
	{
		if (PropagateInteraction)
		{
			AgeControl parent = FindParentControl();
			if (parent != null)
				parent.MouseWheel(increment);
		}
	}

	public virtual void OnPositionRecomputed() { }

	public virtual void OnVisible(bool visible) { }

	#region EditorMode

	public virtual void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias) { }

	#endregion

	public virtual void UpdateFocused() { }

	protected virtual void Awake()
	{
		privateTransform = GetComponent<AgeTransform>();
	}

	/// <summary>
	/// Walks up the AgeTransform chain, skipping ancestors that have no AgeControl, and returns the
	/// first control it finds, or null once it passes the root.
	/// </summary>
	protected AgeControl FindParentControl()
	{
		AgeTransform parentTransform = AgeTransform.GetParent();
		AgeControl parentControl = null;
		bool foundParent = false;
		while (parentTransform && !foundParent)
		{
			parentControl = parentTransform.AgeControl;
			if (parentControl != null)
			{
				foundParent = true;
			}
			else
			{
				parentTransform = parentTransform.GetParent();
			}
		}
		return parentControl;
	}

	protected void OnDontPropagateInteraction()
	{
		PropagateInteraction = false;
	}

	/// <summary>
	/// Only direct children are notified, and each of their modifiers receives the state. In play
	/// mode the AgeTransform child list is used; in the editor, Unity's own child transforms are
	/// used.
	/// </summary>
	protected void NotifyChange(AgeControlInteractionState state)
	{
		if (Application.isPlaying)
		{
			List<AgeTransform> childTransforms = AgeTransform.GetChildren();
			for (int il = 0; il < childTransforms.Count; il++)
			{
				if (childTransforms[il].AgeModifiers != null)
				{
					for (int jl = 0; jl < childTransforms[il].AgeModifiers.Length; jl++)
					{
						childTransforms[il].AgeModifiers[jl].OnUpdateInteraction(state);
					}
				}
			}
		}
		else
		{
			foreach (Transform child in transform)
			{
				AgeTransform childTransform = child.GetComponent<AgeTransform>();
				if (childTransform.AgeModifiers != null)
				{
					for (int jl = 0; jl < childTransform.AgeModifiers.Length; jl++)
					{
						childTransform.AgeModifiers[jl].OnUpdateInteraction(state);
					}
				}
			}
		}
	}

	protected void Start()
	{
		Init();
	}

	public struct AgeControlInteractionState
	{
		public bool Hover;
		public bool On;
	}
}
