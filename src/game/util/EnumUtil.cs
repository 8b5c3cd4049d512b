/*
 * Generic wrapper over Enum.Parse that casts the result to T, ignoring case by default.
 */
using System;

namespace game.util
{
    public abstract class EnumUtil
    {
        public static T ParseEnum<T>(string value, bool ignoreCase = true)
        {
            return (T) Enum.Parse(typeof(T), value, ignoreCase);
        }
    }
}
