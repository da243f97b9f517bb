using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Base for the CAC PDF417 text parsers: subclasses fill _elements and Parse runs the header
    /// check, then the fixed-width slicing.
    /// </summary>
    public abstract class BaseCacPaser : IParser
    {
        /// <summary>
        /// The elements
        /// </summary>
        protected List<Element> _elements;

        /// <summary>
        /// The source
        /// </summary>
        protected string _source;

        /// <summary>
        /// Результирующий словарь
        /// </summary>
        protected Dictionary<string, string> _fields;

        /// <summary>
        /// The fields desc
        /// </summary>
        protected Dictionary<string, string> _fields_desc;

        /// <summary>
        /// Внутренний словарь полей и их значений
        /// </summary>
        protected Dictionary<string, string> _found_bar_codes;

        /// <summary>
        /// The version
        /// </summary>
        protected readonly int _version;

        /// <summary>
        /// The PDF417 size
        /// </summary>
        protected int _pdf417_size;

        /// <summary>
        /// Стартовый отступ для разбора информационных элементов
        /// </summary>
        protected int _chk_sum;

        /// <summary>
        /// Размер записи
        /// </summary>
        protected int _rsize;

        /// <summary>
        /// Datas the element map.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        protected List<Element> DataElementMap(string list)
        {
            // Each non-empty line must be "name<TAB>description<TAB>size"; a line with fewer than
            // three tab fields throws, and a non-numeric size fails int.Parse.
            Contract.Requires(!String.IsNullOrEmpty(list));

            List<Element> map = new List<Element>();

            // Empty lines, including the one after a trailing newline, are skipped, so the order
            // of elements matches the order of lines.
            foreach (string s1 in list.Split('\n'))
            {
                if (String.IsNullOrEmpty(s1))
                {
                    continue;
                }
                string[] pair = s1.Split('\t');
                map.Add(new Element() { Name = pair[0], Description = pair[1], Size = int.Parse(pair[2]) });
            }

            return map;
        }

        /// <summary>
        /// The failed
        /// </summary>
        protected List<string> _failed = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCacPaser" /> class.
        /// </summary>
        /// <param name="version">The version.</param>
        protected BaseCacPaser(int version)
        {
            _version = version;
        }

        /// <summary>
        /// Errors the specified indent.
        /// </summary>
        /// <param name="indent">The indent.</param>
        /// <param name="ex">The ex.</param>
        protected static void Error(int indent, Exception ex)
        {
            Contract.Requires(null != ex);
            // Only the debug indent level is restored here; the exception itself is not logged or
            // rethrown.
            Debug.IndentLevel = indent;
        }

        /// <param name="source">Результат конвертации исходных данных в UTF-8</param>
        protected virtual void ParseHeader(string source)
        {
            // The header is "IDUS" followed by one version digit, so the source must hold at least
            // five characters.
            if (!source.StartsWith("IDUS"))
            {
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }

            // A different version digit rejects the record, so each subclass reads only its own
            // version.
            if (_version != Convert.ToInt32(source.Substring(4, 1)))
            {
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
        }

        /// <summary>
        /// Determines whether sponsor.
        /// </summary>
        /// <returns></returns>
        protected bool IsSponsor()
        {
            string value;
            // A missing key and any value other than "0" or "1" both count as an unknown format
            // and throw.
            if (_fields.TryGetValue("IsSponsor", out value))
            {
                if (value == "1")
                {
                    return true;
                }
                else if (value == "0")
                {
                    return false;
                }
            }

            throw new SELVARIA.aamva_parser.ParserException("Unknown Format");
        }

        /// <summary>
        /// Modifies the height.
        /// </summary>
        protected void ModifyHeight()
        {
            string value;
            if (_fields.TryGetValue("Height", out value))
            {
                // A height such as "510" becomes 5'10", which assumes the first digit is feet.
                _fields["Height"] = value.Insert(1, "'") + "\"";
            }
        }

        protected virtual void ParseText()
        {
            // Field data begins at character 9, after the header; it is padded to the element sizes,
            // since the spaces that end the last field may have been trimmed from the scan.
            string data = _source.Substring(9, _source.Length - 9).PadRight(_elements.Sum(e => e.Size));
            int offset = 0;

            foreach (Element el in _elements)
            {
                int size = el.Size;
                string result = data.Substring(offset, size);
                offset += size;

                // Any element whose name contains "Date" goes through ConvertDate.
                if (el.Name.Contains("Date"))
                {
                    result = ConvertDate(result);
                }

                // Add throws on a duplicate element name, so names in the resource must be unique.
                _fields.Add(el.Name, result);
            }
        }

        /// <summary>
        /// Converts the date from 26JUL2012 to 20120726.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns></returns>
        protected virtual string ConvertDate(string dt)
        {
            //26JUL2012
            string value;
            // This expects a day in positions 0-1, for example "26JUL2012" gives "20120726"; an
            // unknown month code returns the text unchanged.
            string month = dt.Substring(2, 3);
            if (!_months.TryGetValue(month, out value))
            {
                return dt;
            }
            else
            {
                return dt.Substring(5, 4) + value + dt.Substring(0, 2);
            }
        }

        /// <summary>
        /// The months
        /// </summary>
        protected static readonly Dictionary<string, string> _months = new Dictionary<string, string>() {  
            {"JAN", "01"},
            {"FEB", "02"},
            {"MAR", "03"},
            {"APR", "04"},
            {"MAY", "05"},
            {"JUN", "06"},
            {"JUL", "07"},
            {"AUG", "08"},
            {"SEP", "09"},
            {"OCT", "10"},
            {"NOV", "11"},
            {"DEC", "12"}
        };

        /// <summary>
        /// Parses the specified normalized text.
        /// </summary>
        /// <param name="normalizedText">The normalized text.</param>
        /// <param name="scannedText">The scanned text.</param>
        /// <returns></returns>
        public abstract ParserResult Parse(string normalizedText, string scannedText);
    }
}
