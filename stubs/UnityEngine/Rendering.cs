// Stand-in for the parts of the Unity engine that draw, play effects and take debug drawing (the Unity engine).
// Nothing is drawn: these keep the values the game sets.
namespace UnityEngine
{
	// A perspective camera looking down its transform's forward.
	public class Camera : Behaviour
	{
		const float FIELD_OF_VIEW = 60f;

		// The first enabled camera on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine._objects)
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled && go.activeInHierarchy)
						return c;
				}
				return null;
			}
		}

		static float HalfHeightAtOne { get { return Mathf.Sin(FIELD_OF_VIEW * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(FIELD_OF_VIEW * 0.5f * Mathf.Deg2Rad); } }
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		// x and y from 0 to 1 across the view, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 d = transform.InverseTransformDirection(position - transform.position);
			if (d.z == 0f)
				return new Vector3(0.5f, 0.5f, 0f);
			float h = d.z * HalfHeightAtOne;
			return new Vector3(0.5f + d.x / (h * Aspect) * 0.5f, 0.5f + d.y / h * 0.5f, d.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = position.z * HalfHeightAtOne;
			Vector3 d = new Vector3((position.x - 0.5f) * 2f * h * Aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.TransformDirection(d);
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
		public Material sharedMaterial { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object { }

	public sealed class Texture2D : Texture
	{
		// A placeholder has no pixels to encode.
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public Color[] colors { get; set; }
		public int[] triangles { get; set; }

		public void RecalculateBounds() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		public float duration { get; internal set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public void Play() { }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	public sealed class Animation : Behaviour, System.Collections.IEnumerable
	{
		public AnimationClip clip { get; set; }
		public bool Play() { return clip != null; }
		public void Rewind() { }

		public System.Collections.IEnumerator GetEnumerator() { yield break; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public enum TextClipping
	{
		Overflow,
		Clip
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextClipping clipping { get; set; }
	}

	public static class GUI
	{
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}
}
