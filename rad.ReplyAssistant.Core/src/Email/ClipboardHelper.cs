/*
 * Saves the current clipboard contents into a dictionary, one entry per format, lets the caller
 * put HTML or plain text on the clipboard, and then writes the saved formats back.
 * SaveClipboardData is meant to run before a copy and RestoreClipboardData after it, and both
 * share the _clipboardData field. Restore empties that field when it finishes, so each save pairs
 * with one restore. HTML is wrapped in the Windows CF_HTML header, and the header's byte offsets
 * are filled in after the body is built. A private helper opens the clipboard directly through
 * user32 and reads the size in bytes of each format's memory block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using rad.ReplyAssistant.Core.Logging;

namespace rad.ReplyAssistant.Core.Email
{
    public class ClipboardHelper
    {
        #region Clipboard
        /// <summary>
        /// Snapshot of the clipboard, keyed by format name. SaveClipboardData clears it first and
        /// then fills it, and RestoreClipboardData empties it in its finally block.
        /// </summary>
        private readonly Dictionary<string, object> _clipboardData;
        /// <summary>
        /// Format names that are never saved or sized. The list is checked with Contains, so a name
        /// matches only when it is exactly equal.
        /// </summary>
        private static readonly List<string> _clipboardIgnoreFormat = new List<string>
        {
            "FileGroupDescriptor",
            "FileGroupDescriptorW",
            "FileContents",
            "DataObject",
            "Ole Private Data",
            "WinClipShare",
            "ObjectDescriptor",
            "DragContext",
            "DragContext",
            "DataInterchangeFormat",
        };
        private static readonly Logger logger = LogManager.GetLogger("ClipboardHelper");
        #endregion
        public ClipboardHelper()
        {
            _clipboardData = new Dictionary<string, object>();
        }
        /// <summary>
        /// Pads to ten digits, so 97 becomes "0000000097". That is the same width as each
        /// ten-character marker, so swapping a marker for its offset keeps every byte position
        /// measured earlier unchanged.
        /// </summary>
        private static string FormatByteOffset(int byteCount)
        {
            return string.Format("{0:0000000000}", byteCount);
        }
        public void CopyHtmlFragmentToClipboard(string html)
        {
            string htmlData = null;
            try
            {
                htmlData = buildClipboardHtmlFormat(html);
                // Clearing first leaves the HTML as the only format on the clipboard, and whatever
                // was there before is lost unless SaveClipboardData captured it.
                Clipboard.Clear();
                Clipboard.SetText(htmlData, TextDataFormat.Html);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public void CopyTextToClipboard(string text)
        {
            try
            {
                Clipboard.Clear();
                Clipboard.SetText(text);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public void RestoreClipboardData()
        {
            DataObject clipboardData = null;
            string format = null;
            object data = null;
            try
            {
                // Rebuilds a single data object from the snapshot. If one SetData throws, the loop
                // stops there, but the formats added so far are still placed on the clipboard.
                clipboardData = new DataObject();
                try
                {
                    foreach (string clipFormat in _clipboardData.Keys)
                    {
                        format = clipFormat;
                        data = _clipboardData[clipFormat];
                        clipboardData.SetData(clipFormat, data);
                    }
                }
                catch (Exception ex)
                {
                    if (logger.IsWarnEnabled)
                        logger.Warn("RestoreClipboardData", ex);
                }
                // Replaces the whole clipboard. With an empty snapshot, this puts an empty data
                // object on it.
                Clipboard.SetDataObject(clipboardData);
            }
            catch (Exception ex)
            {
                if (logger.IsWarnEnabled)
                    logger.Warn("RestoreClipboardData", ex);
            }
            finally
            {
                // Runs even when restoring fails, so a second restore without a new save puts
                // nothing back.
                _clipboardData.Clear();
            }
        }
        public void SaveClipboardData()
        {
            IDataObject clipData = null;
            string format = null;
            object objectData = null;
            try
            {
                // Drops any earlier snapshot, so only the current clipboard contents are kept.
                _clipboardData.Clear();
                try
                {
                    clipData = Clipboard.GetDataObject();
                    if (clipData != null)
                    {
                        try
                        {
                            // Passing true also lists formats the data object can convert to, and
                            // each listed format is read on its own.
                            foreach (var fmat in clipData.GetFormats(true))
                            {
                                format = fmat;
                                // This inner try lets one unreadable format be logged and skipped
                                // while the loop goes on to the next one.
                                try
                                {
                                    if (!_clipboardIgnoreFormat.Contains(format) &&
                                       clipData.GetDataPresent(format))
                                    {
                                        objectData = clipData.GetData(format);
                                        _clipboardData.Add(format, objectData);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (logger.IsWarnEnabled)
                                        logger.Warn("_clipboardData.Add", ex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (logger.IsWarnEnabled)
                                logger.Warn("dataObj.GetFormats", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (logger.IsWarnEnabled)
                        logger.Warn("SaveClipboardData", ex);
                }
            }
            catch (Exception ex)
            {
                // Failures from reading the clipboard are already logged and swallowed above, so
                // only errors that escape those handlers are rethrown here.
                throw;
            }
        }
        #region Html Clipboard Utilities
        /// <summary>
        /// Builds the CF_HTML layout: a header with four offsets, then a start comment, the
        /// fragment and an end comment. Each offset is a UTF-8 byte count from the start of the
        /// whole string, so a character such as é counts as two bytes.
        /// </summary>
        private string buildClipboardHtmlFormat(string htmlFragment)
        {
            StringBuilder clipboardData = null;
            int startHtmlIndex = -1;
            int fragmentStartIndex = -1;
            int fragmentEndIndex = -1;
            int endHtmlIndex = -1;
            try
            {
                clipboardData = new StringBuilder();
                const String Version = "Version:1.0\r\n";
                const String StartHTML = "StartHTML:";
                const String EndHTML = "EndHTML:";
                const String StartFragment = "StartFragment:";
                const String EndFragment = "EndFragment:";
                const String StartHTMLMarker = "<<<<<<<<<1";
                const String EndHTMLMarker = "<<<<<<<<<2";
                const String StartFragmentMarker = "<<<<<<<<<3";
                const String EndFragmentMarker = "<<<<<<<<<4";
                const String Header = Version
                    + StartHTML + StartHTMLMarker + "\r\n"
                    + EndHTML + EndHTMLMarker + "\r\n"
                    + StartFragment + StartFragmentMarker + "\r\n"
                    + EndFragment + EndFragmentMarker + "\r\n";
                const String StartFragmentComment = "<!--StartFragment-->";
                const String EndFragmentComment = "<!--EndFragment-->";

                clipboardData.Append(Header);
                // The header is 105 bytes (13 + 22 + 20 + 26 + 24), so StartHTML is 105, and it
                // points just past the header.
                startHtmlIndex = Encoding.UTF8.GetByteCount(clipboardData.ToString());
                clipboardData.Append(StartFragmentComment);
                clipboardData.AppendLine();
                // The 20-byte start comment plus a two-byte line break gives a fragment start of
                // 127. For the fragment "<b>Hi</b>", the end offset is 136, and EndHTML is 136 + 2
                // + 18 = 156.
                fragmentStartIndex = Encoding.UTF8.GetByteCount(clipboardData.ToString());
                clipboardData.Append(htmlFragment);
                // The end offset is taken before the trailing line break, so that break sits
                // outside the fragment.
                fragmentEndIndex = Encoding.UTF8.GetByteCount(clipboardData.ToString());
                clipboardData.AppendLine();
                clipboardData.Append(EndFragmentComment);
                endHtmlIndex = Encoding.UTF8.GetByteCount(clipboardData.ToString());

                // correct the start and end of the HTML Fragment now that we know all positions within the HTML document
                clipboardData.Replace(StartHTMLMarker, FormatByteOffset(startHtmlIndex));
                clipboardData.Replace(EndHTMLMarker, FormatByteOffset(endHtmlIndex));
                clipboardData.Replace(StartFragmentMarker, FormatByteOffset(fragmentStartIndex));
                clipboardData.Replace(EndFragmentMarker, FormatByteOffset(fragmentEndIndex));

                return clipboardData.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the size in bytes of each non-ignored format. It returns an empty dictionary
        /// when OpenClipboard fails, for example while another window has the clipboard open.
        /// </summary>
        private Dictionary<string, long> GetClipboardDataSize(IDataObject clipData)
        {
            Dictionary<string, long> clipDataSize = null;
            bool clipboardOpened = false;
            string[] sFormats = null;
            string formatName = null;
            int formatId = 0;
            IntPtr dataPointer = IntPtr.Zero;
            UIntPtr dataSize = UIntPtr.Zero;
            try
            {
                clipDataSize = new Dictionary<string, long>();
                try
                {
                    // A zero owner handle opens the clipboard for the current task without naming
                    // a window. GetClipboardData can only be called while the clipboard is open.
                    clipboardOpened = OpenClipboard(IntPtr.Zero);
                    if (clipboardOpened)
                    {
                        sFormats = clipData.GetFormats();
                        foreach (string format in sFormats)
                        {
                            formatName = format;
                            if (!_clipboardIgnoreFormat.Contains(format))
                            {
                                // Maps the format name to the numeric clipboard format ID that
                                // GetClipboardData expects.
                                formatId = DataFormats.GetDataFormat(format).Id;
                                try
                                {
                                    // Returns the global memory handle for this format, and
                                    // GlobalSize reports that block's allocated size.
                                    dataPointer = GetClipboardData((uint)formatId);
                                    dataSize = GlobalSize(dataPointer);
                                    // The size goes through ulong first so the unsigned
                                    // pointer-sized value converts to long.
                                    clipDataSize.Add(format, (long)(ulong)dataSize);
                                }
                                catch (Exception ex)
                                {
                                    if (logger.IsWarnEnabled)
                                        logger.Warn("clipDataSize.Add", format, ex);
                                }
                            }
                        }
                        // Releases the clipboard so other programs can open it again.
                        CloseClipboard();
                    }
                }
                catch (Exception ex)
                {
                    if (logger.IsWarnEnabled)
                        logger.Warn("clipData.GetFormats", ex);
                }
                return clipDataSize;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #region WinAPI
        /// <summary>
        /// Native clipboard calls used only by GetClipboardData sizing. OpenClipboard must succeed
        /// before GetClipboardData, and CloseClipboard must follow it.
        /// </summary>
        [DllImport("user32.dll")]
        extern static bool CloseClipboard();

        [DllImport("user32.dll")]
        extern static IntPtr GetClipboardData(uint uFormat);

        [DllImport("user32.dll")]
        extern static bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("kernel32.dll")]
        extern static UIntPtr GlobalSize(IntPtr hMem);
        #endregion
        #endregion
    }
}
