using System;
using System.Linq;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    public partial class BulkSendMailWindowModel
    {
        /// <summary>
        /// Logs an exception caught in <paramref name="methodSignature" /> with the named values at
        /// the point of failure. The caller rethrows.
        /// </summary>
        private void SendExceptionReport(string methodSignature, Exception exception, params SendExceptionReportParameter[] parameters)
        {
            log.Error(exception, this, new object[] { methodSignature }.Concat(parameters).ToArray());
        }

        /// <summary>
        /// Runs <paramref name="action" /> on a worker thread; an exception is logged instead of
        /// escaping the thread, where it would end the host process.
        /// </summary>
        private void PreventExceptionsEscapingThreads(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                log.Error(exception, this);
            }
        }
    }
}
