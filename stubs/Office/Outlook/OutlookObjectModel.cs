// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the interfaces, enums and event delegates the
// add-in calls, with only the members it calls. Shapes follow the callers: coclass interfaces derive from their
// underscore interface (Application : _Application, MailItem : _MailItem), collections are 1-based, optional COM arguments
// are C# default values. The in-memory Outlook that implements them is in InMemory/ (namespace ...Outlook.InMemory).
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public interface _Application
    {
        NameSpace Session { get; }

        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }

        Explorer ActiveExplorer();

        Inspector ActiveInspector();

        object CreateItem(OlItemType ItemType);

        NameSpace GetNamespace(string Type);
    }

    public interface Application : _Application
    {
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);

        object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
    }

    public interface MAPIFolder
    {
        string EntryID { get; }

        Items Items { get; }
    }

    public interface Items
    {
        object Find(string Filter);

        object FindNext();
    }

    public interface Explorer
    {
        Selection Selection { get; }

        void Search(string Query, OlSearchScope SearchScope);
    }

    public interface Selection
    {
        int Count { get; }

        OlObjectClass Class { get; }

        object this[object Index] { get; }
    }

    public interface _Inspector
    {
        Application Application { get; }

        object CurrentItem { get; }

        object WordEditor { get; }
    }

    public interface Inspector : _Inspector
    {
    }

    public interface _MailItem
    {
        Attachments Attachments { get; }

        string Body { get; set; }

        OlBodyFormat BodyFormat { get; }

        string ConversationIndex { get; }

        string ConversationTopic { get; }

        string EntryID { get; }

        string HTMLBody { get; set; }

        object Parent { get; }

        DateTime ReceivedTime { get; }

        Recipients Recipients { get; }

        string SenderEmailAddress { get; }

        string SenderName { get; }

        /// <summary>True once the mail has been sent or received; false while it is composed.</summary>
        bool Sent { get; }

        string Subject { get; set; }

        string To { get; set; }

        bool UnRead { get; set; }

        object Copy();

        void Display(object Modal = null);

        MailItem Reply();

        void Save();

        void Send();
    }

    /// <summary>
    /// Events a mail item raises when it is replied to or sent. Setting Cancel stops the action.
    /// </summary>
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_ReplyEventHandler Reply;

        event ItemEvents_10_SendEventHandler Send;
    }

    public delegate void ItemEvents_10_ReplyEventHandler(object Response, ref bool Cancel);

    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);

    public interface MailItem : _MailItem, ItemEvents_10_Event
    {
    }

    public interface Recipients
    {
        int Count { get; }

        Recipient this[object Index] { get; }

        Recipient Add(string Name);
    }

    public interface Recipient
    {
        string Address { get; }

        string Name { get; }

        AddressEntry AddressEntry { get; }
    }

    public interface Attachments
    {
        int Count { get; }

        Attachment this[object Index] { get; }

        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }

    public interface Attachment
    {
        string FileName { get; }

        int Size { get; }

        void SaveAsFile(string Path);
    }

    public interface AddressEntry
    {
        string Address { get; }

        ContactItem GetContact();
    }

    public interface ContactItem
    {
        string FirstName { get; }

        string LastName { get; }

        string FullName { get; }

        OlGender Gender { get; }
    }

    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlDefaultFolders
    {
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderDrafts = 16
    }

    public enum OlSearchScope
    {
        olSearchScopeCurrentFolder = 0,
        olSearchScopeAllFolders = 1
    }

    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }

    public enum OlObjectClass
    {
        olSelection = 74
    }

    public enum OlGender
    {
        olUnspecified = 0,
        olFemale = 1,
        olMale = 2
    }

    public enum OlAttachmentType
    {
        olByValue = 1
    }
}
