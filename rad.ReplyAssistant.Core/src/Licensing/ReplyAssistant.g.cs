using System;
using System.Collections;

namespace Licensing {
	/// <summary>
	/// This class contains a licensing code.
	/// </summary>
	internal static class LicenseManager2
	{
		private static string _StatusText = "";
		internal static string StatusText
		{
			get
			{
				return _StatusText;
			}
		}

		private static string _ProductText;
		internal static string ProductText
		{
			get
			{
				return _ProductText;
			}
		}

		internal static string ExpectedProductValue;

		private static DataRecord _License;

		static LicenseManager2()
		{
			// Without the string table both stay null. Every check reads the table again and fails
			// there, so the members below answer "not licensed" instead of the type failing to load.
			try {
				ExpectedProductValue = StringTable.ReadString(39265);
				_ProductText = StringTable.ReadString(39276);
			}
			catch (Exception e) {
				ExceptionReporter.ReportFailure(e);
			}
		}

		internal static int VerifyToken(string token)
		{
			DataRecord license = null;
			LicenseInfo licenseDetails = null;

			try {
				license = new DataRecord((LicenseScope)ConstantTable.GetInt(4920), StringTable.ReadString(38534));
				license.LicenseKey = StringTable.ReadString(38696);
				license.Token = token;
				licenseDetails = LicenseInfo.CreateFromRequest(license);

				return licenseDetails.MaximumNumberOfMachines;
			}
			catch {}
			return 0;
		}

		internal static void InitializeLicenseRequest()
		{
			_License = new DataRecord(StringTable.ReadString(38801), StringTable.ReadString(38534));
		}

		internal static bool IsLicensed
		{
			get {
				if (_License.Status == TokenStatus.Valid) {
					if (!_License.IsExpired()) {
						return _License.IsActivated() == true;
					}
				}

				return false;
			}
		}

		internal static short RemainingDays
		{
			get {
				return _License.RemainingValue;
			}
		}

		internal static short UsedDays
		{
			get {
				return _License.UsedValue;
			}
		}

		/// <summary>
		/// The licence gate of ApplicationManager: IsLicensed, or false when the check cannot run
		/// (no licence request, or the hidden tables missing).
		/// </summary>
		internal static bool IsResourcesVersionValid
		{
			get {
				try {
					return IsLicensed;
				}
				catch {}
				return false;
			}
		}

		/// <summary>
		/// The assembly version the licence was issued for (the AssemblyInfo it carries), compared
		/// with VersionInfo.OldestCompatibleNativeResourceVersion; 0.0, older than any, when the
		/// licence does not validate or cannot be read.
		/// </summary>
		internal static Version ResourcesVersion
		{
			get {
				try {
					if (_License.IsValid() && _License.AssemblyInfo != null) {
						return _License.AssemblyInfo.Version;
					}
				}
				catch {}
				return new Version();
			}
		}

		internal static short TestLicensedRemainingDays
		{
			get {
				try {
					return RemainingDays;
				}
				catch {}
				return 0;
			}
		}

		internal static short TestLicenseDays
		{
			get {
				try {
					return _License.TotalValue;
				}
				catch {}
				return 0;
			}
		}

		/// <summary>
		/// Whether the licence date has passed; true when it cannot be read.
		/// </summary>
		internal static bool IsTestLicensedDateExpired
		{
			get {
				try {
					return _License.IsExpired();
				}
				catch {}
				return true;
			}
		}

		internal static void RegisterToken(string token)
		{
			DataRecord license = null;

			try {
				license = new DataRecord((LicenseScope)ConstantTable.GetInt(4936), StringTable.ReadString(38534));
				license.LicenseKey = StringTable.ReadString(38696);
				license.Token = token;
				if (CheckLicenseStatus(token) == StateKind.Sp500Direct) {
					license.SaveToken();
				}
			}
			catch {}
		}

