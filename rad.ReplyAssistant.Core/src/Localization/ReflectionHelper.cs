/*
 * Reads a property value by name from any object through compiled getters rather than repeated
 * reflection invocation. GetPropertyValue builds a cache key from the runtime type and property
 * name, and on a miss resolves the property and has CreateGetter emit a dynamic method. That
 * method is stored in a static dictionary shared by all callers, so later reads for the same type
 * and property reuse it.
 */
namespace rad.ReplyAssistant.Core.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Reflection.Emit;
    using Licensing;

    public static class ReflectionHelper
    {
        private static readonly Dictionary<string, PropertyGetDelegate> getterCache = new Dictionary<string, PropertyGetDelegate>();

        /// <summary>
        /// Emits IL equivalent to ((DeclaringType)target).Property, so callers get an object
        /// result; returns null when the property has no public get accessor.
        /// </summary>
        private static PropertyGetDelegate CreateGetter(PropertyInfo property)
        {
            MethodInfo getMethod = null;
            DynamicMethod method = null;
            ILGenerator il = null;
            getMethod = property.GetGetMethod();
            if (getMethod == null)
            {
                return null;
            }
            // Owning the dynamic method with the declaring type associates it logically with that
            // type.
            method = new DynamicMethod("Get" + property.Name + "", typeof(object), new Type[] { typeof(object) }, property.DeclaringType);
            il = method.GetILGenerator();
            il.DeclareLocal(typeof(object));
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, property.DeclaringType);
            il.EmitCall(OpCodes.Callvirt, getMethod, null);
            // Non-class results are boxed so the return matches object; for example, an int value
            // 5 is returned as a boxed 5.
            if (!property.PropertyType.IsClass)
            {
                il.Emit(OpCodes.Box, property.PropertyType);
            }
            il.Emit(OpCodes.Ret);
            return (PropertyGetDelegate) method.CreateDelegate(typeof(PropertyGetDelegate));
        }

        public static object GetPropertyValue(object instance, string propertyName)
        {
            Type type = instance.GetType();
            // A type A.B with property Name gives the key A.B, then the table's separator string,
            // then Name.
            string key = type.FullName + StringTable.ReadString(7502) + propertyName;
            PropertyGetDelegate getter;
            if (!getterCache.TryGetValue(key, out getter))
            {
                // An unresolved property returns null before anything is cached, so the same miss
                // repeats the reflection lookup on the next call.
                PropertyInfo property = type.GetProperty(propertyName, (BindingFlags) ConstantTable.GetInt(1088));
                if (property == null)
                {
                    return null;
                }
                getter = CreateGetter(property);
                getterCache[key] = getter;
            }
            return getter(instance);
        }

        /// <summary>
        /// Matches the emitted method: one object argument, an object result.
        /// </summary>
        public delegate object PropertyGetDelegate(object target);
    }
}
