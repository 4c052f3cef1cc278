// Stands in for LumiSoft.Net's mail message classes: only the members that gmail calls, handing on to MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using LumiSoft.Net.MIME;
using MimeKit;

namespace LumiSoft.Net.Mail
{
    /// <summary>
    /// Mailbox list, as in the From header.
    /// </summary>
    public class Mail_t_MailboxList
    {
        internal InternetAddressList m_list;

        /// <summary>
        /// Throws on an empty or malformed list.
        /// </summary>
        public static Mail_t_MailboxList Parse(string value)
        {
            Mail_t_MailboxList retVal = new Mail_t_MailboxList();
            retVal.m_list = InternetAddressList.Parse(value);
            return retVal;
        }
    }

    /// <summary>
    /// One mailbox of an address list.
    /// </summary>
    public class Mail_t_Mailbox
    {
        private string m_address;

        internal Mail_t_Mailbox(string address)
        {
            m_address = address;
        }
        public string Address
        {
            get
            {
                return m_address;
            }
        }
    }

    /// <summary>
    /// Address list, as in the To header.
    /// </summary>
    public class Mail_t_AddressList
    {
        internal InternetAddressList m_list;

        /// <summary>
        /// Every mailbox in the list, those inside groups too.
        /// </summary>
        public Mail_t_Mailbox[] Mailboxes
        {
            get
            {
                List<Mail_t_Mailbox> retVal = new List<Mail_t_Mailbox>();
                foreach (MailboxAddress mailbox in m_list.Mailboxes)
                {
                    retVal.Add(new Mail_t_Mailbox(mailbox.Address));
                }
                return retVal.ToArray();
            }
        }

        /// <summary>
        /// Throws on an empty or malformed list.
        /// </summary>
        public static Mail_t_AddressList Parse(string value)
        {
            Mail_t_AddressList retVal = new Mail_t_AddressList();
            retVal.m_list = InternetAddressList.Parse(value);
            return retVal;
        }
    }

    /// <summary>
    /// Mail message: the header fields and the MIME body.
    /// </summary>
    public class Mail_Message : MIME_Message
    {
        private string m_mimeVersion;
        private DateTime m_date;
        private string m_messageID;
        private Mail_t_MailboxList m_from;
        private Mail_t_AddressList m_to;
        private string m_subject;

        public string MimeVersion
        {
            get
            {
                return m_mimeVersion;
            }
            set
            {
                m_mimeVersion = value;
            }
        }
        public DateTime Date
        {
            get
            {
                return m_date;
            }
            set
            {
                m_date = value;
            }
        }
        public string MessageID
        {
            get
            {
                return m_messageID;
            }
            set
            {
                m_messageID = value;
            }
        }
        public Mail_t_MailboxList From
        {
            get
            {
                return m_from;
            }
            set
            {
                m_from = value;
            }
        }
        public Mail_t_AddressList To
        {
            get
            {
                return m_to;
            }
            set
            {
                m_to = value;
            }
        }
        public string Subject
        {
            get
            {
                return m_subject;
            }
            set
            {
                m_subject = value;
            }
        }
        /// <summary>
        /// Writes the message out as bytes, header words encoded in the given charset.
        /// </summary>
        public byte[] ToByte(MIME_Encoding_EncodedWord headerWordEncoder, Encoding headerParametersCharset)
        {
            MimeMessage message = new MimeMessage();
            message.MimeVersion = new Version(m_mimeVersion);
            message.Date = m_date;
            message.MessageId = m_messageID;
            message.From.AddRange(m_from.m_list);
            message.To.AddRange(m_to.m_list);
            message.Headers.Replace(HeaderId.Subject, headerWordEncoder.m_charset, m_subject);
            message.Body = Body.m_entity;

            MemoryStream stream = new MemoryStream();
            message.WriteTo(stream);
            return stream.ToArray();
        }
    }
}
