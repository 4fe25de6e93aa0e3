/*
 * Maps culture names to flag image pack URIs and lists the system's cultures, all through one
 * shared instance. The static constructor builds that instance once, and its private constructor
 * fills a lookup table that is only read afterwards; callers reach it through Current. GetCutlures
 * yields a placeholder "ALL" culture followed by every culture the runtime reports.
 * GetIconUriForLanguage turns a chosen CultureInfo into an image path by looking up its Name, and
 * falls back on the thread's current culture when no entry exists.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// The only constructor is private, so no instance can be created outside the class, and
    /// Current is the one object every caller shares, along with its table.
    /// </summary>
    public class CultureTools
    {
        #region static default
        /// <summary>
        /// Returns the same instance on every read, and it is never null once the type has been
        /// initialized.
        /// </summary>
        public static CultureTools Current
        {
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// The runtime runs a static constructor exactly once, before the first access to Current,
        /// and makes other threads wait until it finishes, so the table is built only once. If the
        /// private constructor throws, for example on a duplicate dictionary key, every later
        /// access to Current fails with a TypeInitializationException.
        /// </summary>
        static CultureTools()
        {
            _current = new CultureTools();
        }
        #endregion
        private static readonly CultureTools _current;

        /// <summary>
        /// Keys are full culture names as CultureInfo.Name reports them, including script subtags
        /// such as sr-Cyrl-RS, and values are pack URIs of images in this assembly. Nothing writes
        /// to the table after the constructor, so every lookup sees the same fixed set.
        /// </summary>
        private readonly Dictionary<string, string> _languageIconMapping;

        private CultureTools()
        {
            // The collection initializer calls Add for each pair, so a key that is already present
            // throws instead of being overwritten. The default comparer is ordinal and
            // case-sensitive, so a new key must match the casing CultureInfo.Name uses. Several
            // cultures share one file; for example, de-CH, fr-CH and it-CH all point at ch.png.
            _languageIconMapping = new Dictionary<string, string>
            {
                {"en-US", "/rad.ReplyAssistant.Core;component/Images/flags/us.png"},
                {"en-AU", "/rad.ReplyAssistant.Core;component/Images/flags/au.png"},
                {"en-BZ", "/rad.ReplyAssistant.Core;component/Images/flags/bz.png"},
                {"en-CA", "/rad.ReplyAssistant.Core;component/Images/flags/ca.png"},
                {"en-CB", "/rad.ReplyAssistant.Core;component/Images/flags/cb.png"},
                {"en-GB", "/rad.ReplyAssistant.Core;component/Images/flags/gb.png"},
                {"en-IE", "/rad.ReplyAssistant.Core;component/Images/flags/ie.png"},
                {"en-JM", "/rad.ReplyAssistant.Core;component/Images/flags/jm.png"},
                {"en-NZ", "/rad.ReplyAssistant.Core;component/Images/flags/nz.png"},
                {"en-PH", "/rad.ReplyAssistant.Core;component/Images/flags/ph.png"},
                {"en-TT", "/rad.ReplyAssistant.Core;component/Images/flags/tt.png"},
                {"en-ZA", "/rad.ReplyAssistant.Core;component/Images/flags/za.png"},
                {"en-ZW", "/rad.ReplyAssistant.Core;component/Images/flags/zw.png"},
                {"ar-DZ", "/rad.ReplyAssistant.Core;component/Images/flags/dz.png"},
                {"ar-BH", "/rad.ReplyAssistant.Core;component/Images/flags/bh.png"},
                {"ar-EG", "/rad.ReplyAssistant.Core;component/Images/flags/et.png"},
                {"ar-IQ", "/rad.ReplyAssistant.Core;component/Images/flags/iq.png"},
                {"ar-JO", "/rad.ReplyAssistant.Core;component/Images/flags/jo.png"},
                {"ar-KW", "/rad.ReplyAssistant.Core;component/Images/flags/kw.png"},
                {"ar-LB", "/rad.ReplyAssistant.Core;component/Images/flags/lb.png"},
                {"ar-LY", "/rad.ReplyAssistant.Core;component/Images/flags/ly.png"},
                {"ar-MA", "/rad.ReplyAssistant.Core;component/Images/flags/ma.png"},
                {"ar-OM", "/rad.ReplyAssistant.Core;component/Images/flags/om.png"},
                {"ar-QA", "/rad.ReplyAssistant.Core;component/Images/flags/qa.png"},
                {"ar-SA", "/rad.ReplyAssistant.Core;component/Images/flags/sa.png"},
                {"ar-SY", "/rad.ReplyAssistant.Core;component/Images/flags/sy.png"},
                {"ar-TN", "/rad.ReplyAssistant.Core;component/Images/flags/tn.png"},
                {"ar-AE", "/rad.ReplyAssistant.Core;component/Images/flags/ae.png"},
                {"ar-YE", "/rad.ReplyAssistant.Core;component/Images/flags/ye.png"},
                {"be-BY", "/rad.ReplyAssistant.Core;component/Images/flags/by.png"},
                {"bg-BG", "/rad.ReplyAssistant.Core;component/Images/flags/bg.png"},
                {"ca-ES", "/rad.ReplyAssistant.Core;component/Images/flags/es.png"},
                {"da-DK", "/rad.ReplyAssistant.Core;component/Images/flags/dk.png"},
                {"de-AT", "/rad.ReplyAssistant.Core;component/Images/flags/at.png"},
                {"de-DE", "/rad.ReplyAssistant.Core;component/Images/flags/de.png"},
                {"de-CH", "/rad.ReplyAssistant.Core;component/Images/flags/ch.png"},
                {"de-LU", "/rad.ReplyAssistant.Core;component/Images/flags/lu.png"},
                {"el-GR", "/rad.ReplyAssistant.Core;component/Images/flags/gr.png"},
                {"es-ES", "/rad.ReplyAssistant.Core;component/Images/flags/es.png"},
                {"es-AR", "/rad.ReplyAssistant.Core;component/Images/flags/ar.png"},
                {"es-BO", "/rad.ReplyAssistant.Core;component/Images/flags/bo.png"},
                {"es-CL", "/rad.ReplyAssistant.Core;component/Images/flags/cl.png"},
                {"es-CO", "/rad.ReplyAssistant.Core;component/Images/flags/co.png"},
                {"es-CR", "/rad.ReplyAssistant.Core;component/Images/flags/cr.png"},
                {"es-DO", "/rad.ReplyAssistant.Core;component/Images/flags/do.png"},
                {"es-EC", "/rad.ReplyAssistant.Core;component/Images/flags/ec.png"},
                {"es-SV", "/rad.ReplyAssistant.Core;component/Images/flags/sv.png"},
                {"es-GT", "/rad.ReplyAssistant.Core;component/Images/flags/gt.png"},
                {"es-HN", "/rad.ReplyAssistant.Core;component/Images/flags/hn.png"},
                {"es-MX", "/rad.ReplyAssistant.Core;component/Images/flags/mx.png"},
                {"es-NI", "/rad.ReplyAssistant.Core;component/Images/flags/ni.png"},
                {"es-PA", "/rad.ReplyAssistant.Core;component/Images/flags/pa.png"},
                {"es-PY", "/rad.ReplyAssistant.Core;component/Images/flags/py.png"},
                {"es-PE", "/rad.ReplyAssistant.Core;component/Images/flags/pe.png"},
                {"es-PR", "/rad.ReplyAssistant.Core;component/Images/flags/pr.png"},
                {"es-UY", "/rad.ReplyAssistant.Core;component/Images/flags/uy.png"},
                {"es-VE", "/rad.ReplyAssistant.Core;component/Images/flags/ve.png"},
                {"fi-FI", "/rad.ReplyAssistant.Core;component/Images/flags/fi.png"},
                {"fr-FR", "/rad.ReplyAssistant.Core;component/Images/flags/fr.png"},
                {"fr-BE", "/rad.ReplyAssistant.Core;component/Images/flags/be.png"},
                {"fr-CA", "/rad.ReplyAssistant.Core;component/Images/flags/ca.png"},
                {"fr-CH", "/rad.ReplyAssistant.Core;component/Images/flags/ch.png"},
                {"fr-LU", "/rad.ReplyAssistant.Core;component/Images/flags/lu.png"},
                {"he-IL", "/rad.ReplyAssistant.Core;component/Images/flags/il.png"},
                {"hr-HR", "/rad.ReplyAssistant.Core;component/Images/flags/hr.png"},
                {"hu-HU", "/rad.ReplyAssistant.Core;component/Images/flags/hu.png"},
                {"it-IT", "/rad.ReplyAssistant.Core;component/Images/flags/it.png"},
                {"it-CH", "/rad.ReplyAssistant.Core;component/Images/flags/ch.png"},
                {"is-IS", "/rad.ReplyAssistant.Core;component/Images/flags/is.png"},
                {"ja-JP", "/rad.ReplyAssistant.Core;component/Images/flags/jp.png"},
                {"ko-KR", "/rad.ReplyAssistant.Core;component/Images/flags/kr.png"},
                {"nl-NL", "/rad.ReplyAssistant.Core;component/Images/flags/nl.png"},
                {"nl-BE", "/rad.ReplyAssistant.Core;component/Images/flags/be.png"},
                {"no-NO", "/rad.ReplyAssistant.Core;component/Images/flags/no.png"},
                {"pl-PL", "/rad.ReplyAssistant.Core;component/Images/flags/pl.png"},
                {"pt-BR", "/rad.ReplyAssistant.Core;component/Images/flags/br.png"},
                {"pt-PT", "/rad.ReplyAssistant.Core;component/Images/flags/pt.png"},
                {"ro-RO", "/rad.ReplyAssistant.Core;component/Images/flags/ro.png"},
                {"ru-RU", "/rad.ReplyAssistant.Core;component/Images/flags/ru.png"},
                {"sk-SK", "/rad.ReplyAssistant.Core;component/Images/flags/sk.png"},
                {"sv-SE", "/rad.ReplyAssistant.Core;component/Images/flags/se.png"},
                {"sv-FI", "/rad.ReplyAssistant.Core;component/Images/flags/fi.png"},
                {"tr-TR", "/rad.ReplyAssistant.Core;component/Images/flags/tr.png"},
                {"uk-UA", "/rad.ReplyAssistant.Core;component/Images/flags/ua.png"},
                {"zh-CN", "/rad.ReplyAssistant.Core;component/Images/flags/cn.png"},
                {"zh-HK", "/rad.ReplyAssistant.Core;component/Images/flags/hk.png"},
                {"sl-SI", "/rad.ReplyAssistant.Core;component/Images/flags/si.png"},
                {"sq-AL", "/rad.ReplyAssistant.Core;component/Images/flags/al.png"},
                {"sr-Cyrl-RS", "/rad.ReplyAssistant.Core;component/Images/flags/rs.png"},
                {"sr-Latn-RS", "/rad.ReplyAssistant.Core;component/Images/flags/rs.png"},
                {"zh-MO", "/rad.ReplyAssistant.Core;component/Images/flags/mo.png"},
                {"zh-SG", "/rad.ReplyAssistant.Core;component/Images/flags/sg.png"},
                {"zh-TW", "/rad.ReplyAssistant.Core;component/Images/flags/tw.png"},
                {"mk-MK", "/rad.ReplyAssistant.Core;component/Images/flags/mk.png"}
            };
        }

        /// <summary>
        /// This method is an iterator, so nothing runs at the call itself. Each new enumeration
        /// queries the runtime again and creates a fresh ALL entry.
        /// </summary>
        public IEnumerable<CultureInfo> GetCutlures()
        {
            // The full list is built on the first MoveNext, before the ALL entry is yielded, so a
            // caller that takes only the first item still pays for gathering every culture.
            List<CultureInfo> cultures = CultureInfo.GetCultures(CultureTypes.AllCultures).ToList();
            // The ALL entry always comes first, ahead of the runtime's cultures, so any list bound
            // to this sequence starts with it.
            yield return new CultureInfo("ALL");
            foreach (CultureInfo cultureInfo in cultures)
                yield return cultureInfo;
        }

        /// <summary>
        /// Returns a pack URI into the rad.ReplyAssistant.Core assembly. It never returns null: an unmapped
        /// culture falls back to a default picture.
        /// </summary>
        public string GetIconUriForLanguage(CultureInfo culture)
        {
            // The culture argument must not be null, because its Name is read without a check.
            string url;
            // Only an exact name match counts, so a neutral culture such as fr, whose Name has no
            // region, finds no entry and goes on to the fallbacks below.
            if (_languageIconMapping.TryGetValue(culture.Name, out url))
                return url;
            // This fallback depends on the calling thread's current culture, not on the argument.
            // For example, an unmapped fr-MA yields us.png when the thread runs under en-US and
            // auto.png when it runs under de-DE.
            if (CultureInfo.CurrentCulture.Name == "en-US")
                return "/rad.ReplyAssistant.Core;component/Images/flags/us.png";
            // This path is reached for any unmapped culture when the thread's culture name is not
            // exactly en-US, since the check above is a plain ordinal string equality.
            return "/rad.ReplyAssistant.Core;component/Images/flags/auto.png";
        }
    }
}
