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
    /// The TVS import names System.Windows.MessageBox.Show(string) in the method that sets a new
    /// class's rules; under Mono (no WPF) that method could not be compiled. Before WpfNamesOnMono
    /// puts empty classes under the WPF names, this gives the MessageBox name a Show(string) that
    /// shows nothing; every other WPF name stays with WpfNamesOnMono.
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
            var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int));
            result.DefineLiteral("None", 0);
            var resultType = result.CreateType();
            var box = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Class);
            var il = box.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, resultType, new[] { typeof(string) }).GetILGenerator();
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            box.CreateType();
        }
    }
}
