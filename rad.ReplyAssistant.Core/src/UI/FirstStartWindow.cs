/*
 * Holds the state of the first-start window: the user's first, last and full name, the current
 * step, an introduction flag and a list of template folders the user can pick. Unity must inject
 * SettingsService before Load or Save is called. Load copies the three names from settings into
 * the properties, and Save writes them back and clears the first-start flag. Only the name
 * properties raise change notifications.
 */
using System.Collections.Generic;
using System.Windows;
using Unity;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI;
using rad.ReplyAssistant.Core.UI.Model;

// ReSharper disable once CheckNamespace
// (namespace doesn't match the directory)
namespace rad.ReplyAssistant.Core.UI
{
	public class FirstStartWindowModel : ViewModel
	{
    private readonly List<PredefinedEmailTemplateFolder> _predefinedEmailTemplateFolders;
    private string _userFirstname;
    private string _userFullname;
    private string _userLastname;

    #region Constructors
    /// <summary>
    /// The list is created once here and its reference never changes; nothing in this class adds
    /// items, and changes to its contents raise no notification.
    /// </summary>
    public FirstStartWindowModel()
    {
      _predefinedEmailTemplateFolders = new List<PredefinedEmailTemplateFolder>();
    }
    #endregion

    #region Properties
    /// <summary>
    /// CurrentStep and OpenIntroduction are plain auto-properties, so bindings are not told when
    /// they change.
    /// </summary>
    public int CurrentStep { get; set; }
    public bool OpenIntroduction { get; set; }
    public List<PredefinedEmailTemplateFolder> PredefinedEmailTemplateFolders
    {
      get { return _predefinedEmailTemplateFolders; }
    }
    public string UserFirstname
    {
      get { return _userFirstname; }
      set
      {
        // The setter notifies only on an actual change, so setting the same text twice, or null
        // over null, raises no event.
        if (value != _userFirstname)
        {
          _userFirstname = value;
          OnPropertyChanged("UserFirstname");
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
          OnPropertyChanged("UserFullname");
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
          OnPropertyChanged("UserLastname");
        }
      }
    }
    /// <summary>
    /// Unity fills this by property injection; Load and Save need it.
    /// </summary>
    [Dependency]
    public ISettingsService SettingsService { get; set; }
    #endregion

    #region Methods
    /// <summary>
    /// Reads the user's names under the keys the settings window uses.
    /// </summary>
    public void Load()
    {
      // Each assignment goes through the setter, so a loaded value that differs from the current
      // one raises PropertyChanged for that name.
      UserFirstname = SettingsService.GetSettingValue<string>("User.Firstname");
      UserLastname = SettingsService.GetSettingValue<string>("User.Lastname");
      UserFullname = SettingsService.GetSettingValue<string>("User.Fullname");
    }

    /// <summary>
    /// Stores the user's names and marks the first start as done, so the window is not shown at
    /// the next start.
    /// </summary>
    public void Save()
    {
      SettingsService.SetSettingValue("User.Firstname", UserFirstname);
      SettingsService.SetSettingValue("User.Lastname", UserLastname);
      SettingsService.SetSettingValue("User.Fullname", UserFullname);
      SettingsService.SetSettingValue(SettingKeys.DisplayFirstStartWindow, false);
    }
    #endregion
  }

  /// <summary>
  /// Plain data for one selectable template folder; none of its setters raise change notifications,
  /// so a view bound to IsSelected is not refreshed when it is set in code.
  /// </summary>
  public class PredefinedEmailTemplateFolder
  {
    private string _fileName;
    private bool _isSelected;
    private string _title;

    #region Constructors
    public PredefinedEmailTemplateFolder(string fileName, string title)
    {
      FileName = fileName;
      Title = title;
    }
    #endregion

    #region Properties
    public string FileName
    {
      get { return _fileName; }
      set { _fileName = value; }
    }
    public string Title
    {
      get { return _title; }
      set { _title = value; }
    }
    public bool IsSelected
    {
      get { return _isSelected; }
      set { _isSelected = value; }
    }
    #endregion
  }
}
