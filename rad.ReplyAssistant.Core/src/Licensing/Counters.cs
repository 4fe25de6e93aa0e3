namespace Licensing
{
	/// <summary>
	/// The usage counters of a licence record, kept by its TrialState and so saved in the record's
	/// store. The limits Limit, MinCount, Build and Patch are checked against them; the check
	/// (ComputeStatus) reads them as UsedCount, Count, BuildLevel and PatchLevel.
	/// </summary>
	internal sealed class Counters
	{
		private readonly TrialState tracker;

		internal Counters(TrialState tracker)
		{
			this.tracker = tracker;
		}

		internal int LimitUsed
		{
			get { return tracker.UsageCount; }
			set { tracker.UsageCount = value; }
		}

		internal int MinCountUsed
		{
			get { return tracker.DayCount; }
			set { tracker.DayCount = value; }
		}

		internal int BuildUsed
		{
			get { return tracker.DaysSinceStart; }
			set { tracker.DaysSinceStart = value; }
		}

		internal int PatchUsed
		{
			get { return tracker.ErrorLevel; }
			set { tracker.ErrorLevel = value; }
		}

		internal int UsedCount
		{
			get { return LimitUsed; }
		}

		internal int Count
		{
			get { return MinCountUsed; }
		}

		internal int BuildLevel
		{
			get { return BuildUsed; }
		}

		internal int PatchLevel
		{
			get { return PatchUsed; }
		}

		/// <summary>
		/// Clock set back: the counters no longer count (TrialState.IsRestricted).
		/// </summary>
		internal bool IsRestricted
		{
			get { return tracker.IsRestricted; }
		}

		/// <summary>
		/// Counts this start.
		/// </summary>
		internal void Initialize()
		{
			tracker.UpdateUsage();
		}
	}

	/// <summary>
	/// The status monitor a passed check starts (DataRecord.StatusMonitor). What it watches is not
	/// in the sources.
	/// </summary>
	internal sealed class Listener
	{
		internal void Initialize()
		{
			throw HiddenRuntime.NotAvailable("status monitor");
		}
	}
}
