/*
 * Extension helpers for distance, string matching and reading JSON into entities. Build expects
 * the reader to sit on a property name. When it knows the key, it calls Consume, which advances
 * one token to the value and converts it to the requested type.
 */
using System;

namespace telvolia
{
    public static class ExtM
    {
        /// <summary>
        /// Returns 666 when either position is null. That is above any squared distance between two
        /// points of the -1..1 board, where the largest is 8.
        /// </summary>
        public static double SqDistTo(this Pos e, Pos o)
        {
            if (e == null || o == null)
                return 666;
            var d = new Pair<double,double>(e.X - o.X, e.Y - o.Y);
            return d.x * d.x + d.y * d.y;
        }

        /// <summary>
        /// True only when o is non-null and equal to name.
        /// </summary>
        public static bool JOK(this object o, string name)
        {
            return o != null && o.Equals(name);
        }

        /// <summary>
        /// When the key is known, the reader ends on that key's value token and the method returns
        /// true. When it is unknown, it returns false without advancing, so callers can test other
        /// keys. Rotation arrives as whole degrees, so 90 becomes about 1.5708 radians.
        /// </summary>
        public static bool Build(this Entity e, Newtonsoft.Json.JsonTextReader r)
        {
            if (r.Value.Equals("id"))
                e.ID = r.Consume<int>();
            else if (r.Value.Equals("rotation"))
                e.Rotation = C.DEG2RAD * r.Consume<int>();
            else if (r.Value.Equals("energy"))
                e.Energy = r.Consume<int>();
            else if (r.Value.Equals("velocityX"))
                e.VelocityX = r.Consume<double>();
            else if (r.Value.Equals("velocityY"))
                e.VelocityY = r.Consume<double>();
            else if (r.Value.Equals("x"))
                e.X = r.Consume<double>();
            else if (r.Value.Equals("y"))
                e.Y = r.Consume<double>();
            else
                return false;
            return true;
        }
        public static T Consume<T>(this Newtonsoft.Json.JsonTextReader r)
        {
            // Moves onto the value that follows the property name.
            r.Read();
            if (typeof(T) == typeof(int))
            {
                // Json.NET reads integers as long, so the value is unboxed as long first and then
                // narrowed to int.
                return (T)(object)(int)(long)r.Value;
            }
            if (typeof(T) == typeof(double))
            {
                // A double is accepted whether the JSON held a double, int or long. Any other
                // value type falls through to the plain cast below.
                if (r.ValueType == typeof(double))
                {
                    return (T)(object)r.Value;
                }
                else if (r.ValueType == typeof(int))
                {
                    return (T)(object)(double)(int)r.Value;
                }
                else if (r.ValueType == typeof(long))
                {
                    return (T)(object)(double)(long)r.Value;
                }
            }
            return (T)(object)r.Value;
        }
    }
}
