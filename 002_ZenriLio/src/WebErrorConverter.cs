/*
 * Turns failures from calls to the license server into an ErrorCode and a message for the user.
 * Two static tables hold the answers: ErrorMap is keyed by the WebExceptionStatus of a
 * WebException, and ServiceModelErrorMap is keyed by the runtime type of a WCF
 * CommunicationException. Each pair of overloads reads the same table, so the code and the message
 * for one exception come from one entry. A WCF exception type that has no entry of its own may
 * still use the entry of a base type. Statuses or types that match nothing fall back to a fixed
 * code and a generic message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;

namespace ZenriLio
{
    /// <summary>
    /// Converts WebException's WebExceptionStatus values to Public Error codes.
    /// </summary>
    public static class WebErrorConverter
    {
        /// <summary>
        /// Pairs a public error code with the text shown for it. Being a struct, each dictionary
        /// lookup hands back a copy of the table entry.
        /// </summary>
        private struct WebErrorInfo
        {
            public ErrorCode ErrorCode;
            public string ErrorString;

            /// <summary>
            /// Every table entry below is built through this constructor, which sets both fields.
            /// </summary>
            public WebErrorInfo(ErrorCode errorCode, string errorString)
            {
                ErrorCode = errorCode;
                ErrorString = errorString;
            }
        }

        /// <summary>
        /// One entry per handled status, with several statuses sharing "Connection error.".
        /// UnknownError and RequestProhibitedByProxy both map to DownloadingLicenseFailed. That is
        /// the same code the WebException overload returns for any status missing here, such as
        /// Success.
        /// </summary>
        private static Dictionary<WebExceptionStatus, WebErrorInfo> ErrorMap = new Dictionary<WebExceptionStatus, WebErrorInfo>
        {
            {
                WebExceptionStatus.NameResolutionFailure,
                new WebErrorInfo(ErrorCode.DNSError, 
                    "The name resolver service can't resolve the license server's name.")
            },
            {
                WebExceptionStatus.ConnectFailure,
                new WebErrorInfo(ErrorCode.ConnectionError, 
                    "The license server cannot be connected.")
            },
            {
                WebExceptionStatus.ReceiveFailure,
                new WebErrorInfo(ErrorCode.ReceiveFailure,
                    "License server response was corrupted.")
            },
            {
                WebExceptionStatus.SendFailure,
                new WebErrorInfo(ErrorCode.SendFailure, 
                    "Can't send a message to the license server.")
            },
            {
                WebExceptionStatus.PipelineFailure,
                new WebErrorInfo(ErrorCode.PipelineFailure, 
                    "The connection to the license server prematurely closed.")
            },
            {
                WebExceptionStatus.RequestCanceled,
                new WebErrorInfo(ErrorCode.RequestCancelled, 
                    "The connection request to the license server cancelled by an error.")
            },
            {
                WebExceptionStatus.ProtocolError,
                new WebErrorInfo(ErrorCode.ProtocolError, 
                    "License server response was a protocol error.")
            },
            {
                WebExceptionStatus.ConnectionClosed,
                new WebErrorInfo(ErrorCode.ConnectionClosedTooEarly, 
                    "The connection to the license server was prematurely closed.")
            },
            {
                WebExceptionStatus.TrustFailure,
                new WebErrorInfo(ErrorCode.CertificateError, 
                    "The certificate of the license server cannot be validated.")
            },
            {
                WebExceptionStatus.SecureChannelFailure,
                new WebErrorInfo(ErrorCode.SSLStartError, 
                    "Can't establish an SSL channel to the license server.")
            },
            {
                WebExceptionStatus.ServerProtocolViolation,
                new WebErrorInfo(ErrorCode.HTTPError, 
                    "License server response was an invalid HTTP protocol.")
            },
            {
                WebExceptionStatus.KeepAliveFailure,
                new WebErrorInfo(ErrorCode.KeepAliveFailure, 
                    "Connection error.")
            },
            {
                WebExceptionStatus.Pending,
                new WebErrorInfo(ErrorCode.PendingRequest, 
                    "Connection error.")
            },
            {
                WebExceptionStatus.Timeout,
                new WebErrorInfo(ErrorCode.ConnectionTimeOut, 
                    "Time out period expired while trying to communicate with the license server.")
            },
            {
                WebExceptionStatus.ProxyNameResolutionFailure,
                new WebErrorInfo(ErrorCode.ProxyDNSError, 
                    "The name resolver service can't resolve the proxy name.")
            },
            {
                WebExceptionStatus.UnknownError,
                new WebErrorInfo(ErrorCode.DownloadingLicenseFailed, 
                    "Connection error.")
            },
            {
                WebExceptionStatus.MessageLengthLimitExceeded,
                new WebErrorInfo(ErrorCode.TooLongMessageError, 
                    "Connection error.")
            },
            {
                WebExceptionStatus.CacheEntryNotFound,
                new WebErrorInfo(ErrorCode.CacheEntryNotFoundError, 
                    "Connection error.")
            },
            {
                WebExceptionStatus.RequestProhibitedByCachePolicy,
                new WebErrorInfo(ErrorCode.CachePolicyError, 
                    "Connection error.")
            },
            {
                WebExceptionStatus.RequestProhibitedByProxy,
                new WebErrorInfo(ErrorCode.DownloadingLicenseFailed,
                    "The connection request to the license server was not permitted by the proxy.")
            } 
        };

        /// <summary>
        /// Keys are exact exception types. FaultException&lt;T&gt; derives from FaultException and
        /// MessageHeaderException from ProtocolException, so subclasses reach these entries through
        /// the base-type search in the overloads below. CommunicationException itself has no entry.
        /// </summary>
        private static Dictionary<Type, WebErrorInfo> ServiceModelErrorMap = new Dictionary<Type, WebErrorInfo>
        {
            {
                typeof(ActionNotSupportedException),
                new WebErrorInfo(ErrorCode.ServiceActionNotSupported,
                    "Connection error.")
            },
            {
                typeof(CommunicationObjectAbortedException),
                new WebErrorInfo(ErrorCode.CommunicationObjectAborted,
                    "Connection error.")
            },
            {
                typeof(CommunicationObjectFaultedException),
                new WebErrorInfo(ErrorCode.CommunicationObjectFaulted,
                    "Connection error.")
            },
            {
                typeof(EndpointNotFoundException),
                new WebErrorInfo(ErrorCode.EndPointNotFound,
                    "The connection's end point not found.")
            },
            {
                typeof(FaultException),
                new WebErrorInfo(ErrorCode.SoapFaultError,
                    "Connection error.")
            },
            {
                typeof(ProtocolException),
                new WebErrorInfo(ErrorCode.ServiceProtocolError,
                    "Connection error.")
            },
            {
                typeof(MessageHeaderException),
                new WebErrorInfo(ErrorCode.MessageHeaderError,
                    "Connection error.")
            },
            {
                typeof(System.ServiceModel.Security.MessageSecurityException),
                new WebErrorInfo(ErrorCode.MessageSecurityError,
                    "Connection error.")
            },
            {
                typeof(System.ServiceModel.Security.SecurityAccessDeniedException),
                new WebErrorInfo(ErrorCode.SecurityAccessDenied,
                    "Connection error.")
            },
            {
                typeof(ServerTooBusyException),
                new WebErrorInfo(ErrorCode.ServerTooBusy,
                    "Server too busy.")
            },
            {
                typeof(ServiceActivationException),
                new WebErrorInfo(ErrorCode.CannotActivateService,
                    "Connection error.")
            }
        };

        /// <summary>
        /// Returns an ErrorCode based on the status of the given WebException.
        /// </summary>
        /// <param name="e">The exception object must be handled.</param>
        /// <returns>Corresponding ErrorCode related to the given exception.</returns>
        public static ErrorCode GetErrorCodeFromException(WebException e)
        {
            // e must not be null; reading Status on a null e throws NullReferenceException before
            // any lookup.
            if (ErrorMap.ContainsKey(e.Status))
            {
                return ErrorMap[e.Status].ErrorCode;
            }
            else
            {
                // A status with no entry, for example Success, still yields a failure code rather
                // than an exception.
                return ErrorCode.DownloadingLicenseFailed;
            }
        }

        /// <summary>
        /// Matches the exception's exact runtime type first and a keyed base type second.
        /// </summary>
        public static ErrorCode GetErrorCodeFromException(CommunicationException e)
        {
            // GetType reads the runtime type, so a CommunicationException variable holding an
            // EndpointNotFoundException finds the EndPointNotFound entry directly.
            if (ServiceModelErrorMap.ContainsKey(e.GetType()))
            {
                return ServiceModelErrorMap[e.GetType()].ErrorCode;
            }
            else
            {
                // A derived type with no key of its own, such as FaultException<T>, gets the first
                // entry whose key is one of its base classes, here FaultException giving
                // SoapFaultError. If a type derives from two keyed types, the winner depends on
                // the dictionary's enumeration order, which Dictionary does not promise.
                foreach (var item in ServiceModelErrorMap)
                {
                    if (e.GetType().IsSubclassOf(item.Key))
                    {
                        return item.Value.ErrorCode;
                    }
                }
                // Reached for a plain CommunicationException or any subtype unrelated to the keyed
                // types.
                return ErrorCode.UnknownServiceModelError;
            }
        }

        /// <summary>
        /// Returns a public error String based on the status of the given WebException.
        /// </summary>
        /// <param name="e">The exception object must be handled.</param>
        /// <returns>Corresponding public error String.</returns>
        public static string GetPublicErrorStringFromException(WebException e)
        {
            // Reads the same entry as the code lookup for the same status, so the code and the
            // text match.
            if (ErrorMap.ContainsKey(e.Status))
            {
                return ErrorMap[e.Status].ErrorString;
            }
            else
            {
                // An unknown status is shown as its integer enum value, so the exact status can
                // still be identified from the message.
                return string.Format("Unknown connection error ({0}).", (int)e.Status);
            }
        }

        /// <summary>
        /// Uses the same exact-then-base-type search as the code overload, so the text comes from
        /// the same entry as the code for that exception.
        /// </summary>
        public static string GetPublicErrorStringFromException(CommunicationException e)
        {
            if (ServiceModelErrorMap.ContainsKey(e.GetType()))
            {
                return ServiceModelErrorMap[e.GetType()].ErrorString;
            }
            else
            {
                foreach (var item in ServiceModelErrorMap)
                {
                    if (e.GetType().IsSubclassOf(item.Key))
                    {
                        return item.Value.ErrorString;
                    }
                }
                // This is the same generic text most table entries use, so the user sees no
                // difference while the returned code is UnknownServiceModelError.
                return "Connection error.";
            }
        }
    }
}
