// Replacement for Rotorz.PixelCameraKit's PixelCamera: it moves the camera on its object and
// tells the world size of the orthographic view.
using UnityEngine;

namespace Rotorz.PixelCameraKit
{
	[RequireComponent(typeof(Camera))]
	public class PixelCamera : MonoBehaviour
	{
		static PixelCamera mainInstance;

		/// <summary>The most recently awoken pixel camera.</summary>
		public static PixelCamera MainInstance { get { return mainInstance; } }

		public Vector3 Position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Vector2 ViewportSizeInWorld
		{
			get
			{
				Camera camera = GetComponent<Camera>();
				float height = camera.orthographicSize * 2f;
				return new Vector2(height * camera.aspect, height);
			}
		}

		void Awake()
		{
			mainInstance = this;
		}
	}
}
