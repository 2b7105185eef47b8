/*
 * Hosts user controls that implement IDockingView inside an AvalonDock manager, wrapping each in a
 * non-closeable DockableContent named after the control's type. Content comes either from a saved
 * layout file, through a callback that rebuilds panes by type name, or from one type shown alone
 * in a fresh document pane. Close saves the layout to the remembered filename, tells every view it
 * is closing, closes panes and floating windows and empties Panes. Each Show calls Close first, so
 * a view gets OnOpened when it is wrapped and OnClosed when it is replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AvalonDock;

namespace evdaro.Application.Docking
{
    public class DockingPanel : AvalonDock.DockingManager
    {
        internal static Brush DocumentContainerBackgroundBrush = new SolidColorBrush(System.Windows.Media.Colors.White);

        protected string serializationFilename;
        /// <summary>
        /// Wrappers of the views this panel opened; GetPane looks at their Content rather than at
        /// the wrapper.
        /// </summary>
        public List<DockableContent> Panes = new List<DockableContent>();

        public DockingPanel()
        {
            Background = DocumentContainerBackgroundBrush;
        }

        protected void Show(string serializationFilename, AvalonDock.DockingManager.DeserializationCallbackHandler deserializationCallback)
        {
            // Saves and closes the previous content under the old filename before the new one is
            // stored.
            Close();

            this.serializationFilename = serializationFilename;
            DeserializationCallback = deserializationCallback;

            try
            {
                // Any exception from restoring is swallowed, so a failed load leaves the panel
                // without the saved panes.
                RestoreLayout(serializationFilename);
                Panes.AddRange(DockableContents);
            }
            catch (Exception) { }
        }


        public void Show(string serializationFilename, params Type[] types)
        {
            Close();

            this.serializationFilename = serializationFilename;
            // For a saved pane whose name equals a type's short Name, creates that type and wraps
            // it; the first matching type ends the search.
            DeserializationCallback = delegate(object sender, DeserializationCallbackEventArgs args)
                                          {
                                              foreach (Type type1 in types)
                                              {
                                                  var type = type1;
                                                  if (type.Name != args.Name)
                                                      continue;

                                                  // A matching type that is not a UserControl throws
                                                  // NotSupportedException inside the restore, which
                                                  // the general catch below then reports.
                                                  if (Activator.CreateInstance(type) is UserControl
                                                          userControl)
                                                  {
                                                      var v = userControl as IDockingView;
                                                      // Clearing any fixed Width and Height lets the
                                                      // control size itself to its dock pane.
                                                      userControl.ClearValue(FrameworkElement.WidthProperty);
                                                      userControl.ClearValue(FrameworkElement.HeightProperty);

                                                      // Name is the control's runtime type name, the same
                                                      // string the lookup compared, so CheckPaneExists
                                                      // later finds this pane.
                                                      var newContent =
                                                          new DockableContent
                                                              {
                                                                  Content = userControl,
                                                                  Title = v.Title,
                                                                  Name = v.GetType().Name,
                                                                  IsCloseable = false
                                                              };

                                                      args.Content = newContent;
                                                      // The view is told it is open only after it has been
                                                      // wrapped and handed to AvalonDock.
                                                      v.OnOpened();
                                                      return;
                                                  }
                                                  else
                                                      throw new NotSupportedException(
                                                          evdaro.Resources.Resources.BecauseTheUsercontrolsAre_NotSupported );
                                              }
                                          };

            try
            {
                RestoreLayout(serializationFilename);
                // Restoring only places content in the docking tree; copying DockableContents into
                // Panes lets Close and GetPane reach the restored views.
                Panes.AddRange(DockableContents);
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception exception)
            {
                ExceptionHandling.ExceptionHandler.ShowException(exception);
            }

            // Adds each requested view that the layout file did not restore.
            foreach (var type in types)
            {
                CheckPaneExists(type);
            }
        }

        public void Show(
            Type type,
            params object[] constructorParameters)
        {
            Close();

            // Close has already cleared the filename; this keeps a view shown on its own from ever
            // writing a layout file.
            serializationFilename = null;

            DockableContent content;
            // The type needs a constructor matching constructorParameters; a non-UserControl
            // result throws before anything is tracked.
            if (Activator.CreateInstance(type, constructorParameters) is UserControl userControl)
            {
                userControl.ClearValue(FrameworkElement.WidthProperty);
                userControl.ClearValue(FrameworkElement.HeightProperty);

                var v = userControl as IDockingView;
                content =
                    new DockableContent
                        {
                            Content = userControl,
                            Title = v.Title,
                            Name = v.GetType().Name,
                            IsCloseable = false
                        };

                v.OnOpened();
            }
            else
                throw new NotSupportedException(evdaro.Resources.Resources.BecauseTheUsercontrolsAre_NotSupported);

            Panes.Add(content);

            // A new DocumentPane replaces the panel's whole Content, so this view fills the panel
            // alone.
            var documentPane = new DocumentPane();
            documentPane.Items.Add(content);
            Content = documentPane;
        }

        public void Close()
        {
            if (!string.IsNullOrEmpty(serializationFilename))
                SaveLayout(serializationFilename);

            serializationFilename = null;
            foreach (var pane in Panes)
            {
                // Null entries are skipped before the view is told it is closing.
                if (pane is null)
                   continue;

                (pane.Content as IDockingView)?.OnClosed();

                 // The view's OnClosed runs before its pane closes, pairing with the OnOpened
                 // called when it was wrapped; LoggingView uses it to drop its log subscription.
                 pane.Close(true);
            }

            foreach (var floatingWindow in FloatingWindows.ToList())
            {
                floatingWindow.Close();
            }
            Panes.Clear();
        }

        protected delegate Window CreateNewDelegate();

        protected void CheckPaneExists(Type type)
        {
            // Matches by the type's short name, the same Name that the restore callback and this
            // method give their wrappers.
            var dockableContent = Panes.FirstOrDefault(w => w.Name == type.Name);
            if (dockableContent == null)
            {
                // Unlike the other creation paths, this one leaves Width and Height as the control
                // set them.
                var userControl = Activator.CreateInstance(type) as UserControl;
                var v = userControl as IDockingView;
                var newContent =
                    new DockableContent
                        {
                            Content = userControl,
                            Title = v.Title,
                            Name = v.GetType().Name,
                            IsCloseable = false
                        };

                dockableContent = newContent;
                v.OnOpened();

                Panes.Add(dockableContent);
                // The content is tracked in Panes before it is shown, so a Close that follows will
                // close it.
                dockableContent.Show(this);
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
            
            // Tests and returns the wrapped view, not the DockableContent, or null when no view is
            // a T.
            return Panes.FirstOrDefault(p => p.Content is T)?.Content as T;
        }
    }
}
