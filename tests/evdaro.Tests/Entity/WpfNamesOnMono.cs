using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;

namespace evdaro.Tests.Entity
{
    /// <summary>
    /// Mono has no PresentationFramework or PresentationCore. EF reads every type of the assemblies
    /// its model names (evdaro, for Time), and there a type with a field of a WPF type fails to
    /// load. This resolves those assemblies to empty ones holding an empty class under each WPF
    /// name an assembly refers to, so its types load; no WPF code runs through them, except the
    /// few members of System.Windows.Application the timing program's device classes call.
    /// </summary>
    internal static partial class WpfNamesOnMono
    {
        private static readonly Dictionary<string, ModuleBuilder> modules = new Dictionary<string, ModuleBuilder>();

        private static readonly HashSet<string> registered = new HashSet<string>();

        public static void Register(Assembly assembly)
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            lock (modules)
            {
                if (!registered.Add(assembly.FullName))
                    return;
                // The assemblies it builds on (stand-ins deriving from WPF classes) first.
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (reference.Name.StartsWith("Presentation") || reference.Name.StartsWith("System") || reference.Name == "mscorlib" || reference.Name == "WindowsBase")
                        continue;
                    try { Register(Assembly.Load(reference)); } catch (System.IO.FileNotFoundException) { }
                }
                if (modules.Count == 0)
                    AppDomain.CurrentDomain.AssemblyResolve += (s, e) => Resolve(new AssemblyName(e.Name).Name);

                // Type references are tokens 0x01000001 and up; past the last one ResolveType
                // throws without naming a class.
                for (int token = 0x01000001; ; token++)
                {
                    try
                    {
                        assembly.ManifestModule.ResolveType(token);
                    }
                    catch (Exception e)
                    {
                        var missing = Regex.Match(e.Message, "expected class '(.+?)' in assembly '([^,']+)");
                        if (!missing.Success)
                            break;
                        if (modules.TryGetValue(missing.Groups[2].Value, out var module))
                            module.DefineType(missing.Groups[1].Value, TypeAttributes.Public | TypeAttributes.Class).CreateType();
                    }
                }
            }
        }

        /// <summary>
        /// System.Windows.Application as far as the timing program's devices use it: a
        /// DispatcherObject (Mono's WindowsBase) whose constructor creates the thread's dispatcher
        /// and makes it Current, and no MainWindow.
        /// </summary>
        private static void DefineApplication(ModuleBuilder module)
        {
            var dispatcherObject = Type.GetType("System.Windows.Threading.DispatcherObject, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            if (dispatcherObject == null)
                return;
            var window = module.DefineType("System.Windows.Window", TypeAttributes.Public | TypeAttributes.Class).CreateType();
            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class, dispatcherObject);
            var current = application.DefineField("current", application, FieldAttributes.Private | FieldAttributes.Static);
            var il = application.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, dispatcherObject.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null));
            // The dispatcher of the creating thread (as WPF's Application creates it).
            il.Emit(OpCodes.Call, dispatcherObject.Assembly.GetType("System.Windows.Threading.Dispatcher").GetProperty("CurrentDispatcher").GetGetMethod());
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Stsfld, current);
            il.Emit(OpCodes.Ret);
            var getCurrent = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName | MethodAttributes.HideBySig, application, Type.EmptyTypes);
            il = getCurrent.GetILGenerator();
            il.Emit(OpCodes.Ldsfld, current);
            il.Emit(OpCodes.Ret);
            application.DefineProperty("Current", PropertyAttributes.None, application, null).SetGetMethod(getCurrent);
            var getMainWindow = application.DefineMethod("get_MainWindow", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, window, Type.EmptyTypes);
            il = getMainWindow.GetILGenerator();
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ret);
            application.DefineProperty("MainWindow", PropertyAttributes.None, window, null).SetGetMethod(getMainWindow);
            application.CreateType();
        }

        private static Assembly Resolve(string name)
        {
            if (!name.StartsWith("Presentation"))
                return null;
            lock (modules)
            {
                if (!modules.TryGetValue(name, out var module))
                {
                    modules[name] = module = AppDomain.CurrentDomain
                        .DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run).DefineDynamicModule(name);
                    DefineMembers(name, module);
                    if (name == "PresentationFramework" && module.GetType("System.Windows.Application") == null)
                        DefineApplication(module);
                }
                return module.Assembly;
            }
        }

        /// <summary>A test project may give some of the names the members its code calls.</summary>
        static partial void DefineMembers(string assembly, ModuleBuilder module);
    }
}
