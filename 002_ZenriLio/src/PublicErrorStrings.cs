/*
 * Collects, grouped by operation, the message texts the service can return for license operations,
 * blacklist checks, service communication and settings changes. Most take composite-format
 * placeholders for serials, file names, products or versions. Groups that have a prefix pair it
 * with an UnknownError template: the template's {0} takes the prefix and its later placeholder
 * takes the serial. Several distinct names share identical text.
 */
namespace ZenriLio
{
    // this message types may pass to the client side, for that use localization only see example at the calls usage (SetLicenses and others)
    public class PublicErrorStrings
    {
        #region ActivateLicense

        public const string InvalidSerial = "Invalid serial '{0}'.";
        public const string CouldntReadLicenseFile = "License file '{0}' couldn't be read.";
        /// <summary>
        /// The text is the generic Unknown error. and takes no argument.
        /// </summary>
        public const string InvalidPageCount = "Unknown error.";
        public const string SerialIsAlreadyActivated = "Serial '{0}' is already activated.";
        public const string ExceptionWhileActivatingWithServer = "The server couldn't activate license '{0}'.";
        public const string ServerActivationReturnedNothing = "The server couldn't activate license '{0}'.";
        /// <summary>
        /// These three texts are identical, so a client reading the message cannot tell a corrupt
        /// file from a bad signature or a mismatched HWFP.
        /// </summary>
        public const string ActivatedLicenseFileCorrupt = "Activated license file is corrupt.";
        public const string ActivatedLicenseInvalidSignature = "Activated license file is corrupt.";
        public const string ActivatedLicenseInvalidHWFP = "Activated license file is corrupt.";
        public const string ActivatedLicenseCouldntSave = "The activated license file couldn't be saved to the path '{0}'.";
        public const string ActivateLicensePrefix = "Activate License: ";
        public const string MoveLicensePrefix = "Move License: ";
        /// <summary>
        /// string.Format(ActivateLicenseUnknownError, ActivateLicensePrefix, "ABC") gives Activate
        /// License: Unknown error. Couldn't activate license 'ABC'. The prefix's trailing space
        /// separates the two parts.
        /// </summary>
        public const string ActivateLicenseUnknownError = @"{0}Unknown error. Couldn't activate license '{1}'.";
        public const string MoveLicenseUnknownError = @"{0}Unknown error. Couldn't move license '{1}'.";
        #endregion

        #region DeactivateLicense
        /// <summary>
        /// Deactivation texts take the serial or license as {0}. LicenseIsEmpty takes a file name
        /// instead.
        /// </summary>
        public const string LicenseNotYetActivated = "Serial '{0}' is not yet activated.";
        public const string LicenseIsEmpty = "License file '{0}' is empty or not accessible.";
        public const string DontCallLicenseNotDeactivable = "License '{0}' is not a deactivable license.";
        /// <summary>
        /// CantDeactiveByServer and ServerDidntDeactivateLicense share the same text, as do
        /// CantMoveByServer and ServerDidntMoveLicense.
        /// </summary>
        public const string CantDeactiveByServer = "Server didn't deactivate the license '{0}'.";
        public const string CantMoveByServer = "Server didn't move the license '{0}'.";
        public const string DeactivateCloudLicense = "The license '{0}' could not be deactivated because it is a 'Page-based' license.";
        public const string ServerDidntDeactivateLicense = "Server didn't deactivate the license '{0}'."; //occurs while deactivating!
        public const string ServerDidntMoveLicense = "Server didn't move the license '{0}'."; //occurs while moving!
        public const string DeactivateLicensePrefix = "Deativate License: ";
        public const string DeactivateLicenseUnknownError = @"{0}Unknown error. Couldn't deactivate license '{1}'.";
        #endregion

