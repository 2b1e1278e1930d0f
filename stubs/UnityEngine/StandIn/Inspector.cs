// Sets serialized fields the way Unity's scene loader does, for the scene and prefab builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Inspector
    {
        // Sets a (private) field, searching base classes; "a.b" reaches into a serialized struct or class.
        public static void Set(object target, string field, object value)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            int dot = field.IndexOf('.');
            if (dot >= 0)
            {
                FieldInfo outer = FindField(target.GetType(), field.Substring(0, dot));
                object inner = outer.GetValue(target) ?? Activator.CreateInstance(outer.FieldType, true);
                Set(inner, field.Substring(dot + 1), value);
                outer.SetValue(target, inner);
                return;
            }
            // Any instance field found is set, public or private, with no check for
            // [SerializeField] or [NonSerialized], unlike Unity's loader, which fills only the
            // fields it serializes.
            FieldInfo info = FindField(target.GetType(), field);
            info.SetValue(target, Convert(value, info.FieldType));
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return info;
                }
            }
            throw new ArgumentException(type.Name + " has no field '" + name + "'");
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            if (value is Component component && type == typeof(GameObject))
            {
                return component.gameObject;
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null && value is IEnumerable items && !(value is string))
            {
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in items)
                {
                    list.Add(Convert(item, element));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type.IsEnum)
            {
                return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            }
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == "op_Implicit" && method.ReturnType == type && method.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                {
                    return method.Invoke(null, new[] { value });
                }
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
