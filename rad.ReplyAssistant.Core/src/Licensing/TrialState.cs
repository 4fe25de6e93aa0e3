/*
 * Keeps a trial's start date, last-use date and three counters in memory and persists them to
 * Store as a fixed-layout byte record. The constructor reads nothing from Store; the first
 * property access goes through EnsureLoaded, which calls Load to fill the fields via Store.Load
 * and ReadBlob, or writes a first record via Save when the store returns null. The setters, Reset,
 * ApplyExtension and UpdateUsage write the fields back through BuildBlob and Store.Save.
 * IsRestricted caches in TrialStatus the outcome of IsClockValid, which compares the stored dates
 * with the system clock, and Load and UpdateUsage consult it to clear counters or skip counting.
 * Every default, limit, offset and flag value comes from ConstantTable.
 */
namespace Licensing
{
    internal sealed class TrialState
    {
        /// <summary>
        /// Shared by all instances; it is the initial last-usage date and the start date that
        /// ResetCounters writes.
        /// </summary>
        private static System.DateTime baseDate;
        private System.DateTime startDate;
        private System.DateTime lastUsageDate;
        /// <summary>
        /// Raised by UpdateUsage at most once per calendar day and lowered by ApplyExtension.
        /// </summary>
        private int dayCount;
        /// <summary>
        /// Raised by each unrestricted UpdateUsage call while below a table limit.
        /// </summary>
        private int usageCount;
        private int errorLevel;
        /// <summary>
        /// Supplies the blob in Load, receives it in Save, and its IsTrial flag decides whether
        /// IsClockValid compares dates at all.
        /// </summary>
        internal DataRecord Store;
        /// <summary>
        /// While false, the next EnsureLoaded call runs Load, and ReadBlob overwrites the fields
        /// with what Store holds.
        /// </summary>
        private bool isLoaded;
        internal bool IsTrialExtended;
        internal bool IsReminderDue;
        /// <summary>
        /// While this equals one table value, the next IsRestricted call replaces it with a value
        /// chosen by IsClockValid, so the clock check is not repeated unless that trigger value
        /// returns.
        /// </summary>
        internal int TrialStatus;

        /// <summary>
        /// Only assigns fields; Store is not touched until the first property access or method
        /// call.
        /// </summary>
        public TrialState(DataRecord store)
        {
            this.startDate = System.DateTime.Now;

            this.lastUsageDate = baseDate;
            this.dayCount = ConstantTable.GetInt(26624);
            this.usageCount = ConstantTable.GetInt(26628);
            this.errorLevel = ConstantTable.GetInt(26632);
            this.isLoaded = ConstantTable.GetInt(26636) != 0;
            this.IsTrialExtended = ConstantTable.GetInt(26640) != 0;
            this.IsReminderDue = ConstantTable.GetInt(26644) != 0;
            this.TrialStatus = ConstantTable.GetInt(26648);
            this.Store = store;
        }

        /// <summary>
        /// Lazy load used by every property; the flag is reassigned after Load because Load itself
        /// assigns it first.
        /// </summary>
        private void EnsureLoaded()
        {
            try
            {
                if (!this.isLoaded)
                {
                    this.Load();
                    this.isLoaded = ConstantTable.GetInt(26440) != 0;
                }
            }
            catch (System.Exception o)
            {
                // The exception is reported with this instance, then throw; rethrows it with its
                // original stack trace; the same pattern wraps each member below.
                ExceptionReporter.ReportDisposeFailure(o, this);
                throw;
            }
        }

        internal System.DateTime StartDate
        {
            get
            {
                try
                {
                    this.EnsureLoaded();
                    return this.startDate;
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportDisposeFailure(o, this);
                    throw;
                }
            }
        }

        internal System.DateTime LastUsageDate
        {
            get
            {
                try
                {
                    this.EnsureLoaded();
                    return this.lastUsageDate;
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportDisposeFailure(o, this);
                    throw;
                }
            }
        }

