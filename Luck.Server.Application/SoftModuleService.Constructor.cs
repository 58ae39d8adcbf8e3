/*
 * Declares the empty public parameterless constructor of the partial service class.
 */
namespace Luck.Server.Application
{
    public partial class SoftModuleService : ServiceBase
    {
        /// <summary>
        /// Only the implicit base constructor call runs; nothing is set here.
        /// </summary>
        public SoftModuleService() { }
    }
}
