// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): camera targets, cinematics, shake, transitions and trigger influence.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D {
	public class CameraTarget {
		public Transform TargetTransform;
	}

	public class ProCamera2D : MonoBehaviour {
		public List<CameraTarget> CameraTargets = new List<CameraTarget>();

		public CameraTarget AddCameraTarget (Transform targetTransform) {
			CameraTarget target = new CameraTarget { TargetTransform = targetTransform };
			CameraTargets.Add(target);
			return target;
		}
	}

	public class CinematicTarget {
		public Transform TargetTransform;
		public float EaseInDuration;
		public float HoldDuration;
		public float Zoom;
	}

	// Playing lasts the targets' ease-in plus hold times (scaled time); a negative hold lasts until Stop.
	public class ProCamera2DCinematics : MonoBehaviour {
		public List<CinematicTarget> CinematicTargets = new List<CinematicTarget>();
		bool playing;
		float startTime;

		public bool IsPlaying {
			get {
				if (!playing) return false;
				float total = 0f;
				foreach (CinematicTarget t in CinematicTargets) {
					if (t.HoldDuration < 0f) return true;
					total += t.EaseInDuration + t.HoldDuration;
				}
				if (Time.time - startTime < total) return true;
				playing = false;
				return false;
			}
		}

		public void AddCinematicTarget (Transform targetTransform, float easeInDuration = 1f, float holdDuration = 1f, float zoom = 1f) {
			CinematicTargets.Add(new CinematicTarget { TargetTransform = targetTransform, EaseInDuration = easeInDuration, HoldDuration = holdDuration, Zoom = zoom });
		}

		public void Play () {
			playing = true;
			startTime = Time.time;
		}

		public void Stop () {
			playing = false;
		}
	}

	public class ProCamera2DShake : MonoBehaviour {
		public bool shaking;

		/// <summary>
		/// Only sets the flag and ignores presetIndex, where ProCamera2D shakes the camera with
		/// that preset.
		/// </summary>
		public void Shake (int presetIndex) {
			shaking = true;
		}

		public void StopShaking () {
			shaking = false;
		}
	}

	public class ProCamera2DTransitionsFX : MonoBehaviour {
		/// <summary>
		/// Empty here, where ProCamera2D plays the enter transition.
		/// </summary>
		public void TransitionEnter () { }
	}

	public class ProCamera2DTriggerInfluence : MonoBehaviour {
		public float ExclusiveInfluencePercentage = 0.25f;
	}
}
