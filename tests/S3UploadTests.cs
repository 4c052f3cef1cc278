/*
 * Runs s3upload as a process with an access key and secret key, plus a bucket and file path for
 * uploads. Each test checks the exit code and console text, and some check stored data through
 * plain HTTP requests to the S3 server. Each test builds its bucket name from a new Guid so that
 * runs never meet buckets left by earlier ones.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace tests
{
    /// <summary>
    /// Runs s3upload against the stand-in S3 (s3rver on 127.0.0.1:4568, keys S3RVER / S3RVER),
    /// which AWS_ENDPOINT_URL_S3 points at.
    /// </summary>
    public class S3UploadTests
    {
        private static HttpClient m_http = new HttpClient();

        [Fact]
        public async Task UploadCreatesTheBucketOnceAndStoresTheFile()
        {
            // ToString("N") gives 32 lowercase hex digits without hyphens, which keeps the name
            // within S3 bucket naming rules.
            string bucket = "b" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Path.GetTempPath(), bucket + ".dat");
            // 70000 bytes from seed 1 are identical on every run, and the download must match them
            // exactly.
            byte[] bytes = new byte[70000];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);

            string output;
            int exitCode = Programs.Run("s3upload", out output, "S3RVER", "S3RVER", bucket, file);

            Assert.Equal(0, exitCode);
            Assert.Contains("S3 Bucket: " + bucket + " does not exist", output);
            // The object key is the file name alone; a key holding the temp folder path would not
            // follow "Object key: " directly.
            Assert.Contains("Object key: " + bucket + ".dat", output);
            Assert.Equal(bytes, await m_http.GetByteArrayAsync("http://127.0.0.1:4568/" + bucket + "/" + bucket + ".dat"));

            // A second run on the same bucket must not report it missing, which shows the first
            // run created it.
            exitCode = Programs.Run("s3upload", out output, "S3RVER", "S3RVER", bucket, file);

            Assert.Equal(0, exitCode);
            Assert.DoesNotContain("does not exist", output);
            Assert.Contains("uploaded to S3 storage", output);
        }

        [Fact]
        public async Task KeyTestListsTheBuckets()
        {
            string bucket = "b" + Guid.NewGuid().ToString("N");
            (await m_http.PutAsync("http://127.0.0.1:4568/" + bucket, null)).EnsureSuccessStatusCode();

            // With only the two keys, the program lists buckets; the bucket made above must appear
            // followed by a line end.
            string output;
            int exitCode = Programs.Run("s3upload", out output, "S3RVER", "S3RVER");

            Assert.Equal(0, exitCode);
            Assert.Contains(bucket + Environment.NewLine, output);
            Assert.Contains("S3 account test connection success", output);
        }

        [Fact]
        public void UnknownAccessKeyIsRefusedInBothJobs()
        {
            string output;
            // An unknown access key must be refused in both the two-argument listing run and the
            // four-argument upload run.
            Assert.Equal(1, Programs.Run("s3upload", out output, "NOBODY", "S3RVER"));
            Assert.Contains("Please check the provided AWS Credentials.", output);

            Assert.Equal(1, Programs.Run("s3upload", out output, "NOBODY", "S3RVER", "anybucket", "/etc/hostname"));
            Assert.Contains("Please check the provided AWS Credentials.", output);
        }

        [Fact]
        public void ThreeArgumentsGiveTheUsage()
        {
            string output;
            // Three arguments match neither the listing form nor the upload form, so the program
            // prints its usage and exits with 1.
            int exitCode = Programs.Run("s3upload", out output, "S3RVER", "S3RVER", "anybucket");

            Assert.Equal(1, exitCode);
            Assert.Contains("Too few arguments!", output);
            Assert.Contains("s3upload.exe [Access key] [Secret key] [Backet] [Path]", output);
        }
    }
}
