// Stands in for the first AWS SDK for .NET's S3 client: only the members that s3upload calls,
// handing on to AWSSDK.S3 v4. The endpoint comes from the setting AWS_ENDPOINT_URL_S3.
extern alias S3v4;

using System.Threading.Tasks;

using Amazon.S3.Model;

namespace Amazon.S3
{
    public interface AmazonS3
    {
        ListBucketsResponse ListBuckets();
        PutBucketResponse PutBucket(PutBucketRequest request);
        PutObjectResponse PutObject(PutObjectRequest request);
    }

    /// <summary>
    /// S3 client for the US East (N. Virginia) region.
    /// </summary>
    public class AmazonS3Client : AmazonS3
    {
        private S3v4::Amazon.S3.AmazonS3Client m_client;

        public AmazonS3Client(string awsAccessKeyId, string awsSecretAccessKey)
        {
            m_client = new S3v4::Amazon.S3.AmazonS3Client(awsAccessKeyId, awsSecretAccessKey, RegionEndpoint.USEast1);
        }
        public ListBucketsResponse ListBuckets()
        {
            S3v4::Amazon.S3.Model.ListBucketsResponse response = Run(m_client.ListBucketsAsync());
            ListBucketsResponse retVal = new ListBucketsResponse();
            if (response.Buckets != null)
            {
                foreach (S3v4::Amazon.S3.Model.S3Bucket bucket in response.Buckets)
                {
                    retVal.Buckets.Add(new S3Bucket(bucket.BucketName));
                }
            }
            return retVal;
        }
        public PutBucketResponse PutBucket(PutBucketRequest request)
        {
            S3v4::Amazon.S3.Model.PutBucketRequest putBucketRequest = new S3v4::Amazon.S3.Model.PutBucketRequest();
            putBucketRequest.BucketName = request.m_bucketName;
            S3v4::Amazon.S3.Model.PutBucketResponse response = Run(m_client.PutBucketAsync(putBucketRequest));
            return new PutBucketResponse(response.ResponseMetadata.Metadata["x-amz-id-2"]);
        }
        /// <summary>
        /// Uploads the file in one plain body, so the stored object equals the file.
        /// </summary>
        public PutObjectResponse PutObject(PutObjectRequest request)
        {
            S3v4::Amazon.S3.Model.PutObjectRequest putObjectRequest = new S3v4::Amazon.S3.Model.PutObjectRequest();
            putObjectRequest.BucketName = request.m_bucketName;
            putObjectRequest.Key = request.m_key;
            putObjectRequest.FilePath = request.m_filePath;
            putObjectRequest.UseChunkEncoding = false;
            S3v4::Amazon.S3.Model.PutObjectResponse response = Run(m_client.PutObjectAsync(putObjectRequest));
            return new PutObjectResponse(response.ETag);
        }
        /// <summary>
        /// Waits for the call and turns a service error into this SDK's AmazonS3Exception.
        /// </summary>
        private static T Run<T>(Task<T> call)
        {
            try
            {
                return call.GetAwaiter().GetResult();
            }
            catch (S3v4::Amazon.S3.AmazonS3Exception x)
            {
                throw new AmazonS3Exception(x.Message, x.StatusCode, x.ErrorCode, x.RequestId, x.ResponseBody);
            }
        }
    }
}
