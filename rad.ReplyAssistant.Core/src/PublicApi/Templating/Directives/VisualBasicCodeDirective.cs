/*
 * Compiles the body of a block directive in memory and runs it against the render context and
 * output writer. InitCore keeps the literal of the node's only child; RenderCore splices it into a
 * StringTable code template, compiles it with fixed references plus three assemblies beside this
 * one, then builds the generated type and calls its method by reflection. Compile errors and
 * failures of that call surface as ParseErrorException with a localized message.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Licensing;
using NVelocity;
using NVelocity.Context;
using NVelocity.Exception;
using NVelocity.Runtime;
using NVelocity.Runtime.Directive;
using NVelocity.Runtime.Parser.Node;
using Microsoft.VisualBasic;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Tools;
using ReflectionHelper = rad.ReplyAssistant.Core.Tools.ReflectionHelper;
using System.Linq;

namespace rad.ReplyAssistant.Core.PublicApi.Templating.Directives
{
    public class VisualBasicCodeDirective : TemplateDirective {
        /// <summary>
        /// Filled by the first instance constructed and reused by every later one.
        /// </summary>
        static string _referencedAssemblyPath1;
        static string _referencedAssemblyPath2;
        static string _referencedAssemblyPath3;

        string _source;

        public VisualBasicCodeDirective()
            : base() {
            _source = null;

            if (_referencedAssemblyPath1 == null) 
                _referencedAssemblyPath1 = Path.Combine(ReflectionHelper.GetAssemblyDirectory<VisualBasicCodeDirective>(), StringTable.ReadString(10785));

            if (_referencedAssemblyPath2 == null) 
                _referencedAssemblyPath2 = Path.Combine(ReflectionHelper.GetAssemblyDirectory<VisualBasicCodeDirective>(), StringTable.ReadString(10812));

            if (_referencedAssemblyPath3 == null) 
                _referencedAssemblyPath3 = Path.Combine(ReflectionHelper.GetAssemblyDirectory<VisualBasicCodeDirective>(), StringTable.ReadString(10885));
        }

        protected override void InitCore(IRuntimeServices rs, IInternalContextAdapter context, INode node) {
            // With zero or several children _source stays null, so RenderCore skips compilation.
            if (node.ChildrenCount == 1)
                _source = node.GetChild(0).Literal;
        }

        protected override bool RenderCore(IInternalContextAdapter context, TextWriter writer, INode node) {
            if (!String.IsNullOrEmpty(_source))
                compile(_source, context, writer);

            return true;
        }

        /// <summary>
        /// Each call creates a provider and compiles afresh; nothing is cached between renders.
        /// </summary>
        void compile(string source, IContext context, TextWriter output) {
            CodeDomProvider compiler = CodeDomProvider.CreateProvider(StringTable.ReadString(7544));
            CompilerParameters cp = new CompilerParameters();

            cp.ReferencedAssemblies.Add(StringTable.ReadString(7567));
            cp.ReferencedAssemblies.Add(StringTable.ReadString(7588));
            cp.ReferencedAssemblies.Add(StringTable.ReadString(7619));
            cp.ReferencedAssemblies.Add(StringTable.ReadString(7670));
            cp.ReferencedAssemblies.Add(StringTable.ReadString(7699));
            cp.ReferencedAssemblies.Add(StringTable.ReadString(7730));
            cp.ReferencedAssemblies.Add(StringTable.ReadString(7779));
            // Each of these is this assembly's directory combined with a StringTable file name.
            cp.ReferencedAssemblies.Add(_referencedAssemblyPath1);
            cp.ReferencedAssemblies.Add(_referencedAssemblyPath2);
            cp.ReferencedAssemblies.Add(_referencedAssemblyPath3);

            cp.CompilerOptions = StringTable.ReadString(7816);
            cp.GenerateInMemory = true;

            // Getting code for the new dynamic class from the template.
            string code = StringTable.ReadString(7837);
            // Replace swaps every occurrence of the placeholder, so the body lands inside the
            // generated class.
            code = code.Replace(StringTable.ReadString(10297), source);

            CompilerResults results = compiler.CompileAssemblyFromSource(cp, code);
            // Errors also holds warnings; only real errors abort rendering.
            if (results.Errors.HasErrors) { 
                var locString = new LocString();
                locString.Key = StringTable.ReadString(10310);
                locString.DefaultText = StringTable.ReadString(10407);
                // Error texts are joined with a StringTable separator and passed as the single
                // format argument.
                string message = String.Format(locString,
                    String.Join(
                        StringTable.ReadString(10508), 
                            results.Errors.OfType<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText)
                    ));
                throw new ParseErrorException(message);
            }

            var asm = results.CompiledAssembly;
            var type = asm.GetType(StringTable.ReadString(10511));
            // GetType and GetConstructor return null when nothing matches, and the Invoke calls
            // would then throw NullReferenceException outside the try block.
            var ctor = type.GetConstructor(new Type[] { typeof(IContext), typeof(TextWriter) });
            var method = type.GetMethod(StringTable.ReadString(10558));

            // A throw from the constructor arrives as an unwrapped TargetInvocationException,
            // since this call precedes the try.
            object generatedClass = ctor.Invoke(new object[] { context, output });
            try {
                method.Invoke(generatedClass, new object[] { context, output });
            } catch (TargetInvocationException tiex) { 
                var locString = new LocString();
                locString.Key = StringTable.ReadString(10565);
                locString.DefaultText = StringTable.ReadString(10682);
                throw new ParseErrorException(String.Format(locString, 
                    tiex.InnerException != null ? tiex.InnerException.Message : tiex.Message), tiex);
            } catch (Exception ex) { 
                var locString = new LocString();
                locString.Key = StringTable.ReadString(10565);
                locString.DefaultText = StringTable.ReadString(10682);
                throw new ParseErrorException(String.Format(locString, ex.Message), ex);
            }
        }

        public override string Name
        {
            // Reads the same StringTable entry as the provider language passed to CreateProvider.
            get { return StringTable.ReadString(7544); }
        }

        public override bool AcceptParams
        {
            get { return true; }
        }

        public override DirectiveType Type
        {
            // BLOCK, unlike the base class's LINE, makes the directive take a body.
            get { return DirectiveType.BLOCK; }
        }
    }
}
