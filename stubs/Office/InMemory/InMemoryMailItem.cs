// Stand-in for Outlook's object model: in-memory mail items with their recipients and attachments, plus contacts and
// address entries. Replies and forwards are real new items (addressed, prefixed, quoting the original, in the same
// conversation); Send moves the item to Sent Items; Display opens an inspector whose WordEditor edits the body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word.InMemory;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class InMemoryMailItem : InMemoryItem, MailItem, IEditorBody
    {
        private readonly InMemoryApplication _application;
        private string _body = "";
        private string _html;
        private OlBodyFormat _bodyFormat = OlBodyFormat.olFormatPlain;
        private string _conversationTopic;
        private ItemEvents_10_ReplyEventHandler _reply;
        private ItemEvents_10_SendEventHandler _send;

        public InMemoryMailItem(InMemoryApplication application)
        {
            _application = application;
            Recipients = new InMemoryRecipients(application.Namespace);
            Attachments = new InMemoryAttachments();
            // Outlook's "none" date, which unsent items report as received time.
            ReceivedTime = new DateTime(4501, 1, 1);
        }

        public string Subject { get; set; } = "";

        public string SenderName { get; set; } = "";

        public string SenderEmailAddress { get; set; } = "";

        public DateTime ReceivedTime { get; set; }

        /// <summary>Hex string: 44 digits for the first mail of a conversation, 10 more per answer. Null for a new mail.</summary>
        public string ConversationIndex { get; set; }

        /// <summary>The subject without its reply or forward prefix, fixed once the mail is sent or answered.</summary>
        public string ConversationTopic
        {
            get { return _conversationTopic ?? MailText.NormalizeSubject(Subject); }
            set { _conversationTopic = value; }
        }

        public bool UnRead { get; set; }

        public bool Sent { get; internal set; }

        public InMemoryRecipients Recipients { get; }

        public InMemoryAttachments Attachments { get; }

        Recipients _MailItem.Recipients => Recipients;

        Attachments _MailItem.Attachments => Attachments;

        /// <summary>Switching to plain text drops the HTML; switching to HTML renders the plain text.</summary>
        public OlBodyFormat BodyFormat
        {
            get
            {
                return _bodyFormat;
            }
            set
            {
                _bodyFormat = value;
                _html = value == OlBodyFormat.olFormatHTML ? (_html ?? MailText.TextToHtml(_body)) : null;
            }
        }

        /// <summary>The plain text; for an HTML mail, setting it replaces the HTML by the text.</summary>
        public string Body
        {
            get
            {
                return _body;
            }
            set
            {
                _body = value ?? "";
                _html = _bodyFormat == OlBodyFormat.olFormatHTML ? MailText.TextToHtml(_body) : null;
            }
        }

        /// <summary>Setting it makes the mail an HTML mail and derives the plain text from it.</summary>
        public string HTMLBody
        {
            get
            {
                return _html ?? MailText.TextToHtml(_body);
            }
            set
            {
                _bodyFormat = OlBodyFormat.olFormatHTML;
                _html = value ?? "";
                _body = MailText.HtmlToText(_html);
            }
        }

        /// <summary>The display names of the recipients, separated by "; "; setting it replaces the recipients.</summary>
        public string To
        {
            get
            {
                return string.Join("; ", Recipients.Items.Select(r => r.Name));
            }
            set
            {
                Recipients.Clear();
                foreach (var name in (value ?? "").Split(';').Select(n => n.Trim()).Where(n => n.Length > 0))
                {
                    Recipients.Add(name);
                }
            }
        }

        event ItemEvents_10_ReplyEventHandler ItemEvents_10_Event.Reply
        {
            add { _reply += value; }
            remove { _reply -= value; }
        }

        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send
        {
            add { _send += value; }
            remove { _send -= value; }
        }

        /// <summary>A copy in the same folder, with its own EntryID.</summary>
        public object Copy()
        {
            var copy = new InMemoryMailItem(_application);
            CopyContentTo(copy);
            copy.SenderName = SenderName;
            copy.SenderEmailAddress = SenderEmailAddress;
            copy.ReceivedTime = ReceivedTime;
            copy.ConversationIndex = ConversationIndex;
            copy._conversationTopic = _conversationTopic;
            copy.UnRead = UnRead;
            foreach (var recipient in Recipients.Items)
            {
                copy.Recipients.Add(recipient.Name, recipient.Address);
            }

            Folder?.Add(copy);
            return copy;
        }

        /// <summary>Opens the mail in an inspector, which becomes the active one. Modal is not supported.</summary>
        public void Display(object Modal = null)
        {
            _application.OpenInspector(this);
        }

        /// <summary>Saves the mail; a mail in no folder goes to Drafts.</summary>
        public void Save()
        {
            if (Folder == null)
            {
                _application.Drafts.Add(this);
            }
        }

        /// <summary>Sends the mail from the profile's user and moves it to Sent Items, closing its inspector.</summary>
        public void Send()
        {
            if (Recipients.Count == 0)
            {
                throw new COMException("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            }

            var cancel = false;
            _send?.Invoke(ref cancel);
            if (cancel)
            {
                return;
            }

            SenderName = _application.Namespace.CurrentUserName;
            SenderEmailAddress = _application.Namespace.CurrentUserAddress;
            ReceivedTime = _application.Clock();
            ConversationIndex = ConversationIndex ?? ConversationIndexes.NewRoot(ReceivedTime);
            _conversationTopic = ConversationTopic;
            UnRead = false;
            Sent = true;
            _application.CloseInspectorsOf(this);
            _application.SentMail.Add(this);
        }

        /// <summary>A reply to the sender.</summary>
        public MailItem Reply()
        {
            var reply = CreateResponse(_application.IsGermanUI ? "AW: " : "RE: ", false);
            reply.Recipients.Add(SenderName, SenderEmailAddress);
            var cancel = false;
            _reply?.Invoke(reply, ref cancel);
            return Checked(reply, cancel);
        }

        /// <summary>A reply to the sender and every other recipient except the profile's user.</summary>
        public MailItem ReplyAll()
        {
            var reply = CreateResponse(_application.IsGermanUI ? "AW: " : "RE: ", false);
            reply.Recipients.Add(SenderName, SenderEmailAddress);
            var ownAddress = _application.Namespace.CurrentUserAddress;
            foreach (var recipient in Recipients.Items)
            {
                if (!string.Equals(recipient.Address, ownAddress, StringComparison.OrdinalIgnoreCase) &&
                    !reply.Recipients.Items.Any(r => string.Equals(r.Address, recipient.Address, StringComparison.OrdinalIgnoreCase)))
                {
                    reply.Recipients.Add(recipient.Name, recipient.Address);
                }
            }

            return reply;
        }

        /// <summary>A forward without recipients, keeping the attachments.</summary>
        public MailItem Forward()
        {
            var forward = CreateResponse(_application.IsGermanUI ? "WG: " : "FW: ", true);
            return forward;
        }

        /// <summary>A Word document over the body, as the mail editor shows it.</summary>
        public InMemoryDocument CreateEditorDocument()
        {
            return new InMemoryDocument(this);
        }

        string IEditorBody.EditorText => _body;

        void IEditorBody.ApplyEditorReplace(string editedText, string oldText, string newText, bool all)
        {
            // An HTML mail keeps its formatting when the replacement can be made inside its text (an insertion, with no
            // old text, can't).
            if (_bodyFormat == OlBodyFormat.olFormatHTML && _html != null && oldText.Length > 0 && !oldText.Contains("\r") && !newText.Contains("\r"))
            {
                var html = MailText.ReplaceInHtmlText(_html, oldText, newText, all);
                if (MailText.HtmlToText(html) == editedText)
                {
                    HTMLBody = html;
                    return;
                }
            }

            Body = editedText;
        }

        public override string ToString()
        {
            return Subject;
        }

        private static MailItem Checked(InMemoryMailItem response, bool cancel)
        {
            if (cancel)
            {
                throw new COMException("The operation was cancelled.");
            }

            return response;
        }

        private void CopyContentTo(InMemoryMailItem target)
        {
            target.Subject = Subject;
            target._bodyFormat = _bodyFormat;
            target._body = _body;
            target._html = _html;
            foreach (var attachment in Attachments.Items)
            {
                target.Attachments.AddCopy(attachment);
            }
        }

        private InMemoryMailItem CreateResponse(string prefix, bool keepAttachments)
        {
            var german = _application.IsGermanUI;
            var culture = _application.UICulture;
            var response = new InMemoryMailItem(_application);
            response.Subject = prefix + MailText.NormalizeSubject(Subject);
            response.ConversationIndex = ConversationIndexes.NewChild(ConversationIndex, _application.Clock());
            response._conversationTopic = ConversationTopic;

            var from = string.IsNullOrEmpty(SenderEmailAddress) || SenderName == SenderEmailAddress
                ? SenderName
                : SenderName + " <" + SenderEmailAddress + ">";
            var header = new[]
            {
                german ? "-----Ursprüngliche Nachricht-----" : "-----Original Message-----",
                (german ? "Von: " : "From: ") + from,
                (german ? "Gesendet: " : "Sent: ") + ReceivedTime.ToString("f", culture),
                (german ? "An: " : "To: ") + To,
                (german ? "Betreff: " : "Subject: ") + Subject
            };

            if (_bodyFormat == OlBodyFormat.olFormatHTML)
            {
                var quote = new StringBuilder("<html><body><p>&nbsp;</p><div><p>");
                quote.Append(WebUtility.HtmlEncode(header[0]));
                for (var i = 1; i < header.Length; i++)
                {
                    var colon = header[i].IndexOf(':');
                    quote.Append("<br><b>").Append(WebUtility.HtmlEncode(header[i].Substring(0, colon + 1))).Append("</b>")
                        .Append(WebUtility.HtmlEncode(header[i].Substring(colon + 1)));
                }

                quote.Append("</p></div>").Append(MailText.InnerBody(HTMLBody)).Append("</body></html>");
                response.HTMLBody = quote.ToString();
            }
            else
            {
                response._bodyFormat = _bodyFormat;
                response.Body = Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, header) +
                    Environment.NewLine + Environment.NewLine + Body;
            }

            if (keepAttachments)
            {
                foreach (var attachment in Attachments.Items)
                {
                    response.Attachments.AddCopy(attachment);
                }
            }

            return response;
        }
    }

    public class InMemoryRecipients : Recipients
    {
        private readonly InMemoryNameSpace _nameSpace;
        private readonly List<InMemoryRecipient> _recipients = new List<InMemoryRecipient>();

        internal InMemoryRecipients(InMemoryNameSpace nameSpace)
        {
            _nameSpace = nameSpace;
        }

        public int Count => _recipients.Count;

        public IList<InMemoryRecipient> Items => _recipients.AsReadOnly();

        /// <summary>1-based, as in Outlook.</summary>
        public Recipient this[object Index] => _recipients[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1];

        /// <summary>
        /// Adds "address", "Name &lt;address&gt;" or a contact's full name. Addresses are resolved to a contact's name and
        /// names to a contact's address; a name without a contact stays unresolved (no address).
        /// </summary>
        public Recipient Add(string Name)
        {
            var text = (Name ?? "").Trim();
            var match = Regex.Match(text, "^(?<name>.*?)\\s*<(?<address>[^<>]+)>$");
            if (match.Success)
            {
                return Add(match.Groups["name"].Value.Trim('"', ' '), match.Groups["address"].Value.Trim());
            }

            return text.Contains("@") ? Add(null, text) : Add(text, null);
        }

        public void Clear()
        {
            _recipients.Clear();
        }

        internal InMemoryRecipient Add(string name, string address)
        {
            if (string.IsNullOrEmpty(address) && !string.IsNullOrEmpty(name))
            {
                address = _nameSpace.FindContactByName(name)?.Email1Address;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = _nameSpace.FindContactByAddress(address)?.FullName ?? address;
            }

            var recipient = new InMemoryRecipient(_nameSpace, name, string.IsNullOrEmpty(address) ? null : address);
            _recipients.Add(recipient);
            return recipient;
        }
    }

    public class InMemoryRecipient : Recipient
    {
        private readonly InMemoryNameSpace _nameSpace;

        internal InMemoryRecipient(InMemoryNameSpace nameSpace, string name, string address)
        {
            _nameSpace = nameSpace;
            Name = name;
            Address = address;
        }

        public string Name { get; }

        /// <summary>The e-mail address, or null while the recipient is unresolved.</summary>
        public string Address { get; }

        public InMemoryAddressEntry AddressEntry => new InMemoryAddressEntry(_nameSpace, Name, Address);

        AddressEntry Recipient.AddressEntry => AddressEntry;

        public override string ToString()
        {
            return Name;
        }
    }

    public class InMemoryAddressEntry : AddressEntry
    {
        private readonly InMemoryNameSpace _nameSpace;

        public InMemoryAddressEntry(InMemoryNameSpace nameSpace, string name, string address)
        {
            _nameSpace = nameSpace;
            Name = name;
            Address = address;
        }

        public string Name { get; }

        public string Address { get; }

        /// <summary>The contact with this e-mail address, or null when there is none.</summary>
        public ContactItem GetContact()
        {
            return _nameSpace.FindContactByAddress(Address);
        }
    }

    public class InMemoryContactItem : InMemoryItem, ContactItem
    {
        private string _fullName;

        public string FirstName { get; set; } = "";

        public string LastName { get; set; } = "";

        /// <summary>"First Last" unless set otherwise.</summary>
        public string FullName
        {
            get { return _fullName ?? (FirstName + " " + LastName).Trim(); }
            set { _fullName = value; }
        }

        public string Email1Address { get; set; } = "";

        public OlGender Gender { get; set; }

        public override string ToString()
        {
            return FullName;
        }
    }

    public class InMemoryAttachments : Attachments
    {
        private readonly List<InMemoryAttachment> _attachments = new List<InMemoryAttachment>();

        internal InMemoryAttachments()
        {
        }

        public int Count => _attachments.Count;

        public IList<InMemoryAttachment> Items => _attachments.AsReadOnly();

        /// <summary>1-based, as in Outlook.</summary>
        public Attachment this[object Index] => _attachments[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1];

        /// <summary>
        /// Attaches a copy of the file at the path Source. DisplayName defaults to the file name; Position only places
        /// attachments in rich-text bodies and is ignored.
        /// </summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            var path = Source as string;
            if (path == null)
            {
                throw new ArgumentException("Source must be the path of a file.", nameof(Source));
            }

            if (!File.Exists(path))
            {
                throw new COMException("Cannot find this file. Verify the path and file name are correct: " + path);
            }

            var attachment = new InMemoryAttachment(
                Path.GetFileName(path),
                DisplayName as string ?? Path.GetFileName(path),
                Type == null || Type is System.Reflection.Missing ? OlAttachmentType.olByValue : (OlAttachmentType)Convert.ToInt32(Type, CultureInfo.InvariantCulture),
                File.ReadAllBytes(path));
            _attachments.Add(attachment);
            return attachment;
        }

        internal void AddCopy(InMemoryAttachment attachment)
        {
            _attachments.Add(new InMemoryAttachment(attachment.FileName, attachment.DisplayName, attachment.Type, attachment.GetContent()));
        }
    }

    public class InMemoryAttachment : Attachment
    {
        private readonly byte[] _content;

        internal InMemoryAttachment(string fileName, string displayName, OlAttachmentType type, byte[] content)
        {
            FileName = fileName;
            DisplayName = displayName;
            Type = type;
            _content = content;
        }

        public string FileName { get; }

        public string DisplayName { get; }

        public OlAttachmentType Type { get; }

        /// <summary>The size of the attached content in bytes.</summary>
        public int Size => _content.Length;

        public byte[] GetContent()
        {
            return (byte[])_content.Clone();
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, _content);
        }
    }

    /// <summary>Conversation indexes as Outlook writes them: a 22-byte header, then 5 bytes for each answer, in hex.</summary>
    internal static class ConversationIndexes
    {
        private static readonly Random _random = new Random();

        internal static string NewRoot(DateTime time)
        {
            // Reserved byte, the five high bytes of the UTC file time, and a GUID.
            var fileTime = time.ToUniversalTime().ToFileTimeUtc();
            var bytes = new List<byte> { 1 };
            for (var shift = 56; shift >= 24; shift -= 8)
            {
                bytes.Add((byte)(fileTime >> shift));
            }

            bytes.AddRange(Guid.NewGuid().ToByteArray());
            return Hex(bytes);
        }

        internal static string NewChild(string parentIndex, DateTime time)
        {
            if (string.IsNullOrEmpty(parentIndex) || parentIndex.Length < 44)
            {
                return NewRoot(time);
            }

            // Time since the conversation started (in units of 2^24 file-time ticks), then a random byte.
            long rootTime = 0;
            for (var i = 0; i < 5; i++)
            {
                rootTime = (rootTime << 8) | Convert.ToByte(parentIndex.Substring(2 + i * 2, 2), 16);
            }

            var delta = Math.Max(0, (time.ToUniversalTime().ToFileTimeUtc() >> 24) - rootTime);
            var block = new List<byte> { (byte)(delta >> 24 & 0x7F), (byte)(delta >> 16), (byte)(delta >> 8), (byte)delta };
            lock (_random)
            {
                block.Add((byte)_random.Next(256));
            }

            return parentIndex + Hex(block);
        }

        private static string Hex(IEnumerable<byte> bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>Conversions between plain-text and HTML bodies, and subject handling.</summary>
    internal static class MailText
    {
        internal static string NormalizeSubject(string subject)
        {
            // One prefix of up to three letters and a colon, such as "RE: ", "AW: " or "WG: ".
            return Regex.Replace(subject ?? "", "^\\s*[^\\W\\d_]{1,3}\\s?:\\s*", "");
        }

        internal static string TextToHtml(string text)
        {
            var lines = (text ?? "").Replace("\r\n", "\n").Split('\n').Select(WebUtility.HtmlEncode);
            return "<html><body>" + string.Join("<br>\r\n", lines) + "</body></html>";
        }

        internal static string HtmlToText(string html)
        {
            var text = Regex.Replace(html ?? "", "(?is)<(head|style|script)\\b.*?</\\1\\s*>", "");
            text = Regex.Replace(text, "(?s)<!--.*?-->", "");
            text = Regex.Replace(text, "\\s+", " ");
            text = Regex.Replace(text, "(?i)<br\\s*/?>", "\n");
            text = Regex.Replace(text, "(?i)</(p|div|tr|li|h[1-6])\\s*>|<hr\\b[^>]*>", "\n");
            text = Regex.Replace(text, "<[^>]*>", "");
            text = WebUtility.HtmlDecode(text).Replace('\u00A0', ' ');
            text = Regex.Replace(text, " *\n *", "\n").Trim(' ').TrimEnd('\n');
            return text.Replace("\n", "\r\n");
        }

        /// <summary>The content of the body element, or the whole text when there is none.</summary>
        internal static string InnerBody(string html)
        {
            var match = Regex.Match(html ?? "", "(?is)<body\\b[^>]*>(.*)</body\\s*>");
            return match.Success ? match.Groups[1].Value : html;
        }

        /// <summary>Replaces the text (ignoring case) in the text between the tags, leaving tags and styles alone.</summary>
        internal static string ReplaceInHtmlText(string html, string oldText, string newText, bool all)
        {
            var result = new StringBuilder();
            var skip = false;
            var replaced = false;
            var pattern = new Regex(Regex.Escape(oldText), RegexOptions.IgnoreCase);
            foreach (var part in Regex.Split(html, "(<[^>]*>)"))
            {
                if (part.StartsWith("<", StringComparison.Ordinal))
                {
                    skip = Regex.IsMatch(part, "^<(style|script|head)\\b", RegexOptions.IgnoreCase)
                        || (skip && !Regex.IsMatch(part, "^</(style|script|head)\\b", RegexOptions.IgnoreCase));
                    result.Append(part);
                    continue;
                }

                var text = WebUtility.HtmlDecode(part);
                if (skip || (replaced && !all) || !pattern.IsMatch(text))
                {
                    result.Append(part);
                    continue;
                }

                result.Append(WebUtility.HtmlEncode(pattern.Replace(text, newText.Replace("$", "$$"), all ? -1 : 1)));
                replaced = true;
            }

            return result.ToString();
        }
    }
}
