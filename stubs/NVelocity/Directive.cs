// Stand-in for NVelocity: runtime services, the base of user directives and the node interface they get.
using System.IO;
using NVelocity.Context;
using NVelocity.Runtime.Parser.Node;

namespace NVelocity.Runtime
{
    /// <summary>The engine, as handed to a directive's Init.</summary>
    public interface IRuntimeServices {
    }
}

namespace NVelocity.Runtime.Parser.Node
{
    public interface INode {
        int ChildrenCount { get; }
        INode GetChild(int i);
        /// <summary>The node's value in the context: an argument's value, a block's rendered text.</summary>
        object Value(IInternalContextAdapter context);
        /// <summary>The node's text as it stands in the template.</summary>
        string Literal { get; }
    }
}

namespace NVelocity.Runtime.Directive
{
    public enum DirectiveType {
        BLOCK = 1,
        LINE = 2
    }

    /// <summary>
    /// A user directive: #Name(args) for LINE, #Name(args) ... #end for BLOCK. The node passed to
    /// Init and Render has the arguments as children, and for BLOCK the body as the last child.
    /// </summary>
    public abstract class Directive {
        protected Directive() {
        }

        public abstract string Name { get; set; }
        public abstract DirectiveType Type { get; }
        public virtual bool AcceptParams => true;

        public virtual void Init(IRuntimeServices rs, IInternalContextAdapter context, INode node) {
        }

        public abstract bool Render(IInternalContextAdapter context, TextWriter writer, INode node);
    }
}
