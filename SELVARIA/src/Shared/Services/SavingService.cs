/*
 * Writes captured raw and unrecognized data to randomly named .txt files in two folders under the
 * application path, creating the folders at construction. Writing passes through three Write
 * overloads (path, stream, writer), so a subclass can transform the text at the writer step. The
 * subclass here stores each payload as hex of its ASCII bytes XORed with a repeating key, and its
 * Decode turns such file text back into the original.
 */
using System;
using System.Text;
using System.IO;

using SELVARIA.Shared.Services;
using System.Windows.Forms;

namespace SELVARIA.Shared.Services
{
    public class SavingService : ISavingService
    {
        public SavingService(string appPath)
        {
            // cfg is a field initializer, so it is already set when this constructor body runs.
            _raw = Path.Combine(appPath, cfg.RawFiles);
            _unrecognized = Path.Combine(appPath, cfg.UnrecognizedFiles);

            // check existing folders
            if (!Directory.Exists(_raw)) 
                Directory.CreateDirectory(_raw);
            if (!Directory.Exists(_unrecognized)) 
                Directory.CreateDirectory(_unrecognized);
        }

        private string _raw;
        private string _unrecognized;

        /// <summary>
        /// Draws random names until one is not already taken in the folder; for example, a random
        /// name "k3f9a2b1.xyz" becomes "k3f9a2b1.txt".
        /// </summary>
        private static string GetFileName(string folder)
        {
            string name = null;
            do
            {
                name = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".txt";
                name = Path.Combine(folder, name);
            } while (File.Exists(name));

            return name;
        }

        private void Write(string file, string text, Encoding encoding)
        {
            using (FileStream fs = File.Create(file))
            {
                Write(fs, text, encoding);
            }
        }

        protected virtual void Write(Stream stream, string text, Encoding encoding)
        {
            using (StreamWriter writer = new StreamWriter(stream, encoding))
            {
                Write(writer, text);
            }
        }

        /// <summary>
        /// Override point for subclasses: whatever is written here is exactly what ends up in the
        /// file.
        /// </summary>
        protected virtual void Write(StreamWriter writer, string text)
        {
            writer.Write(text);
        }

        #region ISavingService Members

        public void SaveRaw(string data)
        {
            string name = GetFileName(_raw);
            Write(name, data, Encoding.ASCII);
        }

        public void SaveUnrecognized(string data)
        {
            string name = GetFileName(_unrecognized);
            Write(name, data, Encoding.ASCII);
        }

        /// <summary>
        /// The base behaviour returns the text unchanged; DecodeRaw and DecodeUnrecognized both go
        /// through this single hook.
        /// </summary>
        protected virtual string Decode(string encodedData)
        {
            return encodedData;
        }
        #endregion

        public string DecodeRaw(string encodedData)
        {
            return Decode(encodedData);
        }

        public string DecodeUnrecognized(string encodedData)
        {
            return Decode(encodedData);
        }

        /// <summary>
        /// Shared default settings instance that supplies the folder names used by the constructor.
        /// </summary>
        MainWorkItemBase.Settings cfg = MainWorkItemBase.Settings.Default;
    }

    public class SecureSavingService : SavingService
    {
        // saving raw/unrecognized codes encrypted
        // cypher - XOR with a repeating key

        const string DalroVoProductName = "DalroVo Wizz Mobile";
        /// <summary>
        /// Key bytes are built lazily on first use and shared by encryption and decoding, so both
        /// use the same key.
        /// </summary>
        byte[] keyData;

        public SecureSavingService(string appPath)
            : base(appPath)
        {
        }

        string EncryptText(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            if (keyData == null)
            {
                string key = DalroVoProductName + "KEY_PLACEHOLDER";
                keyData = Encoding.ASCII.GetBytes(key);
            }
            // The key index restarts at 0 for each payload, so every file is encrypted on its own
            // and can be decoded on its own.
            int keyIndex = 0;
            StringBuilder buff = new StringBuilder();
            for (int i = 0; i < data.Length; ++i)
            {
                if (keyIndex >= keyData.Length)
                    keyIndex = 0;
                data[i] = (byte)(data[i] ^ keyData[keyIndex]);
                // Each result byte becomes two uppercase hex digits; for example, 0x41 XOR 0x20
                // gives 0x61, which is written as "61".
                buff.AppendFormat(data[i].ToString("X2"));

                ++keyIndex;
            }

            return buff.ToString();
        }

        protected override void Write(StreamWriter writer, string text)
        {
            // encrypt passed string in controlled way
            base.Write(writer, EncryptText(text));
        }


        /// <summary>
        /// Reverses EncryptText. Odd-length input or any non-hex pair raises ArgumentException;
        /// otherwise the pairs are parsed to bytes and XORed with the key from index 0, and XOR
        /// with the same key byte restores the original byte.
        /// </summary>
        protected override string Decode(string encodedData)
        {
            string data = encodedData;
            if (data.Length % 2 != 0)
                throw new ArgumentException("Invalid padding");

            byte[] bytes = new byte[data.Length / 2];
            try
            {
                for (int i = 0; i < bytes.Length; ++i)
                {
                    bytes[i] = Byte.Parse(data.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid input string", ex);
            }

            if (keyData == null)
            {
                string key = DalroVoProductName + "KEY_PLACEHOLDER";
                keyData = Encoding.ASCII.GetBytes(key);
            }
            int keyIndex = 0;

            for (int i = 0; i < bytes.Length; ++i)
            {
                if (keyIndex >= keyData.Length)
                    keyIndex = 0;
                bytes[i] = (byte)(bytes[i] ^ keyData[keyIndex]);
                ++keyIndex;
            }

            // Characters outside ASCII already became '?' when EncryptText took their bytes, so
            // they decode as '?'.
            return Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        }
    }
}
