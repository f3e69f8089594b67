/*
 * Holds shared constant values: registry key and value names grouped by settings area, folder and
 * file names, scheduling intervals with the misses and exceptions each task tolerates, and e-mail
 * templates for reports and reminders. The templates carry numbered placeholders in string.Format
 * syntax, which the caller fills.
 */
using System.IO;
using System.Linq;

namespace ZenriLio
{
    public class Constants
    {
        /// <summary>
        /// Installed user interface fileheader
        /// </summary>
        public const string PACKAGEUIFILEHEADER = "ZenriLio Service UI v20.0";

        public const string PUBLICLOGFILENAME = "log.txt"; // the log is accessable to everyone so don't keep here any cokfidential/security releated information

        /// <summary>
        /// A relative path of two folder segments with no leading separator, so it can be combined
        /// with a base folder.
        /// </summary>
        public const string COMMONAPPDATARELATIVE = @"Nuance\License Manager";
        /// <summary>
        /// A full subkey path. The Proxy, Notification and Failover names below are single-segment
        /// key names, and the DATANAME constants are value names.
        /// </summary>
        public const string NLREGKEY = @"SOFTWARE\Nuance\Licensing";
        public const string LOGNAME = "NLLog_128C02DB";
        public const string NLTHOSTDATANAME = "NLTHost";
        public const string NLTPORTDATANAME = "NLTPort";
        public const string NLSHOSTDATANAME = "Host";
        public const string NLSPORTDATANAME = "PortNumber";
        public const string IPV6DATANAME = "IPV6";
        public const string OEMTIMEOUTDATANAME = "OEM_Timeout";
        
        /// <summary>
        /// Address, Port, UserName and Password recur as value names in several groups, so each one
        /// is distinct only together with its group's key.
        /// </summary>
        public const string PROXYREGKEY = @"Proxy"; 
        public const string PROXYUSEDATANAME = "UseProxy";
        public const string PROXYADDRESSDATANAME = "Address";
        public const string PROXYPORTDATANAME = "Port";
        public const string PROXYUSEAUTHENTICATIONDATANAME = "Authentication";
        public const string PROXYUSERNAMEDATANAME = "UserName";
        public const string PROXYPASSWORDDATANAME = "Password";

        public const string NOTIFICATIONREGKEY = @"Notification";
        public const string NOTIFICATIONUSEDATANAME = "UseNotification";
        public const string NOTIFICATIONFROMADDRESSDATANAME = "FromAddress";
        public const string NOTIFICATIONTOADDRESSDATANAME = "ToAddress";
        public const string NOTIFICATIONSMTPSERVERDATANAME = "SMTPServer";
        public const string NOTIFICATIONSMTPPORTDATANAME = "SMTPPort";
        public const string NOTIFICATIONUSESSLDATANAME = "UseSSL";
        public const string NOTIFICATIONUSEAUTHENTICATIONDATANAME = "UseAuthentication";
        public const string NOTIFICATIONDOMAINDATANAME = "Domain";
        public const string NOTIFICATIONUSERNAMEDATANAME = "UserName";
        public const string NOTIFICATIONPASSWORDDATANAME = "Password";

        public const string FAILOVERREGKEY = "Failover";
        public const string FAILOVERUSEDATANAME = "UseFailoverServer";
        public const string FAILOVERADDRESSDATANAME = "Address";
        public const string FAILOVERPORTDATANAME = "Port";

        public const string REPORTSFOLDERNAME = "Reports";
        public const string LOGSFOLDERNAME = "Logs";

        /// <summary>
        /// readonly fixes only the array reference. Its elements stay writable, and every user
        /// shares the same instance.
        /// </summary>
        public static readonly string[] ExcludedProductsFromPageCounting = { "Nuance OmniPage Server" };

        public const string LOGFILECLEANEDENTRY = "Log File Cleaned.";

        #region Enumerations

        /// <summary>
        /// 6 * 60 * 60 = 21600 seconds, which is six hours. The synchronization interval below is
        /// 10 * 60 = 600 seconds.
        /// </summary>
        public const int NotificationTaskIntervalSec = 6 * 60 * 60; // minimum is 5 minutes
        public const int NotificationTaskNumberOfAllowedMissedCycles = 10; // scaling multiplicator the minimum (recommended) value is 5
        public const int NotificationTaskNumberOfAllowedThrownExceptions = 5;

