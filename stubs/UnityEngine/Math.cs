// Stand-in for the Unity engine (Vector2, Vector3, Quaternion, Matrix4x4, Mathf, Rect, Bounds,
// Random, LayerMask): plain value types with real arithmetic, as the engine's.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 one => new Vector2(1, 1);

    public float magnitude => (float) Math.Sqrt(x * x + y * y);

    public Vector2 normalized {
      get {
        var m = magnitude;
        return m > 1e-5f ? this / m : zero;
      }
    }

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
    public override int GetHashCode() => HashCode.Combine(x, y);

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override string ToString() => $"({x:F1}, {y:F1})";
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) : this(x, y, 0) { }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    public float magnitude => (float) Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => Normalize(this);

    public static Vector3 Normalize(Vector3 v) {
      var m = v.magnitude;
      return m > 1e-5f ? v / m : zero;
    }

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    public static Vector3 Cross(Vector3 a, Vector3 b) =>
      new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
    static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
      var diff = target - current;
      var dist = diff.magnitude;
      return dist <= maxDistanceDelta || dist == 0 ? target : current + diff / dist * maxDistanceDelta;
    }

    public static Vector3 ClampMagnitude(Vector3 v, float maxLength) =>
      v.magnitude > maxLength ? v.normalized * maxLength : v;

    // Critically damped spring towards target over about smoothTime seconds of the frame's
    // Time.deltaTime, as the engine's.
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) {
      smoothTime = Math.Max(0.0001f, smoothTime);
      var deltaTime = Time.deltaTime;
      var omega = 2f / smoothTime;
      var x = omega * deltaTime;
      var exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
      var change = current - target;
      var temp = (currentVelocity + change * omega) * deltaTime;
      currentVelocity = (currentVelocity - temp * omega) * exp;
      var output = target + (change + temp) * exp;
      // No overshoot past the target.
      if (Dot(target - current, output - target) > 0) {
        output = target;
        currentVelocity = (output - target) / deltaTime;
      }
      return output;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);

    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
  }

  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    // Rotates around z, then x, then y (degrees), as the engine's.
    public static Quaternion Euler(float x, float y, float z) =>
      axis(0, 1, 0, y) * axis(1, 0, 0, x) * axis(0, 0, 1, z);

    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    static Quaternion axis(float ax, float ay, float az, float degrees) {
      var half = degrees * Mathf.Deg2Rad / 2;
      var s = (float) Math.Sin(half);
      return new Quaternion(ax * s, ay * s, az * s, (float) Math.Cos(half));
    }

    public Vector3 eulerAngles {
      get {
        var sinX = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
        var ex = (float) Math.Asin(sinX);
        var ey = (float) Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
        var ez = (float) Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
        return new Vector3(deg0to360(ex), deg0to360(ey), deg0to360(ez));
      }
      set => this = Euler(value);
    }

    static float deg0to360(float radians) {
      var d = radians * Mathf.Rad2Deg % 360;
      return d < 0 ? d + 360 : d;
    }

    // Up is Vector3.up, as the engine's default.
    public static Quaternion LookRotation(Vector3 forward) {
      var f = forward.normalized;
      if (f.magnitude < 1e-5f) return identity;
      var r = Vector3.Cross(Vector3.up, f).normalized;
      if (r.magnitude < 1e-5f) r = Vector3.Cross(Vector3.right, f).normalized;
      var u = Vector3.Cross(f, r);
      return fromAxes(r, u, f);
    }

    // The rotation whose columns are the given unit axes.
    static Quaternion fromAxes(Vector3 r, Vector3 u, Vector3 f) {
      float m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
      var trace = m00 + m11 + m22;
      if (trace > 0) {
        var s = (float) Math.Sqrt(trace + 1) * 2;
        return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4);
      }
      if (m00 > m11 && m00 > m22) {
        var s = (float) Math.Sqrt(1 + m00 - m11 - m22) * 2;
        return new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
      }
      if (m11 > m22) {
        var s = (float) Math.Sqrt(1 + m11 - m00 - m22) * 2;
        return new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s);
      }
      {
        var s = (float) Math.Sqrt(1 + m22 - m00 - m11) * 2;
        return new Quaternion((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
      }
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z
    );

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = Vector3.Cross(u, v) * 2;
      return v + t * q.w + Vector3.Cross(u, t);
    }

    public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);

    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
  }

  // A 4x4 matrix, row-major fields mRC as the engine names them (m30-m32, always 0 here, left out).
  public struct Matrix4x4 {
    public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m33;

    public Vector3 MultiplyVector(Vector3 v) => new Vector3(
      m00 * v.x + m01 * v.y + m02 * v.z,
      m10 * v.x + m11 * v.y + m12 * v.z,
      m20 * v.x + m21 * v.y + m22 * v.z
    );
  }

  public static class Mathf {
    public const float PI = (float) Math.PI;
    public const float Deg2Rad = (float) (Math.PI / 180);
    public const float Rad2Deg = (float) (180 / Math.PI);

    public static float Abs(float f) => Math.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Sin(float f) => (float) Math.Sin(f);
    public static float Atan2(float y, float x) => (float) Math.Atan2(y, x);
    public static int CeilToInt(float f) => (int) Math.Ceiling(f);
    public static int FloorToInt(float f) => (int) Math.Floor(f);
    // Halves go to the even number, as the engine's.
    public static int RoundToInt(float f) => (int) Math.Round(f);

    public static bool Approximately(float a, float b) =>
      Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0, 1);

    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

    public static float MoveTowards(float current, float target, float maxDelta) =>
      Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;
  }

  public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) {
      this.x = x; this.y = y; this.width = width; this.height = height;
    }

    public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

    public Vector2 center => new Vector2(x + width / 2, y + height / 2);

    /// <summary>
    /// This treats a rectangle with negative width or height as having its edges swapped. The
    /// engine does that only when allowInverse is passed. Its one-argument Contains finds no point
    /// in such a rectangle.
    /// </summary>
    public bool Contains(Vector2 point) =>
      point.x >= Math.Min(x, x + width) && point.x < Math.Max(x, x + width) &&
      point.y >= Math.Min(y, y + height) && point.y < Math.Max(y, y + height);
  }

  public struct Bounds {
    public Vector3 center, extents;
  }

  // Draws from one shared generator.
  public static class Random {
    static System.Random rng = new System.Random();

    public static void InitState(int seed) => rng = new System.Random(seed);

    /// <summary>
    /// NextDouble is always below 1, so this gives a value in [0, 1). The engine's Random.value can
    /// also return 1.
    /// </summary>
    public static float value => (float) rng.NextDouble();

    // Max excluded; from greater than to is allowed (then from is excluded and to included).
    public static int Range(int min, int max) =>
      min == max ? min : min < max ? rng.Next(min, max) : max + 1 + rng.Next(0, min - max);

    // Both ends included; either order.
    public static float Range(float min, float max) => min + (max - min) * value;
  }

  // One bit per layer.
  public struct LayerMask {
    public int value;
  }
}
