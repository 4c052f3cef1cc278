/*
 * Drives the gmail program end to end. Each test runs it as a separate process through
 * Programs.Run and checks its console output and exit code. For deliveries, the test also finds
 * the received mail by its unique subject in the server's JSON list. Send appends the server
 * address, port, a plain connection and two recipients to every run, so tests pass only sender,
 * login and content.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace tests
{
    /// <summary>
    /// Sends through the stand-in SMTP server (maildev on 127.0.0.1:2525, login me@example.com /
    /// secret) and reads what it received from its API on port 1080.
    /// </summary>
    public class GmailTests
    {
        private static HttpClient m_http = new HttpClient();

        /// <summary>
        /// Arguments are key=value pairs, and the fixed pairs go after the caller's, so every run
        /// targets the same server and the same recipient list.
        /// </summary>
        private static int Send(out string output, params string[] args)
        {
            return Programs.Run("gmail", out output, args.Concat(new string[] { "smtp=127.0.0.1", "port=2525", "ssl=false", "to=you@example.com, Him <him@example.com>" }).ToArray());
        }

        /// <summary>
        /// Fetches every mail the server holds and picks the one whose subject matches. Single
        /// throws when none or more than one match, which is why each test puts a new Guid into its
        /// subject.
        /// </summary>
        private static async Task<JsonElement> Received(string subject)
        {
            JsonDocument mails = JsonDocument.Parse(await m_http.GetStringAsync("http://127.0.0.1:1080/api/email"));
            return mails.RootElement.EnumerateArray().Single(mail => mail.GetProperty("subject").GetString() == subject);
        }

        [Fact]
        public async Task SendsTextHtmlAndAttachment()
        {
            string subject = "Report " + Guid.NewGuid();
            string file = Path.Combine(Path.GetTempPath(), "report.bin");
            // Arbitrary binary bytes are compared byte for byte after download, showing that the
            // attachment comes back unchanged.
            byte[] bytes = new byte[] { 0, 1, 2, 200, 255, 10, 13, 61 };
            File.WriteAllBytes(file, bytes);

            string output;
            // Both text and html hold non-ASCII letters, so the received bodies must decode to the
            // very same strings.
            int exitCode = Send(out output, "from=me@example.com", "user=me@example.com", "password=secret", "subject=" + subject,
                "text=Grüße, plain", "html=<p>Grüße, <b>html</b></p>", "attachment=" + file);

            Assert.Contains("Message was delivered OK", output);
            Assert.Equal(0, exitCode);
            JsonElement mail = await Received(subject);
            // The envelope must list both addresses from the to argument in order, the second
            // taken from its name-and-address form.
            Assert.Equal(new string[] { "you@example.com", "him@example.com" }, mail.GetProperty("envelope").GetProperty("to").EnumerateArray().Select(to => to.GetProperty("address").GetString()));
            Assert.Equal("Grüße, plain", mail.GetProperty("text").GetString());
            Assert.Equal("<p>Grüße, <b>html</b></p>", mail.GetProperty("html").GetString());
            JsonElement attachment = mail.GetProperty("attachments").EnumerateArray().Single();
            Assert.Equal("report.bin", attachment.GetProperty("filename").GetString());
            // The download URL combines the server's id for the mail with the file name it
            // generated for the attachment.
            string url = "http://127.0.0.1:1080/api/email/" + mail.GetProperty("id").GetString() + "/attachment/" + attachment.GetProperty("generatedFileName").GetString();
            Assert.Equal(bytes, await m_http.GetByteArrayAsync(url));
        }

        [Fact]
        public async Task WithoutUserOrAttachmentTheSenderLogsIn()
        {
            string subject = "Plain " + Guid.NewGuid();

            string output;
            // Omits the user and attachment arguments; the run must still end with exit code 0 and
            // a mail with no attachments.
            int exitCode = Send(out output, "from=me@example.com", "password=secret", "subject=" + subject, "text=only text");

            Assert.Equal(0, exitCode);
            JsonElement mail = await Received(subject);
            Assert.Equal("only text", mail.GetProperty("text").GetString());
            Assert.Equal(0, mail.GetProperty("attachments").GetArrayLength());
        }

        [Fact]
        public void WrongPasswordFails()
        {
            string output;
            // Only the password differs from a working run, and the program is expected to report
            // Delivering Failure and exit with 1.
            int exitCode = Send(out output, "from=me@example.com", "password=wrong", "subject=never", "text=never");

            Assert.Contains("Delivering Failure", output);
            Assert.Equal(1, exitCode);
        }
    }
}
