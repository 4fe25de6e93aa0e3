using System;
using System.Collections;
using System.Net;
using System.Reflection;

namespace Licensing
{
	/// <summary>
	/// Members the other parts use but none of them defines. Where the parts show what a member
	/// does, it does that. What lives only in the licensing runtime that is not in the sources (the
	/// licence store, the licence text, the online and environment checks, the members under
	/// hashed names) refuses, so every check through it ends unlicensed.
	/// </summary>
	internal sealed partial class DataRecord
	{
		internal string FirstScopeValue;

		internal string SecondScopeValue;

		internal string ThirdScopeValue;

		private Counters counters;

		public LicenseScope Scope
		{
			get
			{
				return LicenseMode;
			}
			set
			{
				LicenseMode = value;
			}
		}

		/// <summary>
		/// The failure bits of a full check; none set (TokenStatus.Valid) means it passed.
		/// </summary>
		public RecordStatus Status
		{
			get
			{
				return ComputeStatus();
			}
		}

		public Exception GetStatusException(RecordStatus status)
		{
			return Errors[status] as Exception;
		}

		/// <summary>
		/// The run time allowed and used: the primary timer runs for Rank periods, and Elapsed
		/// counts from its start. RemainingValue is the difference.
		/// </summary>
		internal short TotalValue
		{
			get
			{
				return Rank;
			}
		}

		internal short UsedValue
		{
			get
			{
				return Elapsed;
			}
		}

		/// <summary>
		/// The expiry date has passed. An unset date (MaxValue) never expires.
		/// </summary>
		public bool IsExpired()
		{
			return DateTime.Now > ExpirationDate;
		}

		public bool IsActivated()
		{
			TryValidate();
			return isRegistered;
		}

		public bool IsFullLicense()
		{
			return !IsTrial;
		}

		/// <summary>
		/// The usage counters, kept by the record's TrialState (dropped with it when the key
		/// changes).
		/// </summary>
		private Counters Counters
		{
			get
			{
				if (tracker == null)
				{
					tracker = new TrialState(this);
					counters = null;
				}
				if (counters == null)
				{
					counters = new Counters(tracker);
				}
				return counters;
			}
		}

		private Counters ModuleInfo
		{
			get
			{
				return Counters;
			}
		}

		private Listener StatusMonitor
		{
			get
			{
				if (listener == null)
				{
					listener = new Listener();
				}
				return listener;
			}
		}

		internal void SetProxyForRequest(HttpWebRequest request)
		{
			IWebProxy proxy = WebRequest.GetSystemWebProxy();
			proxy.Credentials = CredentialCache.DefaultCredentials;
			request.Proxy = proxy;
		}

		private bool IsSecondaryRunning()
		{
			return monitorThread != null && monitorThread.IsAlive;
		}

		private void CloseEventSink(bool dispose)
		{
			if (eventSink != null)
			{
				if (dispose)
				{
					eventSink.Close();
				}
				eventSink = null;
			}
		}

		private void StopPrimaryTimer()
		{
			if (primaryTimer != null)
			{
				primaryTimer.Dispose();
				primaryTimer = null;
			}
		}

		private void StopLastCheckedTimer()
		{
			if (lastChecked != null)
			{
				lastChecked.Dispose();
				lastChecked = null;
			}
		}

