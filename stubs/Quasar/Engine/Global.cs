// Stand-in for the Quasar engine: only the members Zombie Football calls (time, maths, XML helpers, number text, audio base).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Game time in milliseconds. Every timer reads the time from the one static source Now
    /// (tests may replace it). TotalTime moves only on Clock(), by the time since the previous
    /// Clock while the timer runs; a paused timer does not advance.
    /// </summary>
    public class Timer
    {
        private static readonly Stopwatch watch = Stopwatch.StartNew();

        /// <summary>
        /// The current time in milliseconds for every Timer.
        /// </summary>
        internal static Func<long> Now = () => watch.ElapsedMilliseconds;

        private static readonly Timer defaultTimer = new Timer();

        private long totalTime;
        private long lastInterval;
        private long lastClock;
        private bool running = true;

        public Timer()
        {
            lastClock = Now();
        }

        /// <summary>
        /// The game's main timer, clocked once a frame by the host loop.
        /// </summary>
        public static Timer DefaultTimer { get { return defaultTimer; } }

        /// <summary>
        /// Milliseconds counted up to the last Clock.
        /// </summary>
        public long TotalTime { get { return totalTime; } }

        /// <summary>
        /// Milliseconds counted up to now (TotalTime plus the running time since the last Clock).
        /// </summary>
        public long CurrentTotalTime
        {
            get { return running ? totalTime + Math.Max(0, Now() - lastClock) : totalTime; }
        }

        public float TotalTimeSeconds { get { return totalTime / 1000f; } }

        /// <summary>
        /// Milliseconds added by the last Clock (0 while paused).
        /// </summary>
        public long LastInterval { get { return lastInterval; } }

        public float LastIntervalSeconds { get { return lastInterval / 1000f; } }

        /// <summary>
        /// Milliseconds from the given TotalTime value to TotalTime.
        /// </summary>
        public long TimeSince(long time)
        {
            return totalTime - time;
        }

        public void Clock()
        {
            long now = Now();
            lastInterval = running ? Math.Max(0, now - lastClock) : 0;
            totalTime += lastInterval;
            lastClock = now;
        }

        public void Reset()
        {
            totalTime = 0;
            lastInterval = 0;
            lastClock = Now();
        }

        public void Pause()
        {
            running = false;
        }

        public void Resume()
        {
            if (!running)
            {
                running = true;
                lastClock = Now();
            }
        }
    }

    /// <summary>
    /// The random source of GameMath.Random.
    /// </summary>
    public class RandomGenerator : System.Random
    {
        /// <summary>
        /// In [0, 1).
        /// </summary>
        public float NextFloat()
        {
            return (float)NextDouble();
        }

        /// <summary>
        /// In [0, max).
        /// </summary>
        public float NextFloat(float max)
        {
            return NextFloat() * max;
        }

        /// <summary>
        /// In [min, max).
        /// </summary>
        public float NextFloat(float min, float max)
        {
            return min + NextFloat() * (max - min);
        }

        public bool NextBool()
        {
            return Next(2) == 1;
        }
    }

    public static class GameMath
    {
        public static readonly RandomGenerator Random = new RandomGenerator();

        /// <summary>
        /// Keeps factor of the distance to target: target + (current - target) * factor.
        /// Also usable as current.Damping(target, factor).
        /// </summary>
        public static float Damping(this float current, float target, float factor)
        {
            return target + (current - target) * factor;
        }

        public static float Interpolate(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// Note the argument order: min, max, value.
        /// </summary>
        public static float Clamp(float min, float max, float value)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static Vector3 RGBToVector(int r, int g, int b)
        {
            return new Vector3(r / 255f, g / 255f, b / 255f);
        }

        public static long ParseLong(string text)
        {
            return long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The direction (not normalised) from the shooter in which a projectile of the given
        /// speed meets a target moving at a constant velocity; target - shooter when it cannot.
        /// </summary>
        public static Vector2 Intercept(Vector2 targetPosition, Vector2 targetVelocity, Vector2 shooterPosition, float projectileSpeed)
        {
            Vector2 d = targetPosition - shooterPosition;
            float a = targetVelocity.LengthSquared() - projectileSpeed * projectileSpeed;
            float b = 2 * Vector2.Dot(d, targetVelocity);
            float c = d.LengthSquared();
            float t = -1;

            if (Math.Abs(a) < 1e-6f)
            {
                if (Math.Abs(b) > 1e-6f)
                    t = -c / b;
            }
            else
            {
                float disc = b * b - 4 * a * c;
                if (disc >= 0)
                {
                    float sq = (float)Math.Sqrt(disc);
                    float t1 = (-b - sq) / (2 * a);
                    float t2 = (-b + sq) / (2 * a);
                    float lo = Math.Min(t1, t2);
                    float hi = Math.Max(t1, t2);
                    t = lo > 0 ? lo : hi;
                }
            }

            if (t <= 0)
                return d;
            return d + targetVelocity * t;
        }

        /// <summary>
        /// True when point lies in the box of the given centre and size (edges included).
        /// </summary>
        public static bool InsideBox(Vector2 center, Vector2 size, Vector2 point)
        {
            return Math.Abs(point.X - center.X) <= size.X * 0.5f && Math.Abs(point.Y - center.Y) <= size.Y * 0.5f;
        }

        /// <summary>
        /// True for a vector shorter than 0.001.
        /// </summary>
        public static bool ZeroLength(Vector2 v)
        {
            return v.LengthSquared() < 1e-6f;
        }

        /// <summary>
        /// Unit vector (cos a, sin a).
        /// </summary>
        public static Vector2 VectorFromAngle(float radians)
        {
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
        }

        /// <summary>
        /// In [0, 2π).
        /// </summary>
        public static float RandomAngle()
        {
            return Random.NextFloat(MathHelper.TwoPi);
        }

        /// <summary>
        /// v scaled to the given length; a zero vector stays zero.
        /// </summary>
        public static Vector2 VectorSetLength(Vector2 v, float length)
        {
            float current = v.Length();
            if (current == 0)
                return Vector2.Zero;
            return v * (length / current);
        }

        /// <summary>
        /// Each component in [0, 1).
        /// </summary>
        public static Vector2 RandomVector2()
        {
            return new Vector2(Random.NextFloat(), Random.NextFloat());
        }

        /// <summary>
        /// Each component in [0, 1).
        /// </summary>
        public static Vector3 RandomVector3()
        {
            return new Vector3(Random.NextFloat(), Random.NextFloat(), Random.NextFloat());
        }

        /// <summary>
        /// English ordinal suffix: 1 st, 2 nd, 3 rd, 4 th, 11-13 th, 21 st, ...
        /// </summary>
        public static string OrdinalFor(int n)
        {
            int abs = Math.Abs(n);
            if (abs % 100 >= 11 && abs % 100 <= 13)
                return "th";
            switch (abs % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }

        public static void OrdinalFor(int n, StringBuilder sb)
        {
            sb.Append(OrdinalFor(n));
        }

        public static string LongToString(long value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string IntToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string IntToString(int value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }

    public enum AppendNumberOptions
    {
        None,
        /// <summary>
        /// Thousands separators: 30000 is written "30,000".
        /// </summary>
        NumberGroup
    }

    /// <summary>
    /// AppendNumber writes numbers in the invariant culture.
    /// </summary>
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendNumber(this StringBuilder sb, int value)
        {
            return sb.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, long value)
        {
            return sb.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, int value, AppendNumberOptions options)
        {
            return sb.Append(value.ToString(options == AppendNumberOptions.NumberGroup ? "#,0" : "0", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// With the given number of decimals, e.g. (1.5f, 1) gives "1.5".
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, float value, int decimals, AppendNumberOptions options)
        {
            string format = (options == AppendNumberOptions.NumberGroup ? "N" : "F") + decimals.ToString(CultureInfo.InvariantCulture);
            return sb.Append(value.ToString(format, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Attribute reading and writing; every method works as XDocHelper.X(element, ...) and as
    /// element.X(...). A null element or a missing attribute gives the default ("" for
    /// GetAttribute, 0 / false without a default). Numbers use the invariant culture; a value
    /// that does not parse throws FormatException. Bools are "true"/"false" in any case, or 1/0.
    /// A Vector2 is written "x,y", e.g. minPos="0.1,0.25" (a space also separates).
    /// </summary>
    public static class XDocHelper
    {
        public static string GetAttribute(this XElement element, string name)
        {
            XAttribute attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? "" : attribute.Value;
        }

        public static int ParseIntAttribute(this XElement element, string name)
        {
            return ParseIntAttribute(element, name, 0);
        }

        public static int ParseIntAttribute(this XElement element, string name, int defaultValue)
        {
            string text = GetAttribute(element, name).Trim();
            return text.Length == 0 ? defaultValue : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static float ParseFloatAttribute(this XElement element, string name)
        {
            return ParseFloatAttribute(element, name, 0f);
        }

        public static float ParseFloatAttribute(this XElement element, string name, float defaultValue)
        {
            string text = GetAttribute(element, name).Trim();
            return text.Length == 0 ? defaultValue : ParseFloat(text);
        }

        public static bool ParseBoolAttribute(this XElement element, string name)
        {
            return ParseBoolAttribute(element, name, false);
        }

        public static bool ParseBoolAttribute(this XElement element, string name, bool defaultValue)
        {
            string text = GetAttribute(element, name).Trim();
            if (text.Length == 0)
                return defaultValue;
            if (text == "1")
                return true;
            if (text == "0")
                return false;
            return bool.Parse(text);
        }

        public static Vector2 ParseVector2Attribute(this XElement element, string name, Vector2 defaultValue)
        {
            string text = GetAttribute(element, name).Trim();
            if (text.Length == 0)
                return defaultValue;
            string[] parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
                throw new FormatException("Vector2 attribute '" + name + "' must be \"x,y\": " + text);
            return new Vector2(ParseFloat(parts[0]), ParseFloat(parts[1]));
        }

        public static void SetIntAttribute(this XElement element, string name, int value)
        {
            element.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A sound. Nothing is played: Start marks it playing (a playing sound is left alone), Stop
    /// marks it stopped. The volumes are only kept.
    /// </summary>
    public abstract class Audio
    {
        protected Audio()
        {
            Speed = 1f;
        }

        public static float SoundVolume { get; set; } = 1f;

        public static float MusicVolume { get; set; } = 1f;

        /// <summary>
        /// Pitch factor, 1 is normal.
        /// </summary>
        public float Speed { get; set; }

        public bool Loop { get; set; }

        public bool Playing { get; private set; }

        public virtual void Start()
        {
            Playing = true;
        }

        public virtual void Stop()
        {
            Playing = false;
        }

        public virtual void Dispose()
        {
            Stop();
        }
    }
}
