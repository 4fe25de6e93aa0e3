// Stand-in for NVelocity: the engine that parses and renders a template against a context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Commons.Collections;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Parser;
using DirectiveBase = NVelocity.Runtime.Directive.Directive;

namespace NVelocity.App
{
    public class VelocityEngine : IRuntimeServices {
        private readonly Dictionary<string, Type> _userDirectives = new Dictionary<string, Type>();

        /// <summary>
        /// Reads the properties. "userdirective" names directive types ("Namespace.Type, Assembly"),
        /// as a list or as one string with the names separated by ';'.
        /// </summary>
        public void Init(ExtendedProperties properties) {
            object value = properties == null ? null : properties["userdirective"];
            IEnumerable<string> names = value is string text ? text.Split(';')
                : value is IEnumerable list ? list.Cast<object>().Select(o => Convert.ToString(o))
                : Enumerable.Empty<string>();
            foreach (string name in names.Select(n => n.Trim()).Where(n => n.Length > 0)) {
                Type type = FindType(name);
                if (type == null || !typeof(DirectiveBase).IsAssignableFrom(type)) {
                    throw new InvalidOperationException("userdirective: no directive type " + name);
                }
                string directiveName;
                try {
                    directiveName = ((DirectiveBase)Activator.CreateInstance(type)).Name;
                }
                catch (System.Exception) {
                    continue; // a directive that cannot be made or named is left out: its #name( stays unknown
                }
                _userDirectives[directiveName] = type;
            }
        }

        /// <summary>Renders template into writer; syntax errors raise ParseErrorException.</summary>
        public bool Evaluate(IContext context, TextWriter writer, string logTag, string template) {
            var root = new TemplateParser(template ?? string.Empty, logTag, _userDirectives).Parse();
            var adapter = context as IInternalContextAdapter ?? new InternalContextAdapter(context);
            root.Init(adapter, this);
            root.Render(adapter, writer);
            return true;
        }

        private static Type FindType(string name) {
            Type type = Type.GetType(name);
            if (type != null) return type;
            string fullName = name.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }
    }
}
