// Stand-in for NVelocity: the parsed template (text, references, expressions, directives) and its rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using NVelocity.Context;
using NVelocity.Runtime;
using DirectiveBase = NVelocity.Runtime.Directive.Directive;

namespace NVelocity.Runtime.Parser.Node
{
    internal abstract class AstNode : INode {
        public readonly List<AstNode> Children = new List<AstNode>();
        public string Text = string.Empty;

        public int ChildrenCount => Children.Count;
        public INode GetChild(int i) => Children[i];
        public string Literal => Text;
        public virtual object Value(IInternalContextAdapter context) => null;

        public virtual void Init(IInternalContextAdapter context, IRuntimeServices rs) {
            foreach (var child in Children) child.Init(context, rs);
        }

        public virtual void Render(IInternalContextAdapter context, TextWriter writer) {
        }
    }

    internal sealed class TextNode : AstNode {
        public override object Value(IInternalContextAdapter context) => Text;
        public override void Render(IInternalContextAdapter context, TextWriter writer) => writer.Write(Text);
    }

    /// <summary>A run of template content; also a directive's body and a "..." string's content.</summary>
    internal sealed class BlockNode : AstNode {
        public override object Value(IInternalContextAdapter context) {
            var sw = new StringWriter();
            Render(context, sw);
            return sw.ToString();
        }

        public override void Render(IInternalContextAdapter context, TextWriter writer) {
            foreach (var child in Children) child.Render(context, writer);
        }
    }

    /// <summary>A constant: 'text', a number, true/false, or a bare word argument.</summary>
    internal sealed class ConstantNode : AstNode {
        public object Constant;
        public override object Value(IInternalContextAdapter context) => Constant;
    }

    internal sealed class StringNode : AstNode {
        public override object Value(IInternalContextAdapter context) => Children[0].Value(context);
    }

    internal sealed class ListNode : AstNode {
        public bool IsRange;

        public override object Value(IInternalContextAdapter context) {
            var list = new ArrayList();
            if (!IsRange) {
                list.AddRange(Children.Select(c => c.Value(context)).ToList());
                return list;
            }
            object from = Children[0].Value(context), to = Children[1].Value(context);
            if (!Ops.IsNumber(from) || !Ops.IsNumber(to)) return null;
            int a = Convert.ToInt32(from), b = Convert.ToInt32(to);
            for (int i = a; ; i += a <= b ? 1 : -1) {
                list.Add(i);
                if (i == b) break;
            }
            return list;
        }
    }

    internal sealed class Member {
        public string Name;
        public List<AstNode> Args;
    }

    /// <summary>$a, $!a, ${a}, $a.b.c("x", 1): resolved from the context, then by reflection.</summary>
    internal sealed class ReferenceNode : AstNode {
        public string Root;
        public readonly List<Member> Members = new List<Member>();
        public bool Quiet, Escaped;

        public override object Value(IInternalContextAdapter context) => Resolve(context, Members.Count);

        public object Resolve(IInternalContextAdapter context, int memberCount) {
            object value = context.Get(Root);
            for (int i = 0; i < memberCount && value != null; i++) {
                var m = Members[i];
                value = m.Args == null
                    ? Introspector.GetMember(value, m.Name)
                    : Introspector.Invoke(value, m.Name, m.Args.Select(a => a.Value(context)).ToArray());
            }
            return value;
        }

        public override void Render(IInternalContextAdapter context, TextWriter writer) {
            object value = Value(context);
            string text = value?.ToString();
            if (Escaped) {
                writer.Write(text != null ? Text : "\\" + Text);
            }
            else if (text != null) {
                writer.Write(text);
            }
            else if (!Quiet) {
                writer.Write(Text);
            }
        }
    }

    internal sealed class OperatorNode : AstNode {
        public string Op;

