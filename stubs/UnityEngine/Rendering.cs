// Stand-in for Unity's rendering side (renderers, meshes, materials, cameras, particles, terrain, screen, quality, cursor, GUI, gizmos): plain holders that keep what is set and give it back; a camera casts rays through screen points; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material materialValue;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// The first read makes a fresh white Material, where Unity returns an instance copied from
		/// the renderer's shared material.
		/// </summary>
		public Material material { get { return materialValue ?? (materialValue = new Material()); } set { materialValue = value; } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These getters hand out the stored arrays themselves, where Unity's return copies, so
		/// changing an element here changes the mesh.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public int subMeshCount { get; set; } = 1;

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void MarkDynamic() { }
		public void RecalculateNormals() { }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public void SetFloat(string propertyName, float value) { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

		/// <summary>The ray from the camera through the screen point, for a perspective view whose vertical angle is fieldOfView.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float perPixel = System.MathF.Tan(fieldOfView * Mathf.PI / 360f) / (Screen.height / 2f);
			Vector3 through = new Vector3((position.x - Screen.width / 2f) * perPixel, (position.y - Screen.height / 2f) * perPixel, 1f);
			// The ray starts at the camera's position, where Unity starts it on the near clip
			// plane.
			return new Ray(transform.position, transform.rotation * through);
		}
	}

	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 1f;
		public float startDelay { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop because duration is never counted down, while a
		/// non-looping Unity system stops by itself.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; } = new TerrainData();

		/// <summary>The terrain of the loaded level, if it has one.</summary>
		public static Terrain activeTerrain { get { return FindObjectOfType<Terrain>(); } }

		/// <summary>The terrain here is flat, at its own height.</summary>
		public float SampleHeight(Vector3 worldPosition) { return 0f; }
	}

	public class TerrainData : Object
	{
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
		public PhysicMaterial physicMaterial { get; set; }
		public Vector3 GetInterpolatedNormal(float x, float y) { return Vector3.up; }
	}

	public class Font : Object
	{
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; } }

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Good", "Beautiful" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
	}

	public enum CursorMode
	{
		Auto,
		ForceSoftware
	}

	public static class Cursor
	{
		public static Texture2D texture { get; private set; }
		public static bool visible { get; set; } = true;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Label(Rect position, string text) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
