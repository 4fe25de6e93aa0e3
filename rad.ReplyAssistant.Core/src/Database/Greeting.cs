/*
 * Maps one greeting settings row to a LINQ to SQL table. It holds, for one language, formal and
 * informal closings, four salutations split by formality and gender, a name-detection flag and a
 * greeting form preference. As in ContactInfo, each column setter writes its field and calls
 * SendPropertyChanged only on a real change. GreetingFormPreferenceAsEnum is an unmapped view over
 * the stored preference text. The database generates Id and Version.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.Database
{
  [Table]
  public class Greeting : Entity
  {
    private string closingFormal;
    private string closingInformal;
    private long id;
    /// <summary>
    /// Maps to a bit column; a new entity starts at false until set.
    /// </summary>
    private bool isNameDetected;
    private string language;
    private string salutationFormalFemale;
    private string salutationFormalMale;
    private string salutationInformalFemale;
    private string salutationInformalMale;
    private string greetingFormPreference;
    private Binary version;

    /// <summary>
    /// The two closings and four salutations are nullable ntext columns, so any of them may be left
    /// unset.
    /// </summary>
    [Column(DbType = "ntext NULL", Storage = "closingFormal", CanBeNull = true,
      UpdateCheck = UpdateCheck.Never)]
    public string ClosingFormal
    {
      get { return this.closingFormal; }
      set
      {
        if (this.closingFormal != value)
        {
          this.closingFormal = value;

          SendPropertyChanged("ClosingFormal");
        }
      }
    }

    [Column(DbType = "ntext NULL", Storage = "closingInformal", CanBeNull = true,
      UpdateCheck = UpdateCheck.Never)]
    public string ClosingInformal
    {
      get { return this.closingInformal; }
      set
      {
        if (this.closingInformal != value)
        {
          this.closingInformal = value;

          SendPropertyChanged("ClosingInformal");
        }
      }
    }

    /// <summary>
    /// An identity key that the database assigns; AutoSync.OnInsert copies it back after the
    /// insert.
    /// </summary>
    [Column(IsPrimaryKey = true, DbType = "BigInt NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert,
      IsDbGenerated = true, Storage = "id", UpdateCheck = UpdateCheck.Never)]
    public long Id
    {
      get { return this.id; }
      set
      {
        if (this.id != value)
        {
          this.id = value;

          SendPropertyChanged("Id");
        }
      }
    }

    [Column(DbType = "bit NOT NULL", Storage = "isNameDetected", CanBeNull = false,
      UpdateCheck = UpdateCheck.Never)]
    public bool IsNameDetected
    {
      get { return this.isNameDetected; }
      set
      {
        // Value comparison on bool, so setting the same flag again raises nothing.
        if (this.isNameDetected != value)
        {
          this.isNameDetected = value;

          SendPropertyChanged("IsNameDetected");
        }
      }
    }

    /// <summary>
    /// Allows up to 100 characters, wider than the 20 allowed by ContactInfo.Language.
    /// </summary>
    [Column(DbType = "NVarChar(100) NOT NULL", Storage = "language", CanBeNull = false,
      UpdateCheck = UpdateCheck.Never)]
    public string Language
    {
      get { return this.language; }
      set
      {
        if (this.language != value)
        {
          this.language = value;

          SendPropertyChanged("Language");
        }
      }
    }

    /// <summary>
    /// One of four salutation columns, one for each pairing of formal or informal with female or
    /// male.
    /// </summary>
    [Column(DbType = "ntext NULL", Storage = "salutationFormalFemale", CanBeNull = true,
      UpdateCheck = UpdateCheck.Never)]
    public string SalutationFormalFemale
    {
      get { return this.salutationFormalFemale; }
      set
      {
        if (this.salutationFormalFemale != value)
        {
          this.salutationFormalFemale = value;

          SendPropertyChanged("SalutationFormalFemale");
        }
      }
    }

    [Column(DbType = "ntext NULL", Storage = "salutationFormalMale", CanBeNull = true,
      UpdateCheck = UpdateCheck.Never)]
    public string SalutationFormalMale
    {
      get { return this.salutationFormalMale; }
      set
      {
        if (this.salutationFormalMale != value)
        {
          this.salutationFormalMale = value;

          SendPropertyChanged("SalutationFormalMale");
        }
      }
    }

    [Column(DbType = "ntext NULL", Storage = "salutationInformalFemale", CanBeNull = true,
      UpdateCheck = UpdateCheck.Never)]
    public string SalutationInformalFemale
    {
      get { return this.salutationInformalFemale; }
      set
      {
        if (this.salutationInformalFemale != value)
        {
          this.salutationInformalFemale = value;

          SendPropertyChanged("SalutationInformalFemale");
        }
      }
    }

    [Column(DbType = "ntext NULL", Storage = "salutationInformalMale", CanBeNull = true,
      UpdateCheck = UpdateCheck.Never)]
    public string SalutationInformalMale
    {
      get { return this.salutationInformalMale; }
      set
      {
        if (this.salutationInformalMale != value)
        {
          this.salutationInformalMale = value;

          SendPropertyChanged("SalutationInformalMale");
        }
      }
    }

    /// <summary>
    /// Holds the enum name written by GreetingFormPreferenceAsEnum; NOT NULL, so it must be set
    /// before a new row is submitted.
    /// </summary>
    [Column(DbType = "NVarChar(100) NOT NULL", Storage = "greetingFormPreference", CanBeNull = false,
      UpdateCheck = UpdateCheck.Never)]
    public string GreetingFormPreference
    {
      get { return this.greetingFormPreference; }
      set
      {
        if (this.greetingFormPreference != value)
        {
          this.greetingFormPreference = value;

          SendPropertyChanged("GreetingFormPreference");
        }
      }
    }

    /// <summary>
    /// Not a mapped column; writes go through GreetingFormPreference, so they raise the
    /// "GreetingFormPreference" notification and are persisted as the enum's name.
    /// </summary>
    public GreetingFormPreference GreetingFormPreferenceAsEnum
    {
      // No null or empty guard, so a null stored value is passed to ToEnum as it is.
      get { return GreetingFormPreference.ToEnum<GreetingFormPreference>(); }
      set { GreetingFormPreference = value.ToString(); }
    }

    /// <summary>
    /// The rowversion concurrency token: IsVersion lets updates check only this column, and
    /// AutoSync.Always reloads it after each insert or update.
    /// </summary>
    [Column(UpdateCheck = UpdateCheck.Never, Storage = "version", CanBeNull = true, DbType = "rowversion",
      IsDbGenerated = true, IsVersion = true, AutoSync = AutoSync.Always)]
    public Binary Version
    {
      get { return this.version; }
      set
      {
        // Binary overloads != to compare byte contents, so a reloaded value with identical bytes
        // raises no notification.
        if (this.version != value)
        {
          this.version = value;

          SendPropertyChanged("Version");
        }
      }
    }
  }
}
