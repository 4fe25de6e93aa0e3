// Stand-in for NVelocity (Commons.Collections): the property bag handed to VelocityEngine.Init.
using System.Collections;

namespace Commons.Collections
{
    public class ExtendedProperties : Hashtable {
        public void SetProperty(string key, object value) {
            this[key] = value;
        }
    }
}
