// Stand-in for NVelocity: the parser that turns template text into nodes (Velocity Template Language).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NVelocity.Exception;
using NVelocity.Runtime.Parser.Node;
using DirectiveBase = NVelocity.Runtime.Directive.Directive;
using DirectiveType = NVelocity.Runtime.Directive.DirectiveType;

namespace NVelocity.Runtime.Parser
{
    /// <summary>
    /// Reads $references, #set, #if/#elseif/#else/#end, #foreach, ## and #* *# comments, #[[ ]]#
    /// unparsed text and user directives. A '#' or '$' that starts none of these is text; a #name( of
    /// an unknown name, an unclosed block or a malformed reference is a ParseErrorException.
    /// </summary>
    internal sealed class TemplateParser {
        private readonly string _s;
        private readonly string _tag;
        private readonly Dictionary<string, Type> _directives;
        private int _p, _end, _stopAt;

        public TemplateParser(string template, string tag, Dictionary<string, Type> directives) {
            _s = template;
            _tag = tag;
            _directives = directives;
            _end = template.Length;
        }

        public AstNode Parse() {
            return ParseBlock(false, out _);
        }

        private char At(int i) => i < _end ? _s[i] : '\0';
        private static bool IsIdStart(char c) => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_';
        private static bool IsIdChar(char c) => IsIdStart(c) || (c >= '0' && c <= '9') || c == '-';

        private ParseErrorException Error(string message, int pos) {
            int line = 1, column = 1;
            for (int i = 0; i < pos && i < _s.Length; i++) {
                if (_s[i] == '\n') { line++; column = 1; }
                else column++;
            }
            return new ParseErrorException(message, _tag, line, column);
        }

        /// <summary>Parses content up to the end, or (nested) up to #else, #elseif or #end, returned in stop.</summary>
        private BlockNode ParseBlock(bool nested, out string stop) {
            var block = new BlockNode();
            var text = new StringBuilder();
            int start = _p;
            stop = null;
            while (_p < _end) {
                char c = _s[_p];
                if (c == '#' && At(_p + 1) == '#') {
                    int nl = _s.IndexOf('\n', _p);
                    _p = nl < 0 || nl >= _end ? _end : nl + 1;
                }
                else if (c == '#' && At(_p + 1) == '*') {
                    int close = _s.IndexOf("*#", _p + 2, StringComparison.Ordinal);
                    if (close < 0 || close + 2 > _end) throw Error("Unclosed comment #*", _p);
                    _p = close + 2;
                }
                else if (c == '#' && At(_p + 1) == '[' && At(_p + 2) == '[') {
                    int close = _s.IndexOf("]]#", _p + 3, StringComparison.Ordinal);
                    if (close < 0 || close + 3 > _end) throw Error("Unclosed #[[", _p);
                    text.Append(_s, _p + 3, close - _p - 3);
                    _p = close + 3;
                }
                else if (c == '#') {
                    int hash = _p;
                    string name = ReadDirectiveName(out bool braced);
                    if (name == "end" || name == "else" || name == "elseif") {
                        if (!nested) throw Error("#" + name + " without an open #if, #foreach or block directive", hash);
                        Flush(block, text);
                        block.Text = _s.Substring(start, hash - start);
                        _stopAt = hash;
                        stop = name;
                        if (name != "elseif" && !braced) GobbleNewline();
                        return block;
                    }
                    AstNode node = name == null ? null : ParseDirective(name, hash);
                    if (node != null) {
                        Flush(block, text);
                        block.Children.Add(node);
                    }
                    else {
                        _p = hash + 1;
                        text.Append('#');
                    }
                }
                else if (c == '$' || (c == '\\' && At(_p + 1) == '$')) {
                    int at = _p;
                    if (c == '\\') _p++;
                    var reference = TryParseReference();
                    if (reference != null) {
                        reference.Escaped = c == '\\';
                        Flush(block, text);
                        block.Children.Add(reference);
                    }
                    else {
                        _p = at + 1;
                        text.Append(c);
                    }
                }
                else if (c == '\\' && At(_p + 1) == '#') {
                    // \#if writes #if when the name is a directive; otherwise the backslash stays.
                    int hash = _p + 1;
                    _p = hash;
                    string name = ReadDirectiveName(out _);
                    if (name == null) _p = hash + 1;
                    text.Append(name != null && IsDirectiveName(name) ? "" : "\\").Append(_s, hash, _p - hash);
                }
                else {
                    text.Append(c);
                    _p++;
                }
            }
            Flush(block, text);
            block.Text = _s.Substring(start, _p - start);
            return block;
        }

