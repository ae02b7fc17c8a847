// Stand-in for Unity 4's math value types (Vector3, Vector2, Quaternion, Color,
// Rect, Mathf, Random), written from the documented behaviour of Unity's public API.
// Only the members the game code and the engine stand-in use are provided.

using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        // Two vectors compare equal (==) when the squared magnitude of their difference is below this.
        private const float ApproximateEqualityLimit = 9.99999944E-11f;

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
            z = 0f;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return x;
                    case 1:
                        return y;
                    case 2:
                        return z;
                    default:
                        throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        x = value;
                        break;
                    case 1:
                        y = value;
                        break;
                    case 2:
                        z = value;
                        break;
                    default:
                        throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
        }

        public float magnitude => (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z);

        public float sqrMagnitude => x * x + y * y + z * z;

        public Vector3 normalized
        {
            get
            {
                Vector3 result = this;
                result.Normalize();
                return result;
            }
        }

        public void Normalize()
        {
            float length = magnitude;
            if (length > 1E-05f)
            {
                x /= length;
                y /= length;
                z /= length;
            }
            else
            {
                x = 0f;
                y = 0f;
                z = 0f;
            }
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(
                a.y * b.z - a.z * b.y,
                a.z * b.x - a.x * b.z,
                a.x * b.y - a.y * b.x);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(
                from.x + (to.x - from.x) * t,
                from.y + (to.y - from.y) * t,
                from.z + (to.z - from.z) * t);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
        {
            return inDirection - 2f * Dot(inNormal, inDirection) * inNormal;
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            // Critically damped spring (Game Programming Gems 4, ch. 1.10), as documented for Unity.
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float omegaDt = omega * deltaTime;
            float decay = 1f / (1f + omegaDt + 0.48f * omegaDt * omegaDt + 0.235f * omegaDt * omegaDt * omegaDt);

            Vector3 originalTarget = target;
            Vector3 change = current - target;

            // Limit the distance covered to what maxSpeed allows over smoothTime.
            float maxChange = maxSpeed * smoothTime;
            float changeSqr = change.sqrMagnitude;
            if (changeSqr > maxChange * maxChange)
            {
                change = change / (float)Math.Sqrt(changeSqr) * maxChange;
            }
            target = current - change;

            Vector3 temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            Vector3 output = target + (change + temp) * decay;

            // Never overshoot the original target. Landing on it exactly also stops the motion,
            // otherwise the remaining velocity would carry the next step past it unnoticed.
            Vector3 beyond = output - originalTarget;
            if (Dot(originalTarget - current, beyond) > 0f || (beyond.x == 0f && beyond.y == 0f && beyond.z == 0f))
            {
                output = originalTarget;
                currentVelocity = zero;
            }
            return output;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        public static bool operator ==(Vector3 lhs, Vector3 rhs)
        {
            return (lhs - rhs).sqrMagnitude < ApproximateEqualityLimit;
        }

        public static bool operator !=(Vector3 lhs, Vector3 rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Vector3))
            {
                return false;
            }
            Vector3 v = (Vector3)other;
            return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return "(" + Mathf.FormatNumber(x, "F1") + ", " + Mathf.FormatNumber(y, "F1") + ", " + Mathf.FormatNumber(z, "F1") + ")";
        }
    }

    /// <summary>
    /// Unlike Unity's Vector2, this one has no magnitude, normalized, indexer or constants other
    /// than zero; only arithmetic, comparison and the Vector3 conversions exist.
    /// </summary>
    public struct Vector2
    {
        private const float ApproximateEqualityLimit = 9.99999944E-11f;

        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator -(Vector2 a)
        {
            return new Vector2(-a.x, -a.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static Vector2 operator *(float d, Vector2 a)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static Vector2 operator /(Vector2 a, float d)
        {
            return new Vector2(a.x / d, a.y / d);
        }

        public static bool operator ==(Vector2 lhs, Vector2 rhs)
        {
            float dx = lhs.x - rhs.x;
            float dy = lhs.y - rhs.y;
            return dx * dx + dy * dy < ApproximateEqualityLimit;
        }

        public static bool operator !=(Vector2 lhs, Vector2 rhs)
        {
            return !(lhs == rhs);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public override bool Equals(object other)
        {
            if (!(other is Vector2))
            {
                return false;
            }
            Vector2 v = (Vector2)other;
            return x.Equals(v.x) && y.Equals(v.y);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public override string ToString()
        {
            return "(" + Mathf.FormatNumber(x, "F1") + ", " + Mathf.FormatNumber(y, "F1") + ")";
        }
    }

    public struct Quaternion
    {
        private const double DegToRadDouble = Math.PI / 180.0;
        private const double RadToDegDouble = 180.0 / Math.PI;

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

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Euler angles in degrees, each in [0, 360). Angles within 1e-3 degrees of a whole degree are
        /// snapped to it, so quarter-turn rotations read back exactly. At x = +-90 (gimbal lock) the
        /// whole yaw/roll is reported in y and z is 0.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                return ToEulerAngles(this);
            }
            set
            {
                this = Euler(value);
            }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            // Unity applies Z first, then X, then Y: q = qY * qX * qZ.
            double hx = x * DegToRadDouble * 0.5;
            double hy = y * DegToRadDouble * 0.5;
            double hz = z * DegToRadDouble * 0.5;
            double sx = Math.Sin(hx);
            double cx = Math.Cos(hx);
            double sy = Math.Sin(hy);
            double cy = Math.Cos(hy);
            double sz = Math.Sin(hz);
            double cz = Math.Cos(hz);

            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double length = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (length < 1E-06)
            {
                return identity;
            }
            double half = angle * DegToRadDouble * 0.5;
            double s = Math.Sin(half) / length;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
            return (float)(Math.Acos(dot) * 2.0 * RadToDegDouble);
        }

        /// <summary>
        /// Unity also has an overload that takes only forward and uses Vector3.up; here upwards
        /// must always be passed.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 zAxis = forward.normalized;
            // This stub logs nothing for a zero forward vector; it only returns identity.
            if (zAxis.sqrMagnitude == 0f)
            {
                // Unity logs "Look rotation viewing vector is zero" and returns identity.
                return identity;
            }

            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            if (xAxis.sqrMagnitude < 1E-12f)
            {
                // Up is parallel to forward: take the shortest turn from (0, 0, 1) to forward.
                return FromForward(zAxis);
            }
            xAxis.Normalize();
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return FromAxes(xAxis, yAxis, zAxis);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f)
            {
                return to;
            }
            float t = Mathf.Min(1f, maxDegreesDelta / angle);
            return SlerpUnclamped(from, to, t);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + 2w (q x v) + 2 q x (q x v), computed in double.
            double qx = rotation.x;
            double qy = rotation.y;
            double qz = rotation.z;
            double qw = rotation.w;
            double vx = point.x;
            double vy = point.y;
            double vz = point.z;

            double tx = 2.0 * (qy * vz - qz * vy);
            double ty = 2.0 * (qz * vx - qx * vz);
            double tz = 2.0 * (qx * vy - qy * vx);

            return new Vector3(
                (float)(vx + qw * tx + (qy * tz - qz * ty)),
                (float)(vy + qw * ty + (qz * tx - qx * tz)),
                (float)(vz + qw * tz + (qx * ty - qy * tx)));
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 0.999999f;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion))
            {
                return false;
            }
            Quaternion q = (Quaternion)other;
            return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z, w);
        }

        public override string ToString()
        {
            return "(" + Mathf.FormatNumber(x, "F1") + ", " + Mathf.FormatNumber(y, "F1") + ", "
                + Mathf.FormatNumber(z, "F1") + ", " + Mathf.FormatNumber(w, "F1") + ")";
        }

        /// <summary>
        /// Unity's public Quaternion.Slerp and Lerp are absent here; this interpolation is private,
        /// and only RotateTowards uses it.
        /// </summary>
        private static Quaternion SlerpUnclamped(Quaternion from, Quaternion to, float t)
        {
            double ax = from.x;
            double ay = from.y;
            double az = from.z;
            double aw = from.w;
            double bx = to.x;
            double by = to.y;
            double bz = to.z;
            double bw = to.w;

            double cosTheta = ax * bx + ay * by + az * bz + aw * bw;
            if (cosTheta < 0.0)
            {
                // Take the short way round.
                cosTheta = -cosTheta;
                bx = -bx;
                by = -by;
                bz = -bz;
                bw = -bw;
            }

            double wa;
            double wb;
            if (cosTheta > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(cosTheta);
                double sinTheta = Math.Sin(theta);
                wa = Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = Math.Sin(t * theta) / sinTheta;
            }

            double rx = wa * ax + wb * bx;
            double ry = wa * ay + wb * by;
            double rz = wa * az + wb * bz;
            double rw = wa * aw + wb * bw;
            double length = Math.Sqrt(rx * rx + ry * ry + rz * rz + rw * rw);
            if (length < 1E-12)
            {
                return identity;
            }
            return new Quaternion((float)(rx / length), (float)(ry / length), (float)(rz / length), (float)(rw / length));
        }

        // Rotation whose local x, y, z axes map onto the given orthonormal axes.
        private static Quaternion FromAxes(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            double m00 = xAxis.x;
            double m10 = xAxis.y;
            double m20 = xAxis.z;
            double m01 = yAxis.x;
            double m11 = yAxis.y;
            double m21 = yAxis.z;
            double m02 = zAxis.x;
            double m12 = zAxis.y;
            double m22 = zAxis.z;

            double trace = m00 + m11 + m22;
            double qx;
            double qy;
            double qz;
            double qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }

            double length = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            return new Quaternion((float)(qx / length), (float)(qy / length), (float)(qz / length), (float)(qw / length));
        }

        // Shortest rotation taking (0, 0, 1) onto the given unit direction.
        private static Quaternion FromForward(Vector3 direction)
        {
            float cosAngle = direction.z;
            if (cosAngle > 0.999999f)
            {
                return identity;
            }
            if (cosAngle < -0.999999f)
            {
                return new Quaternion(0f, 1f, 0f, 0f);
            }
            Vector3 axis = Vector3.Cross(Vector3.forward, direction);
            float angle = (float)(Math.Acos(cosAngle) * RadToDegDouble);
            return AngleAxis(angle, axis);
        }

        private static Vector3 ToEulerAngles(Quaternion q)
        {
            double qx = q.x;
            double qy = q.y;
            double qz = q.z;
            double qw = q.w;
            double length = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            if (length < 1E-12)
            {
                return Vector3.zero;
            }
            qx /= length;
            qy /= length;
            qz /= length;
            qw /= length;

            // Rotation matrix R = Ry * Rx * Rz; only the entries needed are computed.
            double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
            double m02 = 2.0 * (qx * qz + qw * qy);
            double m10 = 2.0 * (qx * qy + qw * qz);
            double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
            double m12 = 2.0 * (qy * qz - qw * qx);
            double m20 = 2.0 * (qx * qz - qw * qy);
            double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

            double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
            double ex;
            double ey;
            double ez;
            if (cosX < 1E-05)
            {
                // Gimbal lock: x is +-90 and only y -/+ z is defined; report it all in y.
                ex = m12 < 0.0 ? 90.0 : -90.0;
                ey = Math.Atan2(-m20, m00) * RadToDegDouble;
                ez = 0.0;
            }
            else
            {
                ex = Math.Atan2(-m12, cosX) * RadToDegDouble;
                ey = Math.Atan2(m02, m22) * RadToDegDouble;
                ez = Math.Atan2(m10, m11) * RadToDegDouble;
            }
            return new Vector3(NormalizeAngle(ex), NormalizeAngle(ey), NormalizeAngle(ez));
        }

        // Brings an angle into [0, 360) and snaps it to a whole degree when within 1e-3 of one.
        private static float NormalizeAngle(double degrees)
        {
            // The snapping to whole degrees is this stub's own: Unity hands back the raw float
            // angles, so a reading such as 89.99999 can appear there but not here.
            degrees %= 360.0;
            if (degrees < 0.0)
            {
                degrees += 360.0;
            }
            double whole = Math.Round(degrees);
            if (Math.Abs(degrees - whole) < 1E-03)
            {
                degrees = whole;
            }
            if (degrees >= 360.0)
            {
                degrees -= 360.0;
            }
            return (float)degrees + 0f;
        }
    }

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

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        /// <summary>
        /// Only these four named colours exist here; Unity's Color also offers others, such as
        /// blue, yellow, grey and clear.
        /// </summary>
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(
                a.r + (b.r - a.r) * t,
                a.g + (b.g - a.g) * t,
                a.b + (b.b - a.b) * t,
                a.a + (b.a - a.a) * t);
        }

        // As in Unity 4, colours compare like Vector4s: approximately.
        public static bool operator ==(Color lhs, Color rhs)
        {
            float dr = lhs.r - rhs.r;
            float dg = lhs.g - rhs.g;
            float db = lhs.b - rhs.b;
            float da = lhs.a - rhs.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Color))
            {
                return false;
            }
            Color c = (Color)other;
            return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }

        public override string ToString()
        {
            return "RGBA(" + Mathf.FormatNumber(r, "F3") + ", " + Mathf.FormatNumber(g, "F3") + ", "
                + Mathf.FormatNumber(b, "F3") + ", " + Mathf.FormatNumber(a, "F3") + ")";
        }
    }

    public struct Rect
    {
        private float left;
        private float top;
        private float rectWidth;
        private float rectHeight;

        public Rect(float left, float top, float width, float height)
        {
            this.left = left;
            this.top = top;
            rectWidth = width;
            rectHeight = height;
        }

        public float x
        {
            get { return left; }
            set { left = value; }
        }

        public float y
        {
            get { return top; }
            set { top = value; }
        }

        public float width
        {
            get { return rectWidth; }
            set { rectWidth = value; }
        }

        public float height
        {
            get { return rectHeight; }
            set { rectHeight = value; }
        }

        /// <summary>
        /// xMin to yMax are read-only here, while Unity's Rect also lets them be set, which moves
        /// that edge.
        /// </summary>
        public float xMin => left;
        public float yMin => top;
        public float xMax => left + rectWidth;
        public float yMax => top + rectHeight;

        public override string ToString()
        {
            return "(x:" + Mathf.FormatNumber(x, "F2") + ", y:" + Mathf.FormatNumber(y, "F2")
                + ", width:" + Mathf.FormatNumber(width, "F2") + ", height:" + Mathf.FormatNumber(height, "F2") + ")";
        }
    }

    /// <summary>
    /// Unity's Mathf also has members such as Cos, Lerp, Approximately and MoveTowards, which this
    /// struct lacks; only the members below exist.
    /// </summary>
    public struct Mathf
    {
        public const float PI = 3.14159274f;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        // Like Unity (Math.Round), halves round to the even neighbour.

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Tan(float f)
        {
            return (float)Math.Tan(f);
        }

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        // Unity returns 1 for zero.
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        // Invariant-culture number formatting that, like Unity 4 on Mono, never prints "-0.0".
        internal static string FormatNumber(float value, string format)
        {
            string text = value.ToString(format, CultureInfo.InvariantCulture);
            if (text.Length > 0 && text[0] == '-' && text.IndexOfAny("123456789".ToCharArray()) < 0)
            {
                text = text.Substring(1);
            }
            return text;
        }
    }

    /// <summary>
    /// Deterministic stand-in for Unity's Random: a fixed-seed generator, never the clock.
    /// </summary>
    public static class Random
    {
        private const int Seed = 12345;
        private const int ValueSteps = 1 << 24;

        /// <summary>
        /// The numbers come from System.Random, so even with the same seed the sequence differs
        /// from Unity's generator; and unlike Unity, no seed property lets game code reseed it.
        /// </summary>
        private static System.Random generator = new System.Random(Seed);

        /// <summary>Restarts the sequence from the fixed seed (called by Engine.Reset).</summary>
        internal static void Reset()
        {
            generator = new System.Random(Seed);
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value => generator.Next(0, ValueSteps + 1) / (float)ValueSteps;

        /// <summary>An int from min (included) to max (excluded); min if they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return generator.Next(min, max);
            }
            if (max < min)
            {
                // (max, min]
                return (int)(min - generator.NextInt64(0, (long)min - max));
            }
            return min;
        }

        /// <summary>A float between min and max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            double t = value;
            return (float)(min + ((double)max - min) * t);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = 2.0 * value - 1.0;
                double angle = 2.0 * Math.PI * value;
                double radius = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)), (float)z);
            }
        }

    }
}
