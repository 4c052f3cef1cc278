// Stands in for the first AWS SDK for .NET's S3 service error, as s3upload reads it.
using System;
using System.Net;

namespace Amazon.S3
{
    /// <summary>
    /// An error that S3 answered with.
    /// </summary>
    public class AmazonS3Exception : Exception
    {
        private HttpStatusCode m_statusCode;
        private string m_errorCode;
        private string m_requestId;
        private string m_xml;

        public AmazonS3Exception(string message, HttpStatusCode statusCode, string errorCode, string requestId, string xml) : base(message)
        {
            m_statusCode = statusCode;
            m_errorCode = errorCode;
            m_requestId = requestId;
            m_xml = xml;
        }
        public HttpStatusCode StatusCode
        {
            get
            {
                return m_statusCode;
            }
        }
        public string ErrorCode
        {
            get
            {
                return m_errorCode;
            }
        }
        public string RequestId
        {
            get
            {
                return m_requestId;
            }
        }
        public string XML
        {
            get
            {
                return m_xml;
            }
        }
    }
}
