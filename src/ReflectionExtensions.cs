/*
 * Read or null out an instance field by name through reflection, including non-public fields
 * declared on the object's runtime type.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DD
{
    public static class ReflectionExtensions
    {
        public static T GetFieldValue<T>(this object obj, string name)
        {
            BindingFlags bindingFlags = BindingFlags.Public
                                      | BindingFlags.NonPublic
                                      | BindingFlags.Instance;
            // A name that matches no field gives null instead of throwing.
            return (T)obj.GetType().GetField(name, bindingFlags)?.GetValue(obj);
        }

        public static void ClearFieldValue(this object obj, string name)
        {
            BindingFlags bindingFlags = BindingFlags.Public
                                      | BindingFlags.NonPublic
                                      | BindingFlags.Instance;
            // With no null-conditional here, a name that matches no field throws
            // NullReferenceException.
            obj.GetType().GetField(name, bindingFlags).SetValue(obj, null);
        }
    }
}
