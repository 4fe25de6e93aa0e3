/*
 * Computes the record's status by running a series of checks, each of which ORs a failure bit into
 * ErrorKey, and returns the accumulated value. Most checks are switched on or off by masking Flags
 * with values from ConstantTable. Some checks also start worker threads, a named native event or
 * PeriodicTimer instances, and store them in fields that the class's stop and close helpers
 * manage. Exceptions from individual checks are stored in Errors under a status key and the method
 * carries on. An exception escaping the whole block is sent to ExceptionReporter along with every
 * local, and then rethrown.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Licensing
{
	internal sealed partial class DataRecord
	{
		// Methods
		internal RecordStatus ComputeStatus()
		{
			// These locals are declared before the outer try so the outer catch can pass their
			// current values to ExceptionReporter.
			Exception moduleError = null;
			Exception eventSinkError = null;
			Exception primaryTimerError = null;
			int num = 0;
			int firstInterval = 0;
			int repeatInterval = 0;
			Exception limitError = null;
			Exception generalError = null;
			RecordStatus earlyResult = default(RecordStatus);
			DateTime timestamp = default(DateTime);
			try
			{
				try
				{
					// Resets ErrorKey to a starting value. Every later step ORs bits into it, so
					// it must be reset first or bits from an earlier call would carry over.
					this.ErrorKey = (RecordStatus)ConstantTable.GetInt(21831);
					// A failed TryValidate returns at once with one bit added, so no threads,
					// timers or later checks run.
					if (!this.TryValidate())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21835));
						earlyResult = this.ErrorKey;
						return earlyResult;
					}
					// Each gate follows the same pattern: Flags is masked with one table value and
					// compared with another, and the check runs only when they differ.
					if (((int)this.Flags & ConstantTable.GetInt(21839)) != ConstantTable.GetInt(21843))
					{
						// If the record is revoked and the secondary worker is enabled but not
						// running, that worker starts and Refresh is skipped. Otherwise Refresh
						// runs first.
						if (this.IsRevoked() && this.SecondaryEnabled && !this.IsSecondaryRunning())
						{
							// Whether the event starts signaled depends on whether the table value
							// is nonzero.
							this.secondaryReady = new ManualResetEvent(ConstantTable.GetInt(21847) != 0);
							this.monitorThread = new Thread(new ThreadStart(this.SecondaryWorker));
							this.monitorThread.Start();
						}
						else
						{
							this.Refresh();
							// The worker checks after Refresh run only while this ErrorKey bit is
							// clear.
							if (((int)this.ErrorKey & ConstantTable.GetInt(21851)) == 0)
							{
								// The primary worker starts only when Attempts is strictly greater
								// than the table threshold.
								if (this.IsBlocked() && this.PrimaryEnabled && this.Attempts > ConstantTable.GetInt(21855))
								{
									this.primaryReady = new ManualResetEvent(ConstantTable.GetInt(21859) != 0);
									this.primaryThread = new Thread(new ThreadStart(this.PrimaryWorker));
									this.primaryThread.Start();
								}
								// The same revocation test is evaluated again after Refresh.
								// IsSecondaryRunning keeps a second monitor thread from being
								// created.
								if (this.IsRevoked() && this.SecondaryEnabled && !this.IsSecondaryRunning())
								{
									this.secondaryReady = new ManualResetEvent(ConstantTable.GetInt(21863) != 0);
									this.monitorThread = new Thread(new ThreadStart(this.SecondaryWorker));
									this.monitorThread.Start();
								}
							}
						}
					}
					if (this.CheckState())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21867));
					}
					if (((int)this.Flags & ConstantTable.GetInt(21871)) != ConstantTable.GetInt(21875))
					{
						this.RunCompatibilityCheck();
					}
					if (((int)this.Flags & ConstantTable.GetInt(21879)) != ConstantTable.GetInt(21883))
					{
						if (!this.VerifyMachine())
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21887));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(21891)) != ConstantTable.GetInt(21895))
					{
						// Uses local time. The bit is set only when the time is strictly past
						// ExpiresAt, so an exactly equal time passes.
						if (System.DateTime.Now > this.ExpiresAt)
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21899));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(21903)) != ConstantTable.GetInt(21907))
					{
						// The first test compares the usage mode's integer value with a table
						// value. The second compares it directly with LicenseUsageMode.Runtime.
						// Each test also requires its own Flags bit pattern.
						if ((int)LicenseManager.UsageMode == ConstantTable.GetInt(21911) && ((int)this.Flags & ConstantTable.GetInt(21915)) == ConstantTable.GetInt(21919))
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21923));
						}
						if (LicenseManager.UsageMode == LicenseUsageMode.Runtime && ((int)this.Flags & ConstantTable.GetInt(21927)) == ConstantTable.GetInt(21931))
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21935));
						}
					}
					// A failure in ModuleInfo.Initialize is recorded but does not stop the method,
					// so the checks below still read ModuleInfo's properties.
					try
					{
						if (((int)this.Flags & ConstantTable.GetInt(21939)) != ConstantTable.GetInt(21943))
						{
							this.ModuleInfo.Initialize();
						}
					}
					catch (Exception exception)
					{
						moduleError = exception;
						this.Errors[(RecordStatus)ConstantTable.GetInt(21947)] = moduleError;
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21951));
					}
					if (((int)this.Flags & ConstantTable.GetInt(21955)) != ConstantTable.GetInt(21959))
					{
						if (this.ModuleInfo.IsRestricted)
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21963));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(21967)) != ConstantTable.GetInt(21971))
					{
						// The bit is set when Count is greater than MinCount; for example, Count 5
						// and MinCount 3 set it, while 3 and 3 do not.
						if (this.ModuleInfo.Count > this.MinCount)
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21975));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(21979)) != ConstantTable.GetInt(21983))
					{
						if (this.ModuleInfo.BuildLevel > this.Build)
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21987));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(21991)) != ConstantTable.GetInt(21995))
					{
						if (this.ModuleInfo.PatchLevel > this.Patch)
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(21999));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(22003)) != ConstantTable.GetInt(22007))
					{
						try
						{
							// Opens a native event whose name is a table string followed by
							// LicenseKeyValue, then waits on it with a table timeout. A timeout
							// and an exception both close the handle and set a bit.
							this.eventSink = new NativeEventHandle(this.DepthCode, this.DepthCode, StringTable.ReadString(109931) + this.LicenseKeyValue);
							if (!this.eventSink.WaitOne(ConstantTable.GetInt(22011), ConstantTable.GetInt(22015) != 0))
							{
								this.CloseEventSink(ConstantTable.GetInt(22019) != 0);
								this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22023));
							}
						}
						catch (Exception exception2)
						{
							eventSinkError = exception2;
							this.CloseEventSink(ConstantTable.GetInt(22027) != 0);
							this.Errors[(RecordStatus)ConstantTable.GetInt(22031)] = eventSinkError;
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22035));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(22039)) != ConstantTable.GetInt(22043))
					{
						try
						{
							// The first interval is RankCode multiplied by two table factors and
							// cast to uint. If construction fails, StopPrimaryTimer tears down
							// whatever part of the timer exists.
							this.primaryTimer = new PeriodicTimer((uint)(this.RankCode * ConstantTable.GetInt(22047) * ConstantTable.GetInt(22051)), (uint)ConstantTable.GetInt(22055), new EventHandler(this.OnPrimaryTimer));
						}
						catch (Exception exception3)
						{
							primaryTimerError = exception3;
							this.StopPrimaryTimer();
							this.Errors[(RecordStatus)ConstantTable.GetInt(22059)] = primaryTimerError;
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22063));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(22067)) != ConstantTable.GetInt(22071))
					{
						try
						{
							// The remaining count is Limit minus UsedCount; for example, Limit 10
							// and UsedCount 10 give 0. At or below the table threshold, the bit is
							// set and no timer is created.
							num = this.Limit - this.ModuleInfo.UsedCount;
							if (num <= ConstantTable.GetInt(22075))
							{
								this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22079));
							}
							else
							{
								// The first interval and the repeat interval both come from the
								// same BuildNumber value, so they are equal whenever their table
								// multipliers are equal.
								firstInterval = BuildNumber;
								repeatInterval = BuildNumber;
								this.lastChecked = new PeriodicTimer((uint)(firstInterval * ConstantTable.GetInt(22083) * ConstantTable.GetInt(22087)), (uint)(repeatInterval * ConstantTable.GetInt(22091) * ConstantTable.GetInt(22095)), new EventHandler(this.OnLastCheckedTimer));
							}
						}
						catch (Exception exception4)
						{
							limitError = exception4;
							this.StopLastCheckedTimer();
							this.Errors[(RecordStatus)ConstantTable.GetInt(22099)] = limitError;
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22103));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(22107)) != ConstantTable.GetInt(22111) && !this.CheckLanguage())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22115));
					}
					if (((int)this.Flags & ConstantTable.GetInt(22119)) != ConstantTable.GetInt(22123) && !this.CheckRights())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22127));
					}
					if (((int)this.Flags & ConstantTable.GetInt(22131)) != ConstantTable.GetInt(22135) && !this.CheckRegistry())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22139));
					}
					if (((int)this.Flags & ConstantTable.GetInt(22143)) != ConstantTable.GetInt(22147))
					{
						if (NativeMethods3.IsDebuggerDetected())
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22151));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(22155)) != ConstantTable.GetInt(22159) && !this.CheckPasswordLimit())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22163));
					}
					if (((int)this.Flags & ConstantTable.GetInt(22167)) != ConstantTable.GetInt(22171))
					{
						// Adds a table-supplied number of hours to CreatedAt and compares the
						// result with now as file times. If the shifted creation time is still
						// ahead of the clock, the bit is set.
						timestamp = this.CreatedAt.AddHours(ConstantTable.GetDouble(22175));
						long createdTime = timestamp.ToFileTime();
						timestamp = DateTime.Now;
						if (createdTime > timestamp.ToFileTime())
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22183));
						}
					}
					if (((int)this.Flags & ConstantTable.GetInt(22187)) != ConstantTable.GetInt(22191) && !this.CheckExpiration())
					{
						this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22195));
					}
					// This gate reads Configuration instead of Flags and only tests for a nonzero
					// result.
					if (((int)this.Configuration & ConstantTable.GetInt(22199)) != 0)
					{
						// A true result from RunSelfCheck is treated as a failure and sets a bit.
						if (this.RunSelfCheck())
						{
							this.ErrorKey = (RecordStatus)((int)this.ErrorKey | ConstantTable.GetInt(22203));
						}
					}
					// StatusMonitor is initialized last, and only when no earlier step threw out
					// of the inner try.
					this.StatusMonitor.Initialize();
				}
				catch (Exception exception6)
				{
					// Unlike the per-check catches, this one overwrites ErrorKey instead of ORing
					// into it, so bits gathered earlier are discarded.
					generalError = exception6;
					this.Errors[(RecordStatus)ConstantTable.GetInt(22207)] = generalError;
					this.ErrorKey = (RecordStatus)ConstantTable.GetInt(22211);
				}
				// The result is also left in ErrorKey for other members to read.
				return this.ErrorKey;
			}
			catch (Exception exception5)
			{
				// This catch is reached when the inner catch handler itself throws. Every local is
				// packed into an array at table-given indexes for the report.
				object[] objArray1 = new object[ConstantTable.GetInt(22215)];
				objArray1[ConstantTable.GetInt(22219)] = this;
				objArray1[ConstantTable.GetInt(22223)] = moduleError;
				objArray1[ConstantTable.GetInt(22227)] = eventSinkError;
				objArray1[ConstantTable.GetInt(22231)] = primaryTimerError;
				objArray1[ConstantTable.GetInt(22235)] = num;
				objArray1[ConstantTable.GetInt(22239)] = firstInterval;
				objArray1[ConstantTable.GetInt(22243)] = repeatInterval;
				objArray1[ConstantTable.GetInt(22247)] = limitError;
				objArray1[ConstantTable.GetInt(22251)] = generalError;
				objArray1[ConstantTable.GetInt(22255)] = earlyResult;
				objArray1[ConstantTable.GetInt(22259)] = timestamp;
				ExceptionReporter.Report(exception5, objArray1);
				// A bare throw rethrows the exception while keeping its original stack trace.
				throw;
			}
		}

		/// <summary>
		/// NoInlining keeps this method as its own stack frame.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool RunSelfCheck()
		{
			try
			{
				// Any exception from ProbeEnvironment is swallowed, and the method then returns a
				// fixed result taken from the table.
				return this.ProbeEnvironment();
			}
			catch
			{
			}
			return ConstantTable.GetInt(22335) != 0;
		}
	}
}
