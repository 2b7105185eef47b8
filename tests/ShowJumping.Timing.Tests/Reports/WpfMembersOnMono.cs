/*
 * Uses Reflection.Emit to build the small set of WPF types and members that the report runs call,
 * one dynamic module per assembly name. DefineMembers is a partial method that receives the
 * assembly's simple name and the module being built. The PresentationCore branch creates the
 * cursor, keyboard and Visibility types. The PresentationFramework branch creates the element,
 * window, application and message box types. The static cursorType links the two branches: only
 * the PresentationCore branch assigns it, and FrameworkElement's Cursor property needs it.
 * AutoProperty and Property emit the accessor methods for every property defined here.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace evdaro.Tests.Entity
{
    /// <summary>
    /// The few WPF members a report run and the device classes call (evdaro.Reports.ListLabel and
    /// the program's subclass), on the empty WPF names under Mono: Application.Current (the last
    /// App made, a DispatcherObject of the thread that made it) with a MainWindow, the wait cursor, Keyboard.IsKeyDown (no key is down), Visibility, and a MessageBox that
    /// throws its text, so an error the report shows fails the test; for a docked pane, an
    /// element's Name and DataContext and a LoadComponent that loads no XAML.
    /// </summary>
    internal static partial class WpfNamesOnMono
    {
        /// <summary>
        /// SpecialName marks a get_/set_ method as a property accessor. HideBySig makes the methods
        /// hide by signature, as compiled C# members do.
        /// </summary>
        const MethodAttributes Accessor = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

        /// <summary>
        /// This is null until the PresentationCore branch has run.
        /// </summary>
        static Type cursorType;

        static partial void DefineMembers(string assembly, ModuleBuilder module)
        {
            if (assembly == "PresentationCore")
            {
                // Cursor is an empty public class. Only its type is needed, for
                // FrameworkElement.Cursor and the Cursors getters.
                cursorType = module.DefineType("System.Windows.Input.Cursor", TypeAttributes.Public).CreateType();
                var cursors = module.DefineType("System.Windows.Input.Cursors", TypeAttributes.Public);
                foreach (var name in new[] { "Wait", "Arrow" })
                    Property(cursors, name, cursorType, true, il => il.Emit(OpCodes.Ldnull), null);
                cursors.CreateType();
                var keyboard = module.DefineType("System.Windows.Input.Keyboard", TypeAttributes.Public);
                // Key is taken from the real WindowsBase. With throwOnError true, a missing
                // assembly fails here and not later when IsKeyDown is called.
                var key = Type.GetType("System.Windows.Input.Key, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true);
                var il2 = keyboard.DefineMethod("IsKeyDown", MethodAttributes.Public | MethodAttributes.Static, typeof(bool), new[] { key }).GetILGenerator();
                // The body only pushes 0 and returns it, so IsKeyDown is false for every key.
                il2.Emit(OpCodes.Ldc_I4_0);
                il2.Emit(OpCodes.Ret);
                keyboard.CreateType();
                // A value type, as the videowall's live pass keeps one in a local.
                module.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(int)).CreateType();
            }
            else if (assembly == "PresentationFramework")
            {
                // FrameworkElement.Cursor below needs cursorType, so the PresentationCore types
                // are resolved before this branch uses them.
                Resolve("PresentationCore");
                var element = module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public);
                AutoProperty(element, "Cursor", cursorType);
                AutoProperty(element, "Name", typeof(string));
                AutoProperty(element, "DataContext", typeof(object));
                var elementType = element.CreateType();
                // The docked panes (AvalonDock's contents) are elements.
                module.DefineType("System.Windows.Controls.ContentControl", TypeAttributes.Public, elementType).CreateType();
                // Window derives from the FrameworkElement built here, so a window also has Name,
                // DataContext and Cursor, and it adds Title.
                var window = module.DefineType("System.Windows.Window", TypeAttributes.Public, elementType);
                AutoProperty(window, "Title", typeof(string));
                var windowType = window.CreateType();

                // On DispatcherObject, with the dispatcher of the creating thread, as WPF's
                // Application: the device classes invoke through Application.Current.Dispatcher.
                var dispatcherObject = Type.GetType("System.Windows.Threading.DispatcherObject, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true);
                var application = module.DefineType("System.Windows.Application", TypeAttributes.Public, dispatcherObject);
                // This static field holds the most recent Application created; the Current getter
                // reads it.
                var current = application.DefineField("current", application, FieldAttributes.Private | FieldAttributes.Static);
                var il = application.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Call, dispatcherObject.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null));
                // Only the getter's side effect matters here. Its returned dispatcher is dropped
                // by the Pop that follows.
                il.Emit(OpCodes.Call, dispatcherObject.Assembly.GetType("System.Windows.Threading.Dispatcher").GetProperty("CurrentDispatcher").GetGetMethod());
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ldarg_0);
                // Each constructor call overwrites the field, so Current always refers to the last
                // Application made.
                il.Emit(OpCodes.Stsfld, current);
                il.Emit(OpCodes.Ret);
                // Current is static and has no setter; the only way to change it is to construct a
                // new Application.
                Property(application, "Current", application, true, g => g.Emit(OpCodes.Ldsfld, current), null);
                AutoProperty(application, "MainWindow", windowType);
                // A pane's InitializeComponent loads its XAML through this; nothing is loaded here.
                application.DefineMethod("LoadComponent", MethodAttributes.Public | MethodAttributes.Static, null, new[] { typeof(object), typeof(Uri) }).GetILGenerator().Emit(OpCodes.Ret);
                application.CreateType();

                // These enums are defined without any named values. Only their types are needed in
                // the Show signatures.
                var button = module.DefineEnum("System.Windows.MessageBoxButton", TypeAttributes.Public, typeof(int)).CreateType();
                var image = module.DefineEnum("System.Windows.MessageBoxImage", TypeAttributes.Public, typeof(int)).CreateType();
                var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int)).CreateType();
                var messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public);
                var thrown = typeof(InvalidOperationException).GetConstructor(new[] { typeof(string) });
                // Two overloads are built: Show(text) and Show(text, caption, button, image). Both
                // load argument 0, so the exception message is always the text, never the caption.
                // No return value is ever produced.
                foreach (var parameters in new[] { new[] { typeof(string) }, new[] { typeof(string), typeof(string), button, image } })
                {
                    var show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, parameters).GetILGenerator();
                    show.Emit(OpCodes.Ldarg_0);
                    show.Emit(OpCodes.Newobj, thrown);
                    show.Emit(OpCodes.Throw);
                }
                messageBox.CreateType();
            }
        }

        /// <summary>
        /// This creates an instance property backed by a private field named "_" + name. For
        /// example, "Name" gets the field "_Name".
        /// </summary>
        static void AutoProperty(TypeBuilder type, string name, Type valueType)
        {
            var field = type.DefineField("_" + name, valueType, FieldAttributes.Private);
            Property(type, name, valueType, false,
                g => { g.Emit(OpCodes.Ldarg_0); g.Emit(OpCodes.Ldfld, field); },
                g => { g.Emit(OpCodes.Ldarg_0); g.Emit(OpCodes.Ldarg_1); g.Emit(OpCodes.Stfld, field); });
        }

        /// <summary>
        /// The get callback emits only the body; ret is appended here. A null set makes the
        /// property read-only. For a static property the callbacks must not load argument 0.
        /// </summary>
        static void Property(TypeBuilder type, string name, Type valueType, bool isStatic, Action<ILGenerator> get, Action<ILGenerator> set)
        {
            // The Static flag is added only when isStatic is true; otherwise 0 leaves the
            // attributes unchanged.
            var attributes = Accessor | (isStatic ? MethodAttributes.Static : 0);
            var property = type.DefineProperty(name, PropertyAttributes.None, valueType, null);
            var getter = type.DefineMethod("get_" + name, attributes, valueType, Type.EmptyTypes);
            var il = getter.GetILGenerator();
            get(il);
            il.Emit(OpCodes.Ret);
            property.SetGetMethod(getter);
            if (set == null)
                return;
            var setter = type.DefineMethod("set_" + name, attributes, null, new[] { valueType });
            il = setter.GetILGenerator();
            set(il);
            il.Emit(OpCodes.Ret);
            property.SetSetMethod(setter);
        }
    }
}
