/*
 * Holds an operation's result together with whether it was canceled.
 */
namespace rad.ReplyAssistant.Core.Templating
{
	public class CancelableResult<T>
	{
		public bool IsCanceled
		{
			get;
			set;
		}

		public T Result
		{
			get;
			set;
		}

		public CancelableResult()
		{
		}
	}
}