        private bool IsDirectiveName(string name) =>
            name == "set" || name == "if" || name == "elseif" || name == "else" || name == "end" || name == "foreach" || _directives.ContainsKey(name);

        private static void Flush(BlockNode block, StringBuilder text) {
            if (text.Length > 0) {
                block.Children.Add(new TextNode { Text = text.ToString() });
                text.Clear();
            }
        }

        /// <summary>After '#': name or {name}; null (position unchanged) when there is none.</summary>
        private string ReadDirectiveName(out bool braced) {
            int q = _p + 1;
            braced = At(q) == '{';
            if (braced) q++;
            if (!IsIdStart(At(q))) return null;
            int from = q;
            while (IsIdChar(At(q)) && At(q) != '-') q++;
            if (braced && At(q++) != '}') return null;
            _p = q;
            return _s.Substring(from, (braced ? q - 1 : q) - from);
        }

        private void GobbleNewline() {
            int q = _p;
            while (At(q) == ' ' || At(q) == '\t') q++;
            if (At(q) == '\r') q++;
            if (At(q) == '\n') q++;
            if (q > _p && (_s[q - 1] == '\n' || _s[q - 1] == '\r')) _p = q;
        }

        /// <summary>Parses the directive whose name was just read; null if it is text after all.</summary>
        private AstNode ParseDirective(string name, int hash) {
            int afterName = _p;
            while (At(_p) == ' ' || At(_p) == '\t') _p++;
            bool paren = At(_p) == '(';
            bool known = IsDirectiveName(name);
            if (!known) {
                if (paren && _p == afterName) throw Error("Unknown directive #" + name, hash);
                return null;
            }
            if (!paren) {
                _p = afterName;
                if (name == "set" || name == "if" || name == "foreach") throw Error("#" + name + " needs (", hash);
            }
            else {
                _p++;
            }
            switch (name) {
                case "set": {
                    var node = new SetNode();
                    SkipSpace();
                    var target = At(_p) == '$' ? TryParseReference() : null;
                    if (target == null || target.Members.Exists(m => m.Args != null)) throw Error("#set needs a reference to assign", _p);
                    node.Children.Add(target);
                    if (!Match("=")) throw Error("#set needs =", _p);
                    node.Children.Add(ParseExpression());
                    CloseDirective(hash, node);
                    return node;
                }
                case "if": {
                    var node = new IfNode();
                    node.Children.Add(ParseExpression());
                    CloseDirective(hash, node);
                    while (true) {
                        node.Children.Add(ParseBlock(true, out string stop));
                        if (stop == null) throw Error("#if without #end", hash);
                        if (stop == "end") break;
                        if (stop == "else") {
                            node.Children.Add(ParseBlock(true, out stop));
                            if (stop != "end") throw Error(stop == null ? "#if without #end" : "#" + stop + " after #else", stop == null ? hash : _stopAt);
                            break;
                        }
                        int elseif = _stopAt;
                        while (At(_p) == ' ' || At(_p) == '\t') _p++;
                        if (At(_p++) != '(') throw Error("#elseif needs (", elseif);
                        node.Children.Add(ParseExpression());
                        CloseDirective(elseif, node);
                    }
                    return node;
                }
                case "foreach": {
                    var node = new ForeachNode();
                    SkipSpace();
                    var variable = At(_p) == '$' ? TryParseReference() : null;
                    if (variable == null || variable.Members.Count > 0) throw Error("#foreach needs a variable", _p);
                    node.Variable = variable.Root;
                    SkipSpace();
                    if (!MatchWord("in")) throw Error("#foreach needs 'in'", _p);
                    node.Children.Add(ParseExpression());
                    CloseDirective(hash, node);
                    node.Children.Add(ParseBody(hash, "#foreach"));
                    return node;
                }
                default: {
                    var directive = (DirectiveBase)Activator.CreateInstance(_directives[name]);
                    var node = new DirectiveNode { Directive = directive };
                    if (paren) {
                        while (true) {
                            SkipSpace();
                            if (At(_p) == ',') { _p++; continue; }
                            if (At(_p) == ')' || _p >= _end) break;
                            node.Children.Add(ParseUnary());
                        }
                        CloseDirective(hash, node);
                    }
                    if (directive.Type == DirectiveType.BLOCK) node.Children.Add(ParseBody(hash, "#" + name));
                    node.Text = _s.Substring(hash, _p - hash);
                    return node;
                }
            }
        }