        #region ImportLicense
        /// <summary>
        /// Import texts take no arguments, except ImportedLicenseFileAlreadyInPlace with a file
        /// name and ImportLicenseUnknownError with the prefix.
        /// </summary>
        public const string CouldntLoadLicense = "Couldn't load license.";
        public const string LicenseCorrupted = "License file is corrupted.";
        public const string ImportedLicenseInvalidSignature = "License signature is invalid or license file is corrupted.";
        public const string ImportedLicenseEmpty = "License Key in the license file is invalid.";
        public const string ImportedLicenseAlreadyInStore = "License is already in the store.";
        public const string ImportedLicenseNotCorrectlyActivated = "The license file is not activated correctly.";
        public const string ImportedLicenseFileAlreadyInPlace = @"Couldn't save license file. There is a file already exists with the name '{0}'.";
        public const string ImportedLicenseCouldntSave = "License file couldn't be saved to the store. Probably access right is missing.";
        public const string ImportedLicenseCouldntAddToStore = "License couldn't be added to the store.";
        public const string ImportLicensePrefix = "Import License: ";
        /// <summary>
        /// Only the prefix is filled, so no serial is shown for import failures.
        /// </summary>
        public const string ImportLicenseUnknownError = @"{0}Unknown error.";
        #endregion

        #region DownloadLicense
        /// <summary>
        /// The two exception templates put their first argument before the sentence, separated by a
        /// space, unlike the UnknownError templates. They take the serial as {1}.
        /// </summary>
        public const string WebExceptionWhileDownloading = "{0} Couldn't download license '{1}'.";
        public const string ServiceModelExceptionWhileDownloading = "{0} Couldn't download license '{1}'.";
        /// <summary>
        /// Takes the serial as {0} and has no slot for detail.
        /// </summary>
        public const string ExceptionWhileDownloading = "Unknown error. Couldn't download license '{0}'.";
        public const string NoLicenseDownloaded = "Couldn't download license '{0}'.";
        public const string DownloadLicensePrefix = "Download License: ";
        public const string DownloadLicenseUnknownError = @"{0}Unknown error. Couldn't download license '{1}'.";
        #endregion

        #region RemoveLicense
        /// <summary>
        /// {0} takes the serial in the first text and the file name in the second.
        /// </summary>
        public const string CouldntRemoveLicense = "Couldn't remove license '{0}'.";
        public const string CouldntDeleteLicenseFile = "Couldn't delete license file '{0}'.";
        public const string RemoveLicensePrefix = "Remove License: ";
        public const string RemoveLicenseUnknownError = @"{0}Unknown error. Couldn't remove license '{1}'.";
        #endregion

        #region SetLicense
        public const string NotDontCallLicenseNotSettable = "Invalid license '{0}'. This license can be used only with setting a product name and version.";
        public const string InvalidExtension = "License file name '{0}' has wrong extension.";
        public const string NotAllLicensesAreLoadable = "Couldn't read all licenses from license file '{0}'.";
        public const string SetLicensePrefix = "Set License: ";
        /// <summary>
        /// Formatted like the UnknownError templates, with {0} receiving SetLicensePrefix.
        /// </summary>
        public const string SetLicenseAlreadyUsed = @"{0}The licenses are already set.";
        public const string SetLicenseUnknownError = @"{0}Unknown error.";
        #endregion

        #region IsValidLicense
        /// <summary>
        /// {0} is the product and {1} the version, in that order.
        /// </summary>
        public const string InvalidProductVersion = "Invalid product '{0}' or version '{1}'.";
        public const string InvalidLicenseForProductVersion = "License validation hase been failed for product '{0}' version '{1}'.";
        #endregion

        #region BlackList
        /// <summary>
        /// InfoDatCorrupted and BlackListCorruption take no argument.
        /// </summary>
        public const string InfoDatCorrupted = "License manager service is corrupted. Please reinstall application.";
        public const string BlackListCorruption = "Communication to the license server is corrupted.";
        /// <summary>
        /// {0} takes the revoked serial.
        /// </summary>
        public const string SerialBlackened = "License validity is revoked by license server for serial '{0}'.";
        #endregion

        #region Service messages

        /// <summary>
        /// The service messages below take no arguments, except InvalidCommunicationVersion, whose
        /// {0} is the rejected communication version.
        /// </summary>
        public const string EOFMissing = "Communication between the program and the license manager service is corrupted.";

