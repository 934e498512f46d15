// Stand-in for the Unity engine: plain components that keep what they are told, so the host and
// its tests can read it back; the camera's orthographic projection; GUI labels and UI buttons.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class Sprite : Object { }

	public sealed class AudioClip : Object { }

	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public sealed class TrailRenderer : Renderer { }

	public sealed class ParticleSystem : Component
	{
		public int particleCount;

		public void Emit(int count) { particleCount += count; }
	}

	/// <summary>A trigger is a bool parameter that SetTrigger sets, as GetBool reads it.</summary>
	public sealed class Animator : Behaviour
	{
		Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = true; }

		public bool GetBool(string name)
		{
			bool value;
			return parameters.TryGetValue(name, out value) && value;
		}
	}

	public sealed class AnimationState
	{
		public float speed = 1f;
	}

	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
				return state;
			}
		}

		/// <summary>
		/// CrossFade does nothing in this stub, whereas Unity fades to the named animation.
		/// </summary>
		public void CrossFade(string animation) { }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public bool isPlaying;

		public void Play() { isPlaying = true; }

		/// <summary>
		/// This stub plays nothing and only records the clip in Host.ClipsPlayedAtPoint. Unity
		/// plays the clip from a temporary object at the position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Host.ClipsPlayedAtPoint.Add(clip); }
	}

	/// <summary>
	/// Orthographic, looking along its forward axis; its aspect is the screen's.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>
		/// Read-only here and always the screen's ratio, whereas Unity lets a script set it.
		/// </summary>
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled) return camera;
				}
				return null;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			float height = orthographicSize * 2f;
			return transform.position
				+ r * Vector3.right * ((position.x - 0.5f) * height * aspect)
				+ r * Vector3.up * ((position.y - 0.5f) * height)
				+ r * Vector3.forward * position.z;
		}
	}

	public enum TextAnchor
	{
		UpperLeft
	}

	public sealed class GUIStyleState
	{
		public Color textColor;
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>
		/// Draws nothing and ignores position and style, only recording the text in Host.GuiLabels.
		/// Unity draws the label.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Host.GuiLabels.Add(text); }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction listeners;

		public void AddListener(UnityAction call) { listeners += call; }

		public void Invoke()
		{
			if (listeners != null) listeners();
		}
	}
}

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
