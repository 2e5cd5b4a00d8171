// Stand-in for AOT.MonoPInvokeCallbackAttribute (Mono/IL2CPP marks a static method that native code calls back):
// a marker only; .NET needs nothing for it.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
