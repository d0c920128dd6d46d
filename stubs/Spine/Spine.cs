// Stand-in for the Spine runtime (skeletal animation data and playback, not available here): named
// animations with a length and timed events, set on a SkeletonAnimation by whoever builds the prefab;
// AnimationState plays them by name, raising Event for each event reached and Complete at the end.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class EventData
	{
		public EventData(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public class Event
	{
		public Event(EventData data, float time, string stringValue) { Data = data; Time = time; String = stringValue; }
		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public string String { get; private set; }
	}

	public class Animation
	{
		public Animation(string name, float duration, params Event[] events)
		{
			Name = name;
			Duration = duration;
			Events = new List<Event>(events ?? new Event[0]);
		}
		public string Name { get; private set; }
		public float Duration { get; private set; }
		public List<Event> Events { get; private set; }
	}

	public class AnimationState
	{
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		class Track
		{
			public Animation anim;
			public List<Event> events;
			public bool loop;
			public float time;
			public int next, loops;
		}

		readonly List<Animation> animations;
		readonly Dictionary<int, Track> tracks = new Dictionary<int, Track>();

		public AnimationState(List<Animation> animations)
		{
			this.animations = animations ?? new List<Animation>();
		}

		// Unknown name: logs an error and the track is left as it was.
		public void SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation anim = animations.Find(a => a != null && a.Name == animationName);
			if (anim == null)
			{
				Debug.LogError("Spine: animation not found: " + animationName);
				return;
			}
			List<Event> events = new List<Event>(anim.Events);
			events.Sort((a, b) => a.Time.CompareTo(b.Time));
			tracks[trackIndex] = new Track { anim = anim, events = events, loop = loop };
		}

		public void Update(float delta)
		{
			foreach (int index in new List<int>(tracks.Keys))
			{
				Track t;
				if (!tracks.TryGetValue(index, out t)) continue;
				t.time += delta;
				// Handlers may set another animation: the old one then stops being processed.
				while (tracks.ContainsKey(index) && tracks[index] == t)
				{
					if (t.next < t.events.Count && t.events[t.next].Time <= t.time)
					{
						Event e = t.events[t.next++];
						if (Event != null) Event(this, index, e);
						continue;
					}
					if (t.time < t.anim.Duration) break;
					t.loops++;
					if (t.loop && t.anim.Duration > 0f)
					{
						t.time -= t.anim.Duration;
						t.next = 0;
					}
					else
					{
						tracks.Remove(index);
					}
					if (Complete != null) Complete(this, index, t.loops);
					if (!t.loop || t.anim.Duration <= 0f) break;
				}
			}
		}
	}
}
