using System;
using System.Reflection;
using System.Reflection.Emit;

namespace evdaro.Tests.Entity
{
    /// <summary>
    /// The WPF members a shown layout touches (RenderLayout.ShowLayout), on the WPF names under
    /// Mono: the ContentControl line of base classes with Visibility, Name and Content, a Panel's
    /// Children and a Storyboard's Begin; they hold values and draw nothing.
    /// </summary>
    internal static partial class WpfNamesOnMono
    {
        /// <summary>
        /// These are static so that uiElement, set while PresentationCore is defined, is still
        /// there when PresentationFramework uses it as a base type and as a parameter type.
        /// </summary>
        static Type uiElement, visibility;

        static partial void DefineMembers(string assembly, ModuleBuilder module)
        {
            if (assembly == "PresentationCore")
            {
                visibility = module.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(int)).CreateType();
                var element = module.DefineType("System.Windows.UIElement", TypeAttributes.Public);
                AutoProperty(element, "Visibility", visibility);
                uiElement = element.CreateType();
            }
            else if (assembly == "PresentationFramework")
            {
                // FrameworkElement derives from uiElement, so PresentationCore has to be resolved
                // first.
                Resolve("PresentationCore");
                var framework = module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public, uiElement);
                AutoProperty(framework, "Name", typeof(string));
                var frameworkType = framework.CreateType();
                var control = module.DefineType("System.Windows.Controls.Control", TypeAttributes.Public, frameworkType).CreateType();
                var content = module.DefineType("System.Windows.Controls.ContentControl", TypeAttributes.Public, control);
                AutoProperty(content, "Content", typeof(object));
                content.CreateType();
                var collection = module.DefineType("System.Windows.Controls.UIElementCollection", TypeAttributes.Public);
                // Remove is virtual and its body is a bare ret, so removing a child changes
                // nothing.
                collection.DefineMethod("Remove", MethodAttributes.Public | MethodAttributes.Virtual, null, new[] { uiElement }).GetILGenerator().Emit(OpCodes.Ret);
                var panel = module.DefineType("System.Windows.Controls.Panel", TypeAttributes.Public, frameworkType);
                // Panel.Children holds the created collection type. No constructor sets the field,
                // so it starts as null.
                AutoProperty(panel, "Children", collection.CreateType());
                panel.CreateType();
                var storyboard = module.DefineType("System.Windows.Media.Animation.Storyboard", TypeAttributes.Public);
                storyboard.DefineMethod("Begin", MethodAttributes.Public).GetILGenerator().Emit(OpCodes.Ret);
                storyboard.CreateType();
            }
        }

        /// <summary>
        /// Defines a private field "_" + name and a public get_ and set_ pair marked SpecialName
        /// and attached to the property, so reflection and late binding see an ordinary read-write
        /// property.
        /// </summary>
        static void AutoProperty(TypeBuilder type, string name, Type valueType)
        {
            var field = type.DefineField("_" + name, valueType, FieldAttributes.Private);
            var property = type.DefineProperty(name, PropertyAttributes.None, valueType, null);
            var attributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
            var getter = type.DefineMethod("get_" + name, attributes, valueType, Type.EmptyTypes);
            var il = getter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);
            var setter = type.DefineMethod("set_" + name, attributes, null, new[] { valueType });
            il = setter.GetILGenerator();
            // The setter loads this and then the value before stfld, and the getter loads this
            // before ldfld.
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, field);
            il.Emit(OpCodes.Ret);
            property.SetGetMethod(getter);
            property.SetSetMethod(setter);
        }
    }
}
