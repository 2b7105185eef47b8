using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using evdaro.Tests.Entity;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ShowJumping.Timing.Tests.ImportExport
{
    /// <summary>
    /// The TVS and Ride imports name System.Windows.MessageBox.Show in the methods that set a new
    /// class's rules and read an event; under Mono (no WPF) those methods could not be compiled.
    /// Before WpfNamesOnMono puts empty classes under the WPF names, this gives the MessageBox name
    /// the two Show overloads they call, showing nothing; every other WPF name stays with WpfNamesOnMono.
    /// </summary>
    internal static class MessageBoxOnMono
    {
        [ModuleInitializer]
        internal static void Define()
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            var names = typeof(WpfNamesOnMono);
            var resolve = names.GetMethod("Resolve", BindingFlags.NonPublic | BindingFlags.Static);
            var modules = (Dictionary<string, ModuleBuilder>)names.GetField("modules", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => (Assembly)resolve.Invoke(null, new object[] { new AssemblyName(e.Name).Name });
            resolve.Invoke(null, new object[] { "PresentationFramework" });
            var module = modules["PresentationFramework"];
            // The report tests' WpfMembersOnMono gives these names when the module is made (a
            // MessageBox that throws its text): they are kept then.
            if (module.GetType("System.Windows.MessageBox") != null)
                return;
            var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int));
            result.DefineLiteral("None", 0);
            var resultType = result.CreateType();
            var button = module.DefineEnum("System.Windows.MessageBoxButton", TypeAttributes.Public, typeof(int));
            button.DefineLiteral("OK", 0);
            var image = module.DefineEnum("System.Windows.MessageBoxImage", TypeAttributes.Public, typeof(int));
            image.DefineLiteral("Error", 16);
            var box = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Class);
            foreach (var parameters in new[] { new[] { typeof(string) }, new[] { typeof(string), typeof(string), button.CreateType(), image.CreateType() } })
            {
                var il = box.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, resultType, parameters).GetILGenerator();
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ret);
            }
            box.CreateType();
        }
    }
}
