// Stand-in for Activa.SharpTemplate (ProMesh.NET), which no registry serves: parses a template once
// and renders it with a ParserContext. The markup is the config's (ProMeshHtml):
//   $[expression]                                        writes the value
//   <!--$[foreach item in list]--> ... <!--$[endfor]-->  repeats over any IEnumerable
//   <!--$[if expression]--> ... <!--$[else]--> ... <!--$[endif]-->
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Activa.LazyParser;

namespace Activa.SharpTemplate
{
    public abstract class TemplateConfig
    {
        public abstract string TagStart { get; }
        public abstract string TagEnd { get; }
        public abstract string CommentStart { get; }
        public abstract string CommentEnd { get; }
    }

    public class CompiledTemplate
    {
        internal readonly List<Node> Nodes;

        internal CompiledTemplate(List<Node> nodes)
        {
            Nodes = nodes;
        }
    }

    public class SharpTemplate
    {
        private readonly TemplateConfig config;

        protected SharpTemplate(TemplateConfig config)
        {
            this.config = config;
        }

        public CompiledTemplate Parse(string template)
        {
            var root = new List<Node>();
            var stack = new Stack<BlockNode>();
            Func<List<Node>> current = () => stack.Count == 0 ? root : stack.Peek().Current;
            int pos = 0;
            while (pos < template.Length)
            {
                int tag = template.IndexOf(config.TagStart, pos, StringComparison.Ordinal);
                if (tag < 0) tag = template.Length;
                int textEnd = tag;
                bool comment = tag >= config.CommentStart.Length + pos
                    && string.CompareOrdinal(template, tag - config.CommentStart.Length, config.CommentStart, 0, config.CommentStart.Length) == 0;
                if (comment) textEnd = tag - config.CommentStart.Length;
                if (textEnd > pos) current().Add(new TextNode(template.Substring(pos, textEnd - pos)));
                if (tag == template.Length) break;

                int close = FindClose(template, tag + config.TagStart.Length);
                string content = template.Substring(tag + config.TagStart.Length, close - tag - config.TagStart.Length).Trim();
                pos = close + config.TagEnd.Length;
                if (comment && string.CompareOrdinal(template, pos, config.CommentEnd, 0, config.CommentEnd.Length) == 0)
                    pos += config.CommentEnd.Length;
                else if (comment)
                    current().Add(new TextNode(config.CommentStart));

                string word = content.Split(' ')[0];
                if (word == "foreach")
                {
                    string[] parts = content.Substring(7).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 3 || parts[1] != "in")
                        throw new FormatException("foreach must read 'foreach item in list': " + content);
                    var node = new ForeachNode(parts[0], new Expression(parts[2]));
                    current().Add(node);
                    stack.Push(node);
                }
                else if (word == "if")
                {
                    var node = new IfNode(new Expression(content.Substring(2)));
                    current().Add(node);
                    stack.Push(node);
                }
                else if (content == "else")
                {
                    IfNode node = stack.Count > 0 ? stack.Peek() as IfNode : null;
                    if (node == null) throw new FormatException("else without if");
                    node.Current = node.Else;
                }
                else if (content == "endif" || content == "endfor")
                {
                    Type expected = content == "endif" ? typeof(IfNode) : typeof(ForeachNode);
                    if (stack.Count == 0 || stack.Peek().GetType() != expected)
                        throw new FormatException(content + " without its opening tag");
                    stack.Pop();
                }
                else
                    current().Add(new ExpressionNode(new Expression(content)));
            }
            if (stack.Count > 0)
                throw new FormatException("template ends inside " + (stack.Peek() is IfNode ? "if" : "foreach"));
            return new CompiledTemplate(root);
        }

        /// <summary>The end of a tag: its brackets nested, its strings skipped.</summary>
        private int FindClose(string template, int start)
        {
            int depth = 0;
            for (int i = start; i < template.Length; i++)
            {
                char c = template[i];
                if (c == '"' || c == '\'')
                {
                    int end = template.IndexOf(c, i + 1);
                    if (end < 0) break;
                    i = end;
                }
                else if (c == '[') depth++;
                else if (depth == 0 && string.CompareOrdinal(template, i, config.TagEnd, 0, config.TagEnd.Length) == 0) return i;
                else if (c == ']') depth--;
            }
            throw new FormatException("unclosed tag at " + start);
        }

        public string Render(CompiledTemplate template, ParserContext context)
        {
            StringBuilder output = new StringBuilder();
            Node.RenderAll(template.Nodes, output, context);
            return output.ToString();
        }
    }

    public class SharpTemplate<TConfig> : SharpTemplate where TConfig : TemplateConfig, new()
    {
        public SharpTemplate() : base(new TConfig())
        {
        }
    }

    internal abstract class Node
    {
        public abstract void Render(StringBuilder output, ParserContext context);

        public static void RenderAll(List<Node> nodes, StringBuilder output, ParserContext context)
        {
            foreach (Node node in nodes)
                node.Render(output, context);
        }
    }

    internal class TextNode : Node
    {
        private readonly string text;

        public TextNode(string text)
        {
            this.text = text;
        }

        public override void Render(StringBuilder output, ParserContext context)
        {
            output.Append(text);
        }
    }

    internal class ExpressionNode : Node
    {
        private readonly Expression expression;

        public ExpressionNode(Expression expression)
        {
            this.expression = expression;
        }

        public override void Render(StringBuilder output, ParserContext context)
        {
            output.Append(expression.Evaluate(context));
        }
    }

    internal abstract class BlockNode : Node
    {
        public List<Node> Current;
    }

    internal class IfNode : BlockNode
    {
        private readonly Expression condition;
        private readonly List<Node> then = new List<Node>();
        public readonly List<Node> Else = new List<Node>();

        public IfNode(Expression condition)
        {
            this.condition = condition;
            Current = then;
        }

        public override void Render(StringBuilder output, ParserContext context)
        {
            RenderAll(Expression.IsTrue(condition.Evaluate(context)) ? then : Else, output, context);
        }
    }

    internal class ForeachNode : BlockNode
    {
        private readonly string variable;
        private readonly Expression list;

        public ForeachNode(string variable, Expression list)
        {
            this.variable = variable;
            this.list = list;
            Current = new List<Node>();
        }

        public override void Render(StringBuilder output, ParserContext context)
        {
            object value = list.Evaluate(context);
            IEnumerable items = value is System.Data.DataTable ? ((System.Data.DataTable)value).Rows : value as IEnumerable;
            if (items == null)
                throw new InvalidOperationException("foreach over a value that is not a list");
            object old;
            bool had = context.Remove(variable, out old);
            try
            {
                foreach (object item in items)
                {
                    context.Set(variable, item);
                    RenderAll(Current, output, context);
                }
            }
            finally
            {
                context.Remove(variable, out _);
                if (had) context.Set(variable, old);
            }
        }
    }
}

namespace Activa.SharpTemplate.Config
{
    /// <summary>ProMesh's HTML markup: $[...] tags, blocks inside HTML comments.</summary>
    public class ProMeshHtml : TemplateConfig
    {
        public override string TagStart { get { return "$["; } }
        public override string TagEnd { get { return "]"; } }
        public override string CommentStart { get { return "<!--"; } }
        public override string CommentEnd { get { return "-->"; } }
    }
}
