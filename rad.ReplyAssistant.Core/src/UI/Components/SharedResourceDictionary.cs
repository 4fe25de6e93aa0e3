/*
 * Resource dictionary that loads each source URI only once per process. The first instance given a
 * URI loads it through base.Source and stores itself in a static cache. Later instances with the
 * same URI merge that cached instance instead of loading again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Licensing;

namespace rad.ReplyAssistant.Core.UI.Components
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Caching Shared Resources to Improve Performance.
        /// </summary>
        static Dictionary<Uri, ResourceDictionary> sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();



        Uri sourceUri;
        public new Uri Source
        {
            get
            {
                try
                {
                    return sourceUri;
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    sourceUri = value;
                    // ContainsKey throws on a null URI, which is reported and rethrown. Cache
                    // entries are never removed, so the first instance per URI stays alive for the
                    // process.
                    if (!sharedDictionaries.ContainsKey(value))
                    {
                        base.Source = value;
                        sharedDictionaries.Add(value, this);
                    }
                    else
                        this.MergedDictionaries.Add(sharedDictionaries[value]);
                }
                catch (Exception exc)
                {
                    ExceptionReporter.ReportLoadException(exc, this, value);
                    throw;
                }
            }
        }
    }
}