        public override object Value(IInternalContextAdapter context) {
            object a = Children[0].Value(context);
            switch (Op) {
                case "!": return !Ops.Truth(a);
                case "&&": return Ops.Truth(a) && Ops.Truth(Children[1].Value(context));
                case "||": return Ops.Truth(a) || Ops.Truth(Children[1].Value(context));
            }
            object b = Children[1].Value(context);
            switch (Op) {
                case "==": return Ops.Equal(a, b);
                case "!=": return !Ops.Equal(a, b);
                case "<": case ">": case "<=": case ">=":
                    int? c = Ops.Compare(a, b);
                    if (c == null) return false;
                    return Op == "<" ? c < 0 : Op == ">" ? c > 0 : Op == "<=" ? c <= 0 : c >= 0;
                default: return Ops.Arithmetic(Op, a, b);
            }
        }
    }

    internal sealed class SetNode : AstNode {
        public override void Render(IInternalContextAdapter context, TextWriter writer) {
            var target = (ReferenceNode)Children[0];
            object value = Children[1].Value(context);
            if (value == null) {
                return; // as in Velocity, a null right-hand side leaves the reference as it was
            }
            if (target.Members.Count == 0) {
                context.Put(target.Root, value);
                return;
            }
            object owner = target.Resolve(context, target.Members.Count - 1);
            if (owner != null) Introspector.SetMember(owner, target.Members[target.Members.Count - 1].Name, value);
        }
    }

    /// <summary>Children: condition, block, [condition, block]..., [else block].</summary>
    internal sealed class IfNode : AstNode {
        public override void Render(IInternalContextAdapter context, TextWriter writer) {
            int i = 0;
            for (; i + 1 < Children.Count; i += 2) {
                if (Ops.Truth(Children[i].Value(context))) {
                    Children[i + 1].Render(context, writer);
                    return;
                }
            }
            if (i < Children.Count) Children[i].Render(context, writer);
        }
    }

    /// <summary>Children: the collection, the body.</summary>
    internal sealed class ForeachNode : AstNode {
        public string Variable;

        public override void Render(IInternalContextAdapter context, TextWriter writer) {
            object collection = Children[0].Value(context);
            var items = collection is string ? null : collection is IDictionary map ? map.Values : collection as IEnumerable;
            if (items == null) return;
            object oldItem = context.Get(Variable), oldCount = context.Get("velocityCount");
            int count = 1;
            foreach (object item in items) {
                context.Put(Variable, item);
                context.Put("velocityCount", count++);
                Children[1].Render(context, writer);
            }
            Restore(context, Variable, oldItem);
            Restore(context, "velocityCount", oldCount);
        }

        private static void Restore(IInternalContextAdapter context, string key, object old) {
            if (old != null) context.Put(key, old);
            else context.Remove(key);
        }
    }

    /// <summary>A user directive; children are its arguments and, for a BLOCK directive, its body.</summary>
    internal sealed class DirectiveNode : AstNode {
        public DirectiveBase Directive;

        public override void Init(IInternalContextAdapter context, IRuntimeServices rs) {
            base.Init(context, rs);
            Directive.Init(rs, context, this);
        }

        public override void Render(IInternalContextAdapter context, TextWriter writer) {
            Directive.Render(context, writer, this);
        }
    }

    internal static class Ops {
        public static bool Truth(object v) => v != null && !(v is bool b && !b);

        public static bool IsNumber(object v) => v is int || v is long || v is short || v is byte || v is sbyte
            || v is uint || v is ulong || v is ushort || v is double || v is float || v is decimal;

        private static bool IsIntegral(object v) => IsNumber(v) && !(v is double || v is float || v is decimal);

        public static bool Equal(object a, object b) {
            if (a == null || b == null) return a == null && b == null;
            if (IsNumber(a) && IsNumber(b)) return Compare(a, b) == 0;
            if (a.GetType() == b.GetType()) return a.Equals(b);
            return a.ToString() == b.ToString();
        }

