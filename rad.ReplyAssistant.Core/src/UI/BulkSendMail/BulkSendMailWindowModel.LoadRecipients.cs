using System;
using System.Collections.Generic;
using System.Threading;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Model;
using rad.ReplyAssistant.Core.Localization;
using System.Linq;

// ReSharper disable CheckNamespace
namespace rad.ReplyAssistant.Core.UI.BulkSendMail
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// Bulk send mail window model class.
	/// </summary>
	public partial class BulkSendMailWindowModel : ViewModel
	{
		/// <summary>
		/// Loads the recipients.
		/// </summary>
		/// <param name="loadAction">The load action.</param>
		/// <param name="loadAsync">if set to <c>true</c> [load async].</param>
		public void LoadRecipients(Action loadAction, Boolean loadAsync)
		{
			Exception exception = null;
			LocString busyText = null;
			try
			{
				IsBusy = true;
				BusyContent = Strings.SettingsWindow_LoadingSettings;
				if (loadAsync)
				{
					ThreadPool.QueueUserWorkItem(o => PreventExceptionsEscapingThreads(() =>
					{
						try
						{
							loadAction();
						}
						catch (Exception exc)
						{
							ShowError(exc);
						}
						// Runs after both success and a shown error, so the busy notice always
						// clears once loadAction returns or throws.
						IsBusy = false;
					}));
					// The async path returns at once, before loading ends; the worker clears the
					// busy state later, so callers must not assume the recipients are loaded.
					return;
				}
				try
				{
					loadAction();
				}
				catch (Exception exc)
				{
					// Load errors are shown, not rethrown; only failures of the busy or error
					// display reach the outer catch.
					exception = exc;

					ShowError(exc);
				}
				IsBusy = false;
			}
			catch (Exception exc)
			{
				SendExceptionReport("BulkSendMailWindowModel.LoadRecipients(Action loadAction)", exc, new SendExceptionReportParameter("loadAction", loadAction)
					, new SendExceptionReportParameter("loadAsync", loadAsync)
					, new SendExceptionReportParameter("busyText", busyText)
					, new SendExceptionReportParameter("exception", exception));
				throw;
			}
		}

		/// <summary>
		/// Updates the dup reason.
		/// </summary>
		/// <param name="recipients">The recipients.</param>
		private void ProcessRecipients(IEnumerable<BulkSendMailRecipient> recipients)
		{
			try
			{
				// Invoke blocks until the whole loop has run on the dispatcher thread.
				InvokeOnDispatcher(new Action(() =>
				                              	{
				                              		foreach (BulkSendMailRecipient newRecipient in recipients)
				                              		{
																								// Counts the recipients already in the list that have
																								// the same address, ignoring case.
																								var existingRecips = this.recipients.Where(c => string.Equals(c.MailAddress, newRecipient.MailAddress, StringComparison.OrdinalIgnoreCase));
																								int existingRecipsCount = existingRecips.Count();
																								// 0 matches gives None, 2 or more give
																								// DuplicatesWithDifferentContactIDs, and exactly 1
																								// is split by whether it comes from outside Outlook.
																								newRecipient.DupReason = (existingRecipsCount < 1)
				                              		                                ? BulkSendMailRecipientDupReason.None
				                              		                                : ((existingRecipsCount > 1)
				                              		                                   	? BulkSendMailRecipientDupReason.DuplicatesWithDifferentContactIDs
				                              		                                   	: ((RecipientsSource != BulkSendMailRecipientsSource.Outlook)
				                              		                                   	   	? BulkSendMailRecipientDupReason.ExternalWithExistingInternalContactID
				                              		                                   	   	: BulkSendMailRecipientDupReason.DuplicatesWithSameContactIDs));
																								// Duplicates are kept; their reason shows in the list.
																								this.recipients.Add(newRecipient);
				                              		}
				                              	}));
			}
			catch (Exception exc)
			{
				SendExceptionReport("BulkSendMailWindowModel.ProcessRecipients(IEnumerable<BulkSendMailRecipient> recipients)", exc, new SendExceptionReportParameter("recipients", recipients));
				throw;
			}
		}
	}
}
