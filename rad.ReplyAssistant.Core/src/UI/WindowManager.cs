using System;
using System.Collections.Generic;
using System.Windows;

namespace rad.ReplyAssistant.Core.UI
{
    public class WindowManager
    {
        /// <summary>
        /// The static constructor creates the only instance, and the private constructor keeps
        /// other code from making more, so every caller of Current shares one set of counts.
        /// </summary>
        private static readonly WindowManager _current;
        /// <summary>
        /// Maps each window name to how many windows of that name are open right now.
        /// </summary>
        readonly Dictionary<string, int> _openWindowsCounts;

        static WindowManager()
        {
            _current = new WindowManager();
        }

        private WindowManager()
        {
            _openWindowsCounts = new Dictionary<string, int>();
        }

        public static WindowManager Current
        {
            get
            {
                return _current;
            }
        }


        public void OnWindowOpenened(string windowName)
        {
            int currentCount;
            if (!_openWindowsCounts.TryGetValue(windowName, out currentCount))
            {
                currentCount = 0;
            }

            // A name seen for the first time starts at zero, so it is stored as 1.
            _openWindowsCounts[windowName] = currentCount + 1;
        }

        public void OnWindowClosed(string windowName)
        {
            int currentCount;
            if (!_openWindowsCounts.TryGetValue(windowName, out currentCount))
            {
                currentCount = 0;
            }

            // Counts never go below zero. Closing a name that was never opened adds it with a
            // count of 0.
            _openWindowsCounts[windowName] = Math.Max(0, currentCount - 1);
        }

        public IEnumerable<KeyValuePair<string, int>> OpenWindowsCounts
        {
            get
            {
                // Hands out the live dictionary, so enumerating it shows later opens and closes,
                // and names whose count fell back to 0 are still listed.
                return _openWindowsCounts; 
            }
        }
    }
}
