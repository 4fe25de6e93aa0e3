using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace rad.ReplyAssistant.Core.Tools.Updates
{
    /// <summary>
    /// The update description the update check address answers with, read by XmlSerializer, for
    /// example:
    /// <code>
    /// &lt;ProductUpdate&gt;
    ///   &lt;PublicVersion&gt;2.1.0.0&lt;/PublicVersion&gt;
    ///   &lt;ProductChanges&gt;
    ///     &lt;ProductChangeLog LanguageCode="de-DE"&gt;&lt;ChangeLog&gt;...&lt;/ChangeLog&gt;&lt;/ProductChangeLog&gt;
    ///   &lt;/ProductChanges&gt;
    /// &lt;/ProductUpdate&gt;
    /// </code>
    /// </summary>
    public class ProductUpdate
    {
        public ProductUpdate()
        {
            ProductChanges = new List<ProductChangeLog>();
        }

        /// <summary>
        /// The version offered, compared with the installed one.
        /// </summary>
        [XmlIgnore]
        public Version PublicVersion { get; set; }

        /// <summary>
        /// PublicVersion as the text it has in the description; XmlSerializer cannot set a
        /// Version itself.
        /// </summary>
        [XmlElement("PublicVersion")]
        public string PublicVersionText
        {
            get { return PublicVersion == null ? null : PublicVersion.ToString(); }
            set { PublicVersion = String.IsNullOrWhiteSpace(value) ? null : new Version(value.Trim()); }
        }

        /// <summary>
        /// The change log of the version, one entry per language.
        /// </summary>
        [XmlArray("ProductChanges")]
        [XmlArrayItem("ProductChangeLog")]
        public List<ProductChangeLog> ProductChanges { get; set; }
    }

    /// <summary>
    /// The changes of an update in one language, as HTML.
    /// </summary>
    public class ProductChangeLog
    {
        /// <summary>
        /// A culture name such as "de-DE".
        /// </summary>
        [XmlAttribute("LanguageCode")]
        public string LanguageCode { get; set; }

        [XmlElement("ChangeLog")]
        public string ChangeLog { get; set; }
    }
}
