using System.Runtime.Serialization;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.PublicApi.Export
{
  /// <summary>
  /// The contract name and namespace are part of the export format; changing them stops previously
  /// exported data from deserializing. The namespace is the export's one, as for the folders and
  /// templates.
  /// </summary>
  [DataContract(Namespace = "http://schemas.example/ReplyAssistant/Export/V1", Name = "TemplateVariant")]
  public class EmailTemplateVariant
  {
    #region ctor

    public EmailTemplateVariant()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Each DataMember name fixes the element name, so renaming a property keeps the format.
    /// </summary>
    [DataMember(Name = "Body")] public string Body { get; set; }
    [DataMember(Name = "BodyFormat")] public TextFormat BodyFormat { get; set; }
    [DataMember(Name = "BodyHtml")] public string BodyHtml { get; set; }
    [DataMember(Name = "Language")] public string Language { get; set; }
    [DataMember(Name = "Subject")] public string Subject { get; set; }
    [DataMember(Name = "To")] public string To { get; set; }

    #endregion
  }
}