        public static int? Compare(object a, object b) {
            if (IsNumber(a) && IsNumber(b)) {
                return IsIntegral(a) && IsIntegral(b)
                    ? Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b))
                    : Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            }
            if (a != null && b != null && a.GetType() == b.GetType() && a is IComparable ca) return ca.CompareTo(b);
            return null;
        }

        public static object Arithmetic(string op, object a, object b) {
            if (!IsNumber(a) || !IsNumber(b)) return null;
            if (IsIntegral(a) && IsIntegral(b)) {
                long x = Convert.ToInt64(a), y = Convert.ToInt64(b);
                if ((op == "/" || op == "%") && y == 0) return null;
                long r = op == "+" ? x + y : op == "-" ? x - y : op == "*" ? x * y : op == "/" ? x / y : x % y;
                return r >= int.MinValue && r <= int.MaxValue ? (object)(int)r : r;
            }
            double dx = Convert.ToDouble(a), dy = Convert.ToDouble(b);
            return op == "+" ? dx + dy : op == "-" ? dx - dy : op == "*" ? dx * dy : op == "/" ? dx / dy : dx % dy;
        }
    }

    /// <summary>Finds properties and methods by name, ignoring case (an exact spelling wins).</summary>
    internal static class Introspector {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance;

        public static object GetMember(object target, string name) {
            var type = target.GetType();
            var property = type.GetProperties(Flags)
                .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p.Name == name ? 0 : 1).FirstOrDefault();
            if (property != null) return Call(() => property.GetValue(target, null));
            if (target is IDictionary map) return map.Contains(name) ? map[name] : null;
            var indexer = type.GetMethod("get_Item", Flags, null, new[] { typeof(string) }, null);
            return indexer == null ? null : Call(() => indexer.Invoke(target, new object[] { name }));
        }

        public static object Invoke(object target, string name, object[] args) {
            MethodInfo best = null;
            object[] bestArgs = null;
            int bestScore = -1;
            foreach (var method in target.GetType().GetMethods(Flags).Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))) {
                int score = method.Name == name ? 1 : 0;
                object[] converted = Bind(method.GetParameters(), args, ref score);
                if (converted != null && score > bestScore) {
                    best = method;
                    bestArgs = converted;
                    bestScore = score;
                }
            }
            if (best == null) return args.Length == 0 ? GetMember(target, name) : null;
            return Call(() => best.Invoke(target, bestArgs));
        }

        public static void SetMember(object target, string name, object value) {
            var property = target.GetType().GetProperties(Flags)
                .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            int score = 0;
            object[] converted = property == null ? null : Bind(new[] { property.GetSetMethod().GetParameters()[0] }, new[] { value }, ref score);
            if (converted != null) {
                Call(() => { property.SetValue(target, converted[0], null); return null; });
            }
            else if (target is IDictionary map) {
                map[name] = value;
            }
        }

        /// <summary>Converts the arguments to the parameters (packing a params array); null if they do not fit.</summary>
        private static object[] Bind(ParameterInfo[] parameters, object[] args, ref int score) {
            int n = parameters.Length;
            bool isParams = n > 0 && parameters[n - 1].IsDefined(typeof(ParamArrayAttribute), false);
            if (args.Length != n && !(isParams && args.Length >= n - 1)) return null;
            var result = new object[n];
            for (int i = 0; i < n; i++) {
                var type = parameters[i].ParameterType;
                if (isParams && i == n - 1 && !(args.Length == n && (args[i] == null || type.IsInstanceOfType(args[i])))) {
                    var element = type.GetElementType();
                    var array = Array.CreateInstance(element, args.Length - i);
                    for (int j = i; j < args.Length; j++) {
                        if (!TryConvert(args[j], element, out object item, ref score)) return null;
                        array.SetValue(item, j - i);
                    }
                    result[i] = array;
                }
                else if (!TryConvert(args[i], type, out result[i], ref score)) {
                    return null;
                }
            }
            return result;
        }

        private static bool TryConvert(object value, Type type, out object result, ref int score) {
            result = value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return !type.IsValueType || underlying != type;
            if (type.IsInstanceOfType(value)) {
                score += value.GetType() == underlying ? 2 : 1;
                return true;
            }
            try {
                if (underlying.IsEnum) {
                    result = value is string s ? Enum.Parse(underlying, s, true) : Enum.ToObject(underlying, value);
                    return true;
                }
                if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(string) || underlying == typeof(decimal))) {
                    result = Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            catch (OverflowException) { }
            catch (ArgumentException) { }
            return false;
        }

        private static object Call(Func<object> call) {
            try {
                return call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null) {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