        private BlockNode ParseBody(int hash, string what) {
            var body = ParseBlock(true, out string stop);
            if (stop != "end") throw Error(stop == null ? what + " without #end" : "#" + stop + " inside " + what, stop == null ? hash : _stopAt);
            return body;
        }

        private void CloseDirective(int hash, AstNode node) {
            SkipSpace();
            if (At(_p) != ')') throw Error("Expected ) to close the directive", _p < _end ? _p : hash);
            _p++;
            node.Text = _s.Substring(hash, _p - hash);
            GobbleNewline();
        }

        /// <summary>At '$': a reference, or null (position unchanged) if what follows is not one.</summary>
        private ReferenceNode TryParseReference() {
            int start = _p, q = _p + 1;
            var node = new ReferenceNode();
            if (At(q) == '!') { node.Quiet = true; q++; }
            bool braced = At(q) == '{';
            if (braced) q++;
            if (!IsIdStart(At(q))) return null;
            _p = q;
            node.Root = ReadIdentifier();
            while (At(_p) == '.' && IsIdStart(At(_p + 1))) {
                _p++;
                var member = new Member { Name = ReadIdentifier() };
                if (At(_p) == '(') {
                    int open = _p++;
                    member.Args = new List<AstNode>();
                    while (true) {
                        SkipSpace();
                        if (At(_p) == ')') { _p++; break; }
                        if (_p >= _end) throw Error("Unclosed ( in reference", open);
                        if (member.Args.Count > 0 && !Match(",")) throw Error("Expected , or ) in method arguments", _p);
                        member.Args.Add(ParseExpression());
                    }
                }
                node.Members.Add(member);
            }
            if (braced && At(_p++) != '}') throw Error("Expected } to close the reference", start);
            node.Text = _s.Substring(start, _p - start);
            return node;
        }

        private string ReadIdentifier() {
            int from = _p;
            while (IsIdChar(At(_p))) _p++;
            return _s.Substring(from, _p - from);
        }

        private void SkipSpace() {
            while (_p < _end && char.IsWhiteSpace(_s[_p])) _p++;
        }

        private bool Match(string op) {
            SkipSpace();
            if (string.CompareOrdinal(_s, _p, op, 0, op.Length) != 0 || _p + op.Length > _end) return false;
            _p += op.Length;
            return true;
        }

        private bool MatchWord(string word) {
            SkipSpace();
            if (_p + word.Length > _end || string.CompareOrdinal(_s, _p, word, 0, word.Length) != 0 || IsIdChar(At(_p + word.Length))) return false;
            _p += word.Length;
            return true;
        }

        private AstNode ParseExpression() => ParseBinary(0);

        private static readonly string[][] Levels = {
            new[] { "||", "or" }, new[] { "&&", "and" }, new[] { "==", "eq", "!=", "ne" },
            new[] { "<=", "le", ">=", "ge", "<", "lt", ">", "gt" }, new[] { "+", "-" }, new[] { "*", "/", "%" }
        };

