using ZenriLio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ZenriLio
{
    [Serializable]
    public class BlackListCorruptionException : Exception
    {
        public BlackListCorruptionException() { }
        public BlackListCorruptionException( string message ) : base( message ) { }
        public BlackListCorruptionException( string message, Exception inner ) : base( message, inner ) { }
    }

    [Serializable]
    public class SerialValidity
    {
        [XmlAttribute( "ID" )]
        public string Serial;
        [XmlAttribute( "Valid" )]
        public bool Valid;
    }

    [Serializable]
    [XmlRoot( "BlackList" )]
    public class BlackList
    {
        [XmlArray( "Serials" )]
        [XmlArrayItem( "Serial", typeof( SerialValidity ) )]
        public SerialValidity[] Serials;

        /// <summary>
        /// Returns the blacklisted serials from the specified collection
        /// </summary>
        public List<string> GetBlackSerials( IEnumerable<string> serials )
        {
            try
            {
                List<string> revokedSerials = new List<string>();

                int counter = 0;
                foreach( var serial in serials )
                {
                    var x = ( from v in Serials where v.Serial == serial select v ).First();
                    if( !x.Valid )
                    {
                        revokedSerials.Add( x.Serial );
                    }
                    counter++;
                }

                // Check if there is at least one argument that isn't in the black list.
                if( counter != Serials.Length )
                {
                    // In this case the list is corrupted.
                    throw new BlackListCorruptionException();
                }

                return revokedSerials;
            }
            catch
            {
                throw new BlackListCorruptionException();
            }
        }
    }



    public class BlackListParser
    {
        /// <summary>
        /// Read a blacklist from a string.
        /// </summary>
        /// <param name="s">Content of the list.</param>
        /// <returns>BlackList</returns>
        public static BlackList Read( string s )
        {
            if( !CheckSignature( s ) )
            {
                throw new BlackListCorruptionException();
            }

            using( StringReader sr = new StringReader( s ) )
            {
                XmlSerializer x = new XmlSerializer( typeof( BlackList ) );
                return (BlackList)x.Deserialize( sr );
            }
        }

        /// <summary>
        /// Check the signature of a blacklist.
        /// </summary>
        /// <param name="s">The blacklist as a string.</param>
        /// <returns>True if the signature is correct, false otherwise.</returns>
        static bool CheckSignature( string s )
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml( s );

            return LicenseHelper.CheckXmlSignature( doc, "<RSAKeyValue><Modulus>yCBSj8vr9fuc3imJFbL7jSN7uMAM+vFUsiqg+ly7o9VguCNMoenJ7Ewmr0QTTIHxmnPgZbLpHU35jKLwW/GYQTwJ7GN9i/oyfyHOoX7viM2/Bo8UBkstpor04nJpsWUDl0ynp24TVMmAzzwyrulatkp5xkSOySRUyevxFFl8lpk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>" );
        }
    }
}