        public const string NotAdministratorMode = "License manager service is not running in elevated mode or from an administrator user account.";
        public const string UsedApplicationBeforeSL = "The program called the license manager application before setting the license.";
        public const string UsedServiceBeforeSL = "The program called the license manager service before setting the license.";
        public const string InvalidMessage = "Invalid message sent by program to license manager service.";

        public const string InvalidCommunicationVersion = "The program tried to use an invalid communication version ({0}). Probably the license manager service is out of date.";
        public const string UnknownError = "Unknown error.";
        #endregion

        #region ChangeConnectionSettings
        /// <summary>
        /// The connection, proxy, notification and failover texts take no arguments.
        /// </summary>
        public const string CouldntReadConnectionSettings = "Couldn't read connection settings from the registry. Try to set them again.";
        public const string CouldntSaveConnectionSettings = "Couldn't save connectionsettings to the registry. Probably the licensing service has no administrator rights.";
        #endregion

        public const string CouldntReadProxySettings = "Couldn't read proxy settings from the registry. Try to set them again.";
        public const string CouldntSaveProxySettings = "Couldn't save proxy settings to the registry. Probably the licensing service has no administrator rights.";
        public const string CouldntSetProxySettings = "Couldn't set proxy settings.";
        public const string InvalidKey = "Invalid key has been used.";

        #region TestConnection
        /// <summary>
        /// Same shape as the download templates: {0} comes first and is followed by a space.
        /// </summary>
        public const string WebExceptionWhileTestingConnection = "{0} Testing connection failed.";
        public const string ServiceModelExceptionWhileTestingConnection = "{0} Testing connection failed.";
        public const string ExceptionWhileTestingConnection = "Unknown error. Couldn't test connection.";
        public const string TestConnectionPrefix = "Test connection: ";
        public const string TestConnectionUnknownError = @"{0}Unknown error.";
        #endregion
        /// <summary>
        /// These replies carry their own &lt;EOF&gt; terminator, the same suffix ErrorCodeParser
        /// strips. After stripping, ERROR has no colon, so ErrorCodeParser returns OK for all
        /// three.
        /// </summary>
        public const string OldGeneralError = "ERROR<EOF>";
        public const string OldUnknownCommand = "UNKNOWN COMMAND<EOF>";
        public const string OldCorrupted = "CORRUPTED<EOF>";

        #region NotificationSettings

        public const string CouldntReadNotificationSettings = "Couldn't read notification settings from the registry. Try to set them again.";
        public const string CouldntSaveNotificationSettings = "Couldn't save notification settings to the registry. Probably the licensing service has no administrator rights.";
        public const string CouldntSetNotificationSettings = "Couldn't set notification settings.";

        #region TestNotification
        public const string TestNotificationPrefix = "Test notification: ";
        public const string TestNotificationUnknownError = @"{0}Unknown error.";
        #endregion

        #endregion

        #region ChangeFailoverSettings
        public const string CouldntReadFailoverSettings = "Couldn't read failover settings from the registry. Try to set them again.";
        public const string CouldntSaveFailoverSettings = "Couldn't save failover settings to the registry. Probably the licensing service has no administrator rights.";
        public const string CouldntSetFailoverSettings = "Couldn't set failover settings.";

        #region TestFailover
        public const string TestFailoverPrefix = "Test failover: ";
        public const string TestFailoverUnknownError = @"{0}Unknown error.";
        #endregion

        #endregion

        //since it's a client-viewable output, written this way, see example at the calls usage
        public const string CouldntInsertLicenseToDatabase = "Couldn't save license information properly. License serial :'{0}'. Error Message:{1}";
        /// <summary>
        /// {0} is the number of pages that could not be booked.
        /// </summary>
        public const string CouldntIncreasePageCountWarning = "No active license found to book {0} page(s).";
        /// <summary>
        /// {0} takes the serial here, while the exception variant below takes an exception message.
        /// </summary>
        public const string CouldntIncreasePageCountError = "Couldn't increase page count for license . License serial :'{0}'.";
        public const string CouldntIncreasePageCountException = "Couldn't increase page count. Message :'{0}'.";

        /// <summary>
        /// Verbatim string with no placeholder, usable without string.Format.
        /// </summary>
        public const string CorruptStorage = @"The licensing storage seems to be corrupted.";
    }
}
