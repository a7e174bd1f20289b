using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Oblafen.Licensing.KeyDiag.KeyDiagDataProtection
{
    /// <summary>
    /// Reads configuration files whose root is &lt;encryptedData&gt;: the base64 text of the node is
    /// the file's XML, protected with the framework's data protection.
    /// </summary>
    public class DataProtection
    {
        private byte[] _entropy = null;

        public DataProtection()
        {
        }

        /// <summary>
        /// Sets the optional entropy that the data was protected with (null: none).
        /// </summary>
        public void Init(byte[] entropy)
        {
            _entropy = entropy;
        }

        /// <summary>
        /// Unprotects the node's text and loads the XML document that it holds.
        /// </summary>
        public XmlDocument Read(XmlNode encryptedNode)
        {
            byte[] protectedData = Convert.FromBase64String(encryptedNode.InnerText);
            byte[] plainData = ProtectedData.Unprotect(protectedData, _entropy, DataProtectionScope.CurrentUser);

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(Encoding.UTF8.GetString(plainData));
            return document;
        }
    }
}
