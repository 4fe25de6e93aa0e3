/*
 * Maps one row of a settings table for LINQ to SQL: a required Name, nullable value columns of
 * five types (bool, datetime, decimal, long, text), a database-generated identity key and a
 * rowversion. Every property setter compares the new value with its backing field and, only when
 * they differ, stores it and calls SendPropertyChanged from the Entity base class with the
 * property's name.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace rad.ReplyAssistant.Core.Database
{
	/// <summary>
	/// With no Name given, LINQ to SQL maps this class to a table named after the class.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class Setting : Entity
	{
		/// <summary>
		/// Backing fields named in each column's Storage, so LINQ to SQL writes loaded values here
		/// directly without running the setters; null means the column holds no value.
		/// </summary>
		private System.Nullable<bool> _Boolean;
		
		private System.Nullable<System.DateTime> _DateTime;
		
		private System.Nullable<decimal> _Decimal;
		
		private long _Id;
		
		private System.Nullable<long> _Integer;
		
		private string _Name;
		
		private string _String;
		
		private System.Data.Linq.Binary _Version;
		
		public Setting()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Boolean", DbType="bit", CanBeNull=true)]
		public System.Nullable<bool> Boolean
		{
			get
			{
			    return this._Boolean;
			}
			set
			{
			    // Reassigning an equal value is skipped, so setting Boolean to true twice sends
			    // one change notification.
			    if ((this._Boolean != value))
    			{
    				this._Boolean = value;
    				this.SendPropertyChanged("Boolean");
    			}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateTime", DbType="datetime", CanBeNull=true)]
		public System.Nullable<System.DateTime> DateTime
		{
			get
			{
			    return this._DateTime;
			}
			set
			{
			    if ((this._DateTime != value))
    			{
    				this._DateTime = value;
    				this.SendPropertyChanged("DateTime");
    			}
			}
		}
		
		/// <summary>
		/// numeric(24,6) holds up to 18 digits before the decimal point and 6 after it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Decimal", DbType="numeric(24,6)", CanBeNull=true)]
		public System.Nullable<decimal> Decimal
		{
			get
			{
			    return this._Decimal;
			}
			set
			{
			    if ((this._Decimal != value))
    			{
    				this._Decimal = value;
    				this.SendPropertyChanged("Decimal");
    			}
			}
		}
		
		/// <summary>
		/// The database assigns the key; AutoSync.OnInsert copies it back after the insert, so a
		/// new Setting has Id 0 until its insert is submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public long Id
		{
			get
			{
			    return this._Id;
			}
			set
			{
			    if ((this._Id != value))
    			{
    				this._Id = value;
    				this.SendPropertyChanged("Id");
    			}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Integer", DbType="bigint", CanBeNull=true)]
		public System.Nullable<long> Integer
		{
			get
			{
			    return this._Integer;
			}
			set
			{
			    if ((this._Integer != value))
    			{
    				this._Integer = value;
    				this.SendPropertyChanged("Integer");
    			}
			}
		}
		
		/// <summary>
		/// NOT NULL with CanBeNull=false means a row can't be stored while Name is null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(4000) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
			    return this._Name;
			}
			set
			{
			    if ((this._Name != value))
    			{
    				this._Name = value;
    				this.SendPropertyChanged("Name");
    			}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_String", DbType="ntext", CanBeNull=true)]
		public string String
		{
			get
			{
			    return this._String;
			}
			set
			{
			    if ((this._String != value))
    			{
    				this._String = value;
    				this.SendPropertyChanged("String");
    			}
			}
		}
		
		/// <summary>
		/// IsVersion makes LINQ to SQL use this rowversion for optimistic concurrency on update and
		/// delete, and AutoSync.Always reloads it after each insert and update.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", AutoSync=AutoSync.Always, CanBeNull=true, DbType="rowversion", IsDbGenerated=true, IsVersion=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Version
		{
			get
			{
			    return this._Version;
			}
			set
			{
			    if ((this._Version != value))
    			{
    				this._Version = value;
    				this.SendPropertyChanged("Version");
    			}
			}
		}
	}
}
