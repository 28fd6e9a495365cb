/*
 * Makes a deep copy of an object graph by reflection. DeepClone rejects a null root, then
 * CloneProcedure recurses through the graph. Primitives, enums and strings come back as the same
 * instance. Arrays are rebuilt element by element with their element type. Any other class or
 * struct is created with Activator.CreateInstance, and each of its instance fields, public or not,
 * is copied through the same recursion.
 */
using System;
using System.Reflection;

namespace Sollavo.TalvelixApiCommon
{
    public static class DeepCloneHelper
    {
        public static T DeepClone<T>(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("Object is null");
            }

            return (T)CloneProcedure(obj);
        }

        private static object CloneProcedure(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            Type t = obj.GetType();

            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return obj;
            }

            if (t.IsArray)
            {
                Type arrType = t.GetElementType();
                Array orgArr = obj as Array;
                Array dstArr = Array.CreateInstance(arrType, orgArr.Length);

                for (int i = 0; i < orgArr.Length; i++)
                {
                    dstArr.SetValue(CloneProcedure(orgArr.GetValue(i)), i);
                }

                return dstArr;
            }

            if (t.IsClass || t.IsValueType)   
            {
                const BindingFlags bindingFlags = 
                      BindingFlags.Instance
                    | BindingFlags.Public
                    | BindingFlags.NonPublic;

                // Activator.CreateInstance needs a parameterless constructor on the runtime type;
                // without one it throws MissingMethodException and the whole clone fails.
                object dst = Activator.CreateInstance(obj.GetType());

                var fields = t.GetFields(bindingFlags);

                foreach (FieldInfo fieldInfo in fields)
                {
                    object val = fieldInfo.GetValue(obj);
                    // Null fields are skipped, so the copy keeps whatever the constructor assigned
                    // to them.
                    if (val != null)
                    {
                        fieldInfo.SetValue(dst, CloneProcedure(val));
                    }
                }

                return dst;
            }

            throw new ArgumentException("The object is unknown type");
        }
    }
}
