/*
 * Sends one e-mail over SMTP, using the server, port, SSL, credential and address settings of the
 * NotificationInformation object stored at construction. Send reports success as a boolean and
 * logs the outcome instead of throwing. Test builds a fixed test message and passes it to Send.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;

namespace ZenriLio
{
   public class EmailSender
    {
        private NotificationInformation info;
        public EmailSender( NotificationInformation info_ )
        {
            info = info_;
        }

        public bool Send( MailMessage message )
        {
            bool isOk = false;

            try
            {
                using( SmtpClient mailer = new SmtpClient() )
                {

                    mailer.Host = info.SMTPServer;
                    mailer.Port = info.SMTPPort;
                    mailer.DeliveryMethod = SmtpDeliveryMethod.Network;

                    mailer.EnableSsl = info.UseSSL;

                    // With authentication on, explicit credentials are built from the stored user
                    // name and password, and the domain is added only when it is not blank. With
                    // authentication off, the process's default network credentials are used.
                    if( info.UseSMTPAuthentication )
                    {
                        if( !string.IsNullOrWhiteSpace( info.Domain ))
                        {
                            mailer.UseDefaultCredentials = false;
                            mailer.Credentials = new NetworkCredential(info.UserName , info.Password , info.Domain );
                        }
                        else
                        {
                            mailer.UseDefaultCredentials = false;
                            mailer.Credentials = new NetworkCredential( info.UserName , info.Password );
                        }
                    }
                    else
                    {
                        // Same as UseDefaultCredentials = true, whose setter Mono doesn't implement.
                        mailer.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    // These lines change the caller's message: From is overwritten, and To gains
                    // ToAddress again on every call. Reusing one message for several Send calls
                    // therefore repeats the recipient.
                    message.From = new MailAddress( info.FromAddress );
                    message.To.Add( new MailAddress( info.ToAddress ) );

                    mailer.Send( message );
                    InternalLog.Log( TraceEventType.Information , string.Format( "TestNotification: {0}" , "Notification e-mail was sent." ) );
                    isOk = true;
                }
            }
            catch( Exception exception )
            {
                // Any failure ends here and makes Send return false, whether it is a malformed
                // address rejected by MailAddress or an SMTP error. When there is an inner
                // exception, its message is logged as well.
                InternalLog.Log( TraceEventType.Error , string.Format( "TestNotification: {0}" , "Notification e-mail was not sent." ) );
                if( exception.InnerException == null )
                {
                    InternalLog.Log( TraceEventType.Error , "TestNotification: {0}" , exception.Message );
                }
                else
                {
                    InternalLog.Log( TraceEventType.Error , "TestNotification: {0} -> {1}" , exception.Message , exception.InnerException.Message );
                }
            }
            return isOk;
        }

        public bool Test()
        {
            InternalLog.Log( TraceEventType.Information , string.Format( "TestNotification: {0}" , "Sending notification e-mail." ) );

            using( MailMessage message = new MailMessage() )
            {
                message.Subject = "Contoso Central Licensing Manager - Test notification";
                message.Body = "This is a test e-mail for notification purposes";

                // The using block disposes the message after Send returns, whatever the result.
                return Send( message );
            }
        }
    }
}
