/*
 * Finds the generic repository class that implements a given interface and creates a new instance
 * of it on each call.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Hands out the repository that implements a repository interface of this assembly, built
    /// over its own pair of default GarvetraDbContext instances (write and read).
    /// </summary>
    public class DomainFactory
    {
        private static readonly DomainFactory _Default = new DomainFactory();

        private static readonly ConcurrentDictionary<Type, Type> _Implementations = new ConcurrentDictionary<Type, Type>();

        public static DomainFactory Default
        {
            get { return _Default; }
        }

        public T CreateDomain<T>() where T : class
        {
            // The search result is cached per interface type, so the assembly scan runs about once
            // per interface. Under a race, GetOrAdd may run it twice, but it keeps only one
            // result.
            var implementation = _Implementations.GetOrAdd(typeof(T), FindImplementation);
            // Each call gets new write and read contexts. The class needs a constructor that takes
            // two GarvetraDbContext arguments, or Activator throws.
            return (T)Activator.CreateInstance(implementation, new GarvetraDbContext(), new GarvetraDbContext());
        }

        private static Type FindImplementation(Type contract)
        {
            // Picks the first open generic class with exactly one type parameter that implements
            // the interface. If several match, GetTypes order decides which one wins.
            var type = contract.Assembly.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract
                && t.IsGenericTypeDefinition && t.GetGenericArguments().Length == 1 && t.GetInterfaces().Contains(contract));
            if (type == null)
            {
                throw new InvalidOperationException("No repository implements " + contract.FullName);
            }
            // Closes the open class over GarvetraDbContext, the type argument the instances are
            // built with.
            return type.MakeGenericType(typeof(GarvetraDbContext));
        }
    }
}
