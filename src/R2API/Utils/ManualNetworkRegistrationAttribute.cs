/*
 * Assembly-level marker attribute with no properties; its presence alone carries meaning.
 */
using System;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ManualNetworkRegistrationAttribute : Attribute
    {
        public ManualNetworkRegistrationAttribute() { }
    }
}
