/*
 * Moves email template trees between XML export files and the database. LoadExportFromFile reads
 * the text and hands it to LoadExportFromXml, which rejects any root element outside the V1 export
 * namespace and then deserializes an Export with DataContractSerializer, while SaveExport runs the
 * same serializer the other way. Import resolves a database context, finds the folder that has no
 * parent, and has ImportFolder walk the export tree depth first, turning each node into a new
 * entity through CreateFolder, CreateTemplate and CreateVariant, before one SaveChanges inside a
 * transaction. Import only adds entities; existing folders and templates are left as they are.
 */
namespace rad.ReplyAssistant.Core.Export
{
    using System;
    using System.Xml.Linq;
    using System.IO;
    using System.Xml;
    using System.Runtime.Serialization;
    using Database;
    using Tools;
    using Licensing;
    using Unity;
    using System.Linq;
    using rad.ReplyAssistant.Core.PublicApi.Export;
    
    public class ExportManager
    {
        /// <summary>
        /// Must equal the namespace of the export's root element; LoadExportFromXml throws for any
        /// other value, including no namespace at all.
        /// </summary>
        private const String ReplyAssistantExportV1NamespaceName = 
        "http://schemas.example/ReplyAssistant/Export/V1";
        
        /// <summary>
        /// Holds no state, so one instance can serve any number of loads, saves and imports.
        /// </summary>
        public ExportManager()
        {
        }
        
        /// <summary>
        /// Copies only the folder's own title, icon and position. ImportFolder fills in its
        /// templates and subfolders.
        /// </summary>
        public Database.EmailTemplateFolder CreateFolder(PublicApi.Export.EmailTemplateFolder item)
        {
            Database.EmailTemplateFolder model = new Database.EmailTemplateFolder();
            model.Title = item.Title;
            model.Icon = item.Icon;
            model.Position = item.Position;
            return model;
        }
        
        /// <summary>
        /// Copies the template's own fields and converts each variant with CreateVariant into the
        /// entity's variant collection; an empty Variants list yields a template with no variants.
        /// ImportFolder places the result in a folder.
        /// </summary>
        public Database.EmailTemplate CreateTemplate(PublicApi.Export.EmailTemplate item)
        {
            Database.EmailTemplate model = new Database.EmailTemplate();
            model.Title = item.Title;
            model.Icon = item.Icon;
            model.Position = item.Position;
            model.ShortcutText = item.ShortcutText;
            model.SuggestionKeywords = item.SuggestionKeywords;
            foreach (PublicApi.Export.EmailTemplateVariant subitem in item.Variants)
            {
                Database.EmailTemplateVariant submodel = this.CreateVariant(subitem);
                model.EmailTemplateVariants.Add(submodel);
            }
            return model;
        }
        
        public Database.EmailTemplateVariant CreateVariant(PublicApi.Export.EmailTemplateVariant item)
        {
            Database.EmailTemplateVariant model = new Database.EmailTemplateVariant();
            model.BodyFormatAsEnum = item.BodyFormat;
            model.BodyHtml = item.BodyHtml;
            model.Language = item.Language;
            // A null body becomes empty, and each literal backslash-line sequence becomes the
            // platform newline, so Hi\lineBye turns into Hi, a line break, then Bye. BodyHtml and
            // Subject are copied unchanged.
            model.Body = (item.Body ?? String.Empty).
                Replace("\\line", Environment.NewLine);
            model.Subject = item.Subject;
            model.To = item.To;
            return model;
        }
        
        /// <summary>
        /// Places the contents of the export's root folder under the database's own root folder;
        /// the export root's title, icon and position are not copied.
        /// </summary>
        public void Import(Export export)
        {
            IDatabaseContext dbContext = DependencyManager.Container.
                Resolve<IDatabaseContext>();
            try
            {
                // First throws InvalidOperationException when no folder has a null parent; if
                // several do, the first one the query returns receives the import.
                Database.EmailTemplateFolder importRootFolder = dbContext.EmailTemplateFolders.
                    First(_ => _.ParentFolderId == null);
                // The whole tree is added to the context before the transaction is opened, so
                // SaveChanges writes it inside the transaction. If SaveChanges throws, Commit
                // is skipped.
                this.ImportFolder(export.RootFolder, importRootFolder, dbContext);
                // The argument is true only when the configured constant is nonzero.
                IDatabaseTransaction transaction = dbContext.BeginTransaction(
                        ConstantTable.GetInt(3140) != 0);
                try
                {
                    dbContext.SaveChanges();
                    transaction.Commit();
                }
                finally
                {
                    // The transaction is released before the context it came from, which the outer
                    // finally disposes.
                    if (transaction != null)
                        transaction.Dispose();
                }
            }
            finally
            {
                if (dbContext != null)
                    dbContext.Dispose();
            }
        }
        
