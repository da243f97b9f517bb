using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;

namespace SELVARIA.AamvaPDF417
{
    using SELVARIA.aamva_parser;

    /// <summary>
    /// AAMVA DL/ID 2005
    /// </summary>  
    [AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{68AF4F18-CF9A-435b-B480-1A9151B2A350}")]
    internal sealed class V03_woRS : BaseV03, IParser
    {
        /// <summary>
        /// The jurisdiction version number
        /// </summary>
        private int jurisdiction_version_number;

        /// <summary>
        /// Создет словарь найденных полей
        /// </summary>
        protected override void CreateDictionary()
        {
            // header_length and number_of_entries are set by the base constructor and ParseHeader,
            // so this must run after ParseHeader.
            Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
            Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
            Contract.Requires(source != null);
            Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);

            int i = header_length;
            int n = 0;

            string subfile_type;
            // Each subfile designator takes 10 characters: a 2-letter type, a 4-digit offset and a
            // 4-digit length.
            while (n < number_of_entries)
            {
                subfile_type = source.Substring(i, 2);
                if (subfile_type == "DL" || subfile_type == "ID")
                {
                    // Запоминаем тип подфайла
                    _fields["DTYPE"] = subfile_type;
                    break;
                }

                n++;
                i += 10;
            }

            // If no DL or ID entry is found, i points past the last designator and that position
            // is still read as an offset.
            int offset = Convert.ToInt32(source.Substring(i + 2, 4)) - 1;
            int length = Convert.ToInt32(source.Substring(i + 6, 4));

            // A declared length that runs past the end of the data is cut to what is there instead
            // of throwing.
            if (offset + length > source.Length)
            {
                // Возможно недостает сегмента
                length = source.Length - offset;
            }

            string subfile = source.Substring(offset, length);

            // The subfile repeats its own type code, which is removed before the elements are
            // split.
            if (subfile.StartsWith("DL") || subfile.StartsWith("ID"))
            {
                subfile = subfile.Substring(2);
            }

            // Разбираем подфайл
            // See http://www.aamva.org/drivers-license-card-specs/#ded

            string[] tokens = subfile.Split(new[] { data_element_separator, segment_terminator });

            foreach (string s in tokens)
            {
                // Every element code has three characters, so shorter tokens carry no value.
                if (String.IsNullOrEmpty(s) || s.Length < 3)
                {
                    continue;
                }

                string key = s.Substring(0, 3);
                string data = s.Substring(3, s.Length - 3).Trim(new[] { ' ', '\t', '\r', '\n' });

                // A repeated code overwrites the earlier value.
                found_bar_codes[key] = data;
            }
        }

        /// <summary>
        /// Разбирает данные полученные с PDF417 или MagneticStripe
        /// </summary>
        /// <param name="normalizedText">Результат распознавания</param>
        /// <param name="scannedText">Исходные данные сформированные из байт-кода в utf8 или ascii. Если scannedText является null, это значит, что данные были получены с ЗМК</param>
        /// <returns>
        /// Представление ID карточки
        /// </returns>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _failed = new List<string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2005");

            source = normalizedText;

            int indent = Debug.IndentLevel;

            try
            {
                // Начало записи данных должно соответствовать «@». 
                Debug.IndentLevel++;
                ParseHeader();
                Debug.IndentLevel--;

                // 1. Создаем словарь найденных ипполей
                CreateDictionary();

                // 2.1. Обрабатываем те данные, которые есть и должны быть 
                Debug.IndentLevel++;
                // Mandatory codes are mapped first; a later optional code with the same field name
                // would throw on Add.
                ParseFields(mandatory, true);
                Debug.IndentLevel--;

                // 2.2. Обрабатываем те данные, которые есть, но в спецификации для них не определены
                Debug.IndentLevel++;
                ParseFields(optional, false);
                Debug.IndentLevel--;

                IdentityCardPresenter presenter = new IdentityCardPresenter(_fields);

                return new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException ex)
            {
                AamvaPDF417.Error(indent, ex);
            }
            catch (Exception ex)
            {
                AamvaPDF417.Error(indent, ex);
            }

            return null;
        }

        /// <summary>
        /// Разбирает найденные поля по указанному списку
        /// </summary>
        /// <param name="codes">Список кодов полей</param>
        /// <param name="mandatory">Обязательность</param>
        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            foreach (string bc in codes.Keys)
            {
                string sval;
                // A code missing from the card is skipped, and recorded as failed when mandatory.
                if (found_bar_codes.ContainsKey(bc) && found_bar_codes.TryGetValue(bc, out sval))
                {
                    string name = codes[bc];
                    _fields.Add(name, sval);
                }
                else if (mandatory)
                    AddFailed(codes[bc]);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="V03_woRS"/> class.
        /// </summary>
        public V03_woRS() : base(20, 3)
        {        
        }

        private void ParseHeader()
        {
            // The fixed header takes 20 characters, set by this class's constructor.
            Contract.Requires(source.Length > header_length);
            Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);

            // Начало записи данных должно соответствовать «@». 
            if (source[0] != '@')
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }

            // За компланс индикатором следует разделитель данных/полей.
            data_element_separator = source[1];

            // Разделитель записи должен идти за разделителем данных/полей.
            segment_terminator = source[2];

            // Следом идет первичный увников.
            file_type = source.Substring(3, 5);

            // Номер автомабильной ассоциации. IIN
            _fields.Add("IIN", source.Substring(8, 6));

            // Номер версии.
            if (aamva_version_number != Convert.ToInt32(source.Substring(14, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            // Read only so that a non-numeric value fails the header here.
            jurisdiction_version_number = Convert.ToInt32(source.Substring(16, 2));

            // Число входов
            number_of_entries = Convert.ToInt32(source.Substring(18, 2));

            // A count of zero or less is raised to one so that the designator scan always looks at
            // least once.
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }
    }
}
