// Stand-in for NLangDetect: holds the language profiles and makes detectors over them.
using System;
using System.Collections.Generic;
using System.Linq;
using NLangDetect.Core.Utils;

namespace NLangDetect.Core
{
    public static class DetectorFactory
    {
        private static readonly object Sync = new object();
        private static LangProfile[] _profiles = new LangProfile[0];

        /// <summary>Puts the profile at position index of langSize profiles (a new langSize starts a new set).</summary>
        public static void AddProfile(LangProfile profile, int index, int langSize)
        {
            if (profile == null)
                throw new ArgumentNullException("profile");
            if (index < 0 || index >= langSize)
                throw new ArgumentOutOfRangeException("index");

            lock (Sync)
            {
                if (_profiles.Length != langSize)
                    _profiles = new LangProfile[langSize];
                _profiles[index] = profile;
            }
        }

        public static Detector Create()
        {
            List<LangProfile> profiles;
            lock (Sync)
            {
                profiles = _profiles.Where(p => p != null && p.freq != null).ToList();
            }
            return new Detector(profiles);
        }
    }
}
