// Stand-in for Unity's math types (vectors, Quaternion, Mathf, Color, Rect, Bounds, Ray, AnimationCurve, Random): real arithmetic.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public void Set(float newX, float newY)
		{
			x = newX;
			y = newY;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (a - b).magnitude;
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object other)
		{
			return other is Vector2 && x.Equals(((Vector2)other).x) && y.Equals(((Vector2)other).y);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1E-05f ? this / m : zero;
			}
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		public static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (!(other is Vector3))
				return false;
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

	}

	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			return AxisRotation(0f, 1f, 0f, y) * AxisRotation(1f, 0f, 0f, x) * AxisRotation(0f, 0f, 1f, z);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		static Quaternion AxisRotation(float ax, float ay, float az, float degrees)
		{
			double half = degrees * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
		}

		public Vector3 eulerAngles
		{
			get
			{
				float m02 = 2f * (x * z + y * w);
				float m12 = 2f * (y * z - x * w);
				float m22 = 1f - 2f * (x * x + y * y);
				float m10 = 2f * (x * y + z * w);
				float m11 = 1f - 2f * (x * x + z * z);
				float m00 = 1f - 2f * (y * y + z * z);
				float m20 = 2f * (x * z - y * w);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ex = m12 < 0f ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(Degrees360(ex), Degrees360(ey), Degrees360(ez));
			}
		}

		static float Degrees360(double radians)
		{
			double d = radians * 180.0 / Math.PI;
			d %= 360.0;
			if (d <= 0.0)
				d += 360.0;
			return d >= 359.99995 ? 0f : (float)d;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			// A zero forward vector gives identity here without logging anything, unlike Unity,
			// which also logs that the look rotation viewing vector is zero.
			if (forward.sqrMagnitude < 1E-10f)
				return identity;
			Vector3 zAxis = forward.normalized;
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			if (xAxis.sqrMagnitude < 1E-10f)
				xAxis = Vector3.Cross(Math.Abs(zAxis.x) < 0.9f ? Vector3.right : Vector3.forward, zAxis);
			xAxis = xAxis.normalized;
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			return FromBasis(xAxis, yAxis, zAxis);
		}

		static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
		{
			float m00 = c0.x, m10 = c0.y, m20 = c0.z;
			float m01 = c1.x, m11 = c1.y, m21 = c1.z;
			float m02 = c2.x, m12 = c2.y, m22 = c2.z;
			float trace = m00 + m11 + m22;
			float s;
			if (trace > 0f)
			{
				s = (float)Math.Sqrt(trace + 1f) * 2f;
				return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			if (m00 > m11 && m00 > m22)
			{
				s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			if (m11 > m22)
			{
				s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
			return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			Quaternion r = new Quaternion(
				a.x + (sign * b.x - a.x) * t,
				a.y + (sign * b.y - a.y) * t,
				a.z + (sign * b.z - a.z) * t,
				a.w + (sign * b.w - a.w) * t);
			float n = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion(r.x / n, r.y / n, r.z / n, r.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}
	}

	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

		public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
		{
			float max = Math.Max(rgbColor.r, Math.Max(rgbColor.g, rgbColor.b));
			float min = Math.Min(rgbColor.r, Math.Min(rgbColor.g, rgbColor.b));
			float delta = max - min;
			V = max;
			S = max > 0f ? delta / max : 0f;
			if (delta <= 0f)
			{
				H = 0f;
				return;
			}
			float h;
			if (max == rgbColor.r)
				h = (rgbColor.g - rgbColor.b) / delta;
			else if (max == rgbColor.g)
				h = 2f + (rgbColor.b - rgbColor.r) / delta;
			else
				h = 4f + (rgbColor.r - rgbColor.g) / delta;
			h /= 6f;
			if (h < 0f)
				h += 1f;
			H = h;
		}

		public static Color HSVToRGB(float H, float S, float V)
		{
			float h = (H - (float)Math.Floor(H)) * 6f;
			int sector = (int)Math.Floor(h) % 6;
			float f = h - (float)Math.Floor(h);
			float p = V * (1f - S);
			float q = V * (1f - S * f);
			float t = V * (1f - S * (1f - f));
			switch (sector)
			{
				case 0: return new Color(V, t, p);
				case 1: return new Color(q, V, p);
				case 2: return new Color(p, V, t);
				case 3: return new Color(p, q, V);
				case 4: return new Color(t, p, V);
				default: return new Color(V, p, q);
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return Math.Min(x, x + width); } }
		public float xMax { get { return Math.Max(x, x + width); } }
		public float yMin { get { return Math.Min(y, y + height); } }
		public float yMax { get { return Math.Max(y, y + height); } }
		public Vector2 size { get { return new Vector2(width, height); } }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds other)
		{
			SetMinMax(Vector3.Min(min, other.min), Vector3.Max(max, other.max));
		}

		void SetMinMax(Vector3 lo, Vector3 hi)
		{
			extents = (hi - lo) * 0.5f;
			center = lo + extents;
		}

		public bool IntersectRay(Ray ray, out float distance)
		{
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				double t1 = (lo[i] - o[i]) / (double)d[i];
				double t2 = (hi[i] - o[i]) / (double)d[i];
				if (t1 > t2)
				{
					double swap = t1;
					t1 = t2;
					t2 = swap;
				}
				tNear = Math.Max(tNear, t1);
				tFar = Math.Min(tFar, t2);
			}
			if (tNear > tFar || tFar < 0.0)
			{
				distance = 0f;
				return false;
			}
			distance = (float)Math.Max(tNear, 0.0);
			return true;
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve()
		{
			keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
			Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			if (time >= keys[keys.Length - 1].time)
				return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < time)
				i++;
			Keyframe k0 = keys[i - 1];
			Keyframe k1 = keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value
				+ (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value
				+ (s3 - s2) * k1.inTangent * dt;
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		/// <summary>
		/// System.Random.NextDouble never returns 1, so this value stays below 1, unlike Unity,
		/// whose Random.value can return 1.0.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }

		public static int Range(int min, int max)
		{
			return max > min ? generator.Next(min, max) : min;
		}

		public static float Range(float min, float max)
		{
			// The result never reaches max, unlike Unity, whose float Range can return max.
			return min + (max - min) * (float)generator.NextDouble();
		}
	}
}
