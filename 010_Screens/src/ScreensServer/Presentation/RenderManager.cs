using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using evdaro.Assorted;
using evdaro.Logging;
using Screens.Exchange.Packets;
using ScreensInternals;
using ScreensInternals.Localization;

namespace ScreensServer.Presentation
{
    /// <summary>
    /// Loads, shows and unloads the layouts of the render window and passes the clients' packets
    /// on to them. Every call runs on the window's thread (WindowInvoke), whichever thread it comes
    /// from.
    /// </summary>
    public class RenderManager
    {
        // The window and the current layout are kept as object: this class, and the communication
        // classes that hold it, then load without WPF (the tests run under Mono).
        private object renderWindow;
        private object currentLayout;

        internal evdaro.Ndi.NdiOutput outputScreen;

        public RenderManager(ServerSettings settings, Logging log)
        {
            Settings = settings;
            Log = log;
        }

        public ServerSettings Settings { get; }

        public Logging Log { get; }

        public SequenceDispatcher SequenceDispatcher { get; set; }

        public RenderWindow RenderWindow
        {
            get { return (RenderWindow)renderWindow; }
            set { renderWindow = value; }
        }

        /// <summary>
        /// The layout shown last.
        /// </summary>
        public RenderLayout CurrentLayout
        {
            get { return (RenderLayout)currentLayout; }
            set { currentLayout = value; }
        }

