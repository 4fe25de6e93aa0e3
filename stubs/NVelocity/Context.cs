// Stand-in for NVelocity: the template context (names and values a template can refer to).
using System.Collections;
using NVelocity.Context;

namespace NVelocity.Context
{
    public interface IContext {
        object Get(string key);
        object Put(string key, object value);
        object Remove(string key);
    }

    /// <summary>The context as directives see it while a template is rendered.</summary>
    public interface IInternalContextAdapter : IContext {
    }

    internal sealed class InternalContextAdapter : IInternalContextAdapter {
        private readonly IContext _inner;

        public InternalContextAdapter(IContext inner) {
            _inner = inner;
        }

        public object Get(string key) => _inner.Get(key);
        public object Put(string key, object value) => _inner.Put(key, value);
        public object Remove(string key) => _inner.Remove(key);
    }
}

namespace NVelocity
{
    public class VelocityContext : IContext {
        private readonly Hashtable _values = new Hashtable();

        public object Get(string key) {
            return key == null ? null : InternalGet(key);
        }

        public object Put(string key, object value) {
            return key == null ? null : InternalPut(key, value);
        }

        public object Remove(string key) {
            object old = _values[key];
            _values.Remove(key);
            return old;
        }

        public virtual object InternalGet(string key) {
            return _values[key];
        }

        public virtual object InternalPut(string key, object value) {
            object old = _values[key];
            _values[key] = value;
            return old;
        }
    }
}
