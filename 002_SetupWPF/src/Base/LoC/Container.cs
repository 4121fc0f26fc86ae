using System.Collections.Generic;
using System.Linq;
using Ninject;
using Ninject.Activation;
using Ninject.Infrastructure;
using Ninject.Planning.Bindings;
using Ninject.Planning.Bindings.Resolvers;

namespace SetupWPF.Base.LoC
{
    // Ninject kernel whose implicit self-bindings are singletons, so every type
    // (and every constructor dependency) is created once.
    public class Container
    {
        private readonly IKernel _kernel;

        public Container()
        {
            _kernel = new StandardKernel();
            _kernel.Components.Remove<IMissingBindingResolver, SelfBindingResolver>();
            _kernel.Components.Add<IMissingBindingResolver, SingletonSelfBindingResolver>();
        }

        public T Get<T>()
        {
            return _kernel.Get<T>();
        }

        private class SingletonSelfBindingResolver : SelfBindingResolver, IMissingBindingResolver
        {
            IEnumerable<IBinding> IMissingBindingResolver.Resolve(Multimap<System.Type, IBinding> bindings, IRequest request)
            {
                var resolved = Resolve(bindings, request).ToList();
                foreach (var binding in resolved)
                {
                    binding.ScopeCallback = StandardScopeCallbacks.Singleton;
                }

                return resolved;
            }
        }
    }
}
