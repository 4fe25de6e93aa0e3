/*
 * A view model for a settings window: Load reads user name parts, the update-check flag, three
 * default template ids and two mail flags from ISettingsService by string key, and Save writes
 * them back under the same keys. Each first hands off to SalutationsSettingsModel. Unity fills the
 * collaborators through [Dependency] properties, so Load, Save and the database members work only
 * after container build-up. BootstrapSettings runs Load and then describes the database file.
 * Backup and restore pass through to BackupManager, and restore then clears the settings cache.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.Settings
{
   public class SettingsWindowModel:ViewModel
   {
     private bool _checkForUpdatesOnStartup;
     private string _userFirstname;
     private string _userFullname;
     private string _userLastname;

      #region Dependency Properties

      /// <summary>
      /// The constructor takes no arguments because Unity injects dependencies through properties
      /// after construction, so none of the [Dependency] properties may be used here.
      /// </summary>
      public SettingsWindowModel() { }
      
      /// <summary>
      /// Used only by the backup and restore methods.
      /// </summary>
      [Dependency]
      public BackupManager BackupManager { get; set; }

      public bool CheckForUpdatesOnStartup
      {
         get { return _checkForUpdatesOnStartup; }
         set
         {
            // Comparing first means PropertyChanged fires only on a real change, so Load
            // re-assigning an unchanged stored value notifies no bindings.
            if (value != _checkForUpdatesOnStartup)
            {
               _checkForUpdatesOnStartup = value;
               OnPropertyChanged(() => CheckForUpdatesOnStartup);
            }
         }
      }

      /// <summary>
      /// The getter asks DatabaseManager again on every read and raises no change notification, so
      /// bindings see a new path only when they re-read it.
      /// </summary>
      [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
      public string DatabaseFilePath
      {
         // This throws a NullReferenceException if DatabaseManager has not been injected yet.
         get { return DatabaseManager.GetDatabaseFilePath(); }
      }

      [Dependency]
      public DatabaseManager DatabaseManager { get; set; }

      [Dependency]
      public SalutationsSettingsModel SalutationsSettingsModel { get; set; }

      [Dependency]
      public ISettingsService SettingsService { get; set; }

      public string UserFirstname
      {
         get { return _userFirstname; }
         set
         {
            if (value != _userFirstname)
            {
               _userFirstname = value;
               OnPropertyChanged(() => UserFirstname);
            }
         }
      }

      public string UserFullname
      {
         get { return _userFullname; }
         set
         {
            if (value != _userFullname)
            {
               _userFullname = value;
               OnPropertyChanged(() => UserFullname);
            }
         }
      }

      public string UserLastname
      {
         get { return _userLastname; }
         set
         {
            if (value != _userLastname)
            {
               _userLastname = value;
               OnPropertyChanged(() => UserLastname);
            }
         }
      }

      private bool _showMissingAttachmentWarning;
      public bool ShowMissingAttachmentWarning
      {
         get { return _showMissingAttachmentWarning; }
         set
         {
            if (value!=_showMissingAttachmentWarning)
            {
               _showMissingAttachmentWarning = value;
               OnPropertyChanged(()=>ShowMissingAttachmentWarning);
            }
         }
      }

      private bool _removeRedundantReplyPrefixes;
      public bool RemoveRedundantReplyPrefixes
      {
         get { return _removeRedundantReplyPrefixes; }
         set
         {
            if (value!=_removeRedundantReplyPrefixes)
            {
               _removeRedundantReplyPrefixes = value;
               OnPropertyChanged(()=>RemoveRedundantReplyPrefixes);
            }
         }
      }

      /// <summary>
      /// Null is a valid value for this field. Because the nullable comparison below treats null
      /// and null as equal, only null to 5 or 5 to null counts as a change.
      /// </summary>
      private long? _standardNewMailTemplateId;

      public long? StandardNewMailTemplateId
      {
         get { return _standardNewMailTemplateId; }
         set
         {
            if (value!=_standardNewMailTemplateId)
            {
               _standardNewMailTemplateId = value;
               OnPropertyChanged(()=>StandardNewMailTemplateId);
            }
         }
      }

      private long? _standardReplyMailTemplateId;

      public long? StandardReplyMailTemplateId
      {
         get { return _standardReplyMailTemplateId; }
         set
         {
            if (value != _standardReplyMailTemplateId)
            {
               _standardReplyMailTemplateId = value;
               OnPropertyChanged(() => StandardReplyMailTemplateId);
            }
         }
      }

      private long? _standardForwardMailTemplateId;

      public long? StandardForwardMailTemplateId
      {
         get { return _standardForwardMailTemplateId; }
         set
         {
            if (value != _standardForwardMailTemplateId)
            {
               _standardForwardMailTemplateId = value;
               OnPropertyChanged(() => StandardForwardMailTemplateId);
            }
         }
      }

      #endregion

      /// <summary>
      /// Salutations load before the other values. Every value goes through its property setter, so
      /// the window is notified of each change. The keys here must match the keys used in Save, or
      /// a value is saved under one name and read back under another.
      /// </summary>
      public void Load()
      {
         SalutationsSettingsModel.Load();
         
         UserFirstname = SettingsService.GetSettingValue<string>("User.Firstname");
         UserLastname = SettingsService.GetSettingValue<string>("User.Lastname");
         UserFullname = SettingsService.GetSettingValue<string>("User.Fullname");
         // The flags are read as bool, while the template ids below are read as long?, matching
         // the types Save writes.
         CheckForUpdatesOnStartup = SettingsService.GetSettingValue<bool>("CheckForUpdatesOnStartup");

         StandardNewMailTemplateId = SettingsService.GetSettingValue<long?>("StandardNewMailTemplateId");
         StandardReplyMailTemplateId = SettingsService.GetSettingValue<long?>("StandardReplyMailTemplateId");
         StandardForwardMailTemplateId = SettingsService.GetSettingValue<long?>("StandardForwardMailTemplateId");

         ShowMissingAttachmentWarning = SettingsService.GetSettingValue<bool>("ShowMissingAttachmentWarning");

         RemoveRedundantReplyPrefixes=SettingsService.GetSettingValue<bool>("RemoveRedundantReplyPrefixes");
      }

      private string _databaseEntry;

      /// <summary>
      /// The database file shown in the window; set by BootstrapSettings.
      /// </summary>
      public string DatabaseEntry
      {
         get { return _databaseEntry; }
         set
         {
            if (value != _databaseEntry)
            {
               _databaseEntry = value;
               OnPropertyChanged(() => DatabaseEntry);
            }
         }
      }

      private string _databaseFileSize;

      /// <summary>
      /// The size of the database file, for example "12 KB"; set by BootstrapSettings.
      /// </summary>
      public string DatabaseFileSize
      {
         get { return _databaseFileSize; }
         set
         {
            if (value != _databaseFileSize)
            {
               _databaseFileSize = value;
               OnPropertyChanged(() => DatabaseFileSize);
            }
         }
      }

      private string _databasePath;

      /// <summary>
      /// The text the window shows for the database; the window composes it from DatabaseEntry and
      /// DatabaseFileSize.
      /// </summary>
      public string DatabasePath
      {
         get { return _databasePath; }
         set
         {
            if (value != _databasePath)
            {
               _databasePath = value;
               OnPropertyChanged(() => DatabasePath);
            }
         }
      }

      /// <summary>
      /// Loads the settings and describes the database file (its path and size).
      /// </summary>
      public void BootstrapSettings()
      {
         // Load runs first, so the window's other settings are filled before the database fields
         // are set.
         Load();

         string filepath = DatabaseFilePath;
         DatabaseEntry = filepath;
         // The size is rounded up to whole kilobytes. For example, 1 byte gives (1+1023)/1024 = 1
         // KB, 1024 bytes give 1 KB, 1025 bytes give 2 KB, and an empty file gives 0 KB. A missing
         // file yields an empty string rather than "0 KB".
         DatabaseFileSize = File.Exists(filepath)
            ? string.Format("{0} KB", (new FileInfo(filepath).Length + 1023) / 1024)
            : string.Empty;
      }

      /// <summary>
      /// Copies the database, with the settings and templates, to the given file.
      /// </summary>
      public bool BackupSettingsAndTemplates(string backupFilePath)
      {
         return BackupManager.BackupDatabase(backupFilePath);
      }

      /// <summary>
      /// Replaces the database with the given backup (BackupManager keeps the current file beside
      /// it). Cached settings are dropped, so they are read again from the restored database.
      /// </summary>
      public bool RestoreSettingsAndTemplates(string backupFilePath)
      {
         // The cache is reset whether or not the restore succeeded. The boolean result is returned
         // to the caller unchanged.
         bool restored = BackupManager.RestoreDatabase(backupFilePath);
         SettingsService.ResetCache();
         return restored;
      }

      public void OpenDatabaseLocation()
      {
         // The path is fetched afresh rather than taken from DatabaseEntry, so it reflects
         // DatabaseManager even if BootstrapSettings never ran.
         string filepath = DatabaseManager.GetDatabaseFilePath();
         // Explorer's /select switch opens the containing folder with the file highlighted.
         System.Diagnostics.Process.Start("explorer.exe", @"/select, " + filepath);
      }

      /// <summary>
      /// Salutations are saved before the other settings. A failure there stops the method before
      /// any of the key/value writes below run.
      /// </summary>
      public void Save()
      {
         SalutationsSettingsModel.Save();

         SettingsService.SetSettingValue("User.Firstname", UserFirstname);
         SettingsService.SetSettingValue("User.Lastname", UserLastname);
         SettingsService.SetSettingValue("User.Fullname", UserFullname);
         SettingsService.SetSettingValue("CheckForUpdatesOnStartup", CheckForUpdatesOnStartup);
         SettingsService.SetSettingValue("StandardNewMailTemplateId", StandardNewMailTemplateId);
         // These lines read the backing fields instead of the properties. The getters return the
         // same fields, so the stored values are identical either way.
         SettingsService.SetSettingValue("StandardReplyMailTemplateId", _standardReplyMailTemplateId);
         SettingsService.SetSettingValue("StandardForwardMailTemplateId", _standardForwardMailTemplateId);
         SettingsService.SetSettingValue("ShowMissingAttachmentWarning", _showMissingAttachmentWarning);
         SettingsService.SetSettingValue("RemoveRedundantReplyPrefixes", RemoveRedundantReplyPrefixes);
      }
   }
}
