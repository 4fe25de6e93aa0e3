using System.Runtime.InteropServices;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Releases the COM reference behind an Outlook or Word object, as Marshal.ReleaseComObject
    /// does. An object that is not a COM object holds no such reference and is left alone
    /// (Marshal.ReleaseComObject would refuse it): the in-memory Outlook of the tests and the
    /// host example hands out plain objects.
    /// </summary>
    public static class ComObject
    {
        public static int Release(object o)
        {
            if (!Marshal.IsComObject(o))
            {
                return 0;
            }

            return Marshal.ReleaseComObject(o);
        }
    }
}
