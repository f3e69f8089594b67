/*
 * Reads a license file as XML, fills public fields for its customer, one product and its node ID,
 * and answers questions about signature, activation, OEM status and features. LoadLicFile must run
 * before ExtractInfo, which walks the top-level elements and returns false at the first element it
 * does not know. It checks the signature only when a Signature element exists. Most queries return
 * false or empty until extraction succeeds, but GetLifetime, GetFeatures and GetSerial read
 * m_product directly and throw while it is null. Text results are fields joined by '|'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using log4net;

namespace ZenriLio
{
    public class LicFile
    {
        /// <summary>
        /// LicFile info class, which contains data from a .lic file.
        /// </summary>
        XmlDocument m_xmldoc;
        /// <summary>
        /// Separates fields in the strings built by GetLicenseInfo, GetCustomerInfo and
        /// GetFeatures; values are appended unescaped.
        /// </summary>
        const char SEPARATOR = '|';

        /// <summary>
        /// PATH makes LoadLicFile read the file at the given path, while CONTENT treats the string
        /// as the XML itself.
        /// </summary>
        public enum LOADTYPE { PATH, CONTENT };

        /// <summary>
        /// Set once the XML loads; after that, LoadLicFile ignores further input.
        /// </summary>
        public bool m_bLoaded;
        /// <summary>
        /// True only after a walk that reached the end and found a Product; the query methods check
        /// it first.
        /// </summary>
        public bool m_bExtracted;
        /// <summary>
        /// Set when a Signature element is present, whether or not it verifies.
        /// </summary>
        public bool m_bSigned;
        /// <summary>
        /// Outcome of the signature check. It stays false for unsigned files and for extractions
        /// that stop early.
        /// </summary>
        public bool m_bSignatureValid;
        /// <summary>
        /// True when Security/NodeID is non-empty; the node ID's value is compared only in
        /// IsCorrectlyActivated.
        /// </summary>
        public bool m_bActivated;
        /// <summary>
        /// Starts true and is cleared by a feature named "oem" in any letter case.
        /// </summary>
        public bool m_bNonOEM;

        /// <summary>
        /// The one product kept from the Products section; its string fields hold raw text from the
        /// file.
        /// </summary>
        public class Product
        {
            public string m_displayName;
            public string m_productVersion;
            public string m_sku;
            public string m_serialNum;
            public string m_licenseType;
            /// <summary>
            /// Raw text of the Activated attribute on SerialNumber, not parsed as a date.
            /// </summary>
            public string m_activationDate;
            public string m_expirationDate;
            public string m_lifetime;
            /// <summary>
            /// Parsed from Quantity; 0 when the element is absent or its text is not a number.
            /// </summary>
            public int m_quantity;

            /// <summary>
            /// Null unless a Features element with children exists. Entries are feature names, with
            /// "#" and the SubFeature value appended when present.
            /// </summary>
            public List<string> m_features;

            /// <summary>
            /// Parsed from the Version text as traced in ExtractInfo; 0 when absent.
            /// </summary>
            public int MainVersion;
            public int MinorVersion;

            /// <summary>
            /// Empty strings keep Length checks and concatenation free of null. m_features stays
            /// null, so callers must test it.
            /// </summary>
            public Product()
            {
                m_sku = "";
                m_serialNum = "";
                m_displayName = "";
                m_productVersion = "";
                m_licenseType = "";
                m_lifetime = "";
                m_activationDate = "";
                m_expirationDate = "";

                m_features = null;
            }
        };

        /// <summary>
        /// Fields stay null until the Customer section sets them; concatenation in GetCustomerInfo
        /// prints null as empty.
        /// </summary>
        public class Customer
        {
            public string m_custID;
            public string m_custName;
            public string m_custCompany;
        };

        /// <summary>
        /// Set only when the file was loaded by path. It stays empty for CONTENT loads, so
        /// GetLicenseInfo then starts with an empty field.
        /// </summary>
        public string m_filePath;
        public string m_description;
        public string m_version;
        /// <summary>
        /// Raw LicenseValidity attribute of General, which GetLicenseInfo compares with the product
        /// expiration.
        /// </summary>
        public string m_licensevalidity;
        /// <summary>
        /// Text of Security/NodeID, which IsCorrectlyActivated compares with values derived from
        /// the key.
        /// </summary>
        public string m_nodeID;

        public Customer m_customer;
        public Product m_product;

        public LicFile()
        {
            m_bLoaded = false;
            m_bExtracted = false;
            m_bSigned = false;
            m_bSignatureValid = false;
            m_bActivated = false;
            // Non-OEM is the default; only an "oem" feature clears it.
            m_bNonOEM = true;

            m_filePath = "";
            m_description = "";
            m_nodeID = "";
            m_version = "";
            m_licensevalidity = "";

            m_xmldoc = new XmlDocument();
            // With no resolver, external entities and DTDs are not fetched while the document
            // loads.
            m_xmldoc.XmlResolver = null;
            // Stays null until ExtractInfo parses a Product, which is why extraction success
            // depends on it.
            m_product = null;
            // Created here so GetCustomerInfo has a customer to read without a null check.
            m_customer = new Customer();
        }

        /// <summary>
        /// Once a document is loaded, later calls return true without reading data, so one instance
        /// holds one document.
        /// </summary>
        public bool LoadLicFile(string data, LOADTYPE type = LOADTYPE.PATH)
        {
            if (m_bLoaded) return m_bLoaded;
            try
            {
                // Load takes a path or URI, while LoadXml parses the string itself. A missing file
                // and malformed XML both end in the catch and return false.
                if (type == LOADTYPE.PATH)
                {
                    m_xmldoc.Load(data);
                    m_filePath = data;
                }
                else if (type == LOADTYPE.CONTENT)
                {
                    m_xmldoc.LoadXml(data);
                }
                // Reached only if loading did not throw.
                m_bLoaded = true;
            }
            catch (Exception)
            {
                m_bLoaded = false;
            }
            return m_bLoaded;
        }

        /**
         * Extracts data from a .lic file, which is represented by a single LicFile object.
         **/
        public bool ExtractInfo()
        {
            // A successful extraction is not repeated. A failed one can run again over fields
            // already set by the earlier attempt.
            if (m_bExtracted) return m_bExtracted;

            try
            {
                // If nothing was loaded, DocumentElement is null and the next line throws; the
                // catch turns that into false.
                XmlNode node = m_xmldoc.DocumentElement;

                XmlAttribute attr = null;
                XmlNode child = null;

                if (node.HasChildNodes)
                {
                    XmlNode curr_node = node.FirstChild;
                    // HasChildNodes guarantees a first child, so the body never starts on null.
                    // continue jumps to the while test, so a trailing whitespace node ends the
                    // loop.
                    do
                    {
                        // Other node kinds, such as "#comment" or "#text", are not skipped and end
                        // extraction at the final else.
                        if (curr_node.Name.CompareTo("#whitespace") == 0)
                        {
                            curr_node = curr_node.NextSibling;
                            continue;
                        }

                        // Both attributes are optional; a missing one leaves its field empty.
                        if (curr_node.Name.CompareTo("General") == 0)
                        {
                            attr = curr_node.Attributes["Version"];
                            if (attr != null)
                            {
                                m_version = attr.Value;
                            }

                            attr = curr_node.Attributes["LicenseValidity"];
                            if (attr != null)
                            {
                                m_licensevalidity = attr.Value;
                            }

                            XmlNode cnode_general = curr_node;

                            if (cnode_general.HasChildNodes)
                            {
                                child = cnode_general.FirstChild;
                                // Unlike the other sections, no whitespace node is skipped here,
                                // so any child other than Description ends extraction with false.
                                do
                                {
                                    if (child.Name.CompareTo("Description") == 0)
                                    {
                                        m_description = child.InnerText;
                                    }
                                    else
                                    {
                                        // m_bExtracted is still false here, so every early return
                                        // reports failure. Fields already filled keep their
                                        // values, and the signature and activation steps after the
                                        // walk are skipped.
                                        return m_bExtracted;
                                    }
                                    child = child.NextSibling;
                                }
                                while (child != null);
                            }
                        }

                        else if (curr_node.Name.CompareTo("Customer") == 0)
                        {
                            XmlNode cnode_cust = curr_node;
                            if (cnode_cust.HasChildNodes)
                            {
                                child = cnode_cust.FirstChild;
                                do
                                {
                                    if (child.Name.CompareTo("#whitespace") == 0)
                                    {
                                        child = child.NextSibling;
                                        continue;
                                    }

                                    // Only these three names are accepted; any other element in
                                    // Customer aborts extraction.
                                    if (child.Name.CompareTo("CustID") == 0)
                                    {
                                        m_customer.m_custID = child.InnerText;
                                    }
                                    else if (child.Name.CompareTo("CustName") == 0)
                                    {
                                        m_customer.m_custName = child.InnerText;
                                    }
                                    else if (child.Name.CompareTo("CustCompany") == 0)
                                    {
                                        m_customer.m_custCompany = child.InnerText;
                                    }
                                    else
                                    {
                                        return m_bExtracted;
                                    }
                                    child = child.NextSibling;
                                }
                                while (child != null);
                            }
                        }
                        else if (curr_node.Name.CompareTo("Products") == 0)
                        {
                            // Only the first Product element that has children is parsed.
                            if (curr_node.HasChildNodes)
                            {
                                XmlNode cnode_prods = curr_node.FirstChild;
                                do
                                {
                                    // An empty Product element fails this test and then aborts at
                                    // the else-if, since its name is not whitespace.
                                    if (cnode_prods.Name.CompareTo("Product") == 0 && cnode_prods.HasChildNodes)
                                    {
                                        child = cnode_prods.FirstChild;
                                        // Nothing reaches m_product unless every child of this
                                        // Product is accepted.
                                        Product prod = new Product();
                                        do
                                        {
                                            if (child.Name.CompareTo("#whitespace") == 0)
                                            {
                                                child = child.NextSibling;
                                                continue;
                                            }

                                            if (child.Name.CompareTo("DisplayName") == 0)
                                            {
                                                prod.m_displayName = child.InnerText;
                                            }
                                            else if (child.Name.CompareTo("SKU") == 0)
                                            {
                                                prod.m_sku = child.InnerText;
                                            }
                                            else if (child.Name.CompareTo("Type") == 0)
                                            {
                                                prod.m_licenseType = child.InnerText;
                                            }
                                            else if (child.Name.CompareTo("Version") == 0)
                                            {
                                                prod.m_productVersion = child.InnerText;

                                                // Splits at the first dot. "5.2" gives 5 and 2, "5."
                                                // gives 5 and 0, and "7" gives 7 and 0. "1.2.3"
                                                // gives 1 and 0, because "2.3" fails TryParse, which
                                                // then sets 0.
                                                int subVersionIx = prod.m_productVersion.IndexOf('.');
                                                if (subVersionIx >= 0)
                                                {
                                                    int.TryParse(prod.m_productVersion.Substring(0, subVersionIx), out prod.MainVersion);

                                                    if (subVersionIx < prod.m_productVersion.Length - 1)
                                                    {
                                                        int.TryParse(prod.m_productVersion.Substring(subVersionIx + 1), out prod.MinorVersion);
                                                    }
                                                    else
                                                    {
                                                        prod.MinorVersion = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    int.TryParse(prod.m_productVersion, out prod.MainVersion);
                                                    prod.MinorVersion = 0;
                                                }
                                            }
                                            else if (child.Name.CompareTo("SerialNumber") == 0)
                                            {
                                                prod.m_serialNum = child.InnerText;
                                                // The Activated attribute is optional; when present,
                                                // its text is stored unparsed as the activation
                                                // date.
                                                attr = child.Attributes["Activated"];
                                                if (attr != null)
                                                {
                                                    prod.m_activationDate = attr.Value;
                                                }
                                            }
                                            else if (child.Name.CompareTo("Expiration") == 0)
                                            {
                                                prod.m_expirationDate = child.InnerText;
                                            }
                                            else if (child.Name.CompareTo("Features") == 0)
                                            {
                                                XmlNode cnode_features = child;
                                                // m_features is created only here, so a product
                                                // without a non-empty Features element keeps null.
                                                if (cnode_features.HasChildNodes)
                                                {
                                                    prod.m_features = new List<string>();
                                                    XmlNode feature = cnode_features.FirstChild;
                                                    do
                                                    {
                                                        if (feature.Name.CompareTo("#whitespace") == 0)
                                                        {
                                                            feature = feature.NextSibling;
                                                            continue;
                                                        }

                                                        // Each child is treated as a feature by its Name
                                                        // attribute, whatever its element name, and children
                                                        // without Name are skipped. A comment node has no
                                                        // attribute collection, so Attributes is null, the
                                                        // lookup throws, and extraction fails.
                                                        attr = feature.Attributes["Name"];
                                                        if (attr != null)
                                                        {
                                                            prod.m_features.Add(attr.Value);

                                                            // Compared on the bare name before any SubFeature is
                                                            // appended. The result is stored file-wide in
                                                            // m_bNonOEM, not on the product.
                                                            if (attr.Value.ToLower().CompareTo("oem") == 0)
                                                            {
                                                                m_bNonOEM = false;
                                                            }

                                                            attr = feature.Attributes["SubFeature"];
                                                            if (attr != null)
                                                            {
                                                                // Appends to the entry just added: Name "PP" with
                                                                // SubFeature "500" becomes "PP#500", the form
                                                                // IsPageCounting looks for.
                                                                prod.m_features[prod.m_features.Count - 1] += "#" + attr.Value;
                                                            }
                                                        }

                                                        feature = feature.NextSibling;
                                                    }
                                                    while (feature != null);
                                                }
                                            }
                                            else if (child.Name.CompareTo("ParentSerialNumber") == 0)
                                            {
                                            }
                                            else if (child.Name.CompareTo("Quantity") == 0)
                                            {
                                                // Non-numeric text such as "ten" leaves the quantity
                                                // at 0.
                                                if (!int.TryParse(child.InnerText, out prod.m_quantity))
                                                {
                                                    prod.m_quantity = 0;
                                                }
                                            }
                                            else if (child.Name.CompareTo("Lifetime") == 0)
                                            {
                                                prod.m_lifetime = child.InnerText;
                                            }
                                            else if (child.Name.CompareTo("ActivationNeeded") == 0)
                                            {
                                            }
                                            else
                                            {
                                                // Any other element inside Product aborts, so this
                                                // product never reaches m_product.
                                                return m_bExtracted;
                                            }

                                            child = child.NextSibling;
                                        }
                                        while (child != null);

                                        // break ends the Products loop, so later siblings,
                                        // including other Product elements, are never read or
                                        // checked.
                                        m_product = prod;
                                        break;
                                    }
                                    else if (cnode_prods.Name.CompareTo("#whitespace") != 0)
                                    {
                                        return m_bExtracted;
                                    }

                                    cnode_prods = cnode_prods.NextSibling;
                                }
                                while (cnode_prods != null);
                            }
                        }

                        else if (curr_node.Name.CompareTo("Security") == 0)
                        {
                            XmlNode cnode_sec = curr_node;
                            if (cnode_sec.HasChildNodes)
                            {
                                child = cnode_sec.FirstChild;
                                do
                                {
                                    if (child.Name.CompareTo("#whitespace") == 0)
                                    {
                                        child = child.NextSibling;
                                        continue;
                                    }

                                    // Only NodeID is kept. FailoverNodeID is accepted and ignored,
                                    // and anything else aborts.
                                    if (child.Name.CompareTo("NodeID") == 0)
                                    {
                                        m_nodeID = child.InnerText;
                                    }
                                    else if (child.Name.CompareTo("FailoverNodeID") == 0)
                                    {
                                    }
                                    else
                                    {
                                        return m_bExtracted;
                                    }
                                    child = child.NextSibling;
                                }
                                while (child != null);
                            }
                        }

                        else if (curr_node.Name.CompareTo("Signature") == 0)
                        {
                            // Only marks the file as signed; the signature is checked against the
                            // whole document after the walk.
                            m_bSigned = true;
                        }
                        else
                        {
                            return m_bExtracted;
                        }
                        curr_node = curr_node.NextSibling;
                    }
                    while (curr_node != null);
                }

                // Success requires a parsed Product. A file with no Products section walks to the
                // end but still reports false, while the signature and activation steps below
                // still run.
                m_bExtracted = (m_product != null);

                // An exception from the check lands in the catch and makes extraction fail.
                if (m_bSigned)
                {
                    // Check the signature only if it is really needed.
                    CheckSignatureValidity();
                }

                // Activation here means only that a node ID exists.
                if (m_nodeID.Length > 0)
                {
                    m_bActivated = true;
                }
            }
            catch (Exception)
            {
                // Any exception during the walk or the signature check reports false.
                m_bExtracted = false;
            }
            return m_bExtracted;
        }

        #region Signature handling

        //-------------------------------------------------------------------------
        private void CheckSignatureValidity()
        {
            // RSA public key in RSAKeyValue XML form, fixed in the code; it determines which
            // signed files pass.
            const String RSAKey = "<RSAKeyValue>" +
                                      "<Modulus>yCBSj8vr9fuc3imJFbL7jSN7uMAM+vFUsiqg+ly7o9VguCNMoenJ7Ewmr0QTTIHxmnPgZbLpHU35jKLwW/GYQTwJ7GN9i/oyfyHOoX7viM2/Bo8UBkstpor04nJpsWUDl0ynp24TVMmAzzwyrulatkp5xkSOySRUyevxFFl8lpk=</Modulus>" +
                                      "<Exponent>AQAB</Exponent>" +
                                  "</RSAKeyValue>";

            // LicenseHelper.CheckXmlSignature decides validity from the loaded document and this
            // key.
            m_bSignatureValid = LicenseHelper.CheckXmlSignature(m_xmldoc, RSAKey);
        }

        //-------------------------------------------------------------------------
        public bool IsSignatureValid()
        {
            // Returns the stored result only after a successful extraction, so a partly walked
            // file reports invalid.
            if (!m_bExtracted)
            {
                return false;
            }
            return m_bSignatureValid;
        }

        #endregion

        //-------------------------------------------------------------------------
        public bool IsActivated()
        {
            // m_bActivated can be true after a failed extraction, but this still returns false.
            if (!m_bExtracted)
            {
                return false;
            }
            return m_bActivated;
        }

        public bool IsNonOEM()
        {
            // Returns false before extraction even though m_bNonOEM starts true, so OEM status is
            // only readable after ExtractInfo succeeds.
            if (!m_bExtracted)
            {
                return false;
            }
            return m_bNonOEM;
        }

        /// <summary>
        /// Checks if the given license key (serial number) matches the HWFP
        /// stored in a license file.
        /// </summary>
        /// <param name="key">Serial number.</param>
        /// <returns>True if key matches to the HWFP in the license file.</returns>
        public bool IsCorrectlyActivated(string key)
        {
            // All three must hold. m_bExtracted also means m_product is not null for the checks
            // below.
            if (!m_bExtracted || !m_bSignatureValid || !m_bActivated)
            {
                return false;
            }

            // For a license type of exactly "Beta" (case-sensitive), a valid signature is enough,
            // and the key and node ID are not compared; m_bSignatureValid is true at this point.
            if (m_product.m_licenseType.CompareTo("Beta") == 0)
            {
                return m_bSignatureValid;
            }

            // old oem license
            if (!m_bNonOEM)
            {
                // Two accepted forms are derived from the key. GenerateMD5's result needs at least
                // 12 characters or Substring throws.
                String ss_key = HWFP.EncryptOEMKey_v20(key);
                String pre_key = LicenseHelper.GenerateMD5(key).Substring(0, 12);

                // The node ID must equal either form, ignoring letter case.
                return ((m_nodeID.ToLower().CompareTo(ss_key.ToLower()) == 0)
                        || (m_nodeID.ToLower().CompareTo(pre_key.ToLower()) == 0));
            }

            // new license
            IsCloud();

            // For licenses without the "oem" feature, the key is not used here; only the
            // lowercased node ID is passed to LicenseHelper.AcceptHWFP.
            return LicenseHelper.AcceptHWFP(m_nodeID.ToLower());
        }

        /// <summary>
        /// Needs a feature named exactly "NCLS" in any case; "NCLS#x" with a SubFeature does not
        /// match. It tests m_product rather than m_bExtracted, so a product parsed before a later
        /// abort still counts.
        /// </summary>
        public bool IsRemoteAccessEnabled()
        {
            bool ret = false;
            if (m_product != null && m_product.m_features != null)
            {
                ret = m_product.m_features.
                    Where(f => String.Equals(f, "NCLS", StringComparison.OrdinalIgnoreCase)).
                    Any();
            }
            return ret;
        }

        /// <summary>
        /// Same exact, case-insensitive match, here for "Cloud".
        /// </summary>
        public bool IsCloud()
        {
            bool ret = false;
            if (m_product != null && m_product.m_features != null)
            {
                ret = m_product.m_features.
                    Where(f => String.Equals(f, "Cloud", StringComparison.OrdinalIgnoreCase)).
                    Any();
            }
            return ret;
        }

        public bool IsPageCounting()
        {
            bool ret = false;
            // Products whose display name appears in Constants.ExcludedProductsFromPageCounting
            // never count pages.
            if (m_product != null && m_product.m_features != null && !Constants.ExcludedProductsFromPageCounting.Contains(m_product.m_displayName))
            {
                // A prefix match means only features with a SubFeature qualify: "PPM#100" or
                // "PP#500" count, but plain "PP" does not.
                ret = m_product.m_features.
                          Where(f => f.StartsWith("PPM#", StringComparison.OrdinalIgnoreCase)).
                          Any();

                ret |= m_product.m_features.
                           Where(f => f.StartsWith("PP#", StringComparison.OrdinalIgnoreCase)).
                           Any();
            }
            return ret;
        }

        //-------------------------------------------------------------------------
        public int GetLifetime()
        {
            // Requires m_product; an absent or non-numeric Lifetime gives 0.
            int ret = 0;
            string str = m_product.m_lifetime;
            if (str.Length > 0)
            {
                int.TryParse(str, out ret);
            }
            return ret;
        }

        //-------------------------------------------------------------------------
        public string GetLicenseInfo()
        {
            string tmp = "";
            // Empty unless extraction succeeded.
            if (m_bExtracted && (m_product != null))
            {
                // Fields in order: path, name, version, SKU, serial, license type, activation
                // date, expiry, signature, license kind, activation, node ID in user form, then
                // the ppm and pp flags.
                tmp += m_filePath;
                tmp += SEPARATOR + m_product.m_displayName;
                tmp += SEPARATOR + m_product.m_productVersion;
                tmp += SEPARATOR + m_product.m_sku;
                tmp += SEPARATOR + m_product.m_serialNum;
                tmp += SEPARATOR + m_product.m_licenseType;
                tmp += SEPARATOR + m_product.m_activationDate;

                // DateTime.TryParse uses the current culture, and the text written is the string
                // from the file, not the parsed date.
                DateTime dt1, dt2;
                bool d1 = DateTime.TryParse(m_licensevalidity, out dt1);
                bool d2 = DateTime.TryParse(m_product.m_expirationDate, out dt2);
                if (d1 & d2)
                {
                    // When both dates parse, the earlier one is shown; a tie takes the validity
                    // date.
                    tmp += SEPARATOR + (dt1 <= dt2 ? m_licensevalidity : m_product.m_expirationDate);
                }
                else if (d1)
                {
                    tmp += SEPARATOR + m_licensevalidity;
                }
                else if (d2)
                {
                    tmp += SEPARATOR + m_product.m_expirationDate;
                }
                else
                {
                    // An empty field keeps the positions of the fields after it.
                    tmp += SEPARATOR;
                }

                tmp += SEPARATOR + (IsSignatureValid() ? "valid" : "invalid");
                // OEM wins over Cloud, so an OEM license with a Cloud feature reports "oem".
                tmp += SEPARATOR + (IsNonOEM() ? (IsCloud() ? "cloud" : "nodelocked") : "oem");
                tmp += SEPARATOR + (IsActivated() ? "activated" : "non-activated");
                tmp += SEPARATOR + HWFP.Convert2UserFriendlyHWFP(m_nodeID);
                // Unlike IsPageCounting, these two flags ignore the excluded-products list.
                tmp += SEPARATOR + (m_product.m_features != null && m_product.m_features.Where(f => f.StartsWith("PPM#", StringComparison.OrdinalIgnoreCase)).Any() ? "ppm" : "no ppm");
                tmp += SEPARATOR + (m_product.m_features != null && m_product.m_features.Where(f => f.StartsWith("PP#", StringComparison.OrdinalIgnoreCase)).Any() ? "pp" : "no pp");
            }
            return tmp;
        }
        //-------------------------------------------------------------------------
        public string GetCustomerInfo()
        {
            string tmp = "";
            // Requires extraction. Customer fields missing from the file print as empty.
            if (m_bExtracted)
            {
                tmp += m_customer.m_custID;
                tmp += SEPARATOR + m_customer.m_custName;
                tmp += SEPARATOR + m_customer.m_custCompany;
            }
            return tmp;
        }

        //-------------------------------------------------------------------------
        public string GetFeatures(string serial)
        {
            string tmp = "";

            // Requires m_product. The serial must equal the stored one, otherwise the result is
            // empty.
            if (m_product.m_serialNum.CompareTo(serial) == 0 && m_product.m_features != null)
            {
                foreach (string feature in m_product.m_features)
                {
                    // The separator goes only between entries, e.g. "A|PP#500", with no trailing
                    // '|'.
                    if (tmp.Length > 0)
                    {
                        tmp += SEPARATOR;
                    }
                    tmp += feature;
                }
            }

            return tmp;
        }

        public string GetFileContent()
        {
            string result = "";
            // Needs only loading, not extraction.
            if (m_bLoaded)
            {
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = UTF8Encoding.UTF8;
                settings.Indent = true;
                // The document is re-serialized with indentation, so its layout can differ from
                // the file as read. Disposing the writer completes the output before sb is read.
                using (XmlWriter xw = XmlWriter.Create(sb, settings))
                {
                    m_xmldoc.WriteContentTo(xw);
                    xw.Flush();
                }
                result = sb.ToString();
            }
            return result;
        }

        public string GetSerial()
        {
            // Throws when no product was parsed.
            return m_product.m_serialNum;
        }

        public bool SaveContent(string sDestination)
        {
            bool result = false;
            // Writes the loaded document, not the extracted fields. Any write error is swallowed
            // and reported as false.
            if (m_bLoaded)
            {
                try
                {
                    m_xmldoc.Save(sDestination);
                    result = true;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
    }
}
