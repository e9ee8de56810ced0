/*
 * Holds a call as a method name, type argument names and JSON arguments, and its answer as a JSON
 * result or error text; Find resolves a call to a MethodInfo by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace GalsaNia.GameCoreLib.Remoting
{
    // One line of JSON a call, one line of JSON its answer: the small protocol of RemoteServer and RemoteProxy.
    public class RemoteCall
    {
        /// <summary>
        /// IncludeFields lets public fields serialize along with properties.
        /// </summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public string Method { get; set; }

        public string[] TypeArguments { get; set; }

        public JsonElement[] Arguments { get; set; }

        public JsonElement? Result { get; set; }

        public string Error { get; set; }

        public static MethodInfo Find(Type type, string name, string[] typeArguments, int argumentCount)
        {
            // Searches the type and all its interfaces; the first public method with the right
            // name, parameter count and generic arity wins, whatever its parameter types.
            var candidates = new[] { type }.Concat(type.GetInterfaces())
                .SelectMany(t => t.GetMethods())
                .Where(m => m.Name == name && m.GetParameters().Length == argumentCount && m.GetGenericArguments().Length == typeArguments.Length);
            var method = candidates.FirstOrDefault();
            if (method == null)
            {
                throw new MissingMethodException(type.FullName, name);
            }
            // typeArguments must not be null; a non-generic call passes an empty array.
            return typeArguments.Length == 0 ? method : method.MakeGenericMethod(typeArguments.Select(FindType).ToArray());
        }

        private static Type FindType(string name)
        {
            // Takes the first loaded assembly that knows the name, which must be the full name
            // that Assembly.GetType expects; if none does, it throws TypeLoadException.
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new TypeLoadException(name);
            }
            return type;
        }
    }
}
