// Stand-in for Zenject, which no registry here serves: a small working container with the bindings
// that the installers use, constructor injection by type and by [Inject(Id = ...)], and installers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public class DiContainer
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        public Binding Bind<TContract>()
        {
            var binding = new Binding(this, typeof(TContract));
            _bindings.Add(binding);
            return binding;
        }

        private object Resolve(Type p_contract, object p_id)
        {
            // The first matching binding wins here; Zenject throws when a single-instance resolve
            // finds more than one match.
            Binding binding = _bindings.Find(b => b.Contract == p_contract && Equals(b.Id, p_id));
            if (binding == null)
            {
                throw new InvalidOperationException($"Unable to resolve {p_contract.Name} with id '{p_id}'");
            }

            return binding.GetInstance();
        }

        /// <summary>
        /// Builds the container: creates what is bound NonLazy.
        /// </summary>
        public void ResolveRoots()
        {
            foreach (Binding binding in _bindings.Where(b => b.IsNonLazy).ToArray())
            {
                binding.GetInstance();
            }
        }

        internal object Instantiate(Type p_type, object[] p_arguments)
        {
            ConstructorInfo constructor = p_type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            object[] values = constructor.GetParameters().Select(p =>
            {
                object id = p.GetCustomAttribute<InjectAttribute>()?.Id;
                object argument = p_arguments.FirstOrDefault(p.ParameterType.IsInstanceOfType);
                return id == null && argument != null ? argument : Resolve(p.ParameterType, id);
            }).ToArray();
            // No circular-dependency check is made here, so a cycle recurses until the stack
            // overflows, whereas Zenject detects the cycle and throws.
            return constructor.Invoke(values);
        }
    }

    public class Binding
    {
        private readonly DiContainer _container;
        private Type _concrete;
        private object[] _arguments = Array.Empty<object>();
        private bool _isSingle;
        private bool _hasInstance;
        private object _instance;

        internal Binding(DiContainer p_container, Type p_contract)
        {
            _container = p_container;
            Contract = p_contract;
        }

        internal Type Contract { get; }
        internal object Id { get; private set; }
        internal bool IsNonLazy { get; private set; }

        public Binding To<TConcrete>()
        {
            _concrete = typeof(TConcrete);
            return this;
        }

        public Binding WithId(object p_id)
        {
            Id = p_id;
            return this;
        }

        public Binding FromInstance(object p_instance)
        {
            _instance = p_instance;
            _hasInstance = true;
            return this;
        }

        public Binding AsSingle()
        {
            _isSingle = true;
            return this;
        }

        public Binding WithArguments(params object[] p_arguments)
        {
            _arguments = p_arguments;
            return this;
        }

        public Binding NonLazy()
        {
            IsNonLazy = true;
            return this;
        }

        internal object GetInstance()
        {
            if (_hasInstance) return _instance;

            object instance = _container.Instantiate(_concrete ?? Contract, _arguments);
            _hasInstance = _isSingle;
            _instance = instance;
            return instance;
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }
}
