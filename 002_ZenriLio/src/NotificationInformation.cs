/*
 * Plain holder for the e-mail notification settings, filled and persisted as a whole by
 * NotificationRegistryStorage; it applies no defaults or checks of its own.
 */
using System.IO.IsolatedStorage;

namespace ZenriLio
{
    public class NotificationInformation
    {
        public NotificationInformation()
        {
        }
        public bool UseNotification;
        public string FromAddress;
        public string ToAddress;
        public string SMTPServer;
        public int SMTPPort;
        public bool UseSSL;
        public bool UseSMTPAuthentication;
        public string Domain;
        public string UserName;
        public string Password;
    }
}
