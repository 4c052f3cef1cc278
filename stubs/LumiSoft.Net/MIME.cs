// Stands in for LumiSoft.Net's MIME classes: only the members that gmail calls, handing on to MimeKit.
using System.IO;
using System.Text;

using MimeKit;
using MimeKit.Utils;

namespace LumiSoft.Net.MIME
{
    /// <summary>
    /// Media type names.
    /// </summary>
    public class MIME_MediaTypes
    {
        public class Multipart
        {
            public static readonly string mixed = "multipart/mixed";
            public static readonly string alternative = "multipart/alternative";
        }
        public class Text
        {
            public static readonly string plain = "text/plain";
            public static readonly string html = "text/html";
        }
    }

    /// <summary>
    /// Content-Transfer-Encoding names.
    /// </summary>
    public class MIME_TransferEncodings
    {
        public static readonly string QuotedPrintable = "quoted-printable";
    }

    public enum MIME_EncodedWordEncoding
    {
        Q
    }

    /// <summary>
    /// Encodes header words in the given charset; MimeKit picks Q or B for each word.
    /// </summary>
    public class MIME_Encoding_EncodedWord
    {
        internal Encoding m_charset;

        public MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding encoding, Encoding charset)
        {
            m_charset = charset;
        }
    }

    public class MIME_Utils
    {
        /// <summary>
        /// Returns a new unique Message-ID in angle brackets.
        /// </summary>
        public static string CreateMessageID()
        {
            return "<" + MimeUtils.GenerateMessageId() + ">";
        }
    }

    /// <summary>
    /// Content-Type header.
    /// </summary>
    public class MIME_h_ContentType
    {
        internal ContentType m_contentType;

        public MIME_h_ContentType(string mediaType)
        {
            m_contentType = ContentType.Parse(mediaType);
        }
        public string Param_Boundary
        {
            get
            {
                return m_contentType.Boundary;
            }
            set
            {
                m_contentType.Boundary = value;
            }
        }
    }

    /// <summary>
    /// One MIME entity; its body holds the content.
    /// </summary>
    public class MIME_Entity
    {
        private MIME_b m_body;

        public MIME_b Body
        {
            get
            {
                return m_body;
            }
            set
            {
                m_body = value;
            }
        }
    }

    /// <summary>
    /// Entity body: the MimeKit entity that is written out.
    /// </summary>
    public class MIME_b
    {
        internal MimeEntity m_entity;

        internal MIME_b(MimeEntity entity)
        {
            m_entity = entity;
        }
    }

    /// <summary>
    /// Body parts of a multipart body.
    /// </summary>
    public class MIME_EntityCollection
    {
        private Multipart m_multipart;

        internal MIME_EntityCollection(Multipart multipart)
        {
            m_multipart = multipart;
        }
        public void Add(MIME_Entity entity)
        {
            m_multipart.Add(entity.Body.m_entity);
        }
    }

    public class MIME_b_Multipart : MIME_b
    {
        private MIME_EntityCollection m_bodyParts;

        public MIME_b_Multipart(MIME_h_ContentType contentType) : base(new Multipart(contentType.m_contentType.MediaSubtype))
        {
            ((Multipart)m_entity).Boundary = contentType.Param_Boundary;
            m_bodyParts = new MIME_EntityCollection((Multipart)m_entity);
        }
        public MIME_EntityCollection BodyParts
        {
            get
            {
                return m_bodyParts;
            }
        }
    }

    public class MIME_b_MultipartMixed : MIME_b_Multipart
    {
        public MIME_b_MultipartMixed(MIME_h_ContentType contentType) : base(contentType)
        {
        }
    }

    public class MIME_b_MultipartAlternative : MIME_b_Multipart
    {
        public MIME_b_MultipartAlternative(MIME_h_ContentType contentType) : base(contentType)
        {
        }
    }

    public class MIME_b_Text : MIME_b
    {
        public MIME_b_Text(string mediaType) : base(new TextPart(ContentType.Parse(mediaType).MediaSubtype))
        {
        }
        /// <summary>
        /// Sets the text in the given charset and transfer encoding.
        /// </summary>
        public void SetText(string transferEncoding, Encoding charset, string text)
        {
            TextPart part = (TextPart)m_entity;
            part.SetText(charset, text);
            ContentEncoding encoding;
            MimeUtils.TryParse(transferEncoding, out encoding);
            part.ContentTransferEncoding = encoding;
        }
    }

    /// <summary>
    /// Top-level MIME entity.
    /// </summary>
    public class MIME_Message : MIME_Entity
    {
        /// <summary>
        /// Reads the file into a base64 attachment entity named after the file.
        /// </summary>
        public static MIME_Entity CreateAttachment(string file)
        {
            MimePart part = new MimePart(MimeTypes.GetMimeType(file));
            part.Content = new MimeContent(new MemoryStream(File.ReadAllBytes(file)));
            part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
            part.ContentTransferEncoding = ContentEncoding.Base64;
            part.FileName = Path.GetFileName(file);

            MIME_Entity entity = new MIME_Entity();
            entity.Body = new MIME_b(part);
            return entity;
        }
    }
}
