using System;
using System.Collections;
using System.Collections.Generic;

namespace Licensing
{
	/// <summary>
	/// A cached entry with a key, lifetime and a table of properties
	/// </summary>
	internal sealed class TemplateCacheEntry
	{

		/// <summary>
		/// Initializes a new instance of the TemplateCacheEntry class.
		/// </summary>
		internal TemplateCacheEntry( string key, DateTime created, DateTime expires )
		{
			// Name is not set here and stays null until it is assigned.
			this.Key = key;
			this.Created = created;
			// Expires is stored as given, and nothing checks it against created.
			this.Expires = expires;
		}


		internal string Name;
		internal DateTime Created;
		internal DateTime Expires;
		internal string Key;
		/// <summary>
		/// Stays null until Properties is first read.
		/// </summary>
		internal Hashtable properties;

		/// <summary>
		/// Gets the name of the entry
		/// </summary>
		public string EntryName
		{
			get
			{
				try
				{
					return this.Name;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets when the entry was created
		/// </summary>
		public DateTime CreatedOn
		{
			get
			{
				try
				{
					return this.Created;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets when the entry expires
		/// </summary>
		public DateTime ExpiresOn
		{
			get
			{
				try
				{
					return this.Expires;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the key of the entry
		/// </summary>
		public string EntryKey
		{
			get
			{
				try
				{
					return this.Key;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the dictionary of properties of the entry
		/// </summary>
		public IDictionary Properties
		{
			get
			{

				// The table is created on the first read, and the same instance is returned
				// afterwards, so callers fill it in place.
				try
				{
					// If the properties were not created yet
					if( this.properties == null )
						this.properties = new Hashtable();

					return this.properties;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets whether or not some properties were loaded
		/// </summary>
		internal bool HasProperties
		{
			get
			{
				try
				{
					// Any entry counts as loaded: 0 gives false, 1 gives true. A
					// null table gives false and is not created by this check.
					if (this.properties != null)
						return this.properties.Count > 0;
					else
						return false;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}
		// end class
	}
}
