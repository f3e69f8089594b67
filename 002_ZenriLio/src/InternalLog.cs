/*
 * Writes every log message in encrypted form through the log4net logger named InternalLog. The
 * static constructor creates a random AES key for the process and encrypts it with the embedded
 * RSA public key. It puts that key, the public key's fingerprint and an encrypted block of system
 * details into LogHeader, so the RSA private key is needed to read the log. Each message is
 * formatted, prefixed with a random number and the salt string, encoded as UTF-16, AES-encrypted
 * and written as Base64. All use of the AES and random providers is serialized on
 * synchronizationObject_.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using log4net;
using System.Diagnostics;

namespace ZenriLio
{
    public static class InternalLog
    {
        /// <summary>
        /// Stays null until the static constructor finishes. It carries the per-run key needed to
        /// decrypt the messages.
        /// </summary>
        public static string LogHeader = null;
        private const string salt_ = "i4o3o3SLGSED;'=";
        static object synchronizationObject_ = new object();
        static AESEncoding aes_;
        static EncryptRSA rsa_;
        static RNGCryptoServiceProvider rnd_;

        static ILog internalLog = LogManager.GetLogger( "InternalLog" );
        static InternalLog()
        {
            // initialize
            aes_ = null;
            rsa_ = null;
            rnd_ = new RNGCryptoServiceProvider();

            // insert process id to the log
            var pid = Process.GetCurrentProcess().Id;
            log4net.GlobalContext.Properties[ "pid" ] = pid;

            lock( synchronizationObject_ )
            {
                if( rsa_ == null )
                {
                    rsa_ = new EncryptRSA();
                }
                if( aes_ == null )
                {
                    // aes_ must be set before OutputSystemInformationToLog runs below, because
                    // that method's error path calls Log, which encrypts with aes_. The lock that
                    // Log takes is reentrant on this thread, so the nested call does not block.
                    aes_ = new AESEncoding();

                    var key = rsa_.Encrypt( aes_.Key );

                    var publicKeyFingerPrint = rsa_.GetFingerPrint();
                    var encodedKeyForTheRun = Convert.ToBase64String( key );
                    var encodedPublicKeyFingerPrint = Convert.ToBase64String( publicKeyFingerPrint );

                    var message = string.Format( "{0}\r\n    ProcessId={1}\r\n    ThreadId={2}\r\n    DateTime={3}\r\n" , Encode( OutputSystemInformationToLog() ) , pid , System.Threading.Thread.CurrentThread.ManagedThreadId , DateTime.UtcNow.ToString( "yyyy-MM-ddTHH:mm:ss.fffZ" ) );
                    LogHeader = "Fingerprint: " + encodedPublicKeyFingerPrint + " Key: " + encodedKeyForTheRun + " Message: " + message;
                }
            }
        }

        public static void Log( TraceEventType traceEventType , string formatString , params object[] values )
        {           
            string message = FormatMessage( formatString , values );

            message = Encode( message );

            var internalLog = LogManager.GetLogger( "InternalLog" );
            // Critical maps to Fatal, Error and Warning map to their log4net levels, and every
            // other value, including Verbose, maps to Info.
            switch (traceEventType)
            {
                case TraceEventType.Critical:
                    internalLog.Fatal(message);
                    break;
                case TraceEventType.Error:
                    internalLog.Error(message);
                    break;
                case TraceEventType.Warning:
                    internalLog.Warn(message);
                    break;
                case TraceEventType.Information:
                case TraceEventType.Verbose:
                default:
                    internalLog.Info(message);
                    break;
            }
        }

        static string FormatMessage( string formatString , params object[] values )
        {
            string message = "";
            // Without arguments the format text is returned unchanged, braces included, so Log(t,
            // "a {0}") writes a {0}.
            if( values == null || values.Length == 0 ) // it is needed to avoid the FormatException
            {
                message = formatString;
            }
            else
            {
                try
                {
                    message = string.Format( formatString , values );
                }
                catch( Exception )
                {
                    if( formatString == null )
                    {
                        message = "The format is null!";
                    }
                    else
                    {
                        // For example, the invalid format "count {x}" passed with arguments is
                        // logged as The format string is invalid. count (x).
                        message = "The format string is invalid. " + formatString.Replace( "{" , "(" ).Replace( "}" , ")" );
                    }
                }
            }
            return message;
        }

        static int GetRandom()
        {
            lock (synchronizationObject_) // there is a race condition in the providers, which I've not tested but it seems like when more than 2 threads are loggins, some problem is happening.
            {
                byte[] data = new byte[4];
                rnd_.GetBytes(data);
                // Joins four random bytes big-endian into an int, which may be negative. The bytes
                // 0x80 00 00 01 give -2147483647.
                int result = (data[0] << 24) | (data[1] << 16) | (data[2] << 8 ) | data[3];
                return result;
            }
        }

        static string Encode( string message )
        {
            lock( synchronizationObject_ ) // there is a race condition in the providers, which I've not tested but it seems like when more than 2 threads are loggins, some problem is happening.
            {
                return EncodeMessage( message );
            }
        }

        static string EncodeMessage( string message )
        {
            var decodedBuffer = AddSalt( message );
            var encodedBuffer = aes_.Encrypt( decodedBuffer );
            return Convert.ToBase64String( encodedBuffer );
        }

        static byte[] AddSalt( string message )
        {
            // The decimal text of the random number changes the start of the plaintext. With CBC
            // and an unchanging IV, two equal messages still encrypt differently.
            return Encoding.Unicode.GetBytes( GetRandom().ToString() + salt_ + message );
        }

        static string OutputSystemInformationToLog()
        {
            try
            {
                StringBuilder log = new StringBuilder();
                log.Append( "Environment information:\r\n" );
                log.Append( string.Format( "  OS Version : {0}\r\n" , Environment.OSVersion.ToString() ) );
                log.Append( string.Format( "  OS Architecture : {0}\r\n" , ( Environment.Is64BitOperatingSystem ) ? "64-bit" : "32-bit" ) );
                log.Append( string.Format( "  HWFP : {0}\r\n" , HWFP.GetHWFP_v20() ) );

                log.Append( string.Format( "Contoso License Manager fileset information:\r\n" ) );

                UriBuilder _uri = new UriBuilder( System.Reflection.Assembly.GetExecutingAssembly().CodeBase );
                // CodeBase is a URI, so its path is unescaped, for example %20 back to a space,
                // before the directory holding the assembly is taken.
                String serviceFolder = Path.GetDirectoryName( Uri.UnescapeDataString( _uri.Path ) );

                List<string> fileList = new List<string> { "NuanceLS.exe" , "NuanceLT.exe" , "TordaTro.dll" , "NLRepository.dll" };

                // Files matching NLSCH*.dll are placed ahead of the fixed names, so they are
                // listed first. Each entry is loaded with Assembly.LoadFrom only to read its
                // version.
                fileList.InsertRange( 0, Directory.GetFiles( serviceFolder , "NLSCH*.dll" ) );

                foreach( var fileName in fileList )
                {
                    try
                    {
                        Version version = Assembly.LoadFrom( Path.Combine( serviceFolder , fileName ) ).GetName().Version;
                        log.Append( string.Format( "  {0} - {1}\r\n" , Path.Combine( serviceFolder , fileName ) , version ) );
                    }
                    catch( Exception e )
                    {
                        // A file that cannot be loaded is logged and skipped, so one missing file
                        // does not stop the listing.
                        Log( TraceEventType.Information , "  Unable to get version information of {0}" , Path.Combine( serviceFolder , fileName ) );
                        if( e.InnerException == null )
                        {
                            Log( TraceEventType.Error , "(OutputSystemInformationToLog) Exception occurred: {0} " , e.Message );
                        }
                        else
                        {
                            Log( TraceEventType.Error , "(OutputSystemInformationToLog) Exception occurred: {0} {1}" , e.Message , e.InnerException.Message );
                        }
                    }
                }
                return log.ToString();
            }
            catch( Exception e )
            {
                if( e.InnerException == null )
                {
                    Log( TraceEventType.Error , "(OutputSystemInformationToLog) Exception occurred: {0} " , e.Message );
                }
                else
                {
                    Log( TraceEventType.Error , "(OutputSystemInformationToLog) Exception occurred: {0} {1}" , e.Message , e.InnerException.Message );
                }
            }
            // Reached only after an outer failure, which leaves the system-information part of
            // LogHeader empty.
            return "";
        }
    }
}
