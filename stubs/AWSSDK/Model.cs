// Stands in for the first AWS SDK for .NET's S3 requests and responses: only the members that
// s3upload calls.
using System.Collections.Generic;

namespace Amazon.S3.Model
{
    /// <summary>
    /// Plain holders for S3 request and response values. Each With setter stores its value and
    /// returns the same request so calls can be chained, and AmazonS3Client reads the internal
    /// fields directly.
    /// </summary>
    public class S3Bucket
    {
        private string m_bucketName;

        public S3Bucket(string bucketName)
        {
            m_bucketName = bucketName;
        }
        public string BucketName
        {
            get
            {
                return m_bucketName;
            }
        }
    }

    public class ListBucketsResponse
    {
        private List<S3Bucket> m_buckets = new List<S3Bucket>();

        public List<S3Bucket> Buckets
        {
            get
            {
                return m_buckets;
            }
        }
    }

    public class PutBucketRequest
    {
        internal string m_bucketName;

        public PutBucketRequest WithBucketName(string bucketName)
        {
            m_bucketName = bucketName;
            return this;
        }
    }

    public class PutBucketResponse
    {
        private string m_amazonId2;

        public PutBucketResponse(string amazonId2)
        {
            m_amazonId2 = amazonId2;
        }
        public string AmazonId2
        {
            get
            {
                return m_amazonId2;
            }
        }
    }

    public class PutObjectRequest
    {
        internal string m_filePath;
        internal string m_key;
        internal string m_bucketName;

        public PutObjectRequest WithFilePath(string filePath)
        {
            m_filePath = filePath;
            return this;
        }
        public PutObjectRequest WithKey(string key)
        {
            m_key = key;
            return this;
        }
        public PutObjectRequest WithBucketName(string bucketName)
        {
            m_bucketName = bucketName;
            return this;
        }
    }

    public class PutObjectResponse
    {
        private string m_eTag;

        public PutObjectResponse(string eTag)
        {
            m_eTag = eTag;
        }
        public string ETag
        {
            get
            {
                return m_eTag;
            }
        }
    }
}
