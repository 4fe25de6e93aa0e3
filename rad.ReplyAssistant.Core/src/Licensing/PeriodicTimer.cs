using System;
using System.Threading;

namespace Licensing
{
	/// <summary>
	/// Raises its handler after dueTime ms and then every period ms, and remembers the tick count
	/// of its start (DataRecord.Elapsed counts from it). A handler that throws is reported; it does
	/// not end the process from the timer thread.
	/// </summary>
	internal sealed class PeriodicTimer : IDisposable
	{
		private readonly Timer timer;

		internal PeriodicTimer(uint dueTime, uint period, EventHandler handler)
		{
			StartTick = Environment.TickCount;
			timer = new Timer(delegate
			{
				try
				{
					handler(this, EventArgs.Empty);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportEventException(e, this);
				}
			}, null, dueTime, period);
		}

		internal int StartTick { get; }

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
