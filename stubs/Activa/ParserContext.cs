// Stand-in for Activa.LazyParser (ProMesh.NET), which no registry serves: the variables and
// types a template's expressions see, with only the members that SiteBuilder calls.
using System;
using System.Collections.Generic;

namespace Activa.LazyParser
{
    public class ParserContext
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public void Set<T>(string name, T value)
        {
            variables[name] = value;
        }

        public void Set(string name, object value)
        {
            variables[name] = value;
        }

        public void AddType(string name, Type type)
        {
            types[name] = type;
        }

        internal bool TryGet(string name, out object value)
        {
            if (variables.TryGetValue(name, out value))
                return true;
            Type type;
            if (types.TryGetValue(name, out type))
            {
                value = new StaticType(type);
                return true;
            }
            return false;
        }

        internal bool Remove(string name, out object old)
        {
            bool had = variables.TryGetValue(name, out old);
            variables.Remove(name);
            return had;
        }
    }

    /// <summary>C# rules for names and values: the context SiteBuilder creates.</summary>
    public class CSharpContext : ParserContext
    {
    }

    /// <summary>A type registered with AddType: its static members are callable.</summary>
    internal class StaticType
    {
        public readonly Type Type;

        public StaticType(Type type)
        {
            Type = type;
        }
    }
}
