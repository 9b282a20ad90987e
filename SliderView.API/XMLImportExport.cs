/*
 * Base of every widget's Settings: getXML serialises the real settings type with XmlSerializer and
 * Load reads it back, giving null for XML it cannot read so that the widget falls back to its
 * defaults. EncryptString and DecryptString protect the stored credentials with the Windows data
 * protection API for the current user, kept as Base64 text in the XML.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SliderView.API
{
    public class XMLImportExport
    {
        private static readonly byte[] m_Entropy = Encoding.UTF8.GetBytes("SliderView.API.XMLImportExport");

        public static object Load(Type type, string xml)
        {
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return new XmlSerializer(type).Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string getXML()
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(GetType()).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Null or empty text gives an empty string.
        /// </summary>
        public static string EncryptString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), m_Entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Null, empty or unreadable text gives an empty string, so the widget asks for the
        /// credentials again.
        /// </summary>
        public static string DecryptString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(text), m_Entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
