using System;

namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Plain data holder. All three values are settable later and never checked, so null is
    /// accepted.
    /// </summary>
    public class TemplateKeyword
    {
        ///<summary>
        ///<para>Name (and type) of the keyword: Date, Time etc.</para>
        ///<para>Parameters: none.</para>
        ///</summary>
        private string _keyword;

        ///<summary>
        ///<para>Name (and type) of the keyword: Date, Time etc.</para>
        ///<para>Parameters: none.</para>
        ///</summary>
        public string Keyword
        {
            get { return _keyword; }
            set { _keyword = value; }
        }

        ///<summary>
        ///<para>Keyword language code.</para>
        ///<para>Parameters: none.</para>
        ///</summary>
        private string _language;

        ///<summary>
        ///<para>Keyword language code.</para>
        ///<para>Parameters: none.</para>
        ///</summary>
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        ///<summary>
        ///<para>String representation of the keyword.</para>
        ///<para>Parameters: none.</para>
        ///</summary>
        private string _localizedKeyword;

        ///<summary>
        ///<para>String representation of the keyword.</para>
        ///<para>Parameters: none.</para>
        ///</summary>
        public string LocalizedKeyword
        {
            get { return _localizedKeyword; }
            set { _localizedKeyword = value; }
        }

        /// <summary>
        /// The parameter names do not match the properties: name goes to Keyword, and keyword goes
        /// to LocalizedKeyword.
        /// </summary>
        public TemplateKeyword(String name, String language, String keyword)
        {
            Keyword = name;
            Language = language;
            LocalizedKeyword = keyword;
        }
    }
}
