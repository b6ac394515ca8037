using System;
using System.Collections.Generic;
using System.Linq;

namespace TorroVel
{
    /// <summary>
    /// Maps an interface or abstract class to the one concrete class in its assembly that
    /// derives from it, so JSON can be read into it.
    /// </summary>
    public static class Velrono
    {
        private static Dictionary<Type, Type> s_transitions = new Dictionary<Type, Type>();

        public static bool HasTypeTransition(Type type)
        {
            return TypeTransition(type) != null;
        }

        /// <summary>
        /// Null for a concrete type, or when none or several classes derive from it.
        /// </summary>
        public static Type TypeTransition(Type type)
        {
            Type target = null;
            if (!s_transitions.TryGetValue(type, out target))
            {
                if (type.IsInterface || type.IsAbstract)
                {
                    Type[] implementations = type.Assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsInterface && type.IsAssignableFrom(t)).ToArray();
                    target = implementations.Length == 1 ? implementations[0] : null;
                }
                s_transitions[type] = target;
            }
            return target;
        }
    }
}
