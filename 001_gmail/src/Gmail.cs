/*
 * Builds a MIME email from sender, recipient, subject, plain and HTML text and file attachments,
 * and sends it over SMTP with the LumiSoft client. Callers fill the fields through the properties
 * or through SetParams from a name-to-value dictionary, then call send. send fills a missing login
 * or sender from the other, then connects and authenticates. It copies the fields into a fresh
 * Gmail whose CreateMessage builds the message tree, serializes the message to a memory stream and
 * sends it asynchronously while polling for completion. The static test method runs the same path
 * with fixed values.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LumiSoft.Net;
using LumiSoft.Net.MIME;
using LumiSoft.Net.SMTP;
using LumiSoft.Net.SMTP.Client;
using LumiSoft.Net.Mail;
using MIME = LumiSoft.Net.MIME;

using System.Net.Mail;
using System.IO;

namespace gmail
{
    class Gmail
    {
        private string m_from = "";
        private string m_to = "";
        private string m_subject = "";
        private string m_text = "";
        private string m_htmlText = "";

        /// <summary>
        /// Defaults point at the smtp.gmail.com host on port 465, where SSL is used from the moment
        /// of connecting; SetParams and the properties may replace them.
        /// </summary>
        private string m_smtp = "smtp.gmail.com";
        private string m_user = "";
        private string m_password = "";
        private int m_port = 465;
        private bool m_useSSL = true;

        /// <summary>
        /// Holds file paths; send drops any path for which File.Exists is false before the message
        /// is built.
        /// </summary>
        private List<string> m_attachments = new List<string>();

        public string From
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
        public string To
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
        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
            }
        }
        public string HtmlText
        {
            get
            {
                return m_htmlText;
            }
            set
            {
                m_htmlText = value;
            }
        }
        /// <summary>
        /// The getter hands out the live list, so callers such as test add paths to it directly;
        /// the setter replaces the list outright.
        /// </summary>
        public List<string> Attachments
        {
            get
            {
                return m_attachments;
            }
            set
            {
                m_attachments = value;
            }
        }
        public string Smtp
        {
            get
            {
                return m_smtp;
            }
            set
            {
                m_smtp = value;
            }
        }
        public int Port
        {
            get
            {
                return m_port;
            }
            set
            {
                m_port = value;
            }
        }
        public bool UseSSL
        {
            get
            {
                return m_useSSL;
            }
            set
            {
                m_useSSL = value;
            }
        }
        public string User
        {
            get
            {
                return m_user;
            }
            set
            {
                m_user = value;
            }
        }
        public string Password
        {
            get
            {
                return m_password;
            }
            set
            {
                m_password = value;
            }
        }
        /// <summary>
        /// Overwrites varRef only when name is present with a non-empty value, so a missing key or
        /// an empty value such as subject= keeps the current field. A null dict makes ContainsKey
        /// throw NullReferenceException, which is caught and its message printed, leaving varRef
        /// unchanged.
        /// </summary>
        private void SetParam(Dictionary<string, string> dict, string name, ref string varRef)
        {
            try
            {
                if (dict.ContainsKey(name))
                {
                    string param = dict[name];
                    if (param != null && param.Length > 0)
                    {
                        varRef = param;
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
            }
        }
        /// <summary>
        /// Copies the known keys into fields; with the dictionary Program builds, keys match
        /// case-sensitively, so From=... is not picked up as from. Example: {to=..., port=587,
        /// ssl=false} sets m_to, m_port to 587 and m_useSSL to false, while every other field keeps
        /// its default.
        /// </summary>
        public void SetParams(Dictionary<string, string> dict)
        {
            SetParam(dict, "from", ref m_from);
            SetParam(dict, "to", ref m_to);
            SetParam(dict, "subject", ref m_subject);
            SetParam(dict, "text", ref m_text);
            SetParam(dict, "html", ref m_htmlText);
            SetParam(dict, "smtp", ref m_smtp);
            SetParam(dict, "user", ref m_user);
            SetParam(dict, "password", ref m_password);

            // Port and SSL go through strings so SetParam can handle them like the text fields;
            // they are parsed back below.
            string port = m_port.ToString();
            string ssl = m_useSSL.ToString();
            string attachment = "";

            // Only one attachment can come from the arguments.
            SetParam(dict, "attachment", ref attachment);
            // An empty or absent attachment value leaves the string empty and adds nothing to the
            // list.
            if (attachment.Length > 0)
            {
                m_attachments.Add(attachment);
            }

            SetParam(dict, "port", ref port);
            SetParam(dict, "ssl", ref ssl);
            try
            {
                // With no "port" or "ssl" argument, its string holds the field's value, so the
                // defaults 465 and true are kept.
                m_port = Int32.Parse(port);
                // Port is parsed first, so if it fails (port=abc throws FormatException) the SSL
                // parse is skipped too and both keep their defaults even when ssl was given.
                // Boolean.Parse accepts true or false in any letter case.
                m_useSSL = Boolean.Parse(ssl);
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
            }


        }
        /// <summary>
        /// Builds the MIME tree. With attachments the root is multipart/mixed holding one
        /// multipart/alternative part followed by one part per file; without them the root is the
        /// multipart/alternative itself. Either way the alternative holds text/plain before
        /// text/html, and a part is added only for non-empty text, so with both empty the
        /// alternative has no parts. Both text bodies use quoted-printable UTF-8.
        /// </summary>
        public LumiSoft.Net.Mail.Mail_Message CreateMessage()
        {
            Mail_Message msg = new Mail_Message();

            msg.MimeVersion = "1.0";
            // Local time from DateTime.Now; CreateMessageID gives each built message its own
            // Message-ID.
            msg.Date = DateTime.Now;
            msg.MessageID = MIME_Utils.CreateMessageID();
            // From and To are parsed from the raw strings; To may hold several addresses, which
            // send later walks for RCPT TO.
            msg.From = Mail_t_MailboxList.Parse(m_from);
            msg.To = Mail_t_AddressList.Parse(m_to);
            msg.Subject = m_subject;

            if (m_attachments.Count > 0)
            {
                MIME_h_ContentType contentType_multipartMixed = new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed);
                // Each multipart gets a fresh Guid string with dashes turned into dots as its
                // boundary, so the nested mixed and alternative boundaries differ.
                contentType_multipartMixed.Param_Boundary = System.Guid.NewGuid().ToString().Replace('-', '.');
                MIME_b_MultipartMixed multipartMixed = new MIME_b_MultipartMixed(contentType_multipartMixed);
                msg.Body = multipartMixed; //mix

                MIME_Entity entity_multipartAlternative = new MIME_Entity();

                MIME_h_ContentType contentType_multipartAlternative = new MIME_h_ContentType(MIME_MediaTypes.Multipart.alternative);
                contentType_multipartAlternative.Param_Boundary = System.Guid.NewGuid().ToString().Replace('-', '.');
                MIME_b_MultipartAlternative multipartAlternative = new MIME_b_MultipartAlternative(contentType_multipartAlternative);
                entity_multipartAlternative.Body = multipartAlternative;

                // The alternative part is added first so the readable text comes before the
                // attachments inside the mixed body.
                multipartMixed.BodyParts.Add(entity_multipartAlternative); //mix->alt

                if (m_text.Length > 0)
                {
                    //--- text/plain ------------------------------//

                    MIME_Entity entity_text_plain = new MIME_Entity();
                    MIME_b_Text text_plain = new MIME_b_Text(MIME_MediaTypes.Text.plain);
                    entity_text_plain.Body = text_plain;
                    text_plain.SetText(MIME.MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, m_text);

                    multipartAlternative.BodyParts.Add(entity_text_plain); //mix->alt->text
                }
                //--- text/html -------------------------------//
                if (m_htmlText.Length > 0)
                {
                    MIME_Entity entity_text_html = new MIME_Entity();
                    MIME_b_Text text_html = new MIME_b_Text(MIME_MediaTypes.Text.html);
                    entity_text_html.Body = text_html;
                    text_html.SetText(MIME.MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, m_htmlText);

                    multipartAlternative.BodyParts.Add(entity_text_html);//mix->alt->text_html   
                }

                //--- Attachments -----------------------------//
                foreach (string file in m_attachments)
                {
                    // CreateAttachment reads the file at the path; send has already dropped paths
                    // that did not exist when checked.
                    multipartMixed.BodyParts.Add(MIME_Message.CreateAttachment(file));
                }

            }
            else //no attachments
            {
                MIME_h_ContentType contentType_multipartAlternative = new MIME_h_ContentType(MIME_MediaTypes.Multipart.alternative);
                contentType_multipartAlternative.Param_Boundary = System.Guid.NewGuid().ToString().Replace('-', '.');
                MIME_b_MultipartAlternative multipartAlternative = new MIME_b_MultipartAlternative(contentType_multipartAlternative);
                msg.Body = multipartAlternative;

                if (m_text.Length > 0)
                {
                    //--- text/plain ------------------------------//

                    MIME_Entity entity_text_plain = new MIME_Entity();
                    MIME_b_Text text_plain = new MIME_b_Text(MIME_MediaTypes.Text.plain);
                    entity_text_plain.Body = text_plain;
                    text_plain.SetText(MIME.MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, m_text);
                    multipartAlternative.BodyParts.Add(entity_text_plain);
                }

                if (m_htmlText.Length > 0)
                {
                    //--- text/html -------------------------------//
                    MIME_Entity entity_text_html = new MIME_Entity();
                    MIME_b_Text text_html = new MIME_b_Text(MIME_MediaTypes.Text.html);
                    entity_text_html.Body = text_html;
                    text_html.SetText(MIME.MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, m_htmlText);    

                    multipartAlternative.BodyParts.Add(entity_text_html);    
                }
            }

            return msg;
        }
        /// <summary>
        /// Standalone run of the whole send path with a fixed server, account and recipient, plus
        /// an attachment that is added only if that file exists; it uses no instance fields.
        /// </summary>
        public static void test()
        {
            try
            {
                using (LumiSoft.Net.SMTP.Client.SMTP_Client smtpClient = new LumiSoft.Net.SMTP.Client.SMTP_Client())
                {

                    smtpClient.Connect("smtp.gmail.com", 465, true);
                    if (smtpClient.IsConnected)
                    {
                        smtpClient.Authenticate("sender@mail.example", "<password>");
                        if (smtpClient.IsAuthenticated)
                        {

                            Gmail mail = new Gmail();

                            mail.Subject = "Hello There";
                            mail.Text = "Hello there";
                            mail.From = "sender@mail.example";
                            mail.To = "author@mail.example";

                            string file = @"D:\development2\crecorder\release\out.mp3";
                            if (File.Exists(file))
                            {
                                mail.Attachments.Add(file);
                            }

                            Mail_Message msgNew = mail.CreateMessage();

                            //--- Start sync. message sending --------------------------------------//
                            MIME_Encoding_EncodedWord mimeEncoding = new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8);
                            // The message is fully serialized in memory, with non-ASCII header
                            // words Q-encoded in UTF-8, so its byte length is known before MAIL
                            // FROM is sent.
                            System.IO.MemoryStream msgStream = new System.IO.MemoryStream(msgNew.ToByte(mimeEncoding,Encoding.UTF8));

                            smtpClient.MailFrom("sender@mail.example", msgStream.Length);
                            smtpClient.RcptTo("author@mail.example");
                            int progress = 0;
  
                            AsyncCallback callback = new AsyncCallback(SendCallback); 
                            IAsyncResult res = smtpClient.BeginSendMessage(msgStream, callback, progress);     
                            // Polls every two seconds until the send finishes; AsyncState is the
                            // object given to BeginSendMessage, here the boxed progress value.
                            while (!res.AsyncWaitHandle.WaitOne(2000, true))
                            {
                                progress = (int)res.AsyncState;
                                Console.WriteLine("Completed: " + progress);  
                            }
                            // Called after the wait handle is signalled, following the Begin/End
                            // asynchronous pattern to finish the send.
                            smtpClient.EndSendMessage(res);
                        }
                        smtpClient.Disconnect();
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
            }

        }
        /// <summary>
        /// Returns true only when the server accepted the login and EndSendMessage returned without
        /// throwing. A failed connect, or a login that leaves IsAuthenticated false, returns false
        /// without an exception, and any exception is printed and also returns false.
        /// </summary>
        public bool send()
        {
            bool bRet = false;
            try
            {

                // A missing login or sender is filled from the other; with from set and user
                // empty, the sender address becomes the login name. When both are empty they stay
                // empty.
                if (m_user.Length == 0 && m_from.Length > 0)
                {
                    m_user = m_from;
                }

                if (m_user.Length > 0 && m_from.Length == 0)
                {
                    m_from = m_user;
                }


                using (LumiSoft.Net.SMTP.Client.SMTP_Client smtpClient = new LumiSoft.Net.SMTP.Client.SMTP_Client())
                {

                    smtpClient.Connect(m_smtp, m_port, m_useSSL);
                    if (smtpClient.IsConnected)
                    {
                        smtpClient.Authenticate(m_user, m_password);
                        if (smtpClient.IsAuthenticated)
                        {

                            // A fresh Gmail receives copies of the text fields and only the
                            // attachment paths that exist now, so a missing file is skipped
                            // silently instead of failing CreateMessage, while this instance's own
                            // list keeps every path.
                            Gmail mail = new Gmail();

                            mail.Subject = m_subject;
                            mail.Text = m_text;
                            mail.HtmlText = m_htmlText;
                            mail.From = m_from;
                            mail.To = m_to;

                            foreach (string file in m_attachments)
                            {
                                if (File.Exists(file))
                                {
                                    mail.Attachments.Add(file);
                                }
                            }

                            Mail_Message msgNew = mail.CreateMessage();

                            //--- Start sync. message sending --------------------------------------//
                            MIME_Encoding_EncodedWord mimeEncoding = new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8);
                            System.IO.MemoryStream msgStream = new System.IO.MemoryStream(msgNew.ToByte(mimeEncoding, Encoding.UTF8));

                            // The serialized length is passed with MAIL FROM as the message size.
                            smtpClient.MailFrom(m_from, msgStream.Length);
                            // Each address in "to" gets its own RCPT TO.
                            foreach (Mail_t_Mailbox mailbox in msgNew.To.Mailboxes)
                            {
                                smtpClient.RcptTo(mailbox.Address);
                            }
                            int progress = 0;

                            AsyncCallback callback = new AsyncCallback(SendCallback);
                            IAsyncResult res = smtpClient.BeginSendMessage(msgStream, callback, progress);
                            int percent = 0;
                            // Each two-second timeout adds one plus the state value to percent;
                            // with the state left at 0 the lines read Completed: 1, 2, 3 and so
                            // on.
                            while (!res.AsyncWaitHandle.WaitOne(2000, true))
                            {
                                progress = (int)res.AsyncState;
                                percent++;

                                percent += progress;
                                Console.WriteLine("Completed: " + percent);
                            }

                            smtpClient.EndSendMessage(res);
                            bRet = true;
                        }
                        // Reached whether or not login succeeded, as long as the connection was
                        // made; the using block then disposes the client.
                        smtpClient.Disconnect();
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
                return false;
            }
            return bRet;
        }

        /// <summary>
        /// Invoked by the client through the AsyncCallback; the carriage return moves the cursor
        /// back so the next write overwrites the same console line.
        /// </summary>
        static void SendCallback(IAsyncResult res)
        {
            Console.Write(((int)res.AsyncState).ToString() + "%  \r");
            if (res.IsCompleted)
            {
                Console.WriteLine("Completed");
            }
        }
        public void SampleMessageSmtp()
        {
        }

    }
}
