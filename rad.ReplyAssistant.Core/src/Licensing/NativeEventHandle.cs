/*
 * Wraps an event handle created by NativeMethods2.CreateEvent in a WaitHandle and waits on it
 * through NativeMethods2.TryWait. The parameterless Wait passes a timeout read from ConstantTable
 * to Wait(int). In both methods any exception goes to ExceptionReporter with the call's inputs and
 * is then rethrown unchanged.
 */
using System;
using System.Threading;

namespace Licensing { 
    internal sealed class NativeEventHandle : WaitHandle
    {
        internal NativeEventHandle(int manualReset, int initialState, string name)
        {
            IntPtr handle = NativeMethods2.CreateEvent(
                    IntPtr.Zero,
                    manualReset,
                    initialState,
                    name);
            this.Handle = handle;
        }

        internal int Wait()
        {
            try
            {
                return Wait(ConstantTable.GetInt(31192));
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportDisposeFailure(e, this);
                throw;
            }
        }

        internal int Wait(int timeout)
        {
            int result = default;
            try
            {
                result = ConstantTable.GetInt(31196);

                // A false result becomes a plain Exception so that the catch below reports it
                // together with the timeout and the result TryWait wrote.
                if (!NativeMethods2.TryWait(this.Handle, timeout, out result))
                {
                    throw new Exception();
                }

                return result;
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportEventException(e, this, timeout, result);
                throw;
            }
        }
    }
}
