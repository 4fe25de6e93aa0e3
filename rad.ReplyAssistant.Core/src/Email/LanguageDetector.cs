/*
 * Detects the language of a text with NLangDetect, using language profiles read from an embedded
 * protobuf resource. Each constructor call queues loading on a thread-pool thread. A lock and a
 * static flag make loading run once per process. A static manual-reset event blocks DetectLanguage
 * until loading has finished.
 */
using System.IO;
using System.Linq;
using System.Threading;
using NLangDetect.Core;
using ProtoBuf;
using ProtoBuf.Meta;
using rad.ReplyAssistant.Core.Tools;
using NLangDetect.Core.Utils;

namespace rad.ReplyAssistant.Core.Email
{
    public class LanguageDetector
    {
        /// <summary>
        /// Static state is shared by all instances, so profiles load once no matter how many
        /// detectors are built.
        /// </summary>
        static bool initialisationDone = false;
        static readonly ManualResetEvent manualResetEvent;
        static readonly object initLock = new object();

        static LanguageDetector()
        {
            manualResetEvent = new ManualResetEvent(false);
            
        }

        public LanguageDetector()
        {
            // The constructor returns at once; profile loading continues in the background.
            ThreadPool.QueueUserWorkItem(d =>
            {
                Init();
            });
        }

        void Init()
        {
            lock (initLock)
            {
            // Later instances still queue Init but return here once the first load has completed.
            if (initialisationDone)
                return;

            // Registers protobuf field numbers 1 to 3 for the profile's name, n_words and freq
            // members; this must happen before Deserialize below can read the resource.
            RuntimeTypeModel.Default.Add(typeof(SerializeableLangProfile), true).Add(1, "name").Add(2, "n_words").Add(3, "freq").CompileInPlace();

            using (var profilesStream = ReflectionHelper.GetManifestRersourceStream<LanguageDetector>("cld-0.6-profiles-binary.bin"))
            {
                var langProfiles = Serializer.Deserialize<SerializeableLangProfile[]>(profilesStream);
                var index = 0;
                foreach (var serializeableLangProfile in langProfiles)
                {
                    var langProfile = new LangProfile();
                    langProfile.name = serializeableLangProfile.name;
                    langProfile.n_words = serializeableLangProfile.n_words;
                    langProfile.freq = serializeableLangProfile.freq;
                    // Each profile is added with its position and the total count of profiles.
                    DetectorFactory.AddProfile(langProfile, index, langProfiles.Length);
                    index++;
                }
            }
            initialisationDone = true;
            // A manual-reset event stays signalled, so every current and later WaitOne returns
            // immediately.
            manualResetEvent.Set();
            }
        }

        public string DetectLanguage(string text)
        {
            manualResetEvent.WaitOne();
            var detector = DetectorFactory.Create();
            detector.Append(text);
            var detectedLanguage = detector.Detect();
            if (detectedLanguage == null)
                return null;
            // The enum value's name is lower-cased, and a result of "as_in" is reported as
            // "bn_in".
            return detectedLanguage.Value.ToString().ToLower().Replace("as_in", "bn_in");
        }
    }
}
