/*
 * Turns a tree of named nodes and their attributes into bracketed text and parses such text back.
 * Writing recurses from Write through the children, with Quote escaping each name and string
 * value. Reading is a recursive-descent parser in which Read, ReadString and SkipSpace share one
 * position index passed by ref, each leaving it just past what it consumed. ProNodeAttr holds its
 * values as objects: ints are written bare and anything else is quoted, but parsing stores every
 * value as a string, so an int 5 reads back as "5". Both classes keep a cursor for stepping
 * through attributes or values, restarted by getFirstAttr and getSubStringReset.
 */
using System.Globalization;
using System.Text;
using pelriVio.Core.Common.Serialization.TreeItems;

namespace pelriVio.Core.Common.Serialization
{
    /// <summary>
    /// A named node of attributes and child nodes, exchanged with the CAD program as text:
    /// ["name" "attribute"="value","value" ["child"]], strings quoted with \" \\ \n \r \t escapes,
    /// whole numbers written bare.
    /// </summary>
    public class ProNode
    {
        /// <summary>
        /// Cursor shared by getFirstAttr and getNextAttr, so only one walk over a node's attributes
        /// can be in progress at a time.
        /// </summary>
        private int nextAttr_;

        public ProNode(string name) => m_strName = name;

        public string m_strName { get; set; }
        public List<ProNode> m_children { get; } = new();
        /// <summary>
        /// Same list object as m_children, so changes through either name show in both.
        /// </summary>
        public List<ProNode> children => m_children;
        public List<ProNodeAttr> m_attrs { get; } = new();

        public void addAttr(ProNodeAttr attr) => m_attrs.Add(attr);
        /// <summary>
        /// Adds the child; a missing one (a command that answered nothing) adds nothing.
        /// </summary>
        public void addChild(ProNode child)
        {
            if (child != null)
                m_children.Add(child);
        }
        /// <summary>
        /// Exact, case-sensitive match on the first attribute of that name; a later duplicate can't
        /// be reached this way, and null is returned when none matches.
        /// </summary>
        public ProNodeAttr findAttr(string name) => m_attrs.FirstOrDefault(a => a.m_strName == name);
        public ProNode findChild(string name) => m_children.FirstOrDefault(c => c.m_strName == name);

        public ProNodeAttr getFirstAttr()
        {
            // Resetting here is what lets getNextAttr walk the list again from the start.
            nextAttr_ = 0;
            return getNextAttr();
        }

        /// <summary>
        /// Returns null once the cursor has passed the last attribute, and keeps returning null
        /// until getFirstAttr resets it.
        /// </summary>
        public ProNodeAttr getNextAttr() => nextAttr_ < m_attrs.Count ? m_attrs[nextAttr_++] : null;

        public override string ToString() => ToString(false, 0);

        /// <summary>
        /// The node's text; formatted puts each child on its own line, indented by depth.
        /// </summary>
        public string ToString(bool formatted, int indent)
        {
            var text = new StringBuilder();
            Write(text, formatted, indent);
            return text.ToString();
        }

        /// <summary>
        /// Example: a node "a" with attribute "x" holding the int 1 and the string "y", and an
        /// empty child "b", writes unformatted as ["a" "x"=1,"y" ["b"]].
        /// </summary>
        private void Write(StringBuilder text, bool formatted, int indent)
        {
            text.Append('[');
            Quote(text, m_strName);
            foreach (var attr in m_attrs)
            {
                text.Append(' ');
                Quote(text, attr.m_strName);
                // An attribute without values is written as its bare quoted name; Read accepts
                // that and gives it no values.
                if (attr.m_values.Count > 0)
                    text.Append('=');
                for (var i = 0; i < attr.m_values.Count; i++)
                {
                    if (i > 0)
                        text.Append(',');
                    // Only a boxed int is written bare; any other type goes through
                    // invariant-culture text and is quoted.
                    if (attr.m_values[i] is int number)
                        text.Append(number.ToString(CultureInfo.InvariantCulture));
                    else
                        Quote(text, Convert.ToString(attr.m_values[i], CultureInfo.InvariantCulture));
                }
            }

            foreach (var child in m_children)
            {
                // Formatted output indents each child two spaces per level below the root, so a
                // root's child gets 2 spaces and a grandchild 4.
                if (formatted)
                    text.Append('\n').Append(' ', 2 * (indent + 1));
                else
                    text.Append(' ');
                child.Write(text, formatted, indent + 1);
            }

            text.Append(']');
        }

