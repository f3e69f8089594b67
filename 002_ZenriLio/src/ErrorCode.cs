namespace ZenriLio
{
    /// <summary>
    /// Error codes passed between the license manager and its clients; ErrorCodeExtension.ToErrorString
    /// writes them as "ERROR:number&lt;EOF&gt;" and ErrorCodeParser.FromString reads them back.
    /// </summary>
    public enum ErrorCode
    {
        OK = 0,

        // Settings storage
        CouldntReadNotificationSettings,
        CouldntSaveNotificationSettings,
        CouldntReadFailoverSettings,
        CouldntSaveFailoverSettings,

        // Web errors (WebErrorConverter.ErrorMap)
        DownloadingLicenseFailed,
        DNSError,
        ConnectionError,
        ReceiveFailure,
        SendFailure,
        PipelineFailure,
        RequestCancelled,
        ProtocolError,
        ConnectionClosedTooEarly,
        CertificateError,
        SSLStartError,
        HTTPError,
        KeepAliveFailure,
        PendingRequest,
        ConnectionTimeOut,
        ProxyDNSError,
        TooLongMessageError,
        CacheEntryNotFoundError,
        CachePolicyError,

        // Service model errors (WebErrorConverter.ServiceModelErrorMap)
        ServiceActionNotSupported,
        CommunicationObjectAborted,
        CommunicationObjectFaulted,
        EndPointNotFound,
        SoapFaultError,
        ServiceProtocolError,
        MessageHeaderError,
        MessageSecurityError,
        SecurityAccessDenied,
        ServerTooBusy,
        CannotActivateService,
        UnknownServiceModelError
    }
}
