// Stand-in for the HOTween tweening plug-in (Holoville.HOTween) and its path component (the plug-in is not available here).
// Tweens move a Vector3 property (a Transform's position) over scaled time, to a point or along a path of
// straight segments; they advance each frame in the engine's loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear
	}

	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	public class TweenParms
	{
		internal string property;
		internal object endValue;
		internal bool relative;
		internal TweenDelegate.TweenCallback onComplete;

		public TweenParms Prop(string propertyName, object endValue)
		{
			return Prop(propertyName, endValue, false);
		}

		public TweenParms Prop(string propertyName, object endValue, bool isRelative)
		{
			property = propertyName;
			this.endValue = endValue;
			relative = isRelative;
			return this;
		}

		// Only linear easing exists here.
		public TweenParms Ease(EaseType easeType)
		{
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}
	}

	public class SequenceParms
	{
		internal TweenDelegate.TweenCallback onComplete;

		public SequenceParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}
	}

	public abstract class ABSTweenComponent
	{
		// False pauses the tween.
		public bool enabled = true;
		internal TweenDelegate.TweenCallback onComplete;
		internal float elapsed;
		internal bool finished, killed;

		public abstract float duration { get; }

		internal abstract void Goto(float time);

		internal void Advance(float dt)
		{
			if (enabled && !finished && !killed)
			{
				elapsed += dt;
				Goto(Math.Min(elapsed, duration));
				if (elapsed >= duration && !killed)
				{
					Finish();
				}
			}
		}

		internal void Finish()
		{
			finished = true;
			onComplete?.Invoke();
		}

		public void Play()
		{
			HOTween.Add(this);
		}

		// Jumps to the end and runs OnComplete.
		public void Complete()
		{
			if (!finished && !killed)
			{
				elapsed = duration;
				Goto(duration);
				Finish();
			}
		}

		public void Kill()
		{
			killed = true;
		}
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly PropertyInfo property;
		readonly TweenParms parms;
		readonly float length;
		Vector3[] points;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			length = duration;
			this.parms = parms;
			onComplete = parms.onComplete;
			property = target.GetType().GetProperty(parms.property);
		}

		public override float duration { get { return length; } }

		// The start is taken when the tween first moves (in a sequence: when its turn comes).
		internal override void Goto(float time)
		{
			if (target is UnityEngine.Object o && o == null)
			{
				killed = true;
				return;
			}
			if (points == null)
			{
				var start = (Vector3)property.GetValue(target);
				Vector3 offset = parms.relative ? start : Vector3.zero;
				IEnumerable<Vector3> ends = parms.endValue is PlugVector3Path path ? path.points : new[] { (Vector3)parms.endValue };
				points = ends.Select(p => p + offset).Prepend(start).ToArray();
			}
			property.SetValue(target, PointAt(length > 0 ? time / length : 1));
		}

		// The point at this fraction of the path's length.
		Vector3 PointAt(float fraction)
		{
			float total = 0;
			for (int i = 1; i < points.Length; i++)
			{
				total += Vector3.Distance(points[i - 1], points[i]);
			}
			float left = Mathf.Clamp01(fraction) * total;
			for (int i = 1; i < points.Length; i++)
			{
				float segment = Vector3.Distance(points[i - 1], points[i]);
				if (left <= segment && segment > 0)
				{
					return Vector3.Lerp(points[i - 1], points[i], left / segment);
				}
				left -= segment;
			}
			return points[points.Length - 1];
		}
	}

	// Plays its tweens one after another once Play is called.
	public class Sequence : ABSTweenComponent
	{
		readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();

		public Sequence(SequenceParms parms)
		{
			onComplete = parms.onComplete;
		}

		public override float duration { get { return items.Sum(i => i.duration); } }

		public Sequence Append(ABSTweenComponent item)
		{
			HOTween.running.Remove(item);
			items.Add(item);
			return this;
		}

		internal override void Goto(float time)
		{
			float offset = 0;
			foreach (ABSTweenComponent item in items)
			{
				if (time < offset)
				{
					break;
				}
				if (!item.finished && !item.killed)
				{
					item.elapsed = Math.Min(time - offset, item.duration);
					item.Goto(item.elapsed);
					if (time - offset >= item.duration)
					{
						item.Finish();
					}
				}
				offset += item.duration;
			}
		}
	}

	public static class HOTween
	{
		internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

		static HOTween()
		{
			EngineHost.FrameUpdate += Update;
			EngineHost.Resetting += running.Clear;
		}

		// Starts at once.
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var t = new Tweener(target, duration, parms);
			Add(t);
			return t;
		}

		// Kills every running tween and sequence.
		public static void Kill()
		{
			running.ForEach(t => t.Kill());
			running.Clear();
		}

		internal static void Add(ABSTweenComponent t)
		{
			if (!running.Contains(t))
			{
				running.Add(t);
			}
		}

		static void Update()
		{
			foreach (ABSTweenComponent t in running.ToList())
			{
				t.Advance(Time.deltaTime);
			}
			running.RemoveAll(t => t.finished || t.killed);
		}
	}

	// The path component as the single-player ball names it; add this one so both names find it.
	public class HOPath : Path.HOPath
	{
	}
}

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path
	{
		internal readonly Vector3[] points;

		public PlugVector3Path(Vector3[] points)
		{
			this.points = points;
		}
	}
}

namespace Holoville.HOTween.Path
{
	// Holds a path's waypoints (set by the host as the editor would).
	public class HOPath : MonoBehaviour
	{
		public List<Vector3> waypoints = new List<Vector3>();

		public PlugVector3Path MakePlugVector3Path()
		{
			return new PlugVector3Path(waypoints.ToArray());
		}
	}
}
