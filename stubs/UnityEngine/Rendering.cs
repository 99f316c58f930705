// Stand-in for Unity's rendering types: nothing is drawn; cameras convert points with plain formulas, materials keep
// what is set on them, textures hold a real pixel array.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;
		public TransparencySortMode transparencySortMode;

		// The enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach(GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = go.GetComponent<Camera>();
					if(camera != null && camera.enabled)
						return camera;
				}
				return null;
			}
		}

		int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>
		/// Draws nothing, where Unity renders the camera's view into its target.
		/// </summary>
		public void Render()
		{
		}

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight(float depth)
		{
			if(orthographic)
				return orthographicSize;
			return depth * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			Quaternion inverse = new Quaternion(-r.x, -r.y, -r.z, r.w);
			Vector3 view = inverse * (position - transform.position);
			float halfHeight = HalfHeight(view.z);
			return new Vector3(0.5f + 0.5f * view.x / (halfHeight * aspect), 0.5f + 0.5f * view.y / halfHeight, view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
		}

		// The screen point's z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			float vx = position.x / pixelWidth, vy = position.y / pixelHeight;
			Vector3 view = new Vector3((vx - 0.5f) * 2f * halfHeight * aspect, (vy - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * view;
		}
	}

	public static class RectTransformUtility
	{
		// Where the camera's ray through the screen point meets the rectangle's plane, in the rectangle's local space.
		// With no camera (an overlay canvas) the screen point is taken as the world point.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 origin, direction;
			if(cam == null)
			{
				origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
				direction = Vector3.forward;
			}
			else
			{
				origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
				direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
			}
			Vector3 normal = rect.rotation * Vector3.forward;
			float facing = Vector3.Dot(normal, direction);
			if(Math.Abs(facing) < 1e-6f)
				return false;
			float along = Vector3.Dot(normal, rect.position - origin) / facing;
			localPoint = rect.InverseTransformPoint(origin + direction * along);
			return true;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		bool instanced;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		// As Unity: the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if(!instanced && shared != null)
				{
					Material copy = new Material(shared);
					copy.name = shared.name + " (Instance)";
					shared = copy;
					instanced = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		Vector3[] positions = new Vector3[2];

		public int positionCount
		{
			get { return positions.Length; }
			set { Array.Resize(ref positions, Math.Max(0, value)); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if(index < 0 || index >= positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}
	}

	public class TrailRenderer : Renderer
	{
		// Nothing is drawn, so there is no trail to wipe.
		public void Clear()
		{
		}
	}

	public class MeshFilter : Component
	{
		Mesh ownMesh;

		public Mesh mesh
		{
			get
			{
				if(ownMesh == null)
					ownMesh = new Mesh();
				return ownMesh;
			}
			set { ownMesh = value; }
		}
	}

	public class Mesh : Object
	{
		Vector3[] points = new Vector3[0];

		public Bounds bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])points.Clone(); }
			set { points = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public void RecalculateBounds()
		{
			if(points.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(points[0], Vector3.zero);
			foreach(Vector3 p in points)
				b.Encapsulate(p);
			bounds = b;
		}

		// Normals only matter to drawing.
		public void RecalculateNormals()
		{
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with that name, even for a name no shader has; Unity returns
		/// null when the shader isn't found.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Texture mainTexture
		{
			get
			{
				Texture texture;
				return textures.TryGetValue("_MainTex", out texture) ? texture : null;
			}
			set { textures["_MainTex"] = value; }
		}

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 offset;
			return offsets.TryGetValue(name, out offset) ? offset : new Vector2(0f, 0f);
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			offsets[name] = value;
		}

		public Vector2 GetTextureScale(string name)
		{
			Vector2 scale;
			return scales.TryGetValue(name, out scale) ? scale : new Vector2(1f, 1f);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			scales[name] = value;
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		internal int pixelWidth;
		internal int pixelHeight;

		protected Texture()
		{
		}

		public int width { get { return pixelWidth; } }
		public int height { get { return pixelHeight; } }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public int depth;
		// Nothing is ever drawn into it, so it stays blank.
		internal readonly Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			pixelWidth = width;
			pixelHeight = height;
			this.depth = depth;
			pixels = new Color[width * height];
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// mipChain is ignored and no mip levels exist, unlike Unity, which allocates a mip chain
		/// when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			pixelWidth = width;
			pixelHeight = height;
			format = textureFormat;
			pixels = new Color[width * height];
		}

		// A separate copy with its own pixels, for Object.Instantiate of a texture.
		internal Texture2D Copy()
		{
			Texture2D copy = new Texture2D(pixelWidth, pixelHeight, format, true);
			copy.name = name;
			Array.Copy(pixels, copy.pixels, pixels.Length);
			return copy;
		}

		// Coordinates outside the texture repeat, as Unity's default wrap mode does.
		int Index(int x, int y)
		{
			x %= pixelWidth;
			if(x < 0)
				x += pixelWidth;
			y %= pixelHeight;
			if(y < 0)
				y += pixelHeight;
			return y * pixelWidth + x;
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			pixels[Index(x, y)] = color;
		}

		// There is no GPU copy to update.
		public void Apply()
		{
		}

		// Copies the rectangle from the active render texture (blank: nothing is drawn) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			int x0 = (int)source.x, y0 = (int)source.y;
			for(int dy = 0; dy < (int)source.height; dy++)
			{
				for(int dx = 0; dx < (int)source.width; dx++)
				{
					int tx = destX + dx, ty = destY + dy;
					if(tx < 0 || ty < 0 || tx >= pixelWidth || ty >= pixelHeight)
						continue;
					Color c = new Color(0f, 0f, 0f, 0f);
					int sx = x0 + dx, sy = y0 + dy;
					if(from != null && sx >= 0 && sy >= 0 && sx < from.width && sy < from.height)
						c = from.pixels[sy * from.width + sx];
					pixels[ty * pixelWidth + tx] = c;
				}
			}
		}

		// A real PNG of the pixels (8-bit RGB for RGB24, RGBA otherwise); row 0 of the image is the texture's top.
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			MemoryStream raw = new MemoryStream();
			for(int row = 0; row < pixelHeight; row++)
			{
				raw.WriteByte(0);
				int y = pixelHeight - 1 - row;
				for(int x = 0; x < pixelWidth; x++)
				{
					Color c = pixels[y * pixelWidth + x];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					if(alpha)
						raw.WriteByte(ToByte(c.a));
				}
			}
			MemoryStream packed = new MemoryStream();
			using(ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				raw.WriteTo(z);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)pixelWidth);
			WriteBigEndian(header, 4, (uint)pixelHeight);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float v)
		{
			return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}

		static void WriteBigEndian(byte[] buffer, int at, uint value)
		{
			buffer[at] = (byte)(value >> 24);
			buffer[at + 1] = (byte)(value >> 16);
			buffer[at + 2] = (byte)(value >> 8);
			buffer[at + 3] = (byte)value;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			for(int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			png.Write(head, 0, 8);
			png.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length);
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFFu);
			png.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte[] data, int start, int count)
		{
			for(int i = start; i < start + count; i++)
			{
				crc ^= data[i];
				for(int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		// In pixels from the rect's bottom-left corner.
		public Vector2 pivot { get; private set; }

		// The pivot argument is normalised (0..1 of the rect).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pixelsPerUnit = pixelsPerUnit;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 centre = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(centre, size);
			}
		}
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIStyle
	{
	}

	// Keeps the last state asked for; there is no animation to run.
	public class Animator : Behaviour
	{
		string stateName;
		float normalizedTime;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
		}

		/// <summary>
		/// Switches at once: the transition duration is ignored, where Unity blends from the
		/// current state over that time.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTimeOffset;
		}

		/// <summary>
		/// layerIndex is ignored, so every layer reports the last state asked for; Unity keeps a
		/// state for each layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// normalizedTime is the value given to Play or CrossFade (negative infinity when left
			// out) and never advances, whereas Unity's grows as the state plays.
			return new AnimatorStateInfo(stateName, normalizedTime);
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;
		public readonly float normalizedTime;

		internal AnimatorStateInfo(string stateName, float normalizedTime)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
		}

		public bool IsName(string name)
		{
			return name == stateName;
		}
	}
}