        public const int SynchronizationTaskIntervalSec = 10 * 60; // minimum is 5 minutes
        public const int SynchronizationTaskNumberOfAllowedMissedCycles = 10; // scaling multiplicator the minimum (recommended) value is 5
        public const int SynchronizationTaskNumberOfAllowedThrownExceptions = 5;

        public const int ReportGenerationTaskIntervalSec = 6 * 60 * 60; // minimum is 5 minutes
        public const int ReportGenerationTaskNumberOfAllowedMissedCycles = 10; // scaling multiplicator the minimum (recommended) value is 5
        public const int ReportGenerationTaskNumberOfAllowedThrownExceptions = 5;

        /// <summary>
        /// Given in seconds like the others: 30 here, against 600 for synchronization and 21600 for
        /// notification and report generation.
        /// </summary>
        public const int ReconnectTaskIntervalSec = 30;
        public const int ReconnectTaskNumberOfAllowedMissedCycles = 10; // scaling multiplicator the minimum (recommended) value is 5
        public const int ReconnectTaskNumberOfAllowedThrownExceptions = 5;
        #endregion

        #region MailTemplate

        /// <summary>
        /// {0} appears in both subject and body. The body's {1} fills the quoted server slot.
        /// </summary>
        public const string ReportMailSubject = "Your OmniPage Capture SDK licensing report for {0}.";
        public const string ReportMailBody = "Your OmniPage Capture SDK licensing report for {0} created on server:'{1}' is in the attachment.";

        public const string ReminderMailTemplateGreeting = "Dear Contoso Customer,";

        #region Theshold reached

        /// <summary>
        /// Reminder bodies put the server in {0}. For the day count the subject uses {0} and the
        /// body uses {1}, so one argument list in one order cannot fill both.
        /// </summary>
        public const string ReminderMailTemplateSubjectForDays = "Your OmniPage Capture SDK license will expire in {0} days.";
        public const string ReminderMailTemplateBodyForDays = "Your OmniPage Capture SDK license on server:'{0}' will expire in {1} days. To avoid interruption of your application, please contact your Contoso Sales manager to renew the license as soon as possible.";

        /// <summary>
        /// Run-out templates take no count. Only the body's {0} server slot is filled.
        /// </summary>
        public const string ReminderMailTemplateSubjectRunOutOfTime = "Your OmniPage Capture SDK license has expired.";
        public const string ReminderMailTemplateBodyRunOutOfTime = "Your OmniPage Capture SDK license on server:'{0}' has expired. To avoid interruption of your application, please contact your Contoso Sales manager to renew the license as soon as possible.";

        /// <summary>
        /// Percentages follow the same split: in the subject {0} is the percentage, and in the body
        /// {1} is the percentage and {0} is the server.
        /// </summary>
        public const string ReminderMailTemplateSubjectForPercentage = "Your OmniPage Capture SDK has {0}% of the pages left from your license.";
        public const string ReminderMailTemplateBodyForPercentage = "Your OmniPage has {1}% of the pages left from your license on server:'{0}'. To avoid interruption of your application, please contact your Contoso Sales manager to purchase additional license as soon as possible.";

        public const string ReminderMailTemplateSubjectRunOutOfQuota = "Your OmniPage Capture SDK has no page left from your license.";
        public const string ReminderMailTemplateBodyRunOutOfQuota = "Your OmniPage Capture SDK has no page left from your license on server:'{0}'. To resume your application, please contact your Contoso Sales manager to purchase additional license as soon as possible.";

        public const string ReminderMailTemplateSubjectRunOutOfPPMQuota = "Your OmniPage Capture SDK has exceeded the monthly page limit.";
        public const string ReminderMailTemplateBodyRunOutOfPPMQuota = "Your OmniPage Capture SDK has exceeded the monthly limit on server:'{0}'. Please contact your Contoso Sales manager to purchase a new license for a higher monthly limit.";

        #endregion

        /// <summary>
        /// Uses a \n line break, not \r\n, between its two lines.
        /// </summary>
        public const string ReminderMailTemplateFarewell = "Sincerely,\nContoso, Inc.";

        #endregion 
    }
}
