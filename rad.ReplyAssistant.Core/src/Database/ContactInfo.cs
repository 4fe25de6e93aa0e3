/*
 * Maps one contact row to a LINQ to SQL table: each column property keeps its value in a private
 * field, and its setter calls the inherited SendPropertyChanged only when the value changes.
 * Gender and GreetingForm are stored as text. GenderAsEnum and GreetingFormAsEnum read that text
 * through ToEnum and write it back through the enum's ToString, so all changes still go through
 * the mapped string setters. Id and Version are generated by the database and read back after
 * submit.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.Database
{
  /// <summary>
  /// With no Name given, LINQ to SQL maps this class to a table named after the class.
  /// </summary>
  [Table]
  public class ContactInfo : Entity
  {
    private string closing;
    private string emailAddress;
    private string firstname;
    private string fullname;
    private string gender;
    private long id;
    private string language;
    private string lastname;
    private string greetingForm;
    private string salutation;
    /// <summary>
    /// Backs the rowversion column; the database, not application code, sets it.
    /// </summary>
    private Binary version;

    /// <summary>
    /// Every column uses UpdateCheck.Never, so updates detect conflicts through the Version column
    /// alone, not by comparing each old value.
    /// </summary>
    [Column(DbType = "ntext NULL", Storage = "closing",
      CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
    public string Closing
    {
      get { return this.closing; }
      set
      {
        // String != compares text, so assigning equal text raises no notification.
        if (this.closing != value)
        {
          this.closing = value;

          SendPropertyChanged("Closing");
        }
      }
    }

    /// <summary>
    /// Declared NOT NULL and CanBeNull false, so a value must be set before a new contact is
    /// submitted.
    /// </summary>
    [Column(DbType = "NVarChar(4000) NOT NULL", Storage = "emailAddress", CanBeNull = false,
      UpdateCheck = UpdateCheck.Never)]
    public string EmailAddress
    {
      get { return this.emailAddress; }
      set
      {
        if (this.emailAddress != value)
        {
          this.emailAddress = value;

          SendPropertyChanged("EmailAddress");
        }
      }
    }

    [Column(DbType = "NVarChar(4000)", Storage = "firstname", CanBeNull = true,
       UpdateCheck = UpdateCheck.Never)]
    public string Firstname
    {
      get { return this.firstname; }
      set
      {
        if (this.firstname != value)
        {
          this.firstname = value;

          SendPropertyChanged("Firstname");
        }
      }
    }

    [Column(DbType = "NVarChar(4000)", Storage = "fullname", CanBeNull = true,
       UpdateCheck = UpdateCheck.Never)]
    public string Fullname
    {
      get { return this.fullname; }
      set
      {
        if (this.fullname != value)
        {
          this.fullname = value;

          SendPropertyChanged("Fullname");
        }
      }
    }

    [Column(DbType = "NVarChar(100)", Storage = "gender", CanBeNull = true,
       UpdateCheck = UpdateCheck.Never)]
    public string Gender
    {
      get { return this.gender; }
      set
      {
        if (this.gender != value)
        {
          this.gender = value;

          SendPropertyChanged("Gender");
        }
      }
    }

    /// <summary>
    /// Has no Column attribute, so it is not persisted itself; writing it goes through Gender and
    /// raises the "Gender" notification.
    /// </summary>
    public Gender GenderAsEnum
    {
      // Inside this class, Gender names the string property, so the enum's Unknown value needs
      // Model.Gender; as a type argument, Gender still means the enum. Null or empty text returns
      // Unknown without calling ToEnum. Setting Gender.Unknown stores "Unknown", which reads back
      // as Unknown.
      get { return string.IsNullOrEmpty(Gender) ? Model.Gender.Unknown : Gender.ToEnum<Gender>(); }
      set { Gender = value.ToString(); }
    }

    /// <summary>
    /// An identity key: AutoSync.OnInsert copies the value the database generated into this
    /// property after the insert.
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

    /// <summary>
    /// Allows 20 characters here, while Greeting.Language allows 100.
    /// </summary>
    [Column(DbType = "NVarChar(20) NOT NULL", Storage = "language", CanBeNull = false,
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

    [Column(DbType = "NVarChar(4000)", Storage = "lastname", CanBeNull = true,
       UpdateCheck = UpdateCheck.Never)]
    public string Lastname
    {
      get { return this.lastname; }
      set
      {
        if (this.lastname != value)
        {
          this.lastname = value;

          SendPropertyChanged("Lastname");
        }
      }
    }

    [Column(DbType = "NVarChar(100) NOT NULL", Storage = "greetingForm", CanBeNull = false,
       UpdateCheck = UpdateCheck.Never)]
    public string GreetingForm
    {
      get { return this.greetingForm; }
      set
      {
        if (this.greetingForm != value)
        {
          this.greetingForm = value;

          SendPropertyChanged("GreetingForm");
        }
      }
    }

    public GreetingForm GreetingFormAsEnum
    {
      // Unlike GenderAsEnum, there is no empty check; the text is passed straight to ToEnum, so it
      // relies on the NOT NULL column holding an enum name.
      get { return GreetingForm.ToEnum<GreetingForm>(); }
      set { GreetingForm = value.ToString(); }
    }

    [Column(DbType = "ntext null", Storage = "salutation", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
    public string Salutation
    {
      get { return this.salutation; }
      set
      {
        if (this.salutation != value)
        {
          this.salutation = value;

          SendPropertyChanged("Salutation");
        }
      }
    }

    /// <summary>
    /// IsVersion makes this rowversion the concurrency token. AutoSync.Always refreshes it after
    /// every insert and update, so later submits compare against the current value.
    /// </summary>
    [Column(UpdateCheck = UpdateCheck.Never, Storage = "version", CanBeNull = true, DbType = "rowversion",
      IsDbGenerated = true, IsVersion = true, AutoSync = AutoSync.Always)]
    public Binary Version
    {
      get { return this.version; }
      set
      {
        if (this.version != value)
        {
          this.version = value;

          SendPropertyChanged("Version");
        }
      }
    }
  }
}