        private static void Quote(StringBuilder text, string value)
        {
            text.Append('"');
            // A null string is written as "".
            foreach (var c in value ?? string.Empty)
            {
                text.Append(c switch
                {
                    '"' => "\\\"",
                    '\\' => "\\\\",
                    '\n' => "\\n",
                    '\r' => "\\r",
                    '\t' => "\\t",
                    _ => c.ToString(),
                });
            }

            text.Append('"');
        }

        /// <summary>
        /// Makes this node the one the text (from its first '[') describes.
        /// </summary>
        public void readFromString(string text)
        {
            // Text before the first '[' is skipped, and Read stops at the matching ']', so
            // anything after it is ignored.
            var position = text.IndexOf('[');
            if (position < 0)
                throw new FormatException("The text holds no node.");
            Read(text, ref position);
        }

        private void Read(string text, ref int position)
        {
            // Steps over the '[' the caller stopped on.
            position++;
            m_strName = ReadString(text, ref position);
            // Clearing makes a reused node take on only the parsed content.
            m_attrs.Clear();
            m_children.Clear();
            while (true)
            {
                SkipSpace(text, ref position);
                if (position >= text.Length)
                    throw new FormatException("The node is not closed.");
                switch (text[position])
                {
                    case ']':
                        position++;
                        return;
                    case '[':
                        // The child's name comes from its own Read.
                        var child = new ProNode(string.Empty);
                        child.Read(text, ref position);
                        m_children.Add(child);
                        break;
                    default:
                        var attr = new ProNodeAttr(ReadString(text, ref position));
                        SkipSpace(text, ref position);
                        // Values follow '=' separated by commas, with white space allowed around
                        // them; each is read as a string.
                        if (position < text.Length && text[position] == '=')
                        {
                            do
                            {
                                position++;
                                attr.setValue(ReadString(text, ref position));
                                SkipSpace(text, ref position);
                            }
                            while (position < text.Length && text[position] == ',');
                        }

                        // An attribute with no '=' is added with zero values.
                        m_attrs.Add(attr);
                        break;
                }
            }
        }

        private static void SkipSpace(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
        }

        /// <summary>
        /// A quoted string, or a bare word up to white space or punctuation.
        /// </summary>
        private static string ReadString(string text, ref int position)
        {
            SkipSpace(text, ref position);
            var value = new StringBuilder();
            if (position < text.Length && text[position] == '"')
            {
                // An escape keeps the next character literally except that n, r and t become the
                // control characters, so \" and \\ give a quote and a backslash.
                for (position++; position < text.Length && text[position] != '"'; position++)
                {
                    var c = text[position];
                    if (c == '\\' && position + 1 < text.Length)
                    {
                        c = text[++position];
                        c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
                    }

                    value.Append(c);
                }

                // Reaching the end without a closing quote, including after a trailing backslash,
                // is an error.
                if (position >= text.Length)
                    throw new FormatException("A string is not closed.");
                position++;
                return value.ToString();
            }

            // A bare word ends at white space or at any of [ ] = , or a quote, so 42 in [n a=42]
            // reads as the string "42".
            while (position < text.Length && !char.IsWhiteSpace(text[position]) && "[]=,\"".IndexOf(text[position]) < 0)
                value.Append(text[position++]);
            // An empty bare word throws, so a node must have a name ("[ ]" fails) and a value is
            // required after each '=' or ','.
            if (value.Length == 0)
                throw new FormatException($"A name or value is expected at {position}.");
            return value.ToString();
        }
    }
}

namespace pelriVio.Core.Common.Serialization.TreeItems
{
    /// <summary>
    /// A named attribute of a node, holding one or more values.
    /// </summary>
    public class ProNodeAttr
    {
        /// <summary>
        /// Cursor over m_values used by getSubString.
        /// </summary>
        private int nextValue_;

        public ProNodeAttr(string name) => m_strName = name;

        public ProNodeAttr(string name, string value) : this(name) => setValue(value);

        public ProNodeAttr(string name, int value) : this(name) => setValue(value);

        public string m_strName { get; set; }
        public List<object> m_values { get; } = new();

        public void setValue(string value) => m_values.Add(value);

        public void setValue(int value) => m_values.Add(value);

        /// <summary>
        /// Call before a run of getSubString calls to start again from the first value.
        /// </summary>
        public void getSubStringReset() => nextValue_ = 0;

        /// <summary>
        /// The next value as text; false, leaving the value as it was, when there is none.
        /// </summary>
        public bool getSubString(ref string value)
        {
            if (nextValue_ >= m_values.Count)
                return false;
            // An int value becomes its invariant-culture text, e.g. 5 gives "5".
            value = Convert.ToString(m_values[nextValue_++], CultureInfo.InvariantCulture);
            return true;
        }
    }
}
