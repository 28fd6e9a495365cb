// Stand-in for Excel's cells and calculation: a cell holds a constant or a formula and its value;
// formulas are evaluated by a small engine that knows cell references, & + - * / and
// comparisons, IF and WEEKDAY, and the worksheet functions XLLs registered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Error values are Int32s as Excel hands them out (0x800A0000 | code).</summary>
    internal static class XlError
    {
        public const int Null = 2000, Div0 = 2007, Value = 2015, Ref = 2023, Name = 2029, Num = 2036, NA = 2042;
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            { Null, "#NULL!" }, { Div0, "#DIV/0!" }, { Value, "#VALUE!" }, { Ref, "#REF!" },
            { Name, "#NAME?" }, { Num, "#NUM!" }, { NA, "#N/A" },
        };

        public static object Make(int code) { return unchecked((int)0x800A0000) | code; }
        public static string Text(int error) { string t; return Texts.TryGetValue(error & 0xFFFF, out t) ? t : "#VALUE!"; }
    }

    internal class FormulaError : Exception
    {
        public readonly int Code;
        public FormulaError(int code) { Code = code; }
    }

    internal class Cell
    {
        internal readonly Worksheet Sheet;
        internal readonly int Row, Column;
        internal object Value;
        internal string Formula;
        internal string NumberFormat = "General";
        internal readonly HashSet<Cell> Refs = new HashSet<Cell>();

        internal Cell(Worksheet sheet, int row, int col) { Sheet = sheet; Row = row; Column = col; }

        internal static string A1(int row, int col, bool rowAbs = false, bool colAbs = false)
        {
            string letters = "";
            for (int c = col; c > 0; c = (c - 1) / 26) letters = (char)('A' + (c - 1) % 26) + letters;
            return (colAbs ? "$" : "") + letters + (rowAbs ? "$" : "") + row;
        }

        internal string FormulaText
        {
            get
            {
                if (Formula != null) return Formula;
                if (Value is double) return ((double)Value).ToString("R", CultureInfo.InvariantCulture);
                if (Value is bool) return (bool)Value ? "TRUE" : "FALSE";
                return Value is string ? (string)Value : "";
            }
        }

        internal string Display()
        {
            if (Value is int) return XlError.Text((int)Value);
            if (Value is bool) return (bool)Value ? "TRUE" : "FALSE";
            if (Value is double)
            {
                double d = (double)Value;
                return NumberFormat.Contains("yy") && d > -657435 && d < 2958466
                    ? DateTime.FromOADate(d).ToString(NumberFormat.Replace('m', 'M'), CultureInfo.CurrentCulture)
                    : d.ToString("G10", CultureInfo.CurrentCulture);
            }
            return Value as string ?? "";
        }

        /// <summary>Takes content as Excel takes typed or assigned content, then recalculates
        /// this cell and the formulas that refer to it.</summary>
        internal void Enter(object input, HashSet<Worksheet> calculated)
        {
            object old = Value;
            string text = input as string;
            double number;
            Formula = null;
            if (text != null && text.Length > 1 && text[0] == '=')
            {
                Formula = text;
                Calculate(calculated);
            }
            else
            {
                Sheet.Book.App.Rtd.Release(new[] { this });
                Refs.Clear();
                // Only text that parses as a number is converted here; other text Excel converts
                // when typed or assigned, such as "50%" or a date, stays a string in this stub,
                // and a leading apostrophe is kept as part of the text.
                if (input is DateTime) Value = ((DateTime)input).ToOADate();
                else if (text != null) Value = text.Length == 0 ? null
                    : double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? (object)number : text;
                else if (input is bool || input == null) Value = input;
                else if (input is IConvertible) Value = Convert.ToDouble(input, CultureInfo.InvariantCulture);
                else Value = input.ToString();
            }
            if (!Equals(old, Value)) Dependents(calculated, 0);
        }

        /// <summary>Evaluates the formula; the RTD topics it reads become this cell's.</summary>
        internal void Calculate(HashSet<Worksheet> calculated)
        {
            _Application app = Sheet.Book.App;
            Refs.Clear();
            Value = FormulaEngine.Evaluate(app, Sheet, this, Formula.Substring(1));
            calculated.Add(Sheet);
        }

        /// <summary>Recalculates the formulas of the workbook that refer to this cell, and theirs
        /// in turn (to a depth that stops circular references).</summary>
        internal void Dependents(HashSet<Worksheet> calculated, int depth)
        {
            // A circular reference is recalculated here up to 64 levels deep and then left with
            // its last value, whereas Excel reports the circular reference and, with iterative
            // calculation off, does not loop through it.
            if (depth > 64) return;
            foreach (Cell cell in Sheet.Book.Worksheets.Items.SelectMany(s => s.CellMap.Values).ToList())
            {
                if (cell.Formula != null && cell.Refs.Contains(this))
                {
                    object old = cell.Value;
                    cell.Calculate(calculated);
                    if (!Equals(old, cell.Value)) cell.Dependents(calculated, depth + 1);
                }
            }
        }
    }

    internal class FormulaEngine
    {
        private static readonly Regex CellRef = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]+)$");
        private readonly _Application m_app;
        private readonly Worksheet m_sheet;
        private readonly Cell m_caller;
        private string m_text;
        private int m_pos;

        internal FormulaEngine(_Application app, Worksheet sheet, Cell caller)
        {
            m_app = app;
            m_sheet = sheet;
            m_caller = caller;
        }

        /// <summary>The value of a formula calculated for a cell (or none); a failure gives its
        /// error value.</summary>
        internal static object Evaluate(_Application app, Worksheet sheet, Cell cell, string text)
        {
            return app.Rtd.Track(cell, () =>
            {
                try
                {
                    return Value(new FormulaEngine(app, sheet, cell).Run(text));
                }
                catch (FormulaError e)
                {
                    return XlError.Make(e.Code);
                }
                catch (Exception)
                {
                    return XlError.Make(XlError.Value);
                }
            });
        }

        /// <summary>The result of an expression: a value, or a Range for a bare reference.</summary>
        internal object Run(string text)
        {
            m_text = text;
            m_pos = 0;
            object result = Compare();
            if (Peek() != '\0') throw new FormulaError(XlError.Name);
            return result;
        }

        /// <summary>The value of a result: a single cell's value; an error for a block.</summary>
        internal static object Value(object result)
        {
            Range range = result as Range;
            if (range == null) return result;
            if (range.Count != 1) return XlError.Make(XlError.Value);
            return range.Sheet.GetCell(range.R1, range.C1).Value;
        }

        private char Peek()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos])) m_pos++;
            return m_pos < m_text.Length ? m_text[m_pos] : '\0';
        }

        private bool Eat(string op)
        {
            Peek();
            if (string.CompareOrdinal(m_text, m_pos, op, 0, op.Length) != 0) return false;
            m_pos += op.Length;
            return true;
        }

        private object Compare()
        {
            object a = Concat();
            // Only one comparison is read per expression, so a chain such as 1=1=TRUE leaves text
            // over and gives #NAME? in this stub, while Excel evaluates it left to right.
            foreach (string op in new[] { "<=", ">=", "<>", "=", "<", ">" })
            {
                if (!Eat(op)) continue;
                object b = Concat();
                int c = Order(Operand(a), Operand(b));
                switch (op)
                {
                    case "=": return c == 0;
                    case "<>": return c != 0;
                    case "<": return c < 0;
                    case ">": return c > 0;
                    case "<=": return c <= 0;
                    default: return c >= 0;
                }
            }
            return a;
        }

        private object Concat()
        {
            object a = Sum();
            while (Eat("&")) a = Text(a) + Text(Sum());
            return a;
        }

        private object Sum()
        {
            object a = Product();
            while (true)
            {
                if (Eat("+")) a = Number(a) + Number(Product());
                else if (Eat("-")) a = Number(a) - Number(Product());
                else return a;
            }
        }

        /// <summary>
        /// The stub has no ^ or % operator, so a formula using either stops parsing there and gives
        /// #NAME?, unlike Excel, which supports both.
        /// </summary>
        private object Product()
        {
            object a = Unary();
            while (true)
            {
                if (Eat("*")) a = Number(a) * Number(Unary());
                else if (Eat("/"))
                {
                    double d = Number(Unary());
                    if (d == 0) throw new FormulaError(XlError.Div0);
                    a = Number(a) / d;
                }
                else return a;
            }
        }

        private object Unary()
        {
            if (Eat("-")) return -Number(Unary());
            if (Eat("+")) return Unary();
            return Primary();
        }

        private object Primary()
        {
            char c = Peek();
            if (c == '"')
            {
                StringBuilder s = new StringBuilder();
                for (m_pos++; ; m_pos++)
                {
                    if (m_pos >= m_text.Length) throw new FormulaError(XlError.Name);
                    if (m_text[m_pos] == '"')
                    {
                        if (m_pos + 1 < m_text.Length && m_text[m_pos + 1] == '"') m_pos++;
                        else { m_pos++; return s.ToString(); }
                    }
                    s.Append(m_text[m_pos]);
                }
            }
            if (char.IsDigit(c) || c == '.')
            {
                Match m = Regex.Match(m_text.Substring(m_pos), @"^[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?");
                m_pos += m.Length;
                return double.Parse(m.Value, CultureInfo.InvariantCulture);
            }
            if (Eat("("))
            {
                object inner = Compare();
                if (!Eat(")")) throw new FormulaError(XlError.Name);
                return inner;
            }
            if (c == '\'')
            {
                int end = m_text.IndexOf("'!", m_pos + 1, StringComparison.Ordinal);
                if (end < 0) throw new FormulaError(XlError.Name);
                string sheet = m_text.Substring(m_pos + 1, end - m_pos - 1).Replace("''", "'");
                m_pos = end + 2;
                return Reference(sheet, Name());
            }
            string name = Name();
            if (name.Length == 0) throw new FormulaError(XlError.Name);
            if (Eat("(")) return Call(name);
            if (Eat("!")) return Reference(name, Name());
            if (name.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (name.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            return Reference(null, name);
        }

        private string Name()
        {
            Peek();
            int start = m_pos;
            while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || "_.$".IndexOf(m_text[m_pos]) >= 0)) m_pos++;
            return m_text.Substring(start, m_pos - start);
        }

        private Range Reference(string sheetName, string first)
        {
            Worksheet sheet = m_sheet;
            if (sheetName != null)
            {
                sheet = m_sheet == null ? null : m_sheet.Book.Worksheets.Items.Find(s => s.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase));
                if (sheet == null) throw new FormulaError(XlError.Ref);
            }
            int[] a = Parse(first), b = Eat(":") ? Parse(Name()) : a;
            if (sheet == null) throw new FormulaError(XlError.Ref);
            Range range = new Range(sheet, Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[0], b[0]), Math.Max(a[1], b[1]));
            // Blocks over 10,000 cells are not recorded in the caller's Refs, so a change inside
            // them does not recalculate the formula in this stub, while Excel tracks every
            // precedent.
            if (m_caller != null && range.Count <= 10000)
            {
                foreach (Range cell in range) m_caller.Refs.Add(sheet.GetCell(cell.Row, cell.Column));
            }
            return range;
        }

        private static int[] Parse(string a1)
        {
            Match m = CellRef.Match(a1);
            if (!m.Success) throw new FormulaError(XlError.Name);
            int col = 0;
            foreach (char ch in m.Groups[1].Value.ToUpperInvariant()) col = col * 26 + ch - 'A' + 1;
            int row = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            if (row < 1 || row > Worksheet.MaxRows || col > Worksheet.MaxColumns) throw new FormulaError(XlError.Ref);
            return new[] { row, col };
        }

        /// <summary>IF, WEEKDAY, or a registered worksheet function; an omitted argument is
        /// passed as Missing.</summary>
        private object Call(string name)
        {
            List<object> args = new List<object>();
            if (!Eat(")"))
            {
                do
                {
                    char c = Peek();
                    args.Add(c == ',' || c == ')' ? Type.Missing : Compare());
                } while (Eat(","));
                if (!Eat(")")) throw new FormulaError(XlError.Name);
            }
            Func<object[], object> function;
            // IF and WEEKDAY are the only built-in functions; any other name Excel provides, such
            // as SUM, gives #NAME? here unless an XLL registered it.
            switch (name.ToUpperInvariant())
            {
                case "IF":
                    bool test = Number(args[0]) != 0;
                    object chosen = test ? args[1] : (args.Count > 2 ? args[2] : false);
                    return chosen == Type.Missing ? (object)(test ? 0d : (object)false) : Value(chosen);
                // The return_type argument is ignored, so this always counts Sunday as 1, while
                // Excel's WEEKDAY(x, 2) would count Monday as 1.
                case "WEEKDAY":
                    return (double)((int)DateTime.FromOADate(Number(args[0])).DayOfWeek + 1);
            }
            if (!m_app.Functions.TryGetValue(name, out function)) throw new FormulaError(XlError.Name);
            return function(args.Select(a => a == Type.Missing ? a : Block(a)).ToArray());
        }

        /// <summary>An argument as a function gets it: a value, or a 2-D array for a block.</summary>
        private static object Block(object arg)
        {
            Range range = arg as Range;
            if (range == null || range.Count == 1) return Value(arg);
            object[,] values = new object[range.R2 - range.R1 + 1, range.C2 - range.C1 + 1];
            foreach (Range cell in range) values[cell.Row - range.R1, cell.Column - range.C1] = Value(cell);
            return values;
        }

        private static object Operand(object v)
        {
            v = Value(v);
            if (v is int) throw new FormulaError((int)v & 0xFFFF);
            return v;
        }

        private static int Order(object a, object b)
        {
            // Booleans compare as the numbers 1 and 0 here, so TRUE=1 is TRUE in this stub, while
            // Excel ranks every boolean above all text and numbers, giving FALSE.
            bool an = a is double || a is bool || a == null, bn = b is double || b is bool || b == null;
            if (an && bn) return Number(a).CompareTo(Number(b));
            if (an != bn && a != null && b != null) return an ? -1 : 1;
            return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
        }

        private static double Number(object v)
        {
            v = Operand(v);
            double d;
            if (v is double) return (double)v;
            if (v is bool) return (bool)v ? 1 : 0;
            if (v == null || (v as string) == "") return 0;
            if (v is string && double.TryParse((string)v, NumberStyles.Float, CultureInfo.CurrentCulture, out d)) return d;
            throw new FormulaError(XlError.Value);
        }

        private static string Text(object v)
        {
            v = Operand(v);
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            if (v is double) return ((double)v).ToString("G15", CultureInfo.CurrentCulture);
            return Convert.ToString(v, CultureInfo.CurrentCulture);
        }
    }
}
