// Stand-in for the Beebyte Obfuscator's attributes, written here from the app's use; not the
// asset's code. [Skip] told the obfuscator to leave a name alone; nothing is obfuscated here.
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class SkipAttribute : Attribute { }
}