        /// <summary>
        /// Runs the action on the render window's thread (at once when called from it).
        /// </summary>
        public virtual void WindowInvoke(Action action)
        {
            RenderWindow.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// The layouts in the render window that are not unloading.
        /// </summary>
        public List<RenderLayout> GetLayouts()
        {
            var layouts = RenderWindow.BackgroundLayoutsGrid.Children.OfType<RenderLayout>()
                .Concat(RenderWindow.LayoutsGrid.Children.OfType<RenderLayout>()).ToList();
            if (RenderWindow.TransitionGrid.Content is RenderLayout transitionLayout && !layouts.Contains(transitionLayout))
            {
                layouts.Add(transitionLayout);
            }

            return layouts.Where(l => l.State < LayoutStates.Hiding).ToList();
        }

        public virtual RenderLayout GetLayoutByName(string layoutName)
        {
            RenderLayout layout = null;
            WindowInvoke(() => layout = GetLayouts().LastOrDefault(l => l.Name == layoutName));
            return layout;
        }

        /// <summary>
        /// Loads the layout file (relative names from the layouts folder) under the unique name; a
        /// layout of the same name is unloaded first.
        /// </summary>
        public virtual RenderLayout LoadLayout(string filename, string layoutName, bool isBackgroundLayout)
        {
            RenderLayout layout = null;
            WindowInvoke(() =>
            {
                GetLayoutByName(layoutName)?.UnloadLayout();

                var file = string.IsNullOrEmpty(filename) ? filename : Path.Combine(Settings.LayoutsFolder, filename);
                layout = new RenderLayout(this, file, layoutName, isBackgroundLayout);
                layout.LoadLayout();
            });
            return layout;
        }

        /// <summary>
        /// Shows the loaded layout; with shouldBeOnlyLayout the other layouts are unloaded.
        /// </summary>
        public virtual void ShowLayout(string layoutName, bool shouldBeOnlyLayout)
        {
            WindowInvoke(() =>
            {
                var layout = GetLayoutByName(layoutName);
                if (layout == null)
                {
                    Log.Log(LogTypes.Warning, Strings.UnableToShowLayoutAsNotLoaded.Format(layoutName));
                    return;
                }

                layout.ShowLayout();
                if (shouldBeOnlyLayout)
                {
                    UnloadAllLayouts(layout);
                }
            });
        }

        /// <summary>
        /// Unloads every layout but the one given (null: all).
        /// </summary>
        public virtual void UnloadAllLayouts(RenderLayout except)
        {
            WindowInvoke(() =>
            {
                var layouts = GetLayouts().Where(l => l != except).ToList();
                layouts.ForEach(l => l.UnloadLayout());
                if (layouts.Count > 0)
                {
                    Log.Log(LogTypes.Info, Strings.LayoutsUnloaded.Format(string.Join(", ", layouts.Select(l => l.Name))));
                }
            });
        }

        public virtual void SetProperty(SetPropertyPacket packet)
        {
            WindowInvoke(() =>
            {
                var layout = GetLayoutByName(packet.LayoutName);
                if (layout == null)
                {
                    Log.Log(LogTypes.Warning, Strings.UnableToSetPropertyLayoutNotLoaded.Format(packet.LayoutName));
                    return;
                }

                layout.SetProperty(packet);
            });
        }

        /// <summary>
        /// Text protocol: propertyName is "element.Property" ("Property" alone for the layout
        /// itself, "*prefix.Property" for every element whose id starts with prefix); the value is
        /// converted to valueType (a .NET type name, e.g. System.Double); a value that does not
        /// convert is logged as a warning and not set.
        /// </summary>
        public virtual void SetProperty(string layoutName, string propertyName, string propertyValue, string valueType)
        {
            var (element, property) = SplitMember(propertyName);
            object value;
            try
            {
                value = ConvertText(propertyValue, valueType);
            }
            catch (Exception ex)
            {
                Log.Log(LogTypes.Warning, Strings.UnableToSetPropertyTypesIncompatible.Format(propertyName, layoutName) + " " + ex.Message);
                return;
            }

            SetProperty(new SetPropertyPacket
            {
                LayoutName = layoutName,
                ElementName = element,
                PropertyName = property,
                Value = value,
            });
        }

        public virtual void CallMethod(CallMethodPacket packet)
        {
            WindowInvoke(() =>
            {
                var layout = GetLayoutByName(packet.LayoutName);
                if (layout == null)
                {
                    Log.Log(LogTypes.Warning, Strings.UnableToCallMethodElementDoesNotExist.Format(packet.LayoutName, packet.ElementName));
                    return;
                }

                layout.CallMethod(packet);
            });
        }

        /// <summary>
        /// Text protocol: methodName is "element.Method" ("Method" alone for the layout itself);
        /// every argument is converted to parameterType; an argument that does not convert is
        /// logged as a warning and the method is not called.
        /// </summary>
        public virtual void CallMethod(string layoutName, string methodName, string parameterType, string[] arguments)
        {
            var (element, method) = SplitMember(methodName);
            object[] values;
            try
            {
                values = arguments.Select(a => ConvertText(a, parameterType)).ToArray();
            }
            catch (Exception ex)
            {
                Log.Log(LogTypes.Warning, Strings.UnableToCallMethodTypesIncompatible.Format(layoutName) + " " + ex.Message);
                return;
            }

            CallMethod(new CallMethodPacket
            {
                LayoutName = layoutName,
                ElementName = element,
                MethodName = method,
                Values = values,
            });
        }

        public virtual void SetDataContextProperty(SetDataContextPropertyPacket packet)
        {
            WindowInvoke(() => GetLayoutByName(packet.LayoutName)?.SetDataContext(packet));
        }

        /// <summary>
        /// Darkens the render window: 1 full brightness, 0 black.
        /// </summary>
        public virtual void ChangeBrightness(double brightness)
        {
            WindowInvoke(() =>
            {
                RenderWindow.BrightnessElement.Fill = Brushes.Black;
                RenderWindow.BrightnessElement.Opacity = 1 - Math.Max(0, Math.Min(1, brightness));
                Log.Log(LogTypes.Info, Strings.ChangedBrightness);
            });
        }

        /// <summary>
        /// The render window as a PNG picture.
        /// </summary>
        public virtual PreviewPacket GetScreenshotPacket()
        {
            var packet = new PreviewPacket();
            WindowInvoke(() =>
            {
                var grid = RenderWindow.RenderGrid;
                packet.Width = (int)Math.Max(1, grid.ActualWidth);
                packet.Height = (int)Math.Max(1, grid.ActualHeight);
                var bitmap = new RenderTargetBitmap(packet.Width, packet.Height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(grid);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    packet.Image = stream.ToArray();
                }
            });
            return packet;
        }

        /// <summary>
        /// The layout files (*.xaml) of the layouts folder and its subfolders, relative to it.
        /// </summary>
        public RenderLayoutsOnDiskPacket GetAvailableRenderLayoutsOnDisk()
        {
            var packet = new RenderLayoutsOnDiskPacket();
            var folder = Settings.LayoutsFolder;
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                packet.Layouts = Directory.GetFiles(folder, "*.xaml", SearchOption.AllDirectories)
                    .Select(f => Path.GetFullPath(f).Substring(root.Length))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            return packet;
        }

        /// <summary>
        /// "element.Member" → (element, Member); "Member" → ("", Member).
        /// </summary>
        internal static (string element, string member) SplitMember(string name)
        {
            var dot = (name ?? "").LastIndexOf('.');
            return dot < 0 ? ("", name) : (name.Substring(0, dot), name.Substring(dot + 1));
        }

        /// <summary>
        /// The text as a value of the named type (invariant culture); an empty or unknown type
        /// name keeps the text.
        /// </summary>
        internal static object ConvertText(string text, string typeName)
        {
            var type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false, true) ?? Type.GetType("System." + typeName, false, true);
            if (type == null || type == typeof(string))
            {
                return text;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
