// Stand-in for AvalonDock 1.x (namespace AvalonDock), with the members that
// evdaro.Wpf.DockingManager and evdaro.Application.Docking.DockingPanel call. It is kept small: the
// shown panes sit side by side in one document pane, each under its title, so every pane is laid
// out and loaded at once, as the docked panes of a real layout are (none is unloaded and loaded
// again). It writes the layout as an XML list of pane names and, on restore, asks
// DeserializationCallback for the content of each saved name. Panes do not float.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;

namespace AvalonDock
{
    public class DeserializationCallbackEventArgs : EventArgs
    {
        public DeserializationCallbackEventArgs(string name)
        {
            Name = name;
        }

        /// <summary>The saved name of the pane to create.</summary>
        public string Name { get; private set; }

        /// <summary>The content the handler creates for Name; null skips the pane.</summary>
        public ManagedContent Content { get; set; }
    }

    public class DockingManager : ContentControl
    {
        public delegate void DeserializationCallbackHandler(object sender, DeserializationCallbackEventArgs args);

        private readonly List<ManagedContent> contents = new List<ManagedContent>();
        private readonly List<Window> floatingWindows = new List<Window>();

        public DeserializationCallbackHandler DeserializationCallback { get; set; }

        /// <summary>The dockable contents shown in this manager, in the order they were shown.</summary>
        public IEnumerable<DockableContent> DockableContents
        {
            get { return contents.OfType<DockableContent>().ToList(); }
        }

        public IEnumerable<Window> FloatingWindows
        {
            get { return floatingWindows; }
        }

        /// <summary>Writes the names of the shown panes, in order, to an XML file.</summary>
        public void SaveLayout(string filename)
        {
            var root = new XElement("DockingManager",
                contents.Select(c => new XElement(c is DockableContent ? "DockableContent" : "DocumentContent",
                    new XAttribute("Name", c.Name ?? ""))));
            new XDocument(root).Save(filename);
        }

        /// <summary>
        /// Reads a layout written by SaveLayout and shows, for each saved name, the content that
        /// DeserializationCallback creates. A missing file throws FileNotFoundException.
        /// </summary>
        public void RestoreLayout(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException(filename);

            XDocument document = XDocument.Load(filename);
            foreach (XElement element in document.Root.Elements())
            {
                var args = new DeserializationCallbackEventArgs((string)element.Attribute("Name"));
                DeserializationCallback?.Invoke(this, args);
                if (args.Content != null)
                    Add(args.Content);
            }
        }

        internal void Add(ManagedContent content)
        {
            if (contents.Contains(content))
                return;

            var pane = Content as DocumentPane;
            if (pane == null)
            {
                pane = new DocumentPane();
                Content = pane;
            }
            if (!pane.Items.Contains(content))
                pane.Items.Add(content);
            contents.Add(content);
            content.Manager = this;
        }

        internal void Remove(ManagedContent content)
        {
            contents.Remove(content);
            (content.Parent as ItemsControl)?.Items.Remove(content);
            var pane = Content as DocumentPane;
            if (pane != null && pane.Items.Contains(content))
                pane.Items.Remove(content);
            content.Manager = null;
        }
    }

    /// <summary>The pane that holds the shown contents side by side, each in a box headed by its title.</summary>
    public class DocumentPane : ItemsControl
    {
        public DocumentPane()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return false;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GroupBox();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Read once the pane is loaded, after its own Loaded handler may have set the title; a
            // pane without a title shows its name.
            var content = (ManagedContent)item;
            content.Loaded += (sender, e) => ((GroupBox)element).Header = content.Title ?? content.Name;
        }
    }

    public class ManagedContent : ContentControl
    {
        public string Title { get; set; }

        public bool IsCloseable { get; set; } = true;

        public DockingManager Manager { get; internal set; }

        /// <summary>Raised before the content closes; setting Cancel keeps it open unless the close is forced.</summary>
        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler Closed;

        /// <summary>Closes the content and removes it from its manager.</summary>
        public bool Close(bool force)
        {
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel && !force)
                return false;

            Manager?.Remove(this);
            Closed?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool Close()
        {
            return Close(false);
        }
    }

    public class DockableContent : ManagedContent
    {
        public void Show(DockingManager manager)
        {
            manager.Add(this);
        }

        public void ShowAsDocument(DockingManager manager)
        {
            manager.Add(this);
        }
    }
}
