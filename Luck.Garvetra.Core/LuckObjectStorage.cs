/*
 * Exposes one shared object-storage strategy, created in the static constructor as the built-in
 * OSS-backed ObjectStorageStrategy, with no plug-in lookup in bin.
 */
using Luck.Garvetra.Core;
using System.Web;
namespace Luck.Garvetra.Core
{
    public class LuckObjectStorage
    {
        static IObjectStorageStrategy _objectStoragestrategy;
        public static IObjectStorageStrategy ObjectStorageInstance
        {
            get { return _objectStoragestrategy; }
        }
        static LuckObjectStorage()
        {
            Load();
        }

        static void Load()
        {
            _objectStoragestrategy = new ObjectStorageStrategy();
        }
    }
}