        internal int DayCount
        {
            get
            {
                try
                {
                    this.EnsureLoaded();
                    return this.dayCount;
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportDisposeFailure(o, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Loading first matters: if a not-yet-loaded instance took the value and a
                    // later getter triggered Load, ReadBlob would overwrite it with the stored
                    // value.
                    this.EnsureLoaded();
                    this.dayCount = value;
                    this.Save();
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportLoadException(o, this, value);
                    throw;
                }
            }
        }

        internal int UsageCount
        {
            get
            {
                try
                {
                    this.EnsureLoaded();
                    return this.usageCount;
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportDisposeFailure(o, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    this.EnsureLoaded();
                    this.usageCount = value;
                    this.Save();
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportLoadException(o, this, value);
                    throw;
                }
            }
        }

        internal int DaysSinceStart
        {
            get
            {
                System.TimeSpan duration = default(System.TimeSpan);
                int result = default(int);
                System.DateTime now = default(System.DateTime);

                try
                {
                    this.EnsureLoaded();

                    // Both sides are cut to midnight, so the result counts calendar days: a start
                    // of Monday 22:00 and a now of Wednesday 08:00 give 2 days, not 1. The
                    // difference is negative when the start date lies ahead.
                    now = System.DateTime.Now;
                    System.DateTime expiry = now.Date;
                    now = this.StartDate;
                    System.DateTime issueDate = now.Date;

                    duration = expiry - issueDate;

                    // This first value is replaced in both branches below; it only reaches the
                    // exception report if a later call throws.
                    result = ConstantTable.GetInt(26444);
                    // Inside the table range the day count is shifted by a table offset; outside
                    // it, including the negative case, one fixed table value is returned.
                    if ((duration.Days >= ConstantTable.GetInt(26448)) && (duration.Days <= ConstantTable.GetInt(26452)))
                    {
                        result = duration.Days + ConstantTable.GetInt(26460);
                    }
                    else
                    {
                        result = ConstantTable.GetInt(26456);
                    }

                    return result;
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportException(o, this, duration, result, now);
                    throw;
                }
            }
            set
            {
                System.DateTime now = default(System.DateTime);

                try
                {
                    this.EnsureLoaded();

                    now = System.DateTime.Now;
                    // Keeps the current time of day: value 5 at 14:00 on the 10th gives a start of
                    // 14:00 on the 5th. A negative value puts the start in the future, which
                    // IsClockValid then treats as a clock problem.
                    this.startDate = now.AddDays(-value);
                    this.Save();
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportEventException(o, this, value, now);
                    throw;
                }
            }
        }

        internal int ErrorLevel
        {
            get
            {
                try
                {
                    this.EnsureLoaded();
                    return this.errorLevel;
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportDisposeFailure(o, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    this.EnsureLoaded();
                    this.errorLevel = value;
                    this.Save();
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportLoadException(o, this, value);
                    throw;
                }
            }
        }

        public void Reset()
        {
            try
            {
                // Sets the fields without calling EnsureLoaded and leaves isLoaded as it is;
                // because Save writes them first, a later lazy Load reads this record back from
                // Store.
                this.startDate = System.DateTime.Now;
                this.lastUsageDate = baseDate;
                this.dayCount = ConstantTable.GetInt(26464);
                this.usageCount = ConstantTable.GetInt(26468);
                this.errorLevel = ConstantTable.GetInt(26472);

                // 保存
                this.Save();
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportDisposeFailure(o, this);
                throw;
            }
        }

        internal bool Save()
        {
            byte[] fileBytes = default(byte[]);

            try
            {
                // The returned flag is a table value, not the outcome of the store call; failures
                // surface only as exceptions.
                fileBytes = this.BuildBlob();
                if (fileBytes != null)
                {
                    this.Store.Save(fileBytes);
                }

                return ConstantTable.GetInt(26476) != 0;
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportLoadException(o, this, fileBytes);
                throw;
            }
        }

        private void ResetCounters()
        {
            try
            {
                // Changes memory only and does not save; Load uses it when the store read fails
                // and when the loaded state is restricted.
                this.usageCount = ConstantTable.GetInt(26480);
                this.dayCount = ConstantTable.GetInt(26484);
                this.errorLevel = ConstantTable.GetInt(26488);
                this.startDate = baseDate;
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportDisposeFailure(o, this);
                throw;
            }
        }

        // 从存储区恢复设置
        internal void Load()
        {
            byte[] fileBytes = default(byte[]);

            try
            {
                // Assigned before IsRestricted runs below; IsRestricted can reach IsClockValid,
                // which calls EnsureLoaded, and whether that inner call starts another Load
                // depends on this value.
                this.isLoaded = ConstantTable.GetInt(26492) != 0;

                //加载持久存储区的文件内容
                fileBytes = null;
                try
                {
                    fileBytes = this.Store.Load();
                }
                catch
                {
                    // Clears the counters and then rethrows, so Load still fails for the caller.
                    this.ResetCounters();
                    throw;
                }

                if (fileBytes != null)
                {
                    // 反序列化到变量
                    this.ReadBlob(fileBytes);
                }
                else
                {
                    // With no stored record, the constructor's defaults are written as the first
                    // record.
                    this.Save();
                }

                // A restricted result discards what was just read, but the cleared values are not
                // saved here.
                if (this.IsRestricted)
                {
                    this.ResetCounters();
                }
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportLoadException(o, this, fileBytes);
                throw;
            }
        }

        internal void ApplyExtension()
        {
            try
            {
                // Each pending flag is consumed once: the flag is reassigned, the matching counter
                // is lowered by a table amount, and for the day flag lastUsageDate is moved to a
                // table number of days after startDate. Save runs even when neither flag was set.
                if (this.IsTrialExtended)
                {
                    this.IsTrialExtended = ConstantTable.GetInt(26496) != 0;
                    this.dayCount -= ConstantTable.GetInt(26500);
                    this.lastUsageDate = this.startDate.AddDays(ConstantTable.GetDouble(26504));
                }

                if (this.IsReminderDue)
                {
                    this.IsReminderDue = ConstantTable.GetInt(26512) != 0;
                    this.usageCount -= ConstantTable.GetInt(26516);
                }

                // 存储到持久存储区
                this.Save();
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportDisposeFailure(o, this);
                throw;
            }
        }

        internal void UpdateUsage()
        {
            System.DateTime now = default(System.DateTime);

            try
            {
                // When restricted, nothing is counted or saved; IsRestricted can also trigger the
                // lazy load through IsClockValid.
                if (!this.IsRestricted)
                {
                    now = System.DateTime.Now;

                    // The usage count stops rising at the table limit; each increment also sets
                    // the reminder flag from a table value.
                    if (this.usageCount < ConstantTable.GetInt(26520))
                    {
                        this.usageCount += ConstantTable.GetInt(26524);
                        this.IsReminderDue = ConstantTable.GetInt(26528) != 0;
                    }

                    // Compares calendar dates, so a last use at 23:50 Monday and a call at 00:10
                    // Tuesday count as a new day even though only 20 minutes passed.
                    if (now.Date != this.lastUsageDate.Date)
                    {
                        if (this.dayCount < ConstantTable.GetInt(26532))
                        {
                            this.IsTrialExtended = ConstantTable.GetInt(26536) != 0;
                            this.dayCount += ConstantTable.GetInt(26540);
                        }

                        // Updated on every new day even when dayCount is already at its limit, so
                        // the next call on the same day does not count again.
                        this.lastUsageDate = now;
                    }

                    // Write to storage
                    this.Save();
                }
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportLoadException(o, this, now);
                throw;
            }
        }

        internal bool IsRestricted
        {
            get
            {
                try
                {
                    // The clock result is computed once and stored in TrialStatus; later calls
                    // only compare it with the table value that means restricted.
                    if (this.TrialStatus == ConstantTable.GetInt(26544))
                    {
                        this.TrialStatus = this.IsClockValid()
                            ? ConstantTable.GetInt(26552)
                            : ConstantTable.GetInt(26548);
                    }

                    return this.TrialStatus == ConstantTable.GetInt(26556);
                }
                catch (System.Exception o)
                {
                    ExceptionReporter.ReportDisposeFailure(o, this);
                    throw;
                }
            }
        }

        internal bool IsClockValid()
        {
            System.DateTime now = default(System.DateTime);

            try
            {
                this.EnsureLoaded();

                // When Store is not in trial mode, a fixed table value is returned and the dates
                // are not compared.
                if (!this.Store.IsTrial)
                {
                    return ConstantTable.GetInt(26560) != 0;
                }

                now = System.DateTime.Now;

                // A start or last-use date later than now means the system clock reads earlier
                // than a time already recorded.
                if ((this.startDate > now) || (this.lastUsageDate > now))
                {
                    return ConstantTable.GetInt(26564) != 0;
                }

                return ConstantTable.GetInt(26568) != 0;
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportLoadException(o, this, now);
                throw;
            }
        }

        // 序列化到 byte[]
        private byte[] BuildBlob()
        {
            byte[] blob = default(byte[]);
            int startPos = default(int);
            byte[] valBytes = default(byte[]);

            try
            {
                // Buffer size and start offset come from the table and must match the ones
                // ReadBlob uses.
                blob = new byte[ConstantTable.GetInt(26572)];
                startPos = ConstantTable.GetInt(26576);

                //------ 序列化到 byte[] 中:时间类型一款保存为 int64 的文件类型 ----
                valBytes = System.BitConverter.GetBytes(this.startDate.ToFileTime());
                // Dates are stored as 8-byte file times and counters as 4-byte integers in machine
                // byte order; each offset step must be at least that size or the next field
                // overwrites the last, and CopyTo throws when the buffer is too short.
                valBytes.CopyTo(blob, startPos);
                startPos += ConstantTable.GetInt(26580);
                valBytes = System.BitConverter.GetBytes(this.lastUsageDate.ToFileTime());
                valBytes.CopyTo(blob, startPos);
                startPos += ConstantTable.GetInt(26584);

                //------ 序列化整数类型成 byte[] ----
                valBytes = System.BitConverter.GetBytes(this.dayCount);
                // Counters follow the two dates in the order dayCount, usageCount, errorLevel,
                // which ReadBlob must repeat.
                valBytes.CopyTo(blob, startPos);
                startPos += ConstantTable.GetInt(26588);
                valBytes = System.BitConverter.GetBytes(this.usageCount);
                valBytes.CopyTo(blob, startPos);
                startPos += ConstantTable.GetInt(26592);
                valBytes = System.BitConverter.GetBytes(this.errorLevel);
                valBytes.CopyTo(blob, startPos);
                startPos += ConstantTable.GetInt(26596);
                return blob;
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportException(o, this, blob, startPos, valBytes);
                throw;
            }
        }

        // 从 byte[] 反序列化到变量中
        private void ReadBlob(byte[] blob)
        {
            int startPos = default(int);
            long valLong = default(long);

            try
            {
                // -- 以序列化顺序读出来
                startPos = ConstantTable.GetInt(26600);

                // ToFileTime stored UTC, and FromFileTime converts back to local time, so the
                // instant survives a time-zone change. A blob shorter than an offset plus the
                // field size makes BitConverter throw, and Load reports and rethrows.
                valLong = System.BitConverter.ToInt64(blob, startPos);
                this.startDate = System.DateTime.FromFileTime(valLong);
                startPos += ConstantTable.GetInt(26604);
                valLong = System.BitConverter.ToInt64(blob, startPos);
                this.lastUsageDate = System.DateTime.FromFileTime(valLong);
                startPos += ConstantTable.GetInt(26608);

                // The offsets here are separate table entries from BuildBlob's, so changing the
                // layout means changing both lists.
                this.dayCount = System.BitConverter.ToInt32(blob, startPos);
                startPos += ConstantTable.GetInt(26612);
                this.usageCount = System.BitConverter.ToInt32(blob, startPos);
                startPos += ConstantTable.GetInt(26616);
                this.errorLevel = System.BitConverter.ToInt32(blob, startPos);
                startPos += ConstantTable.GetInt(26620);
            }
            catch (System.Exception o)
            {
                ExceptionReporter.ReportException(o, this, blob, startPos, valLong);
                throw;
            }
        }
    }
}
