// Stand-in for Outlook's object model: a plain in-memory Outlook (application, MAPI namespace with its default folders,
// explorers with a selection and a current folder, inspectors, language settings) for the host example and the tests.
// Nothing here talks to COM; objects are ordinary .NET objects, so Marshal.ReleaseComObject does not accept them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    /// <summary>
    /// The Outlook application. It starts with one explorer showing the inbox; the profile's user is the sender of
    /// everything sent from it.
    /// </summary>
    public class InMemoryApplication : Application
    {
        private readonly List<InMemoryExplorer> _explorers = new List<InMemoryExplorer>();
        private readonly List<InMemoryInspector> _inspectors = new List<InMemoryInspector>();

        public InMemoryApplication(string userName, string userAddress)
        {
            Languages = new InMemoryLanguageSettings();
            Namespace = new InMemoryNameSpace(this, userName, userAddress);
            OpenExplorer(Namespace.Inbox);
        }

        public InMemoryNameSpace Namespace { get; }

        public InMemoryLanguageSettings Languages { get; }

        /// <summary>Outlook's UI language as an LCID (1031 German, 1033 English); it picks the reply and forward wording.</summary>
        public int UILanguageID
        {
            get { return Languages.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI); }
            set { Languages.SetLanguageID(MsoAppLanguageID.msoLanguageIDUI, value); }
        }

        /// <summary>The clock used for received and sent times.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.Now;

        public IList<InMemoryInspector> Inspectors => _inspectors.AsReadOnly();

        public InMemoryFolder Inbox => Namespace.Inbox;

        public InMemoryFolder SentMail => Namespace.SentMail;

        public InMemoryFolder Drafts => Namespace.Drafts;

        public InMemoryFolder Contacts => Namespace.Contacts;

        NameSpace _Application.Session => Namespace;

        LanguageSettings _Application.LanguageSettings => Languages;

        internal bool IsGermanUI => (UILanguageID & 0x3FF) == 0x07;

        internal CultureInfo UICulture
        {
            get
            {
                try
                {
                    return new CultureInfo(UILanguageID);
                }
                catch (ArgumentException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }

        /// <summary>The explorer opened or activated last, or null when all are closed.</summary>
        public Explorer ActiveExplorer()
        {
            return _explorers.LastOrDefault();
        }

        /// <summary>The inspector opened or activated last, or null when none is open.</summary>
        public Inspector ActiveInspector()
        {
            return _inspectors.LastOrDefault();
        }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType != OlItemType.olMailItem)
            {
                throw new ArgumentException("Unsupported item type: " + ItemType, nameof(ItemType));
            }

            // A new mail is composed in HTML, Outlook's default format, and has no conversation yet.
            var mailItem = new InMemoryMailItem(this);
            mailItem.BodyFormat = OlBodyFormat.olFormatHTML;
            return mailItem;
        }

        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Only the MAPI namespace exists.", nameof(Type));
            }

            return Namespace;
        }

        /// <summary>Opens an explorer on the folder and makes it the active one.</summary>
        public InMemoryExplorer OpenExplorer(InMemoryFolder folder)
        {
            var explorer = new InMemoryExplorer(this, folder);
            _explorers.Add(explorer);
            return explorer;
        }

        public void Activate(InMemoryExplorer explorer)
        {
            if (_explorers.Remove(explorer))
            {
                _explorers.Add(explorer);
            }
        }

        internal void CloseExplorer(InMemoryExplorer explorer)
        {
            _explorers.Remove(explorer);
        }

        /// <summary>
        /// Delivers a mail from the sender to the profile's user into the inbox, unread, as the first mail of a new
        /// conversation unless conversationIndex continues one.
        /// </summary>
        public InMemoryMailItem Receive(string senderName, string senderAddress, string subject, string body,
            DateTime? receivedTime = null, bool html = false, string conversationIndex = null)
        {
            var mailItem = new InMemoryMailItem(this);
            mailItem.SenderName = senderName;
            mailItem.SenderEmailAddress = senderAddress;
            mailItem.Subject = subject;
            if (html)
            {
                mailItem.HTMLBody = body;
            }
            else
            {
                mailItem.BodyFormat = OlBodyFormat.olFormatPlain;
                mailItem.Body = body;
            }

            mailItem.Recipients.Add(Namespace.CurrentUserName + " <" + Namespace.CurrentUserAddress + ">");
            mailItem.ReceivedTime = receivedTime ?? Clock();
            mailItem.ConversationIndex = conversationIndex ?? ConversationIndexes.NewRoot(mailItem.ReceivedTime);
            mailItem.ConversationTopic = MailText.NormalizeSubject(subject);
            mailItem.UnRead = true;
            mailItem.Sent = true;
            Inbox.Add(mailItem);
            return mailItem;
        }

        /// <summary>Opens the item's inspector, or activates it when the item is already open.</summary>
        internal InMemoryInspector OpenInspector(InMemoryMailItem mailItem)
        {
            var inspector = _inspectors.FirstOrDefault(i => i.CurrentItem == mailItem) ?? new InMemoryInspector(this, mailItem);
            _inspectors.Remove(inspector);
            _inspectors.Add(inspector);
            return inspector;
        }

        internal void CloseInspector(InMemoryInspector inspector)
        {
            _inspectors.Remove(inspector);
        }

        internal void CloseInspectorsOf(object item)
        {
            _inspectors.RemoveAll(i => i.CurrentItem == item);
        }
    }

    /// <summary>The MAPI namespace: the profile's user and the default folders.</summary>
    public class InMemoryNameSpace : NameSpace
    {
        private readonly InMemoryApplication _application;
        private readonly List<InMemoryFolder> _folders = new List<InMemoryFolder>();
        private long _nextId;

        internal InMemoryNameSpace(InMemoryApplication application, string userName, string userAddress)
        {
            _application = application;
            CurrentUserName = userName;
            CurrentUserAddress = userAddress;
            Inbox = AddFolder("Inbox");
            SentMail = AddFolder("Sent Items");
            Drafts = AddFolder("Drafts");
            Contacts = AddFolder("Contacts");
        }

        public string CurrentUserName { get; set; }

        public string CurrentUserAddress { get; set; }

        public InMemoryFolder Inbox { get; }

        public InMemoryFolder SentMail { get; }

        public InMemoryFolder Drafts { get; }

        public InMemoryFolder Contacts { get; }

        public IList<InMemoryFolder> Folders => _folders.AsReadOnly();

        public InMemoryApplication Application => _application;

        public InMemoryFolder AddFolder(string name)
        {
            var folder = new InMemoryFolder(this, name);
            _folders.Add(folder);
            return folder;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            switch (FolderType)
            {
                case OlDefaultFolders.olFolderInbox:
                    return Inbox;
                case OlDefaultFolders.olFolderSentMail:
                    return SentMail;
                case OlDefaultFolders.olFolderDrafts:
                    return Drafts;
                default:
                    throw new ArgumentOutOfRangeException(nameof(FolderType));
            }
        }

        /// <summary>Finds an item of any folder by its EntryID; the store ID is not needed with a single store.</summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            foreach (var folder in _folders)
            {
                var item = folder.Contents.OfType<InMemoryItem>()
                    .FirstOrDefault(i => string.Equals(i.EntryID, EntryIDItem, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                {
                    return item;
                }
            }

            throw new COMException("The item with the EntryID " + EntryIDItem + " could not be found.");
        }

        /// <summary>A new EntryID: 48 hex digits, unique within this Outlook.</summary>
        internal string NewEntryID()
        {
            _nextId += 1;
            return "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant() + _nextId.ToString("X8");
        }

        internal InMemoryContactItem FindContactByAddress(string address)
        {
            return string.IsNullOrEmpty(address) ? null : Contacts.Contents.OfType<InMemoryContactItem>()
                .FirstOrDefault(c => string.Equals(c.Email1Address, address, StringComparison.OrdinalIgnoreCase));
        }

        internal InMemoryContactItem FindContactByName(string name)
        {
            return Contacts.Contents.OfType<InMemoryContactItem>()
                .FirstOrDefault(c => string.Equals(c.FullName, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Base of the items kept in folders: the EntryID and the folder holding the item.</summary>
    public abstract class InMemoryItem
    {
        public string EntryID { get; internal set; }

        public InMemoryFolder Folder { get; internal set; }

        public object Parent => Folder;
    }

    public class InMemoryFolder : MAPIFolder
    {
        private readonly List<object> _contents = new List<object>();

        internal InMemoryFolder(InMemoryNameSpace nameSpace, string name)
        {
            Namespace = nameSpace;
            Name = name;
            EntryID = nameSpace.NewEntryID();
        }

        public InMemoryNameSpace Namespace { get; }

        public string Name { get; set; }

        public string EntryID { get; }

        /// <summary>A new Items object over the folder's live contents; each keeps its own Find position.</summary>
        public Items Items => new InMemoryItems(this);

        public IList<object> Contents => _contents.AsReadOnly();

        public int Count => _contents.Count;

        /// <summary>Moves the item into this folder, out of the one holding it, and gives it an EntryID if it has none.</summary>
        public void Add(InMemoryItem item)
        {
            if (item.Folder == this)
            {
                return;
            }

            item.Folder?.Remove(item);
            if (string.IsNullOrEmpty(item.EntryID))
            {
                item.EntryID = Namespace.NewEntryID();
            }

            item.Folder = this;
            _contents.Add(item);
        }

        public bool Remove(InMemoryItem item)
        {
            if (!_contents.Remove(item))
            {
                return false;
            }

            item.Folder = null;
            return true;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A folder's items. Find takes a filter such as <c>[ConversationTopic] = "Offer"</c> (or &lt;&gt;; quotes inside the
    /// value doubled; matching ignores case) and FindNext returns the next item after the last one found.
    /// </summary>
    public class InMemoryItems : Items
    {
        private static readonly Regex _filterRegex = new Regex(
            "^\\s*\\[(?<property>[^\\]]+)\\]\\s*(?<operator>=|<>)\\s*(?:\"(?<value>(?:[^\"]|\"\")*)\"|'(?<value2>(?:[^']|'')*)')\\s*$");

        private readonly InMemoryFolder _folder;
        private string _property;
        private string _value;
        private bool _equal;
        private object _lastFound;

        internal InMemoryItems(InMemoryFolder folder)
        {
            _folder = folder;
        }

        public int Count => _folder.Count;

        /// <summary>1-based, as in Outlook.</summary>
        public object this[int index] => _folder.Contents[index - 1];

        public object Find(string Filter)
        {
            var match = _filterRegex.Match(Filter ?? "");
            if (!match.Success)
            {
                throw new COMException("Cannot parse condition. Error at \"" + Filter + "\".");
            }

            _property = match.Groups["property"].Value.Trim();
            _value = match.Groups["value"].Success ? match.Groups["value"].Value.Replace("\"\"", "\"") : match.Groups["value2"].Value.Replace("''", "'");
            _equal = match.Groups["operator"].Value == "=";
            _lastFound = null;
            return FindFrom(0);
        }

        public object FindNext()
        {
            if (_property == null || _lastFound == null)
            {
                return null;
            }

            var index = _folder.Contents.IndexOf(_lastFound);
            return index < 0 ? null : FindFrom(index + 1);
        }

        private object FindFrom(int start)
        {
            var contents = _folder.Contents;
            for (var i = start; i < contents.Count; i++)
            {
                var property = contents[i].GetType().GetProperty(_property);
                if (property == null)
                {
                    continue;
                }

                var value = Convert.ToString(property.GetValue(contents[i], null), CultureInfo.InvariantCulture) ?? "";
                if (string.Equals(value, _value, StringComparison.OrdinalIgnoreCase) == _equal)
                {
                    _lastFound = contents[i];
                    return contents[i];
                }
            }

            _lastFound = null;
            return null;
        }
    }

    /// <summary>
    /// An explorer window: the folder it shows, the items selected in it, the searches asked of it and the inline
    /// response open in its reading pane (read by the add-in through late binding).
    /// </summary>
    public class InMemoryExplorer : Explorer
    {
        private readonly InMemoryApplication _application;
        private readonly List<object> _selected = new List<object>();
        private readonly List<SearchRequest> _searches = new List<SearchRequest>();
        private Microsoft.Office.Interop.Word.InMemory.InMemoryDocument _inlineResponseEditor;

        internal InMemoryExplorer(InMemoryApplication application, InMemoryFolder folder)
        {
            _application = application;
            CurrentFolder = folder;
        }

        public InMemoryFolder CurrentFolder { get; set; }

        public IList<object> SelectedItems => _selected.AsReadOnly();

        /// <summary>A snapshot of the selected items, as a new Selection object each time.</summary>
        public Selection Selection => new InMemorySelection(_selected);

        public IList<SearchRequest> Searches => _searches.AsReadOnly();

        /// <summary>The mail being answered in the reading pane, or null.</summary>
        public object ActiveInlineResponse { get; private set; }

        /// <summary>The Word document editing the inline response, or null.</summary>
        public object ActiveInlineResponseWordEditor => ActiveInlineResponse == null ? null : _inlineResponseEditor;

        /// <summary>Selects the items (replacing the selection) and makes this the active explorer.</summary>
        public void Select(params object[] items)
        {
            _selected.Clear();
            _selected.AddRange(items);
            _application.Activate(this);
        }

        public void Search(string Query, OlSearchScope SearchScope)
        {
            _searches.Add(new SearchRequest(Query, SearchScope, CurrentFolder));
        }

        /// <summary>Opens the mail (for example a reply) as the inline response of this explorer.</summary>
        public void OpenInlineResponse(InMemoryMailItem mailItem)
        {
            ActiveInlineResponse = mailItem;
            _inlineResponseEditor = mailItem.CreateEditorDocument();
        }

        public void CloseInlineResponse()
        {
            ActiveInlineResponse = null;
            _inlineResponseEditor = null;
        }

        public void Close()
        {
            _application.CloseExplorer(this);
        }

        public class SearchRequest
        {
            internal SearchRequest(string query, OlSearchScope scope, InMemoryFolder folder)
            {
                Query = query;
                Scope = scope;
                Folder = folder;
            }

            public string Query { get; }

            public OlSearchScope Scope { get; }

            /// <summary>The explorer's current folder when the search was asked.</summary>
            public InMemoryFolder Folder { get; }
        }
    }

    public class InMemorySelection : Selection
    {
        private readonly object[] _items;

        internal InMemorySelection(IEnumerable<object> items)
        {
            _items = items.ToArray();
        }

        public int Count => _items.Length;

        public OlObjectClass Class => OlObjectClass.olSelection;

        /// <summary>1-based, as in Outlook.</summary>
        public object this[object Index] => _items[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1];
    }

    /// <summary>The window a mail is displayed in; its WordEditor edits the mail's body.</summary>
    public class InMemoryInspector : Inspector
    {
        private readonly InMemoryApplication _application;
        private readonly Microsoft.Office.Interop.Word.InMemory.InMemoryDocument _wordEditor;

        internal InMemoryInspector(InMemoryApplication application, InMemoryMailItem mailItem)
        {
            _application = application;
            CurrentItem = mailItem;
            _wordEditor = mailItem.CreateEditorDocument();
        }

        public Application Application => _application;

        public object CurrentItem { get; }

        public object WordEditor => _wordEditor;

        public void Close()
        {
            _application.CloseInspector(this);
        }
    }

    /// <summary>The language IDs Office reports. Unset IDs answer the LCID of the current UI culture.</summary>
    public class InMemoryLanguageSettings : LanguageSettings
    {
        private readonly Dictionary<MsoAppLanguageID, int> _languageIds = new Dictionary<MsoAppLanguageID, int>();

        public int get_LanguageID(MsoAppLanguageID Id)
        {
            int languageId;
            return _languageIds.TryGetValue(Id, out languageId) ? languageId : CultureInfo.CurrentUICulture.LCID;
        }

        public void SetLanguageID(MsoAppLanguageID id, int languageId)
        {
            _languageIds[id] = languageId;
        }
    }
}
