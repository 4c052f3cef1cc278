/*
 * Command-line tool that uses an access key and a secret key passed as arguments to work with
 * Amazon S3. With exactly two arguments it lists the account's buckets as a connection test. With
 * four or more it checks that the named bucket is among them, creates it if not, then uploads one
 * local file into it. UploadFile only builds the put request, and Main sends it with the same
 * client. Main returns 0 on success and 1 on a usage error or a caught S3 error.
 */
using System;

using System.IO;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;


namespace s3upload
{
    class Program
    {
        static int Main(string[] args)
        {
            AmazonS3 client;

            // Exactly two arguments selects the connection test, and printing each bucket name
            // shows that the keys were accepted.
            if (args.Length == 2) {
                try {

                    string access_key = args[0];
                    string secret_access_key = args[1];

                    client = new AmazonS3Client(access_key, secret_access_key);

                    ListBucketsResponse response = client.ListBuckets();
                    if (response.Buckets != null && response.Buckets.Count > 0)
                    {
                        for (int i = 0; i < response.Buckets.Count; i++) {
                            Console.WriteLine(response.Buckets[i].BucketName);
                        }
                    }

                } catch (AmazonS3Exception amazonS3Exception) {
                    // Rejected credentials get a short hint, and any other S3 error prints its
                    // status, error code, request id and raw XML.
                    if (amazonS3Exception.ErrorCode != null &&
                        (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                         amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                    {
                        Console.WriteLine("Please check the provided AWS Credentials.");
                        Console.WriteLine("If you haven't signed up for Amazon S3, please visit http://aws.amazon.com/s3");
                    }
                    else
                    {
                        Console.WriteLine("Caught Exception: " + amazonS3Exception.Message);
                        Console.WriteLine("Response Status Code: " + amazonS3Exception.StatusCode);
                        Console.WriteLine("Error Code: " + amazonS3Exception.ErrorCode);
                        Console.WriteLine("Request ID: " + amazonS3Exception.RequestId);
                        Console.WriteLine("XML: " + amazonS3Exception.XML);
                    }

                    // Only AmazonS3Exception is caught, so any other exception escapes Main.
                    return 1;
                }

                Console.WriteLine("S3 account test connection success");
                return 0;
            }

            // Four or more arguments selects the upload, and anything after the fourth is ignored.
            // Three, one or zero arguments reach the usage message below.
            if (args.Length > 3)   {

                try {

                    string access_key = args[0];
                    string secret_access_key = args[1];
                    string bucket = args[2];
                    string filePath = args[3];


                    client = new AmazonS3Client(access_key, secret_access_key);

                    ListBucketsResponse response = client.ListBuckets();
                    // The bucket is searched for only among the names this listing returns, using
                    // an exact, case-sensitive string comparison.
                    bool bucketExist = false;

                    if (response.Buckets != null && response.Buckets.Count > 0)
                    {
                        for (int i = 0; i < response.Buckets.Count; i++) {
                            if (bucket == response.Buckets[i].BucketName) {
                                bucketExist = true;
                                break;
                            }
                        }
                    }

                    // The bucket is created before PutObject because the upload request names it
                    // as its target.
                    if (bucketExist == false) {

                        Console.WriteLine("S3 Bucket: " + bucket + " does not exist");
                        PutBucketRequest request = new PutBucketRequest();
                        request.WithBucketName(bucket);
                        PutBucketResponse putBucketResponse = client.PutBucket(request);

                        Console.WriteLine("New S3 Bucket: " + bucket + " with Amazon Id2: " + putBucketResponse.AmazonId2 + " created");
                    }


                    // PutObject sends the request that UploadFile built, and the ETag it returns
                    // is printed to confirm the upload.
                    PutObjectRequest putObjectRequest = UploadFile(filePath, bucket);
                    PutObjectResponse responsePOR = client.PutObject(putObjectRequest);
                    Console.WriteLine("Object with etag: " + responsePOR.ETag + " uploaded to S3 storage");

                    } catch (AmazonS3Exception amazonS3Exception) {
                    if (amazonS3Exception.ErrorCode != null &&
                        (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                         amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                    {
                        Console.WriteLine("Please check the provided AWS Credentials.");
                        Console.WriteLine("If you haven't signed up for Amazon S3, please visit http://aws.amazon.com/s3");
                    }
                    else
                    {
                        Console.WriteLine("Caught Exception: " + amazonS3Exception.Message);
                        Console.WriteLine("Response Status Code: " + amazonS3Exception.StatusCode);
                        Console.WriteLine("Error Code: " + amazonS3Exception.ErrorCode);
                        Console.WriteLine("Request ID: " + amazonS3Exception.RequestId);
                        Console.WriteLine("XML: " + amazonS3Exception.XML);
                    }
                    return 1;
                }



            } else {
                Console.WriteLine("Too few arguments!");
                Console.WriteLine("s3upload.exe [Access key] [Secret key] [Backet] [Path]");
                return 1;
            }


            // Reached only after the upload branch finishes without an exception.
            return 0;
        }


        /// <summary>
        /// Builds, but does not send, a put request that reads the file at filePath. The key is the
        /// bare file name, so "C:\data\report.txt" becomes "report.txt", and two paths with the
        /// same file name give the same key in the bucket.
        /// </summary>
        public static PutObjectRequest UploadFile(String filePath, String bucket)
        {
            PutObjectRequest request = new PutObjectRequest();

            String Key = Path.GetFileName(filePath);

            request.WithFilePath(filePath);
            request.WithKey(Key);

            Console.WriteLine("Object key: " + Key);

            request.WithBucketName(bucket);

            return request;
        }


    }
}
