// Stand-in for Activa.LazyParser (ProMesh.NET): parses a C#-like expression once and evaluates it
// against a ParserContext. Variables, member access (properties, fields), method calls, indexers,
// string/number/bool/null literals, == != < > <= >= && || ! and +. Errors raise exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Activa.LazyParser
{
    public class Expression
    {
        private readonly List<string> tokens = new List<string>();
        private int pos;
        private readonly Func<ParserContext, object> eval;

        public Expression(string text)
        {
            Tokenize(text);
            eval = ParseOr();
            if (pos < tokens.Count)
                throw new FormatException("unexpected '" + tokens[pos] + "' in expression: " + text);
        }

        public object Evaluate(ParserContext context)
        {
            return eval(context);
        }

        public static bool IsTrue(object value)
        {
            if (value == null) return false;
            if (value is bool) return (bool)value;
            if (value is string) return ((string)value).Length > 0;
            if (IsNumber(value)) return Convert.ToDecimal(value) != 0;
            return true;
        }

        private void Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '"' || c == '\'')
                {
                    StringBuilder sb = new StringBuilder("\"");
                    for (i++; i < text.Length && text[i] != c; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                            sb.Append(text[i] == 'n' ? '\n' : text[i] == 't' ? '\t' : text[i]);
                        }
                        else
                            sb.Append(text[i]);
                    }
                    if (i >= text.Length) throw new FormatException("unterminated string in expression: " + text);
                    i++;
                    tokens.Add(sb.ToString());
                }
                else if (char.IsDigit(c))
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '@')) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
                else
                {
                    string two = i + 1 < text.Length ? text.Substring(i, 2) : "";
                    if (two == "==" || two == "!=" || two == "<=" || two == ">=" || two == "&&" || two == "||")
                        i += 2;
                    else if ("<>!+-().[],".IndexOf(c) >= 0)
                        i++;
                    else
                        throw new FormatException("unexpected '" + c + "' in expression: " + text);
                    tokens.Add(text.Substring(start, i - start));
                }
            }
        }

        private string Peek
        {
            get { return pos < tokens.Count ? tokens[pos] : null; }
        }

        private bool Accept(string token)
        {
            if (Peek != token) return false;
            pos++;
            return true;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
                throw new FormatException("expected '" + token + "' but found '" + (Peek ?? "end") + "'");
        }

        private Func<ParserContext, object> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("||"))
            {
                var l = left; var r = ParseAnd();
                left = c => IsTrue(l(c)) || IsTrue(r(c));
            }
            return left;
        }

        private Func<ParserContext, object> ParseAnd()
        {
            var left = ParseCompare();
            while (Accept("&&"))
            {
                var l = left; var r = ParseCompare();
                left = c => IsTrue(l(c)) && IsTrue(r(c));
            }
            return left;
        }

        private Func<ParserContext, object> ParseCompare()
        {
            var left = ParseAdd();
            string op = Peek;
            if (op == "==" || op == "!=" || op == "<" || op == ">" || op == "<=" || op == ">=")
            {
                pos++;
                var l = left; var r = ParseAdd();
                left = c => Compare(op, l(c), r(c));
            }
            return left;
        }

        private Func<ParserContext, object> ParseAdd()
        {
            var left = ParseUnary();
            while (Accept("+"))
            {
                var l = left; var r = ParseUnary();
                left = c => Add(l(c), r(c));
            }
            return left;
        }

        private Func<ParserContext, object> ParseUnary()
        {
            if (Accept("!"))
            {
                var operand = ParseUnary();
                return c => !IsTrue(operand(c));
            }
            if (Accept("-"))
            {
                var operand = ParseUnary();
                return c => -Convert.ToDecimal(operand(c));
            }
            return ParsePostfix(ParsePrimary());
        }

        private Func<ParserContext, object> ParsePrimary()
        {
            string token = Peek;
            if (token == null) throw new FormatException("unexpected end of expression");
            pos++;
            if (token == "(")
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (token[0] == '"')
            {
                string s = token.Substring(1);
                return c => s;
            }
            if (char.IsDigit(token[0]))
            {
                object n = token.Contains(".")
                    ? (object)decimal.Parse(token, CultureInfo.InvariantCulture)
                    : int.Parse(token, CultureInfo.InvariantCulture);
                return c => n;
            }
            if (token == "true") return c => true;
            if (token == "false") return c => false;
            if (token == "null") return c => null;
            if (!char.IsLetter(token[0]) && token[0] != '_' && token[0] != '@')
                throw new FormatException("unexpected '" + token + "'");
            return c =>
            {
                object value;
                if (!c.TryGet(token, out value))
                    throw new MissingMemberException("unknown variable '" + token + "'");
                return value;
            };
        }

        private Func<ParserContext, object> ParsePostfix(Func<ParserContext, object> target)
        {
            while (true)
            {
                if (Accept("."))
                {
                    string name = Peek;
                    pos++;
                    var t = target;
                    if (Accept("("))
                    {
                        var args = ParseArgs(")");
                        target = c => CallMethod(t(c), name, args.Select(a => a(c)).ToArray());
                    }
                    else
                        target = c => GetMember(t(c), name);
                }
                else if (Accept("["))
                {
                    var args = ParseArgs("]");
                    var t = target;
                    target = c => GetIndex(t(c), args.Select(a => a(c)).ToArray());
                }
                else
                    return target;
            }
        }

        private List<Func<ParserContext, object>> ParseArgs(string close)
        {
            var args = new List<Func<ParserContext, object>>();
            if (Accept(close)) return args;
            do args.Add(ParseOr()); while (Accept(","));
            Expect(close);
            return args;
        }

        private static bool IsNumber(object v)
        {
            return v is int || v is long || v is short || v is byte || v is decimal || v is double || v is float
                || v is uint || v is ulong || v is ushort || v is sbyte;
        }

        private static object Compare(string op, object a, object b)
        {
            if (op == "==" || op == "!=")
            {
                bool equal = IsNumber(a) && IsNumber(b)
                    ? Convert.ToDecimal(a) == Convert.ToDecimal(b)
                    : Equals(a, b) || (a != null && b != null && a.ToString() == b.ToString() && (a is string || b is string));
                return op == "==" ? equal : !equal;
            }
            int cmp;
            if (IsNumber(a) && IsNumber(b))
                cmp = Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            else if (a is IComparable && b != null && a.GetType() == b.GetType())
                cmp = ((IComparable)a).CompareTo(b);
            else
                throw new InvalidOperationException("cannot compare " + Describe(a) + " with " + Describe(b));
            return op == "<" ? cmp < 0 : op == ">" ? cmp > 0 : op == "<=" ? cmp <= 0 : cmp >= 0;
        }

        private static object Add(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b))
            {
                if ((a is int || a is short || a is byte) && (b is int || b is short || b is byte))
                    return Convert.ToInt32(a) + Convert.ToInt32(b);
                return Convert.ToDecimal(a) + Convert.ToDecimal(b);
            }
            return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        private static string Describe(object v)
        {
            return v == null ? "null" : v.GetType().Name;
        }

        private static object GetMember(object target, string name)
        {
            if (target == null) throw new NullReferenceException("'" + name + "' of null");
            StaticType st = target as StaticType;
            Type type = st != null ? st.Type : target.GetType();
            BindingFlags flags = BindingFlags.Public | (st != null ? BindingFlags.Static : BindingFlags.Instance);
            object instance = st != null ? null : target;
            PropertyInfo property = type.GetProperty(name, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
                return property.GetValue(instance, null);
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(instance);
            throw new MissingMemberException(type.Name + " has no member '" + name + "'");
        }

        private static object CallMethod(object target, string name, object[] args)
        {
            if (target == null) throw new NullReferenceException("'" + name + "()' of null");
            StaticType st = target as StaticType;
            Type type = st != null ? st.Type : target.GetType();
            BindingFlags flags = BindingFlags.Public | (st != null ? BindingFlags.Static : BindingFlags.Instance);
            var candidates = type.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition)
                .Select(m => new KeyValuePair<MethodBase, ParameterInfo[]>(m, m.GetParameters()));
            object[] converted;
            MethodBase method = Bind(candidates, args, out converted);
            if (method == null)
                throw new MissingMethodException(type.Name + " has no method '" + name + "' taking " + args.Length + " argument(s)");
            return method.Invoke(st != null ? null : target, converted);
        }

        private static object GetIndex(object target, object[] args)
        {
            if (target == null) throw new NullReferenceException("index of null");
            Array array = target as Array;
            if (array != null && args.Length == 1)
                return array.GetValue(Convert.ToInt32(args[0]));
            var candidates = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length > 0 && p.GetGetMethod() != null)
                .Select(p => new KeyValuePair<MethodBase, ParameterInfo[]>(p.GetGetMethod(), p.GetIndexParameters()));
            object[] converted;
            MethodBase getter = Bind(candidates, args, out converted);
            if (getter == null)
                throw new MissingMemberException(target.GetType().Name + " has no indexer for these arguments");
            return getter.Invoke(target, converted);
        }

        /// <summary>Picks the overload whose parameters take the arguments as they are, else with conversion.</summary>
        private static MethodBase Bind(IEnumerable<KeyValuePair<MethodBase, ParameterInfo[]>> candidates, object[] args, out object[] converted)
        {
            var list = candidates.Where(m => m.Value.Length == args.Length).ToList();
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var m in list)
                {
                    object[] values = new object[args.Length];
                    bool ok = true;
                    for (int i = 0; i < args.Length && ok; i++)
                    {
                        Type p = m.Value[i].ParameterType;
                        if (args[i] == null ? !p.IsValueType : p.IsInstanceOfType(args[i]))
                            values[i] = args[i];
                        else if (pass == 1 && args[i] is IConvertible && typeof(IConvertible).IsAssignableFrom(p) && p != typeof(object))
                        {
                            try { values[i] = Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture); }
                            catch (Exception) { ok = false; }
                        }
                        else
                            ok = false;
                    }
                    if (ok)
                    {
                        converted = values;
                        return m.Key;
                    }
                }
            }
            converted = null;
            return null;
        }
    }
}