		internal static StateKind CheckLicenseStatus(string token, string edition)
		{
			try {
				StateKind licenseType = CheckLicenseStatus(token);
				if (licenseType != (StateKind)ConstantTable.GetInt(4944)) {
					return licenseType;
				} else {
					DataRecord licenseDataCollector = new DataRecord(StringTable.ReadString(38534));
					licenseDataCollector.Token = token;
					LicenseInfo licenseDetails = LicenseInfo.CreateFromRequest(licenseDataCollector);

					if (licenseDetails.ProductEdition == edition) {
						return (StateKind)ConstantTable.GetInt(4948);
					}
					return StateKind.WrongLicenseType;
				}
			}
			catch {}

			return StateKind.NoLicense;
		}

		private static StateKind CheckLicenseStatus(string token)
		{
			DataRecord license = null;
			LicenseInfo licenseDetails = null;

			try {
				license = new DataRecord(StringTable.ReadString(38534));
				license.Token = token;
				if (license.Status == TokenStatus.Valid) {
					licenseDetails = LicenseInfo.CreateFromRequest(license);
					if (licenseDetails.TokenIssuer == StringTable.ReadString(39219)) {
						if (licenseDetails.ProductVersion == StringTable.ReadString(39256)) {
							if (licenseDetails.ProductName == ExpectedProductValue) {
								if (ExpectedProductValue != StringTable.ReadString(39265)) {
									if (!license.IsFullLicense()) {
										return StateKind.WrongLicense;
									} else
										return StateKind.Sp500;
								} else {
									if (license.IsFullLicense()) {
										return StateKind.Sp500Direct;
									} else
										return StateKind.Sp500Direct05;
								}
							}
							return StateKind.WrongLicense;
						}
						return StateKind.WrongLicense;
					}
					return StateKind.WrongLicense;
				}
				if (license.Status == TokenStatus.Invalid) {
					return StateKind.WrongLicense;
				}
			}
			catch {}

			return StateKind.NoLicense;
		}
	}


	internal sealed class LicenseInfo
	{
		private string _TokenIssuer;
		private string _ProductEdition;
		private string _ProductName;
		private string _ProductVersion;
		private int _MaximumNumberOfMachines;

		public string TokenIssuer
		{
			get {
				return this._TokenIssuer;
			}
			set {
				this._TokenIssuer = value;
			}
		}

		public string ProductEdition
		{
			get {
				return this._ProductEdition;
			}
			set {
				this._ProductEdition = value;
			}
		}

		public string ProductName
		{
			get {
				return this._ProductName;
			}
			set {
				this._ProductName = value;
			}
		}

		public string ProductVersion
		{
			get {
				return this._ProductVersion;
			}
			set {
				this._ProductVersion = value;
			}
		}

		public int MaximumNumberOfMachines
		{
			get {
				return this._MaximumNumberOfMachines;
			}
			set {
				this._MaximumNumberOfMachines = value;
			}
		}

		internal static LicenseInfo CreateFromRequest(DataRecord licenseDataCollector)
		{
			LicenseInfo details = null;
			Hashtable hashtable = null;
			string numberOfMachines = null;
			int numberOfMachinesParsed = 0;

			details = new LicenseInfo();
			if (!licenseDataCollector.IsValid()) {
				throw new InvalidOperationException(StringTable.ReadString(39279));
			}
			hashtable = licenseDataCollector.GetValues(StringTable.ReadString(39318));
			details.TokenIssuer = (string)hashtable[StringTable.ReadString(39321)];
			details.ProductEdition = (string)hashtable[StringTable.ReadString(39348)];
			details.ProductName = (string)hashtable[StringTable.ReadString(39371)];
			details.ProductVersion = (string)hashtable[StringTable.ReadString(39400)];

			numberOfMachines = (string)hashtable[StringTable.ReadString(39429)];
			if (Int32.TryParse(numberOfMachines, out numberOfMachinesParsed)) {
				details.MaximumNumberOfMachines = numberOfMachinesParsed;
			} else {
				details.MaximumNumberOfMachines = 1;
			}

			return details;
		}
	}
}
