// Stand-in for Omu.ValueInjecter (not served): the InjectFrom extension the code calls.
// target.InjectFrom(source) copies every public readable property of source onto the public
// writable property of target with the same name and the same type, and returns target.
using Omu.ValueInjecter.Injections;

namespace Omu.ValueInjecter
{
    public static class StaticValueInjecter
    {
        public static object InjectFrom(this object target, object source)
        {
            new LoopInjection().Map(source, target);
            return target;
        }
    }
}
