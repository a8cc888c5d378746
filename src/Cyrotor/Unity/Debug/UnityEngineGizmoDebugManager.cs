/*
 * Queues debug drawing requests as small structs and replays them through Unity's Gizmos API in
 * DrawGizmos, which then empties the queue, so each request is drawn by one DrawGizmos call.
 * Gizmos draws only inside Unity's gizmo callbacks, so requests made elsewhere wait in the queue
 * until DrawGizmos runs from such a callback.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Cyrotor.Unity.Debug
{
	[Diagnostics.Tag("Debug")]
	public class UnityEngineGizmoDebugManager : I3DDebugService
	{

		/// <summary>
		/// Pending requests in the order they were added. Each struct is boxed when it is stored as
		/// IDebugDisplayer, and requests keep piling up until DrawGizmos runs.
		/// </summary>
		private List<IDebugDisplayer> debugDisplayers = new List<IDebugDisplayer>();

		public void DrawGizmos()
		{
			Diagnostics.Assert(this.debugDisplayers != null);
			foreach (IDebugDisplayer debugDisplayer in this.debugDisplayers)
			{
				Diagnostics.Assert(debugDisplayer != null);
				debugDisplayer.DrawDebug();
			}
			// Cleared after replay, so a request shows once; re-add it before every DrawGizmos
			// call to keep it visible.
			this.debugDisplayers.Clear();
		}

		public void DrawIcon(Vector3 center, string name, bool allowScaling = true)
		{
			Diagnostics.Assert(this.debugDisplayers != null);
			this.debugDisplayers.Add(new UnityEngineGizmoDebugManager.DrawIconDisplayer(center, name, allowScaling));
		}

		public void DrawLine(Vector3 from, Vector3 to, Color color)
		{
			Diagnostics.Assert(this.debugDisplayers != null);
			this.debugDisplayers.Add(new UnityEngineGizmoDebugManager.DrawLineDisplayer(from, to, color));
		}

		public void DrawSphere(Vector3 center, float radius, Color color)
		{
			Diagnostics.Assert(this.debugDisplayers != null);
			this.debugDisplayers.Add(new UnityEngineGizmoDebugManager.DrawSphereDisplayer(center, radius, color));
		}

		public void DrawWireCube(Vector3 center, Vector3 size, Color color)
		{
			Diagnostics.Assert(this.debugDisplayers != null);
			this.debugDisplayers.Add(new UnityEngineGizmoDebugManager.DrawWireCubeDisplayer(center, size, color));
		}

		public void DrawWireSphere(Vector3 center, float radius, Color color)
		{
			Diagnostics.Assert(this.debugDisplayers != null);
			this.debugDisplayers.Add(new UnityEngineGizmoDebugManager.DrawWireSphereDisplayer(center, radius, color));
		}

		private struct DrawIconDisplayer : IDebugDisplayer
		{
			private readonly bool allowScaling;

			private readonly Vector3 center;

			private readonly string name;

			public DrawIconDisplayer(Vector3 center, string name, bool allowScaling)
			{
				this.center = center;
				this.name = name;
				this.allowScaling = allowScaling;
			}

			public void DrawDebug()
			{
				// name and allowScaling pass straight to Gizmos.DrawIcon, which looks up name as
				// an icon file name.
				Gizmos.DrawIcon(this.center, this.name, this.allowScaling);
			}
		}

		private struct DrawLineDisplayer : IDebugDisplayer
		{
			private readonly Color color;

			private readonly Vector3 from;

			private readonly Vector3 to;

			public DrawLineDisplayer(Vector3 from, Vector3 to, Color color)
			{
				this.from = from;
				this.to = to;
				this.color = color;
			}

			public void DrawDebug()
			{
				// Gizmos.color is global state, so it is saved, set for this line and restored,
				// leaving later gizmo code unaffected. The other displayers use the same pattern.
				Color color = Gizmos.color;
				Gizmos.color = this.color;
				Gizmos.DrawLine(this.from, this.to);
				Gizmos.color = color;
			}
		}

		private struct DrawSphereDisplayer : IDebugDisplayer
		{
			private readonly Vector3 center;

			private readonly Color color;

			private readonly float radius;

			public DrawSphereDisplayer(Vector3 center, float radius, Color color)
			{
				this.center = center;
				this.radius = radius;
				this.color = color;
			}

			public void DrawDebug()
			{
				Color color = Gizmos.color;
				Gizmos.color = this.color;
				Gizmos.DrawSphere(this.center, this.radius);
				Gizmos.color = color;
			}
		}

		private struct DrawWireCubeDisplayer : IDebugDisplayer
		{
			private readonly Vector3 center;

			private readonly Color color;

			private readonly Vector3 size;

			public DrawWireCubeDisplayer(Vector3 center, Vector3 size, Color color)
			{
				this.center = center;
				this.size = size;
				this.color = color;
			}

			public void DrawDebug()
			{
				Color color = Gizmos.color;
				Gizmos.color = this.color;
				Gizmos.DrawWireCube(this.center, this.size);
				Gizmos.color = color;
			}
		}

		private struct DrawWireSphereDisplayer : IDebugDisplayer
		{
			private readonly Vector3 center;

			private readonly Color color;

			private readonly float radius;

			public DrawWireSphereDisplayer(Vector3 center, float radius, Color color)
			{
				this.center = center;
				this.radius = radius;
				this.color = color;
			}

			public void DrawDebug()
			{
				Color color = Gizmos.color;
				Gizmos.color = this.color;
				Gizmos.DrawWireSphere(this.center, this.radius);
				Gizmos.color = color;
			}
		}
	}
}