        private static readonly Dictionary<string, string> Words = new Dictionary<string, string> {
            { "or", "||" }, { "and", "&&" }, { "eq", "==" }, { "ne", "!=" }, { "le", "<=" }, { "ge", ">=" }, { "lt", "<" }, { "gt", ">" }
        };

        private AstNode ParseBinary(int level) {
            if (level == Levels.Length) return ParseUnary();
            var left = ParseBinary(level + 1);
            while (true) {
                string op = null;
                foreach (string candidate in Levels[level]) {
                    bool word = IsIdStart(candidate[0]);
                    if (word ? MatchWord(candidate) : Match(candidate)) {
                        op = word ? Words[candidate] : candidate;
                        break;
                    }
                }
                if (op == null) return left;
                var node = new OperatorNode { Op = op };
                node.Children.Add(left);
                node.Children.Add(ParseBinary(level + 1));
                left = node;
            }
        }

        private AstNode ParseUnary() {
            SkipSpace();
            if ((At(_p) == '!' && At(_p + 1) != '=') || MatchWord("not")) {
                if (At(_p) == '!') _p++;
                var node = new OperatorNode { Op = "!" };
                node.Children.Add(ParseUnary());
                return node;
            }
            return ParsePrimary();
        }

        private AstNode ParsePrimary() {
            SkipSpace();
            int start = _p;
            char c = At(_p);
            if (c == '(') {
                _p++;
                var inner = ParseExpression();
                if (!Match(")")) throw Error("Expected )", _p);
                return inner;
            }
            if (c == '$') return TryParseReference() ?? throw Error("Bad reference", start);
            if (c == '"' || c == '\'') {
                int close = _s.IndexOf(c, _p + 1);
                if (close < 0 || close >= _end) throw Error("Unclosed string", start);
                string content = _s.Substring(_p + 1, close - _p - 1);
                AstNode node;
                if (c == '"' && (content.IndexOf('$') >= 0 || content.IndexOf('#') >= 0)) {
                    int outerEnd = _end;
                    _p++;
                    _end = close;
                    node = new StringNode();
                    node.Children.Add(ParseBlock(false, out _));
                    _end = outerEnd;
                }
                else {
                    node = new ConstantNode { Constant = content };
                }
                _p = close + 1;
                node.Text = _s.Substring(start, _p - start);
                return node;
            }
            if (char.IsDigit(c) || (c == '-' && char.IsDigit(At(_p + 1)))) {
                _p++;
                while (char.IsDigit(At(_p))) _p++;
                bool fraction = At(_p) == '.' && char.IsDigit(At(_p + 1));
                if (fraction) {
                    _p++;
                    while (char.IsDigit(At(_p))) _p++;
                }
                string number = _s.Substring(start, _p - start);
                object value = fraction ? double.Parse(number, CultureInfo.InvariantCulture)
                    : long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l) && l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : (object)long.Parse(number, CultureInfo.InvariantCulture);
                return new ConstantNode { Constant = value, Text = number };
            }
            if (c == '[') {
                _p++;
                var list = new ListNode();
                if (!Match("]")) {
                    list.Children.Add(ParseExpression());
                    if (Match("..")) {
                        list.IsRange = true;
                        list.Children.Add(ParseExpression());
                    }
                    else {
                        while (Match(",")) list.Children.Add(ParseExpression());
                    }
                    if (!Match("]")) throw Error("Expected ]", _p);
                }
                list.Text = _s.Substring(start, _p - start);
                return list;
            }
            if (IsIdStart(c)) {
                string word = ReadIdentifier();
                object value = word == "true" ? true : word == "false" ? (object)false : word;
                return new ConstantNode { Constant = value, Text = word };
            }
            throw Error(_p >= _end ? "Unexpected end of template" : "Unexpected '" + c + "'", _p);
        }
    }
}
