/*
 * Checks how error codes, their wire strings and exceptions map to each other: ErrorCodeParser
 * must invert ToErrorString for every enum value, unreadable strings fall back to OK, and
 * WebErrorConverter turns web and WCF exceptions into a code plus a public text. Each test feeds
 * in a known exception or string and compares the result with an exact code or message.
 */
using System;
using System.Net;
using System.ServiceModel;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    public class ErrorTests
    {
        [Fact]
        public void EveryErrorCodeRoundTripsThroughItsString()
        {
            // Enum.GetValues walks every member, so a new ErrorCode value that ToErrorString and
            // FromString disagree on fails here without any change to the test.
            foreach (ErrorCode code in Enum.GetValues(typeof(ErrorCode)))
                Assert.Equal(code, ErrorCodeParser.FromString(code.ToErrorString()));
            // The exception's Message has the same wire form as ToErrorString: the prefix, the
            // numeric value of the code, then the end marker. The "d" detail text does not appear
            // in it.
            Assert.Equal("ERROR:" + (int)ErrorCode.ConnectionError + "<EOF>", new ErrorCodeException(ErrorCode.ConnectionError, "d").Message);
        }

        [Fact]
        public void UnknownErrorStringsReadAsOk()
        {
            // Anything the parser cannot read reads as OK rather than throwing. This covers the OK
            // text itself, text without the error prefix, and a prefix followed by a non-numeric
            // code.
            Assert.Equal(ErrorCode.OK, ErrorCodeParser.FromString("OK<EOF>"));
            Assert.Equal(ErrorCode.OK, ErrorCodeParser.FromString("garbage"));
            Assert.Equal(ErrorCode.OK, ErrorCodeParser.FromString("ERROR:abc<EOF>"));
        }

        [Fact]
        public void WebErrorsMapToCodesAndTexts()
        {
            WebException refused = new WebException("x", WebExceptionStatus.ConnectFailure);
            Assert.Equal(ErrorCode.ConnectionError, WebErrorConverter.GetErrorCodeFromException(refused));
            Assert.Equal("The license server cannot be connected.", WebErrorConverter.GetPublicErrorStringFromException(refused));

            WebException unmapped = new WebException("x", WebExceptionStatus.Success);
            // A status with no mapping gives DownloadingLicenseFailed, and the text carries the
            // numeric status, here 0 for Success.
            Assert.Equal(ErrorCode.DownloadingLicenseFailed, WebErrorConverter.GetErrorCodeFromException(unmapped));
            Assert.Equal("Unknown connection error (0).", WebErrorConverter.GetPublicErrorStringFromException(unmapped));
        }

        [Fact]
        public void ServiceModelErrorsMapByTypeThenBaseType()
        {
            CommunicationException notFound = new EndpointNotFoundException("x");
            Assert.Equal(ErrorCode.EndPointNotFound, WebErrorConverter.GetErrorCodeFromException(notFound));
            Assert.Equal("The connection's end point not found.", WebErrorConverter.GetPublicErrorStringFromException(notFound));

            // FaultException<string> maps to SoapFaultError through its own type. A bare
            // CommunicationException, the base type of the others, falls through to
            // UnknownServiceModelError and "Connection error.".
            Assert.Equal(ErrorCode.SoapFaultError, WebErrorConverter.GetErrorCodeFromException(new FaultException<string>("detail")));
            Assert.Equal(ErrorCode.UnknownServiceModelError, WebErrorConverter.GetErrorCodeFromException(new CommunicationException("x")));
            Assert.Equal("Connection error.", WebErrorConverter.GetPublicErrorStringFromException(new CommunicationException("x")));
        }
    }
}
