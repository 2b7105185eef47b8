/*
 * Hosts a set of WindowBase panes in an AvalonDock manager and ties their arrangement to a layout
 * file. Every Show overload first calls Close, which saves the current layout to the remembered
 * filename, closes each tracked pane and floating window, and empties Panes. The new content is
 * then either restored from a layout file or created and added directly. Panes is the manager's
 * own record of what it opened, and the CheckPaneExists overloads and GetPane search it by name or
 * by type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AvalonDock;
using Window = evdaro.Wpf.WindowBase;

namespace evdaro.Wpf
{
    [Obsolete]
    public class DockingManager : AvalonDock.DockingManager
    {
        internal static Brush DocumentContainerBackgroundBrush = new SolidColorBrush(System.Windows.Media.Colors.White);

        /// <summary>
        /// Filled by restored layouts, Add and CheckPaneExists, and emptied by Close; the lookups
        /// below search only this list, not the docking tree.
        /// </summary>
        public List<Window> Panes = new List<Window>();
        /// <summary>
        /// Target of Close and SaveLayout(); null or empty means nothing is saved on Close.
        /// </summary>
        protected string serializationFilename;

        public DockingManager()
        {
            Background = DocumentContainerBackgroundBrush;
        }

        protected void Show(string serializationFilename, AvalonDock.DockingManager.DeserializationCallbackHandler deserializationCallback)
        {
            // Close runs before the new filename is stored, so the previous layout is written to
            // its own file, not to the new one.
            Close();

            this.serializationFilename = serializationFilename;
            DeserializationCallback = deserializationCallback;

            try
            {
                // Any exception from restoring is swallowed here, so the caller gets no signal
                // when the layout did not load.
                RestoreLayout(serializationFilename);
                // Restored contents are cast to WindowBase; content of another type makes this
                // cast throw, which the catch also hides.
                Panes.AddRange(DockableContents.Cast<Window>());
            }
            catch (Exception) { }
        }


        public void Show(string serializationFilename, params Type[] types)
        {
            Close();

            this.serializationFilename = serializationFilename;
            // Rebuilds a saved pane when its name equals a type's short Name; with two matching
            // types the later one wins, and a type that is not ManagedContent yields null content.
            DeserializationCallback = delegate(object sender, DeserializationCallbackEventArgs args)
                                          {
                                              foreach (Type type in types)
                                              {
                                                  if(type.Name == args.Name)
                                                      args.Content = Activator.CreateInstance(type) as AvalonDock.ManagedContent;
                                              }
                                          };

            // A missing layout file is expected and ignored silently; any other restore error is
            // shown to the user.
            try
            {
                RestoreLayout(serializationFilename);
                Panes.AddRange(DockableContents.Cast<Window>());
            }
            catch (FileNotFoundException)
            {
            }
            catch(Exception exception){
                ExceptionHandling.ExceptionHandler.ShowException(exception);
            }

            // After the restore, creates each requested type whose name is not yet in Panes, so
            // every type appears even when the file lacks it.
            foreach (var type in types)
            {
                CheckPaneExists(type);
            }
        }

        protected void Show(Window window)
        {
            Close();
            
            Add(window);
        }

        public void Show(
            Type t,
            params object[] constructorParameters)
        {
            Close();
            // Needs a constructor of t matching constructorParameters; because Close cleared the
            // filename, this layout is never saved.
            var w = (Window)Activator.CreateInstance(t, constructorParameters);
            Add(w);
        }

        public void Add(Window window)
        {
            Panes.Add(window);
            window.ShowAsDocument(this);
        }

        public void Close()
        {
            if (!string.IsNullOrEmpty(serializationFilename))
                SaveLayout(serializationFilename);

            serializationFilename = null;
            foreach (var pane in Panes)
            {
                pane.Close(true);
            }

            // Iterates a copy, so closing a window cannot disturb the loop over FloatingWindows.
            foreach (var floatingWindow in FloatingWindows.ToList())
            {
                floatingWindow.Close();
            }
            Panes.Clear();
        }

        protected void CheckPaneExists(string persistenceName, Type type)
        {
            // Matches the pane's Name against the given persistence name; a new pane is created
            // and shown only when none matches.
            Window window = Panes.FirstOrDefault(w => w.Name == persistenceName);
            if (window == null)
            {
                window = Activator.CreateInstance(type) as Window;
                Panes.Add(window);
                window.Show(this);
            }
        }

        protected delegate Window CreateNewDelegate();

        protected void CheckPaneExists(string persistenceName, CreateNewDelegate createAction)
        {
            Window window = Panes.FirstOrDefault(w => w.Name == persistenceName);
            if (window == null)
            {
                window = createAction();
                Panes.Add(window);
                window.Show(this);
            }
        }

        protected void CheckPaneExists(Type type)
        {
            // Uses the type's short name, which is the name restored panes were matched by in the
            // callback above.
            Window window = Panes.FirstOrDefault(w => w.Name == type.Name);
            if (window == null)
            {
                window = Activator.CreateInstance(type) as Window;
                Panes.Add(window);
                window.Show(this);
            }
        }

        public void SaveLayout()
        {
            // Throws when no layout file is set, as after Show(Type, ...) or Close.
            if (string.IsNullOrEmpty(serializationFilename))
                throw new ArgumentException();

            SaveLayout(serializationFilename);
        }

        public T GetPane<T>()
            where T : class
        {
            // Returns the first tracked pane assignable to T, or null when there is none.
            return Panes.FirstOrDefault(p => p is T) as T;
        }
    }
}
