using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Shared language data for the reply assistant: the cultures a user can pick and the flag
    /// picture for each one.
    /// </summary>
    public class CultureTools
    {
        #region static default
        /// <summary>
        /// The single shared instance, created by the static constructor.
        /// </summary>
        public static CultureTools Current
        {
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// The runtime runs this once per app domain, before Current is first read, so all callers
        /// share one instance. The mapping is filled before the instance is published and is only
        /// read after that.
        /// </summary>
        static CultureTools()
        {
            _current = new CultureTools();
        }
        #endregion
        private static readonly CultureTools _current;

        private readonly Dictionary<string, string> _languageIconMapping;

        private CultureTools()
        {
            // Every key must be unique: a repeated key makes the initializer throw, which fails
            // the static constructor, and every later access to Current then throws
            // TypeInitializationException. Pictures may repeat, as several cultures share one
            // country's flag.
            _languageIconMapping = new Dictionary<string, string>
            {
                {"en-US", "/ReplyAssist;component/Images/flags/us.png"},
                {"en-AU", "/ReplyAssist;component/Images/flags/au.png"},
                {"en-BZ", "/ReplyAssist;component/Images/flags/bz.png"},
                {"en-CA", "/ReplyAssist;component/Images/flags/ca.png"},
                {"en-CB", "/ReplyAssist;component/Images/flags/cb.png"},
                {"en-GB", "/ReplyAssist;component/Images/flags/gb.png"},
                {"en-IE", "/ReplyAssist;component/Images/flags/ie.png"},
                {"en-JM", "/ReplyAssist;component/Images/flags/jm.png"},
                {"en-NZ", "/ReplyAssist;component/Images/flags/nz.png"},
                {"en-PH", "/ReplyAssist;component/Images/flags/ph.png"},
                {"en-TT", "/ReplyAssist;component/Images/flags/tt.png"},
                {"en-ZA", "/ReplyAssist;component/Images/flags/za.png"},
                {"en-ZW", "/ReplyAssist;component/Images/flags/zw.png"},
                {"ar-DZ", "/ReplyAssist;component/Images/flags/dz.png"},
                {"ar-BH", "/ReplyAssist;component/Images/flags/bh.png"},
                {"ar-EG", "/ReplyAssist;component/Images/flags/et.png"},
                {"ar-IQ", "/ReplyAssist;component/Images/flags/iq.png"},
                {"ar-JO", "/ReplyAssist;component/Images/flags/jo.png"},
                {"ar-KW", "/ReplyAssist;component/Images/flags/kw.png"},
                {"ar-LB", "/ReplyAssist;component/Images/flags/lb.png"},
                {"ar-LY", "/ReplyAssist;component/Images/flags/ly.png"},
                {"ar-MA", "/ReplyAssist;component/Images/flags/ma.png"},
                {"ar-OM", "/ReplyAssist;component/Images/flags/om.png"},
                {"ar-QA", "/ReplyAssist;component/Images/flags/qa.png"},
                {"ar-SA", "/ReplyAssist;component/Images/flags/sa.png"},
                {"ar-SY", "/ReplyAssist;component/Images/flags/sy.png"},
                {"ar-TN", "/ReplyAssist;component/Images/flags/tn.png"},
                {"ar-AE", "/ReplyAssist;component/Images/flags/ae.png"},
                {"ar-YE", "/ReplyAssist;component/Images/flags/ye.png"},
                {"be-BY", "/ReplyAssist;component/Images/flags/by.png"},
                {"bg-BG", "/ReplyAssist;component/Images/flags/bg.png"},
                {"ca-ES", "/ReplyAssist;component/Images/flags/es.png"},
                {"da-DK", "/ReplyAssist;component/Images/flags/dk.png"},
                {"de-AT", "/ReplyAssist;component/Images/flags/at.png"},
                {"de-DE", "/ReplyAssist;component/Images/flags/de.png"},
                {"de-CH", "/ReplyAssist;component/Images/flags/ch.png"},
                {"de-LU", "/ReplyAssist;component/Images/flags/lu.png"},
                {"el-GR", "/ReplyAssist;component/Images/flags/gr.png"},
                {"es-ES", "/ReplyAssist;component/Images/flags/es.png"},
                {"es-AR", "/ReplyAssist;component/Images/flags/ar.png"},
                {"es-BO", "/ReplyAssist;component/Images/flags/bo.png"},
                {"es-CL", "/ReplyAssist;component/Images/flags/cl.png"},
                {"es-CO", "/ReplyAssist;component/Images/flags/co.png"},
                {"es-CR", "/ReplyAssist;component/Images/flags/cr.png"},
                {"es-DO", "/ReplyAssist;component/Images/flags/do.png"},
                {"es-EC", "/ReplyAssist;component/Images/flags/ec.png"},
                {"es-SV", "/ReplyAssist;component/Images/flags/sv.png"},
                {"es-GT", "/ReplyAssist;component/Images/flags/gt.png"},
                {"es-HN", "/ReplyAssist;component/Images/flags/hn.png"},
                {"es-MX", "/ReplyAssist;component/Images/flags/mx.png"},
                {"es-NI", "/ReplyAssist;component/Images/flags/ni.png"},
                {"es-PA", "/ReplyAssist;component/Images/flags/pa.png"},
                {"es-PY", "/ReplyAssist;component/Images/flags/py.png"},
                {"es-PE", "/ReplyAssist;component/Images/flags/pe.png"},
                {"es-PR", "/ReplyAssist;component/Images/flags/pr.png"},
                {"es-UY", "/ReplyAssist;component/Images/flags/uy.png"},
                {"es-VE", "/ReplyAssist;component/Images/flags/ve.png"},
                {"fi-FI", "/ReplyAssist;component/Images/flags/fi.png"},
                {"fr-FR", "/ReplyAssist;component/Images/flags/fr.png"},
                {"fr-BE", "/ReplyAssist;component/Images/flags/be.png"},
                {"fr-CA", "/ReplyAssist;component/Images/flags/ca.png"},
                {"fr-CH", "/ReplyAssist;component/Images/flags/ch.png"},
                {"fr-LU", "/ReplyAssist;component/Images/flags/lu.png"},
                {"he-IL", "/ReplyAssist;component/Images/flags/il.png"},
                {"hr-HR", "/ReplyAssist;component/Images/flags/hr.png"},
                {"hu-HU", "/ReplyAssist;component/Images/flags/hu.png"},
                {"it-IT", "/ReplyAssist;component/Images/flags/it.png"},
                {"it-CH", "/ReplyAssist;component/Images/flags/ch.png"},
                {"is-IS", "/ReplyAssist;component/Images/flags/is.png"},
                {"ja-JP", "/ReplyAssist;component/Images/flags/jp.png"},
                {"ko-KR", "/ReplyAssist;component/Images/flags/kr.png"},
                {"nl-NL", "/ReplyAssist;component/Images/flags/nl.png"},
                {"nl-BE", "/ReplyAssist;component/Images/flags/be.png"},
                {"no-NO", "/ReplyAssist;component/Images/flags/no.png"},
                {"pl-PL", "/ReplyAssist;component/Images/flags/pl.png"},
                {"pt-BR", "/ReplyAssist;component/Images/flags/br.png"},
                {"pt-PT", "/ReplyAssist;component/Images/flags/pt.png"},
                {"ro-RO", "/ReplyAssist;component/Images/flags/ro.png"},
                {"ru-RU", "/ReplyAssist;component/Images/flags/ru.png"},
                {"sk-SK", "/ReplyAssist;component/Images/flags/sk.png"},
                {"sv-SE", "/ReplyAssist;component/Images/flags/se.png"},
                {"sv-FI", "/ReplyAssist;component/Images/flags/fi.png"},
                {"tr-TR", "/ReplyAssist;component/Images/flags/tr.png"},
                {"uk-UA", "/ReplyAssist;component/Images/flags/ua.png"},
                {"zh-CN", "/ReplyAssist;component/Images/flags/cn.png"},
                {"zh-HK", "/ReplyAssist;component/Images/flags/hk.png"},
                {"sl-SI", "/ReplyAssist;component/Images/flags/si.png"},
                {"sq-AL", "/ReplyAssist;component/Images/flags/al.png"},
                {"sr-Cyrl-RS", "/ReplyAssist;component/Images/flags/rs.png"},
                {"sr-Latn-RS", "/ReplyAssist;component/Images/flags/rs.png"},
                {"zh-MO", "/ReplyAssist;component/Images/flags/mo.png"},
                {"zh-SG", "/ReplyAssist;component/Images/flags/sg.png"},
                {"zh-TW", "/ReplyAssist;component/Images/flags/tw.png"},
                {"mk-MK", "/ReplyAssist;component/Images/flags/mk.png"}
            };
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts, and each new enumeration
        /// queries the installed cultures again and builds a new "ALL" entry.
        /// </summary>
        public IEnumerable<CultureInfo> GetCutlures()
        {
            List<CultureInfo> cultures = CultureInfo.GetCultures(CultureTypes.AllCultures).ToList();
            // The "ALL" entry must be yielded before the real cultures so the "all languages"
            // choice always comes first in the list.
            yield return new CultureInfo("ALL");
            foreach (CultureInfo cultureInfo in cultures)
                yield return cultureInfo;
        }

        /// <summary>
        /// Returns a pack URI into the ReplyAssist assembly. It never returns null: an unmapped
        /// culture falls back to a default picture.
        /// </summary>
        public string GetIconUriForLanguage(CultureInfo culture)
        {
            string url;
            // Keys are matched by exact, case-sensitive name, so a culture whose Name differs from
            // the key only in letter case gets no picture from this table. A null culture throws
            // here.
            if (_languageIconMapping.TryGetValue(culture.Name, out url))
                return url;
            // The fallback depends on the calling thread's CurrentCulture, not on the culture
            // passed in, so the same unmapped culture can give different pictures on threads with
            // different cultures.
            if (CultureInfo.CurrentCulture.Name == "en-US")
                return "/ReplyAssist;component/Images/flags/us.png";
            return "/ReplyAssist;component/Images/flags/auto.png";
        }
    }
}
