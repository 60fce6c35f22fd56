// Replacement for Zenject's DiContainer (Zenject): binds contracts to instances or lazily built singletons,
// resolves them, and fills [Inject] fields, properties and methods (private and inherited too).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class DiContainer
    {
        readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly HashSet<Type> building = new HashSet<Type>();

        public DiContainer()
        {
            Bind<DiContainer>().FromInstance(this);
        }

        // ---- Binding ----

        /// <summary>Starts a binding of the contract type; without To/FromInstance it builds TContract itself.</summary>
        public BindBuilder<TContract> Bind<TContract>()
        {
            var binding = NewBinding(new[] { typeof(TContract) });
            return new BindBuilder<TContract>(binding);
        }

        /// <summary>Starts one binding shared by several contract types.</summary>
        public BindBuilder Bind(params Type[] contractTypes)
        {
            if (contractTypes == null || contractTypes.Length == 0)
                throw new ZenjectException("Bind needs at least one contract type.");
            return new BindBuilder(NewBinding(contractTypes));
        }

        public bool Unbind(Type contractType) { return bindings.Remove(contractType); }

        public bool HasBinding<TContract>() { return HasBinding(typeof(TContract)); }
        public bool HasBinding(Type contractType) { return bindings.ContainsKey(contractType); }

        Binding NewBinding(Type[] contracts)
        {
            var binding = new Binding(contracts);
            foreach (var c in contracts)
                bindings[c] = binding;
            return binding;
        }

        // ---- Resolving ----

        public TContract Resolve<TContract>() { return (TContract)Resolve(typeof(TContract)); }

        /// <summary>The bound object; throws a ZenjectException naming the type when nothing is bound.</summary>
        public object Resolve(Type contractType)
        {
            Binding binding;
            if (!bindings.TryGetValue(contractType, out binding))
                throw new ZenjectException("Unable to resolve '" + contractType.FullName + "': nothing is bound to it in the container.");
            return Provide(binding, contractType);
        }

        object Provide(Binding binding, Type contractType)
        {
            if (binding.HasInstance) return binding.Instance;
            var concrete = binding.ConcreteType ?? contractType;
            if (binding.Scope == BindScope.Transient)
                return Instantiate(concrete);
            object existing;
            if (binding.Scope == BindScope.Single && singletons.TryGetValue(concrete, out existing))
                return existing;
            if (binding.Scope == BindScope.Cached && binding.Cached != null)
                return binding.Cached;
            var made = Instantiate(concrete);
            if (binding.Scope == BindScope.Single) singletons[concrete] = made;
            binding.Cached = made;
            return made;
        }

        public object Instantiate(Type concreteType) { return Instantiate(concreteType, null); }

        /// <summary>Builds a plain class: its constructor gets resolved arguments (or matching extra ones), then Inject.</summary>
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(concreteType))
                throw new ZenjectException("Cannot build '" + concreteType.FullName + "' with new: it is a Unity object. Bind an instance of it instead (FromInstance).");
            if (concreteType.IsAbstract || concreteType.IsInterface)
                throw new ZenjectException("Cannot build '" + concreteType.FullName + "': it is abstract or an interface. Bind it To a concrete type or FromInstance.");
            if (!building.Add(concreteType))
                throw new ZenjectException("Circular dependency while building '" + concreteType.FullName + "'.");
            try
            {
                var extras = extraArgs == null ? new List<object>() : extraArgs.ToList();
                var ctor = ChooseConstructor(concreteType);
                object instance;
                if (ctor == null)
                {
                    instance = Activator.CreateInstance(concreteType, true);
                }
                else
                {
                    var ps = ctor.GetParameters();
                    var args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++)
                        args[i] = ResolveArgument(ps[i], extras, "constructor of '" + concreteType.FullName + "'");
                    try
                    {
                        instance = ctor.Invoke(args);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new ZenjectException("The constructor of '" + concreteType.FullName + "' threw: " + e.InnerException.Message, e.InnerException);
                    }
                }
                // Extra arguments that nothing used are dropped silently here, while Zenject
                // throws for unnecessary parameters.
                Inject(instance, extras);
                return instance;
            }
            finally
            {
                building.Remove(concreteType);
            }
        }

        static ConstructorInfo ChooseConstructor(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true));
            if (marked != null) return marked;
            var publics = ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).ToArray();
            if (publics.Length > 0) return publics[0];
            return ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
        }

        object ResolveArgument(ParameterInfo p, List<object> extras, string where)
        {
            var extra = extras.FirstOrDefault(e => e != null && p.ParameterType.IsInstanceOfType(e));
            if (extra != null)
            {
                extras.Remove(extra);
                return extra;
            }
            if (HasBinding(p.ParameterType)) return Resolve(p.ParameterType);
            var attr = p.GetCustomAttribute<InjectAttribute>();
            if (p.HasDefaultValue) return p.DefaultValue;
            if (attr != null && attr.Optional) return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
            throw new ZenjectException("Unable to resolve '" + p.ParameterType.FullName + "' for parameter '" + p.Name + "' of the " + where + ": nothing is bound to it in the container.");
        }

        // ---- Injecting ----

        /// <summary>Fills the object's [Inject] fields and properties, then calls its [Inject] methods with resolved arguments.</summary>
        public void Inject(object injectable) { Inject(injectable, null); }

        /// <summary>As Inject, taking matching values from extraArgs first.</summary>
        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) throw new ArgumentNullException("injectable");
            var extras = extraArgs == null ? new List<object>() : extraArgs.ToList();
            var info = InjectInfo.For(injectable.GetType());
            foreach (var member in info.Members)
            {
                var memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                var attr = member.GetCustomAttribute<InjectAttribute>(true);
                object value;
                var extra = extras.FirstOrDefault(e => e != null && memberType.IsInstanceOfType(e));
                if (extra != null) value = extra;
                else if (HasBinding(memberType)) value = Resolve(memberType);
                else if (attr.Optional) continue;
                else
                    throw new ZenjectException("Unable to resolve '" + memberType.FullName + "' while injecting " + (member is FieldInfo ? "field" : "property") + " '" + member.Name + "' of '" + injectable.GetType().FullName + "' (declared in '" + member.DeclaringType.FullName + "'): nothing is bound to it in the container.");
                if (member is FieldInfo field)
                {
                    field.SetValue(injectable, value);
                }
                else
                {
                    var prop = (PropertyInfo)member;
                    var setter = prop.GetSetMethod(true);
                    if (setter == null)
                        throw new ZenjectException("Cannot inject property '" + prop.Name + "' of '" + injectable.GetType().FullName + "': it has no setter.");
                    setter.Invoke(injectable, new[] { value });
                }
            }
            foreach (var method in info.Methods)
            {
                var ps = method.GetParameters();
                var args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    args[i] = ResolveArgument(ps[i], extras, "[Inject] method '" + method.Name + "' of '" + injectable.GetType().FullName + "'");
                try
                {
                    method.Invoke(injectable, args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>Injects every MonoBehaviour of the GameObject and its children, inactive ones included, parents first.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        public GameObject InstantiatePrefab(GameObject prefab, Transform parent, bool instantiateInWorldSpace)
        {
            if (prefab == null) throw new ArgumentNullException("prefab");
            var staging = new GameObject("[InstantiatePrefab staging]");
            staging.SetActive(false);
            try
            {
                var copy = UnityEngine.Object.Instantiate(prefab, staging.transform, instantiateInWorldSpace);
                copy.name = prefab.name + "(Clone)";
                InjectGameObject(copy);
                copy.transform.SetParent(parent, instantiateInWorldSpace);
                return copy;
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(staging);
            }
        }

        // ---- Bookkeeping ----

        internal enum BindScope { Transient, Single, Cached }

        internal sealed class Binding
        {
            public readonly Type[] Contracts;
            public Type ConcreteType;
            public BindScope Scope = BindScope.Transient;
            public bool HasInstance;
            public object Instance;
            public object Cached;

            public Binding(Type[] contracts) { Contracts = contracts; }
        }

        /// <summary>The [Inject] members of a type, base classes first (found with DeclaredOnly so private inherited ones count).</summary>
        sealed class InjectInfo
        {
            static readonly Dictionary<Type, InjectInfo> cache = new Dictionary<Type, InjectInfo>();
            public readonly List<MemberInfo> Members = new List<MemberInfo>();
            public readonly List<MethodInfo> Methods = new List<MethodInfo>();

            public static InjectInfo For(Type type)
            {
                InjectInfo info;
                lock (cache)
                {
                    if (cache.TryGetValue(type, out info)) return info;
                }
                info = new InjectInfo();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    chain.Insert(0, t);
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var seenMethods = new HashSet<MethodInfo>();
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(flags))
                        if (f.IsDefined(typeof(InjectAttribute), true)) info.Members.Add(f);
                    foreach (var p in t.GetProperties(flags))
                        if (p.IsDefined(typeof(InjectAttribute), true)) info.Members.Add(p);
                }
                // Methods, base classes first; a virtual one is called once (through its base definition, so the override runs).
                foreach (var t in chain)
                {
                    foreach (var m in t.GetMethods(flags))
                    {
                        if (!m.IsDefined(typeof(InjectAttribute), true)) continue;
                        var root = m.GetBaseDefinition();
                        if (!seenMethods.Add(root)) continue;
                        info.Methods.Add(root);
                    }
                }
                lock (cache)
                {
                    cache[type] = info;
                }
                return info;
            }
        }
    }

    /// <summary>The fluent binding returned by Bind(params Type[]): To, FromInstance, and the scope.</summary>
    public class BindBuilder
    {
        internal readonly DiContainer.Binding Binding;

        internal BindBuilder(DiContainer.Binding binding)
        {
            Binding = binding;
        }

        /// <summary>Builds this concrete type (constructor arguments resolved, then injected) when asked.</summary>
        public BindBuilder To(Type concreteType)
        {
            foreach (var c in Binding.Contracts)
                if (!c.IsAssignableFrom(concreteType))
                    throw new ZenjectException("'" + concreteType.FullName + "' cannot be bound to '" + c.FullName + "': it does not derive from it.");
            Binding.ConcreteType = concreteType;
            return this;
        }
        public BindBuilder To<TConcrete>() { return To(typeof(TConcrete)); }

        /// <summary>Answers with this very object.</summary>
        public BindBuilder FromInstance(object instance)
        {
            foreach (var c in Binding.Contracts)
                if (instance != null && !c.IsInstanceOfType(instance))
                    throw new ZenjectException("'" + instance.GetType().FullName + "' cannot be bound to '" + c.FullName + "': it does not derive from it.");
            Binding.HasInstance = true;
            Binding.Instance = instance;
            return this;
        }

        /// <summary>One object per concrete type in the container, built on first use.</summary>
        public BindBuilder AsSingle() { Binding.Scope = DiContainer.BindScope.Single; return this; }
    }

    /// <summary>The fluent binding returned by Bind&lt;TContract&gt;().</summary>
    public class BindBuilder<TContract> : BindBuilder
    {
        internal BindBuilder(DiContainer.Binding binding) : base(binding) { }

        public BindBuilder<TContract> FromInstance(TContract instance) { base.FromInstance(instance); return this; }

        public new BindBuilder<TContract> AsSingle() { base.AsSingle(); return this; }
    }
}
