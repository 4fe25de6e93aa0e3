/*
 * Holds one license record: the key, the fields decoded from it, and a cached validation outcome,
 * in a class exposed to COM. Setting LicenseKey normalizes the key, clears the token, tracker,
 * last result and errors, then runs TryValidate, and calls ResetState if that fails. TryValidate
 * calls Validate only while ValidationState is Unknown, so later reads reuse the stored outcome
 * until something sets the state back to Unknown. The Level, Depth and Rank getters run
 * TryValidate before returning a field, and their setters keep a bit in Flags in step with the new
 * value. Most defaults come from ConstantTable lookups.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Licensing
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	[Guid("D5C6A29A-0399-46ad-880C-33F3A8A5B19F")]
	internal sealed partial class DataRecord
	{
		private const string LicenseSetErrorMessage = "Setting a license property is not allowed.";

		internal const int ProtocolVersion = 37;

		internal string LicenseKeyValue;

		internal string TitleText;

		internal byte[] KeyBytes;

		internal byte[] PayloadBytes;

		internal FlagSet Flags;

		internal LoadMode Session;

		internal ConfigurationData Configuration;

		internal ValidationResult ValidationState;

		internal bool IsConfigured;

		internal short LevelCode;

		internal short DepthCode;

		internal short RankCode;

		internal short Limit;

		internal short DelayValue;

		internal short MinCount;

		internal short Build;

		internal short Patch;

		internal byte[] Signature;

		internal BitMask Connection;

		internal DateTime CreatedAt;

		internal DateTime ExpiresAt;

		internal TimeSpan GracePeriod;

		internal string ProductCode;

		internal byte[] Checksum;

		private bool hashMachineName;

		internal Hashtable Errors;

		/// <summary>
		/// Shared by all instances and filled once by the static constructor, which also takes the
		/// array length from the table.
		/// </summary>
		private static byte[] keyMaterial;

		internal static int BuildNumber;

		private EventHandler stateChanged;

		private PeriodicTimer primaryTimer;

		private EventHandler validationChanged;

		private PeriodicTimer lastChecked;

		private NativeEventHandle eventSink;

		internal RecordStatus ErrorKey;

		private TrialState tracker;

		private ResultHolder lastResult;

		internal string LicenseOwner;

		private bool isRegistered;

		private byte[] sealedBlob;

		internal string ProductName;

		internal AssemblyRefComponents Metadata;

		internal AssemblyName AssemblyInfo;

		internal Assembly HostAssembly;

		internal LicenseScope LicenseMode;

		internal string Company;

		internal string Email;

		internal string Address;

		internal string Phone;

		private PriorityLevel cacheStore;

		internal string Token;

		internal string Salt;

		internal string Digest;

		private Listener listener;

		internal int Attempts;

		private ManualResetEvent primaryReady;

		private Thread primaryThread;

		private DateTime nextCheck;

		private EventHandler checkCompleted;

		private ManualResetEvent secondaryReady;

		private Thread monitorThread;

		internal byte[] EncryptedPayload;

		/// <summary>
		/// Chains to the parameterless constructor, so all defaults and ResetState are in place
		/// before Product is assigned.
		/// </summary>
		public DataRecord(string product)
			: this()
		{
			Product = product;
		}

		/// <summary>
		/// Product is assigned before LicenseKey, so it is already set when the LicenseKey setter
		/// runs validation.
		/// </summary>
		public DataRecord(string licenseKey, string product)
			: this(product)
		{
			LicenseKey = licenseKey;
		}

		public DataRecord(LicenseScope scope, string product)
			: this(scope, string.Empty, product)
		{
		}

		/// <summary>
		/// scopeValue goes into whichever of the three slots has a table value equal to scope. If
		/// none match, scopeValue is not stored, though Scope and Product still are.
		/// </summary>
		public DataRecord(LicenseScope scope, string scopeValue, string product)
			: this()
		{
			Scope = scope;
			if ((int)scope == ConstantTable.GetInt(26175))
			{
				FirstScopeValue = scopeValue;
			}
			if ((int)scope == ConstantTable.GetInt(26179))
			{
				SecondScopeValue = scopeValue;
			}
			if ((int)scope == ConstantTable.GetInt(26183))
			{
				ThirdScopeValue = scopeValue;
			}
			Product = product;
		}

		/// <summary>
		/// IsConfigured is set before ResetState is called at the end. ResetState returns at once
		/// when IsConfigured is true, so this value decides whether the remaining fields get their
		/// reset defaults.
		/// </summary>
		public DataRecord()
		{
			PayloadBytes = null;
			Session = (LoadMode)(ConstantTable.GetInt(26187));
			Configuration = (ConfigurationData)(ConstantTable.GetInt(26191));
			IsConfigured = (ConstantTable.GetInt(26195)) != 0;
			hashMachineName = (ConstantTable.GetInt(26199)) != 0;
			Errors = new Hashtable();
			LicenseOwner = null;
			isRegistered = (ConstantTable.GetInt(26203)) != 0;
			Metadata = (AssemblyRefComponents)(ConstantTable.GetInt(26207));
			LicenseMode = (LicenseScope)(ConstantTable.GetInt(26211));
			Company = string.Empty;
			Email = string.Empty;
			Address = string.Empty;
			Phone = string.Empty;
			cacheStore = (PriorityLevel)(ConstantTable.GetInt(26215));
			Salt = string.Empty;
			Attempts = (ConstantTable.GetInt(26219));
			ErrorKey = (RecordStatus)(ConstantTable.GetInt(26223));
			ValidationState = (ValidationResult)(ConstantTable.GetInt(26227));
			ResetState();
			TitleText = string.Empty;
		}

		/// <summary>
		/// Runs once per type, before any instance is created, and loads keyMaterial and
		/// BuildNumber from the constant table.
		/// </summary>
		static DataRecord()
		{
			byte[] material = new byte[(ConstantTable.GetInt(26231))];
			ConstantTable.ReadBytes(material, 26235);
			keyMaterial = material;
			BuildNumber = (ConstantTable.GetInt(26244));
		}

		/// <summary>
		/// Returns without change when IsConfigured is true, so a configured record keeps its
		/// fields. Otherwise it clears signatures, checksums, payloads and the product code, opens
		/// the date window from MinValue to MaxValue, and reloads the numeric fields from the
		/// table. If any step throws, the exception is reported with the local checksum and then
		/// rethrown.
		/// </summary>
		internal void ResetState()
		{
			// Declared outside the try so the catch block can pass it to the reporter. It is null
			// at every point where a throw can happen.
			byte[] checksum = default(byte[]);
			try
			{
				if (IsConfigured)
				{
					return;
				}
				Connection = (BitMask)(ConstantTable.GetInt(21055));
				Signature = null;
				CreatedAt = DateTime.MinValue;
				ExpiresAt = DateTime.MaxValue;
				nextCheck = DateTime.MaxValue;
				checksum = null;
				EncryptedPayload = null;
				Checksum = checksum;
				ProductCode = string.Empty;
				DelayValue = (short)(ConstantTable.GetInt(21059));
				MinCount = (short)(ConstantTable.GetInt(21063));
				Build = (short)(ConstantTable.GetInt(21067));
				Patch = (short)(ConstantTable.GetInt(21071));
				DepthCode = (short)(ConstantTable.GetInt(21075));
				RankCode = (short)(ConstantTable.GetInt(21079));
				Limit = (short)(ConstantTable.GetInt(21083));
				LevelCode = (short)(ConstantTable.GetInt(21087));
				Flags = (FlagSet)(uint)(ConstantTable.GetInt(21091));
				Session = (LoadMode)(ConstantTable.GetInt(21095));
				Configuration = (ConfigurationData)(ConstantTable.GetInt(21099));
				PayloadBytes = null;
				Digest = null;
				GracePeriod = default(TimeSpan);
				Attempts = (ConstantTable.GetInt(21103));
				AssemblyInfo = null;
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportLoadException(e, this, checksum);
				throw;
			}
		}

		public string LicenseKey
		{
			get
			{
				try
				{
					return LicenseKeyValue;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					// Rejected keys throw before any field changes, so the previous key and its
					// cached state are kept.
					if (IsRejectedKey(value))
					{
						throw new Exception(StringTable.ReadString(108950));
					}
					// The normalized form is stored, so the getter can return a different string
					// from the one that was assigned.
					LicenseKeyValue = ArrayChecks.NormalizeKey(value);
					Token = null;
					ErrorKey = (RecordStatus)(ConstantTable.GetInt(21107));
					ValidationState = (ValidationResult)(ConstantTable.GetInt(21111));
					tracker = null;
					lastResult = null;
					Dispose();
					Errors.Clear();
					// A failed validation resets the decoded fields, unless the record is
					// configured, in which case ResetState leaves them as they are.
					if (!TryValidate())
					{
						ResetState();
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		/// <summary>
		/// Clears the same cached state as the LicenseKey setter but keeps the key and does not
		/// validate again. Validation only runs again on a later TryValidate if the table value
		/// given to ValidationState here is Unknown.
		/// </summary>
		public void ClearCache()
		{
			try
			{
				Dispose();
				Token = null;
				ErrorKey = (RecordStatus)(ConstantTable.GetInt(21115));
				ValidationState = (ValidationResult)(ConstantTable.GetInt(21119));
				tracker = null;
				lastResult = null;
				Errors.Clear();
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportDisposeFailure(e, this);
				throw;
			}
		}

		public string Title
		{
			get
			{
				try
				{
					return TitleText;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					TitleText = value;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool IsValid()
		{
			try
			{
				return TryValidate();
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportDisposeFailure(e, this);
				throw;
			}
		}

		/// <summary>
		/// The bool from Validate picks one of two table values for ValidationState. A non-empty
		/// message is then stored in Errors under a status key. If Validate throws, the exception
		/// is kept in Errors and a third state value is set instead of propagating. The result is
		/// true only when the state equals a table value, so a stored failure state is reported the
		/// same way on every later call.
		/// </summary>
		internal bool TryValidate()
		{
			string message = default(string);
			Exception failure = default(Exception);
			try
			{
				if (ValidationState == ValidationResult.Unknown)
				{
					try
					{
						message = null;
						int result;
						if (!Validate(ref message))
						{
							result = ConstantTable.GetInt(21123);
						}
						else
						{
							result = ConstantTable.GetInt(21127);
						}
						ValidationState = (ValidationResult)(result);
						// A null or empty message adds nothing to Errors. An entry already under
						// that key from an earlier run stays unless Errors was cleared.
						if (message != null && message.Length != 0)
						{
							Errors[(RecordStatus)(ConstantTable.GetInt(21131))] = new Exception(message);
						}
					}
					catch (Exception ex)
					{
						failure = ex;
						ValidationState = (ValidationResult)(ConstantTable.GetInt(21135));
						Errors[(RecordStatus)(ConstantTable.GetInt(21139))] = failure;
					}
				}
				return (int)ValidationState == (ConstantTable.GetInt(21143));
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportEventException(e, this, message, failure);
				throw;
			}
		}

		public short Level
		{
			get
			{
				try
				{
					TryValidate();
					return LevelCode;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			// Only a configured record accepts a value; otherwise InvalidOperationException is
			// thrown and LevelCode is unchanged. A value at or below the table threshold clears
			// its Flags bit with an AND mask, and any higher value sets it with an OR mask.
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					LevelCode = value;
					if (LevelCode <= (ConstantTable.GetInt(21147)))
					{
						Flags = (FlagSet)(uint)((int)((uint)Flags) & (ConstantTable.GetInt(21151)));
						return;
					}
					Flags = (FlagSet)(uint)((int)((uint)Flags) | (ConstantTable.GetInt(21155)));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool IsLevelSet
		{
			get
			{
				try
				{
					TryValidate();
					// Flags is masked and compared with a table value, and that 0 or 1 is compared
					// with another table value. Depending on that last value, the result is either
					// the match itself or its inverse.
					return (((((int)((uint)Flags) & (ConstantTable.GetInt(21159))) == (ConstantTable.GetInt(21163))) ? 1 : 0) == (ConstantTable.GetInt(21167)));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public short Depth
		{
			get
			{
				try
				{
					TryValidate();
					return DepthCode;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					DepthCode = value;
					// The bit is set only when DepthCode lies strictly between two table bounds. A
					// value equal to either bound clears it.
					if (DepthCode <= (ConstantTable.GetInt(21171)) || DepthCode >= (ConstantTable.GetInt(21175)))
					{
						Flags = (FlagSet)(uint)((int)((uint)Flags) & (ConstantTable.GetInt(21179)));
						return;
					}
					Flags = (FlagSet)(uint)((int)((uint)Flags) | (ConstantTable.GetInt(21183)));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool IsDepthValid
		{
			get
			{
				try
				{
					TryValidate();
					// Uses the same mask-and-compare pattern as IsLevelSet, with its own table
					// values.
					return (((((int)((uint)Flags) & (ConstantTable.GetInt(21187))) == (ConstantTable.GetInt(21191))) ? 1 : 0) == (ConstantTable.GetInt(21195)));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public short Rank
		{
			get
			{
				try
				{
					TryValidate();
					return RankCode;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					RankCode = value;
					// Rank follows Depth: the bit is set only when the value lies strictly between
					// the two table bounds.
					if (RankCode <= (ConstantTable.GetInt(21199)) || RankCode >= (ConstantTable.GetInt(21203)))
					{
						Flags = (FlagSet)(uint)((int)((uint)Flags) & (ConstantTable.GetInt(21207)));
						return;
					}
					Flags = (FlagSet)(uint)((int)((uint)Flags) | (ConstantTable.GetInt(21211)));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool IsRankValid
		{
			get
			{
				try
				{
					TryValidate();
					// Uses the same mask-and-compare pattern as IsLevelSet, with the table values
					// for Rank.
					return (((((int)((uint)Flags) & (ConstantTable.GetInt(21215))) == (ConstantTable.GetInt(21219))) ? 1 : 0) == (ConstantTable.GetInt(21223)));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns a fixed table value when no primary timer exists or when the Flags test fails.
		/// </summary>
		public short Elapsed
		{
			get
			{
				try
				{
					TryValidate();
					if (primaryTimer == null)
					{
						return (short)(ConstantTable.GetInt(21227));
					}
					if (((int)((uint)Flags) & (ConstantTable.GetInt(21231))) != (ConstantTable.GetInt(21235)))
					{
						// Milliseconds since StartTick are found with an int subtraction, divided
						// by a table divisor, and cast to short, which keeps only the low 16 bits
						// of the quotient.
						return (short)((long)(Environment.TickCount - primaryTimer.StartTick) / (long)(ConstantTable.GetInt(21239)));
					}
					return (short)(ConstantTable.GetInt(21243));
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}
	}
}
