/*
 * Encrypts one XML element in place using XML Encryption. A new 256-bit AES session key encrypts
 * the element, RSA with PKCS#1 v1.5 wraps that session key, and an EncryptedData node that carries
 * both replaces the element. The document is supplied first through LoadXmlDocument or the XmlData
 * setter. EncryptElement is then called, and the result is read back through SaveXmlDocument or
 * XmlDocBytes. The wrapping key comes from the RsaEncryption built by the constructor, unless
 * XmlEncKey holds RSA key XML, in which case that key is used instead.
 */
using System;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace MELTAZA.ELNOREN.RenreBex
{
    public class XmlElementEncryption
    {
        #region private and protected members
        
        /// <summary>
        /// Last string given to XmlData; neither LoadXmlDocument nor encryption updates it, so it
        /// can differ from XmlDoc.
        /// </summary>
        private string xmlData;
        /// <summary>
        /// Supplies the default key that wraps every AES session key.
        /// </summary>
        private readonly RsaEncryption rsa;

        #endregion

        #region public properties

        /// <summary>
        /// LoadXmlDocument and the XmlData setter replace this document; EncryptElement edits it in
        /// place.
        /// </summary>
        public XmlDocument XmlDoc { get; set; }


        #endregion
        #region constructors

        /// <summary>
        /// Instances given the same container name share one persisted key pair.
        /// </summary>
        public XmlElementEncryption(string rsaContainerName)
        {
            rsa = new RsaEncryption(rsaContainerName);
        }

        /// <summary>
        /// Uses a newly generated in-memory key pair.
        /// </summary>
        public XmlElementEncryption()
        {
            rsa = new RsaEncryption();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Encrypts only the first matching element in document order and returns false when
        /// nothing matches or any step throws. keyName is written as a KeyName clause inside the
        /// EncryptedKey so that a decryptor can look up the RSA key by name.
        /// </summary>
        public bool EncryptElement(string tagName, string keyName)
        {
            bool isEncrypted = false;
            RijndaelManaged aes = null;
            XmlElement elementToEncrypt = GetElementsByTagName(tagName);
            if (elementToEncrypt != null)
            {
                try
                {
                    // Create a new AES key.
                    aes = new RijndaelManaged { KeySize = 256 };

                    // Create a new EncryptedXml object.
                    var exml = new EncryptedXml();
                    // Encrypt the element.
                    byte[] encryptedData = exml.EncryptData(elementToEncrypt, aes, false);

                    // Construct an EncryptedData object and populate
                    // it with the desired encryption information.
                    var encryptedData1 = new EncryptedData
                    {
                        Type = EncryptedXml.XmlEncElementUrl,
                        Id = "EncryptionElementID",
                        EncryptionMethod =
                            new EncryptionMethod(EncryptedXml.XmlEncAES256Url)
                    };                                                

                    // Create an EncryptedKey object.
                    var encryptedKey = new EncryptedKey();

                    // When set, this key pair is used instead of the one held by rsa to wrap
                    // the session key.
                    RSA wrapKey = rsa.Rsa;
                    // XmlEncKey may hold public-only XML, such as KeyPublicXmlString from another
                    // RsaEncryption, because wrapping needs only Modulus and Exponent.
                    if(!string.IsNullOrEmpty(XmlEncKey))
                    {
                        wrapKey = new RSACryptoServiceProvider();
                        wrapKey.FromXmlString(XmlEncKey);
                    }

                    // Encrypt the session key and add it to an EncryptedKey element.
                    byte[] encryptedKeyBytes = EncryptedXml.EncryptKey(aes.Key, wrapKey, false);
                    // Only a temporary provider is cleared; clearing rsa.Rsa would dispose the
                    // provider that the instance still uses for later calls.
                    if (!ReferenceEquals(wrapKey, rsa.Rsa)) wrapKey.Clear();

                    encryptedKey.CipherData = new CipherData(encryptedKeyBytes);
                    // RSA15 matches the false OAEP argument passed to EncryptKey; the two must
                    // agree for the key to be unwrapped.
                    encryptedKey.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSA15Url);

                    // The fragment names the Id set on the EncryptedData, which links the wrapped
                    // key to the data it unlocks.
                    var reference = new DataReference { Uri = "#EncryptionElementID" };

                    // Add the encrypted element reference to the 
                    // encrypted key element.
                    encryptedKey.AddReference(reference);

                    // Add the encrypted key to the 
                    // encrypted data object.
                    encryptedData1.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedKey));

                    var kiName = new KeyInfoName { Value = keyName };

                    encryptedKey.KeyInfo.AddClause(kiName);

                    // Holds the output of EncryptData, with the AES IV placed in front of the
                    // ciphertext by EncryptedXml.
                    encryptedData1.CipherData.CipherValue = encryptedData;

                    // Replace the element from the original XmlDocument
                    // object with the EncryptedData element.
                    EncryptedXml.ReplaceElement(elementToEncrypt, encryptedData1,
                                                false);

                    isEncrypted = true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs on success and failure alike, so key material does not stay in the AES
                    // object.
                    if (aes != null) aes.Clear();
                }
            }
            return isEncrypted;
        }

        /// <summary>
        /// Replaces any previous XmlDoc before loading; on failure it returns false and leaves an
        /// empty document rather than the old one.
        /// </summary>
        public bool LoadXmlDocument(string fileName)
        {
            bool isLoaded = false;
            XmlDoc = new XmlDocument();
            try
            {
                // Load an XML file into the XmlDocument object.
                XmlDoc.PreserveWhitespace = true;
                // A null resolver keeps DTDs and external entities from being fetched.
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(fileName);
                isLoaded = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return isLoaded;
        }
        public string XmlData
        {
            get { return xmlData; }
            set
            {
                xmlData = value;
                // Uses the same settings as LoadXmlDocument, but malformed XML throws to the
                // caller here instead of being caught.
                XmlDoc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                XmlDoc.LoadXml(xmlData);
            }
        }
        /// <summary>
        /// RSA key XML used by EncryptElement; null or empty selects the instance's own key.
        /// </summary>
        public string XmlEncKey { get; set; }

        /// <summary>
        /// Does nothing when no document is loaded.
        /// </summary>
        public void SaveXmlDocument(string fileName)
        {
            if (XmlDoc != null)
            {
                XmlDoc.Save(fileName);
            }
        }

        /// <summary>
        /// Serializes OuterXml as UTF-8 whatever encoding the XML declaration names; null before
        /// any document is loaded.
        /// </summary>
        public byte[] XmlDocBytes {
            get
            {
                if(XmlDoc != null)
                {
                    return Encoding.UTF8.GetBytes(XmlDoc.OuterXml);
                }

                return null;
            } 
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns one element, the first match in document order, or null; names match by
        /// qualified name, so "ns:Tag" and "Tag" differ, and "*" matches the first element.
        /// </summary>
        private XmlElement GetElementsByTagName(string tagName)
        {
            XmlElement elementByTagName = null;

            XmlNodeList elementsByTagName = XmlDoc.GetElementsByTagName(tagName);
            if (elementsByTagName.Count > 0)
            {
                elementByTagName = elementsByTagName[0] as XmlElement;
            }

            return elementByTagName;
        }
        #endregion
    }
}