		/// <summary>
		/// The self-check RunSelfCheck runs: the strong-name probe on the host assembly; true means
		/// it failed. The probe needs the CLR hosting API of Windows; elsewhere it counts as failed.
		/// </summary>
		private bool ProbeEnvironment()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return true;
			}
			Assembly host = HostAssembly ?? typeof(DataRecord).Assembly;
			return !RuntimeProbe.IsVersionAvailable(host.Location);
		}

		#region Not in the sources

		// The rule that rejects a key.
		private bool IsRejectedKey(string key)
		{
			throw HiddenRuntime.NotAvailable("key rejection rule");
		}

		// The licence kind (trial or full) is part of the licence text.
		internal bool IsTrial
		{
			get
			{
				throw HiddenRuntime.NotAvailable("licence kind");
			}
		}

		// The fields of the licence text (issuer, edition, product, version, machines).
		public Hashtable GetValues(string name)
		{
			throw HiddenRuntime.NotAvailable("licence fields");
		}

		// The licence store; its place and format are in the string table.
		public void SaveToken()
		{
			throw HiddenRuntime.NotAvailable("licence store");
		}

		internal void Save(byte[] data)
		{
			throw HiddenRuntime.NotAvailable("licence store");
		}

		internal byte[] Load()
		{
			throw HiddenRuntime.NotAvailable("licence store");
		}

		// The online and environment checks of ComputeStatus.
		private bool PrimaryEnabled
		{
			get
			{
				throw HiddenRuntime.NotAvailable("online check");
			}
		}

		private bool SecondaryEnabled
		{
			get
			{
				throw HiddenRuntime.NotAvailable("online check");
			}
		}

		private void PrimaryWorker()
		{
			throw HiddenRuntime.NotAvailable("online check");
		}

		private void SecondaryWorker()
		{
			throw HiddenRuntime.NotAvailable("online check");
		}

		private void Refresh()
		{
			throw HiddenRuntime.NotAvailable("online check");
		}

		private bool CheckState()
		{
			throw HiddenRuntime.NotAvailable("state check");
		}

		private void RunCompatibilityCheck()
		{
			throw HiddenRuntime.NotAvailable("compatibility check");
		}

		private bool CheckLanguage()
		{
			throw HiddenRuntime.NotAvailable("language check");
		}

		private bool CheckRights()
		{
			throw HiddenRuntime.NotAvailable("rights check");
		}

		private bool CheckRegistry()
		{
			throw HiddenRuntime.NotAvailable("registry check");
		}

		private bool CheckPasswordLimit()
		{
			throw HiddenRuntime.NotAvailable("password limit check");
		}

		private bool CheckExpiration()
		{
			throw HiddenRuntime.NotAvailable("expiration check");
		}

		// What happens when the run time (Rank) or the usage interval has passed.
		private void OnPrimaryTimer(object sender, EventArgs e)
		{
			throw HiddenRuntime.NotAvailable("run time handler");
		}

		private void OnLastCheckedTimer(object sender, EventArgs e)
		{
			throw HiddenRuntime.NotAvailable("usage interval handler");
		}

		// The steps of Dispose(bool), kept under hashed names.
		private void c7b458ec1f06bc5e458efc9794198d079(bool value)
		{
			throw HiddenRuntime.NotAvailable(nameof(c7b458ec1f06bc5e458efc9794198d079));
		}

		private void c74a8be6fa449d138b89ea96031f919d8()
		{
			throw HiddenRuntime.NotAvailable(nameof(c74a8be6fa449d138b89ea96031f919d8));
		}

		private void c8eb6c7a53dee45cef2e1acb452e7c5a5()
		{
			throw HiddenRuntime.NotAvailable(nameof(c8eb6c7a53dee45cef2e1acb452e7c5a5));
		}

		private void ca8410c77856c738342e8f1f587e7b73e()
		{
			throw HiddenRuntime.NotAvailable(nameof(ca8410c77856c738342e8f1f587e7b73e));
		}

		private void c85ef1d1de91660be1a31be4b0c31bdbb(bool value)
		{
			throw HiddenRuntime.NotAvailable(nameof(c85ef1d1de91660be1a31be4b0c31bdbb));
		}

		private void cf7296a1b9c2f16c3467ff2bb1ecdd315()
		{
			throw HiddenRuntime.NotAvailable(nameof(cf7296a1b9c2f16c3467ff2bb1ecdd315));
		}

		// Hashed name: the source of EffectiveDate.
		private static class c86bb6d76c4a3576f9acbba0d440a0497
		{
			internal static DateTime EffectiveDate
			{
				get
				{
					throw HiddenRuntime.NotAvailable(nameof(c86bb6d76c4a3576f9acbba0d440a0497));
				}
			}
		}

		#endregion
	}
}
