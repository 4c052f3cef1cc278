// Stands in for LumiSoft.Net's SMTP client: only the members that gmail calls, handing on to MailKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace LumiSoft.Net.SMTP.Client
{
    /// <summary>
    /// SMTP client. MailFrom and RcptTo gather the envelope, which goes to the server with the
    /// message data.
    /// </summary>
    public class SMTP_Client : IDisposable
    {
        private SmtpClient m_client = new SmtpClient();
        private MailboxAddress m_from;
        private List<MailboxAddress> m_recipients = new List<MailboxAddress>();

        public void Connect(string host, int port, bool ssl)
        {
            m_client.Connect(host, port, ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }
        public bool IsConnected
        {
            get
            {
                return m_client.IsConnected;
            }
        }
        public void Authenticate(string userName, string password)
        {
            m_client.Authenticate(userName, password);
        }
        public bool IsAuthenticated
        {
            get
            {
                return m_client.IsAuthenticated;
            }
        }
        public void MailFrom(string from, long messageSize)
        {
            m_from = new MailboxAddress(string.Empty, from);
        }
        public void RcptTo(string to)
        {
            m_recipients.Add(new MailboxAddress(string.Empty, to));
        }
        /// <summary>
        /// Sends the message in the background; callback runs when the send ends.
        /// </summary>
        public IAsyncResult BeginSendMessage(Stream message, AsyncCallback callback, object state)
        {
            Task task = Task.Factory.StartNew(delegate(object s)
            {
                m_client.Send(MimeMessage.Load(message), m_from, m_recipients);
            }, state);
            task.ContinueWith(delegate(Task t)
            {
                callback(t);
            });
            return task;
        }
        /// <summary>
        /// Waits for the send to end and rethrows its failure.
        /// </summary>
        public void EndSendMessage(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }
        public void Disconnect()
        {
            m_client.Disconnect(true);
        }
        public void Dispose()
        {
            m_client.Dispose();
        }
    }
}