        /// <summary>
        /// Depth first: a folder's templates are queued before its subfolders, and each subfolder
        /// is fully imported before the next one starts. Every new entity is both added to its
        /// parent's collection and queued on the context for insertion.
        /// </summary>
        private void ImportFolder(PublicApi.Export.EmailTemplateFolder itemFolder, Database.EmailTemplateFolder folderModel, 
            IDatabaseContext dbContext)
        {
            foreach (PublicApi.Export.EmailTemplate itemTemplate in itemFolder.Templates)
            {
                Database.EmailTemplate modelTemplate = this.CreateTemplate(itemTemplate);
                folderModel.EmailTemplates.Add(modelTemplate);
                dbContext.EmailTemplates.InsertOnSubmit(modelTemplate);
            }
            foreach (PublicApi.Export.EmailTemplateFolder itemSubfolder in itemFolder.ChildFolders)
            {
                Database.EmailTemplateFolder modelSubfolder = this.CreateFolder(itemSubfolder);
                folderModel.EmailTemplateFolders.Add(modelSubfolder);
                dbContext.EmailTemplateFolders.InsertOnSubmit(modelSubfolder);
                this.ImportFolder(itemSubfolder, modelSubfolder, dbContext);
            }
        }
        
        public Export LoadExportFromFile(String exportFilePath)
        {
            String exportXml = File.ReadAllText(exportFilePath);
            return this.LoadExportFromXml(exportXml);
        }
        
        public Export LoadExportFromXml(String exportXml)
        {
            // The text is parsed here only to inspect the root namespace and is parsed again below
            // for deserialization; malformed XML throws XmlException at this point.
            XElement xml = XElement.Parse(exportXml);
            String ns = xml.Name.
                NamespaceName;
            if (ns != ReplyAssistantExportV1NamespaceName)
                throw new InvalidOperationException("The specified file is no Re" + 
                    "plyAssistant export file");
            StringReader strReader = new StringReader(exportXml);
            try
            {
                XmlReader xmlReader = XmlReader.Create(strReader);
                try
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(Export));
                    // The as cast yields null instead of throwing if the deserialized object is
                    // not an Export.
                    return ser.ReadObject(xmlReader) as Export;
                }
                finally
                {
                    if (xmlReader != null)
                        xmlReader.Dispose();
                }
            }
            finally
            {
                if (strReader != null)
                    strReader.Dispose();
            }
        }
        
        /// <summary>
        /// Serializes into memory first, so a serializer exception is raised before the existing
        /// file at exportFilePath is deleted.
        /// </summary>
        public void SaveExport(Export export, String exportFilePath)
        {
            MemoryStream ms = new MemoryStream();
            try
            {
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Indent = true;
                XmlWriter xmlWriter = XmlWriter.Create(ms, xmlSettings);
                try
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(Export));
                    ser.WriteObject(xmlWriter, export);
                    xmlWriter.Flush();
                    // Close ends the document and pushes all buffered output into the stream,
                    // which has to happen before rewinding and reading it.
                    xmlWriter.Close();
                    // Rewinds so the reader starts at the first byte instead of the end position
                    // left by the serializer.
                    ms.Seek(0, SeekOrigin.Begin);
                    StreamReader msReader = new StreamReader(ms);
                    try
                    {
                        String xml = msReader.ReadToEnd();
                        // An existing file is deleted and replaced with the full text.
                        if (File.Exists(exportFilePath))
                            File.Delete(exportFilePath);
                        
                        File.WriteAllText(exportFilePath, xml);
                    }
                    finally
                    {
                        if (msReader != null)
                            msReader.Dispose();
                    }
                }
                finally
                {
                    if (xmlWriter != null)
                        xmlWriter.Dispose();
                }
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
        }
    }
}
