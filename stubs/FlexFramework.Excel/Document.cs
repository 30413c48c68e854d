// Stand-in for FlexFramework.Excel (CSV reader): Document.Load parses CSV text with CsvHelper; rows of cells, each convertible to a value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CsvHelper;

namespace FlexFramework.Excel
{
    public class Document
    {
        public List<Row> Rows { get; private set; }

        private Document(List<Row> rows)
        {
            Rows = rows;
        }

        // One Row a line of the text (an empty line is a row with one empty cell), so row indices match the sheet's.
        public static Document Load(string text)
        {
            // The separator is set: CsvHelper would otherwise guess it, and '|' (inside array cells) is one of its guesses.
            CsvReaderOptions options = CsvReaderOptions.Default with { HasHeader = false, Separator = ',', SkipEmptyLines = false };
            List<Row> rows = new List<Row>();
            using (CsvReader reader = CsvReader.FromText(text ?? string.Empty, options))
            {
                while (reader.Read())
                {
                    List<Cell> cells = new List<Cell>();
                    for (int i = 0; i < reader.FieldCount; i++)
                        cells.Add(new Cell(reader.GetString(i)));
                    rows.Add(new Row(cells));
                }
            }
            return new Document(rows);
        }

        // Every row after the first as a T: cells to T's public fields in declaration order; "a|b|c" to an array field.
        public IEnumerable<T> Convert<T>()
        {
            FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray();
            foreach (Row row in Rows.Skip(1))
            {
                object item = Activator.CreateInstance(typeof(T));
                for (int i = 0; i < fields.Length && i < row.Cells.Count; i++)
                    fields[i].SetValue(item, row.Cells[i].ConvertTo(fields[i].FieldType));
                yield return (T)item;
            }
        }
    }

    public class Row
    {
        public List<Cell> Cells { get; private set; }

        internal Row(List<Cell> cells)
        {
            Cells = cells;
        }
    }

    public class Cell
    {
        public string Text { get; private set; }

        internal Cell(string text)
        {
            Text = text ?? string.Empty;
        }

        // Culture-invariant; an empty cell gives the type's default.
        public T Convert<T>()
        {
            return (T)ConvertTo(typeof(T));
        }

        internal object ConvertTo(Type type)
        {
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                string[] parts = Text.Trim().Length == 0 ? new string[0] : Text.Split('|');
                Array array = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                    array.SetValue(Parse(parts[i], element), i);
                return array;
            }
            return Parse(Text, type);
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            string s = text.Trim();
            if (s.Length == 0)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(bool))
            {
                if (s == "1")
                    return true;
                if (s == "0")
                    return false;
                return bool.Parse(s);
            }
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
