/*
 * Hosts one screen layout read from a XAML file inside the render window. It parses the file,
 * wires name-based bindings into list templates, optionally scales the result in a Viewbox, and
 * places itself either in a grid of the render window or in the transition element. Showing and
 * unloading go through optional Storyboard_In and Storyboard_Out resources, and their Completed
 * handlers move State to Shown or release the layout. Incoming SetPropertyPacket and
 * CallMethodPacket objects find their target elements by name, string Tag or Markup id. BeginLoad
 * runs LoadLayout, ShowLayout and a replay of ReceivedPackets on the dispatcher from a background
 * task.
 */
using evdaro.Assorted;
using evdaro.Logging;
using evdaro.Wpf;
using Screens.Exchange;
using Screens.Exchange.Packets;
using Screens.Exchange.UserControls;
using ScreensInternals.Localization;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Control = System.Windows.Controls.Control;

namespace ScreensServer.Presentation
{
    public partial class RenderLayout : ContentControl
    {
        /// <summary>
        /// Supplies the window grids, settings and log used throughout, and receives this layout as
        /// CurrentLayout when it is shown.
        /// </summary>
        private RenderManager _renderManager { get; set; }

        /// <summary>
        /// Path of the layout's XAML, also copied into image, animated GIF and slideshow elements
        /// found while walking the tree.
        /// </summary>
        public string XamlFilename;

        /// <summary>
        /// Chosen in the constructor: the background grid for background layouts, otherwise the
        /// layouts grid. ReleaseLayout removes the layout from it, and so does WhenVisible when a
        /// transition element is used.
        /// </summary>
        private Panel _panel;
        public Panel Panel
        {
            get { return _panel; }
            set { _panel = value; }
        }

        /// <summary>
        /// Non-null only for foreground layouts when UseTransition is on; when set, the layout is
        /// hosted as this element's Content instead of as a child of Panel.
        /// </summary>
        Transitionals.Controls.TransitionElement _transitionPanel;
        public Transitionals.Controls.TransitionElement TransitionPanel
        {
            get { return _transitionPanel; }
            set { _transitionPanel = value; }
        }

        /// <summary>
        /// Background layouts go into the background grid and, when scaled, use UniformToFill so
        /// they cover the whole screen.
        /// </summary>
        readonly bool _isBackgroundLayout = false;

        /// <summary>
        /// Goes from None to Loaded in LoadLayout, to Shown in ShowLayout or when StoryboardIn
        /// completes, then to Hiding and Unloaded; UnloadLayout compares it with &lt;=, so it
        /// relies on the numeric order of the LayoutStates members.
        /// </summary>
        private LayoutStates _state = LayoutStates.None;
        public LayoutStates State
        {
            get { return _state; }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Holds up to the 50 most recent SetPropertyPacket objects recorded by SetProperty; the
        /// element type is object so the replay in LoadLayoutFromReceivedPackets can dispatch on
        /// the packet type.
        /// </summary>
        private List<object> _receivedPackets = new List<object>();
        public List<object> ReceivedPackets
        {
            get { return _receivedPackets; }
            set { _receivedPackets = value; }
        }

        /// <summary>
        /// Used by InternalCallMethod to coerce packet values to the parameter types of the
        /// reflected method.
        /// </summary>
        private UniversalValueConverter _valueConverter = new UniversalValueConverter();

        /// <summary>
        /// The lookbehind and lookahead capture only the text between referencedAssembly=" and the
        /// next quote into the group named value, without the quotes.
        /// </summary>
        static readonly string RelativeReferenceRegex = @"(?<=referencedAssembly="")(?<value>.*?)(?="")";
        /// <summary>
        /// ReadXamlFile uses both this Regex for matching and its pattern text for replacing.
        /// </summary>
        static Regex AssemblyFilterRegEx = new Regex(RelativeReferenceRegex);

        public RenderLayout(RenderManager renderManager, string xamlFilename, string uniqueName, bool isBackgroundLayout)
        {
            _renderManager = renderManager;
            XamlFilename = xamlFilename;
            _isBackgroundLayout = isBackgroundLayout;

            if (isBackgroundLayout)
            {
                Panel = renderManager.RenderWindow.BackgroundLayoutsGrid;
            }
            else
            {
                Panel = renderManager.RenderWindow.LayoutsGrid;
                // With transitions, Panel is still the layouts grid, so WhenVisible and
                // ReleaseLayout can remove the layout from it whichever host holds it.
                if (renderManager.Settings.UseTransition)
                {
                    TransitionPanel = renderManager.RenderWindow.TransitionGrid;
                }
                else
                {
                    Panel = renderManager.RenderWindow.LayoutsGrid;
                }
            }

            // Name shows up in every log message and in ToString.
            Name = uniqueName;

            Loaded += RenderLayout_Loaded;
            Initialized += RenderLayout_Initialized;
            Unloaded += RenderLayout_Unloaded;

            // Starts hidden so that being added to a panel during LoadLayout doesn't show it;
            // WhenVisible makes it visible.
            this.Visibility = Visibility.Hidden;
        }

        public override string ToString() => Name + " : " + XamlFilename;

        private void RenderLayout_Initialized(object sender, EventArgs e) { }

        private void RenderLayout_Loaded(object sender, RoutedEventArgs e) { }

        private void RenderLayout_Unloaded(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Non-null while a background load is pending; reset once the dispatcher work has
        /// finished.
        /// </summary>
        private Task _loadTask;

        /// <summary>
        /// Local time of the latest ShowLayout call.
        /// </summary>
        internal DateTime shownAt;
        internal int sequence;

        /// <summary>
        /// Restarts the loading of the layout
        /// This calls an asynchronous function so that the main thread can continue
        /// </summary>
        internal void BeginLoad()
        {
            // A second BeginLoad while a load is still running is ignored rather than queued.
            if (_loadTask != null)
            {
                return;
            }

            // Created and then started, so LoadLayoutFromReceivedPackets runs on a thread-pool
            // thread and the caller returns at once.
            _loadTask = new Task(LoadLayoutFromReceivedPackets);
            _loadTask.Start();
        }

        /// <summary>
        /// Loads the layout from storage and initializes all its data
        /// </summary>
        public void LoadLayout()
        {
            _renderManager.Log.Log(LogTypes.Info, Strings.LoadingLayout.Format(Name, XamlFilename));

            // An empty name or a missing file falls through to the error log at the end; State
            // stays unchanged and the layout isn't added to any host.
            if (!string.IsNullOrEmpty(XamlFilename))
            {
                if (File.Exists(XamlFilename))
                {
                    try
                    {
                        // Any exception from parsing or binding is caught below; the layout is
                        // still placed in its host, storyboards are searched and State becomes
                        // Loaded, but Content keeps its earlier value.
                        var contentElement = ReadXamlFile(XamlFilename);

                        // Attaches the data binding
                        AttachDataBinding(contentElement);

                        // Sizes are truncated to whole numbers, so 1920.6 becomes 1920; NaN is
                        // kept, which leaves that dimension sized automatically.
                        Width = !double.IsNaN(contentElement.Width) ? (int)contentElement.Width : double.NaN;
                        Height = !double.IsNaN(contentElement.Height) ? (int)contentElement.Height : double.NaN;

                        Viewbox viewbox = null;

                        // Only a dimension the layout defines counts. For example, a 1280×720
                        // layout on a 1920×1080 render grid is a mismatch, while a layout with no
                        // Width and Height never is.
                        if ((!double.IsNaN(contentElement.Width)
                            && (int)Width != _renderManager.RenderWindow.RenderGrid.Width)
                            || (!double.IsNaN(contentElement.Height)
                                && (int)Height != _renderManager.RenderWindow.RenderGrid.Height))
                        {
                            _renderManager.Log.Log(LogTypes.Warning,
                                _renderManager.Settings.ScaleLayouts
                                    ? Strings.RenderScreenDimensionsDoNotMatchScaling
                                    : Strings.RenderScreenDimensionsDoNotMatchNoScaling);

                            // With scaling, the layout takes the configured screen size and the
                            // content is wrapped in a Viewbox, which scales it to fit; without
                            // scaling, the content keeps its own size and only the warning is
                            // logged.
                            if (_renderManager.Settings.ScaleLayouts)
                            {
                                Width = _renderManager.Settings.RenderScreenWidth;
                                Height = _renderManager.Settings.RenderScreenHeight;

                                viewbox = new Viewbox()
                                {
                                    Child = contentElement,
                                };

                                if (_isBackgroundLayout)
                                {
                                    // UniformToFill keeps the aspect ratio but fills the whole
                                    // area, cropping the overflow, so a background never leaves
                                    // empty bands.
                                    viewbox.Stretch = Stretch.UniformToFill;
                                }
                            }
                        }

                        // The Viewbox replaces the raw content only when scaling took place.
                        Content = viewbox != null ? viewbox : contentElement;
                        _renderManager.Log.Log(LogTypes.Info, Strings.LayoutLoaded.Format(Name, XamlFilename));
                    }
                    catch (Exception ex)
                    {
                        _renderManager.Log.Log(Strings.LayoutNotLoadedError.Format(Name, XamlFilename, ex.Message), ex);
                    }

                    // Both checks prevent hosting the layout twice when LoadLayout runs again,
                    // since a panel rejects an element that is already its child.
                    if (TransitionPanel != null)
                    {
                        if (TransitionPanel.Content as RenderLayout != this)
                        {
                            TransitionPanel.Content = this;
                        }
                    }
                    else
                    {
                        if (!Panel.Children.Contains(this))
                        {
                            Panel.Children.Add(this);
                        }
                    }

                    // Must run after Content is set, because the resource lookup starts from
                    // Content.
                    TryFindStoryboards();

                    State = LayoutStates.Loaded;

                    return;
                }
            }
            _renderManager.Log.Log(LogTypes.Error, Strings.LayoutDoesNotExist.Format(XamlFilename));
        }

        private void TryFindStoryboards()
        {
            // Finds the Storyboard_In and Storyboard_Out in the layout
            StoryboardIn = (Content as FrameworkElement)?.TryFindResource("Storyboard_In") as Storyboard;
            // Each call adds a Completed handler to the storyboard found in the resources.
            if (StoryboardIn != null)
            {
                StoryboardIn.Completed += StoryboardIn_Completed;
            }

            StoryboardOut = (Content as FrameworkElement)?.TryFindResource("Storyboard_Out") as Storyboard;
            if (StoryboardOut != null)
            {
                StoryboardOut.Completed += StoryboardOut_Completed;
            }
        }

        private void StoryboardIn_Completed(object sender, EventArgs e)
        {
            // Completion of the entry animation is what moves State to Shown when a StoryboardIn
            // exists.
            StoryboardIn.Completed -= StoryboardOut_Completed;
            State = LayoutStates.Shown;
        }

        private void StoryboardOut_Completed(object sender, EventArgs e)
        {
            // Removes its own handler before releasing, so the storyboard's completion releases
            // the layout once for this subscription.
            StoryboardOut.Completed -= StoryboardOut_Completed;
            ReleaseLayout();
        }

        /// <summary>
        /// Builds one XAML string from the file line by line, rewriting or dropping lines, then
        /// parses it; the cast throws if the root element isn't a FrameworkElement. It uses no
        /// instance state, so it can be called without a layout.
        /// </summary>
        internal static FrameworkElement ReadXamlFile(string filename)
        {
            // Reads the xaml and removes relative assembly reference
            // References to local assembly need to be removed to fix silent error during xamlreader parsing
            var lines = File.ReadAllLines(filename);
            string xamlString = "";
            foreach (var line in lines)
            {
                var cleanline = line;

                // Only the first occurrence on a line is handled. For <x referencedAssembly="Lib"
                // />, the substring runs from the attribute name through the quote after Lib and
                // is replaced with nothing.
                var celementindex = cleanline.IndexOf("referencedAssembly=");
                if (celementindex >= 0)
                {
                    var startindex = celementindex;
                    var endindex = cleanline.IndexOf("\"", startindex + "referencedAssembly=\"".Length);

                    var cassemblylocation = cleanline.Substring(startindex, endindex - startindex + 1);
                    cleanline = cleanline.Replace(cassemblylocation, "");
                }

                // Removes background opacity in layout XAML file to make the wallpaper and the transition work as expected
                if (Regex.IsMatch(cleanline, "ScreensServer.LayoutOpacity=\".*?\""))
                {
                    cleanline = null;
                }

                // The assembly that contains ClockElement is taken as the current one; its name is
                // computed for every line.
                var currentAssemblyName = typeof(ClockElement).Assembly.GetName().Name;
                // Matches come from the unmodified line. Each value naming another assembly
                // triggers a replace over cleanline of whatever the pattern finds there with a
                // loaded-assemblies URI for the current assembly.
                var assemblyReferenceMatches = AssemblyFilterRegEx.Matches(line);
                foreach (Match assemblyReferenceMatch in assemblyReferenceMatches)
                {
                    if (assemblyReferenceMatch.Success)
                    {
                        var referencedAssemblyName = assemblyReferenceMatch.Groups["value"].Value;
                        if (referencedAssemblyName != currentAssemblyName)
                        {
                            cleanline = Regex.Replace(cleanline, AssemblyFilterRegEx.ToString(), "loaded-assemblies:///" + currentAssemblyName);
                        }
                    }
                }

                if (cleanline != null)
                {
                    xamlString += cleanline + System.Environment.NewLine;
                }
            }
            // XamlReader.Parse creates the objects from the string, so parse errors surface as
            // exceptions to LoadLayout.
            return (FrameworkElement)XamlReader.Parse(xamlString);
        }

        /// <summary>
        /// Walks the logical tree depth first. List elements get their ItemTemplate wrapped,
        /// image-type elements receive XamlFilename, and a plain Image with no Source but a Tag
        /// loads its picture from the Tag as a URI, ignoring any failure.
        /// </summary>
        private void AttachDataBinding(DependencyObject d)
        {
            if (d is List)
            {
                var list = d as List;
                if (list.ItemTemplate != null)
                {
                    var tempTemplate = list.ItemTemplate;

                    // The generated template runs for each item: it loads the original template
                    // content, binds its named elements and walks it again for nested lists and
                    // images; on an exception it logs and returns null for that item.
                    DataTemplate newTemplate = TemplateGenerator.CreateDataTemplate(delegate ()
                    {
                        try
                        {
                            DependencyObject result = tempTemplate.LoadContent();
                            // Name bindings are attached only to content produced by list
                            // templates; the layout's top-level elements get none here.
                            AttachSingleDataBinding(result);
                            AttachDataBinding(result);
                            return result;
                        }
                        catch (XamlParseException ex)
                        {
                            _renderManager.Log.Log("An error occurred while loading list template : " + ex.Message, ex);
                            return null;
                        }
                        catch (Exception ex)
                        {
                            _renderManager.Log.Log("An error occurred while loading list template : " + ex.Message, ex);
                            return null;
                        }
                    });

                    list.ItemTemplate = newTemplate;
                }
            }
            else if (d is ImageElement)
            {
                (d as ImageElement).XamlFilename = XamlFilename;
            }
            else if (d is AnimatedGifElement)
            {
                (d as AnimatedGifElement).XamlFilename = XamlFilename;
            }
            else if (d is SlideshowElement)
            {
                (d as SlideshowElement).XamlFilename = XamlFilename;
            }
            else if (d is Image)
            {
                // For example, a Tag holding an absolute file URI loads that file, while a
                // relative path fails the Uri constructor and the exception is swallowed, leaving
                // the Source null.
                var image = d as Image;
                if (image.Source == null && image.Tag != null)
                {
                    try
                    {
                        image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(image.Tag.ToString()));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Loops through visual children
            foreach (object child in LogicalTreeHelper.GetChildren(d))
            {
                if (child is DependencyObject)
                {
                    AttachDataBinding(child as DependencyObject);
                }
            }
        }

        /// <summary>
        /// Binds an element's Text or Filename to a property path equal to its own Name, resolved
        /// against the item's data context. A TextBlock named Title shows the item's Title; unnamed
        /// elements and other types are left alone but still searched for children.
        /// </summary>
        private void AttachSingleDataBinding(DependencyObject d)
        {
            if (d is TextBlock)
            {
                TextBlock txt = d as TextBlock;
                if (!string.IsNullOrEmpty(txt.Name))
                {
                    txt.SetBinding(TextBlock.TextProperty, txt.Name);
                }
            }
            else if (d is TextElement)
            {
                TextElement txt = d as TextElement;
                if (!string.IsNullOrEmpty(txt.Name))
                {
                    txt.SetBinding(TextElement.TextProperty, txt.Name);
                }
            }
            else if (d is ImageElement)
            {
                ImageElement img = d as ImageElement;
                if (!string.IsNullOrEmpty(img.Name))
                {
                    img.SetBinding(ImageElement.FilenameProperty, img.Name);
                }
            }
            else if (d is AnimatedGifElement)
            {
                AnimatedGifElement img = d as AnimatedGifElement;
                if (!string.IsNullOrEmpty(img.Name))
                {
                    img.SetBinding(AnimatedGifElement.FilenameProperty, img.Name);
                }
            }

            // Recursive call
            foreach (object child in LogicalTreeHelper.GetChildren(d))
            {
                if (child is DependencyObject)
                {
                    AttachSingleDataBinding(child as DependencyObject);
                }
            }
        }

        /// <summary>
        /// Runs on the calling thread; when called from LoadLayoutFromReceivedPackets this is the
        /// dispatcher thread, so the delay also pauses the UI.
        /// </summary>
        public void ShowLayout()
        {
            if (State == LayoutStates.Shown)
            {
                return;
            }

            // Only delays of 1 to 1000 ms apply; for example, a ShowDelay of 1500 gives no delay
            // at all.
            if (_renderManager.Settings.ShowDelay > 0 && _renderManager.Settings.ShowDelay <= 1000)
            {
                System.Threading.Thread.Sleep(_renderManager.Settings.ShowDelay);
            }
            // The render manager is pointed at this layout before any animation starts.
            _renderManager.CurrentLayout = this;

            shownAt = DateTime.Now;

            // With an entry animation, State becomes Shown only in StoryboardIn_Completed; without
            // one it changes at once.
            if (StoryboardIn != null)
            {
                // To avoid issue in the transition on the remaining element
                if (State != LayoutStates.Shown)
                {
                    _renderManager.Log.Log(LogTypes.Info, Strings.LayoutShowingWithAnimation.Format(this.Name));
                    StoryboardIn.Begin();
                }
            }
            else
            {
                // Bypass if no transition is available
                State = LayoutStates.Shown;
            }

            // Runs in both branches, so the layout becomes visible at the start of its entry
            // animation.
            WhenVisible();
        }

        private void WhenVisible()
        {
            if (TransitionPanel != null)
            {
                // Remove is a no-op when the layout isn't a child of Panel; this keeps the layout
                // from having two parents when it becomes the transition content.
                Panel.Children.Remove(this);
                Visibility = Visibility.Visible;
                TransitionPanel.Content = this;
            }
            else
            {
                Visibility = Visibility.Visible;
            }
            _renderManager.Log.Log(LogTypes.Info, Strings.LayoutShown.Format(Name));
        }

        /// <summary>
        /// With an exit animation, the release waits for StoryboardOut to complete and State holds
        /// Hiding meanwhile; without one, the layout is released at once.
        /// </summary>
        public void UnloadLayout()
        {
            if (StoryboardOut != null)
            {
                // Only a layout whose State is at or before Shown starts the exit animation, which
                // keeps a second call from restarting it.
                if (State <= LayoutStates.Shown)
                {
                    State = LayoutStates.Hiding;
                    _renderManager.Log.Log(LogTypes.Info, Strings.LayoutUnloadingWithAnimation.Format(Name, Panel.Name));
                    StoryboardOut.Begin();
                }
            }
            else
            {
                ReleaseLayout();
            }
        }

        private void ReleaseLayout()
        {
            Panel.Children.Remove(this);
            // The content is cleared only when it is still this layout, so a newer layout already
            // placed in the transition element stays shown.
            if (TransitionPanel?.Content == this)
            {
                TransitionPanel.Content = null;
            }
            State = LayoutStates.Unloaded;
            _renderManager.Log.Log(LogTypes.Info, Strings.LayoutUnloaded.Format(Name, Panel.Name));
        }

        Dictionary<string, object> _dataContextObject = new Dictionary<string, object>();
        public Dictionary<string, object> DataContextObject
        {
            get { return _dataContextObject; }
            set { _dataContextObject = value; }
        }

        Storyboard _storyboardIn;
        public Storyboard StoryboardIn
        {
            get { return _storyboardIn; }
            // Set only by TryFindStoryboards, and null when the layout defines no such resource.
            private set { _storyboardIn = value; }
        }

        Storyboard _storyboardOut;
        public Storyboard StoryboardOut
        {
            get { return _storyboardOut; }
            private set { _storyboardOut = value; }
        }

        internal void SetDataContext(SetDataContextPropertyPacket packet)
        {
            //Data context must be instantiated into an expando object in order to interact with it (see Expandoobject syntax)
            var context = new ExpandoObject();
            // Avoid direct cast since Dictionary derive from IDictionary
            ICollection<KeyValuePair<string, object>> o = context;
            // The cast throws if packet.Dictionary holds another type. Each key becomes a dynamic
            // member, so a binding with path Title resolves to the entry with key Title; the new
            // context replaces the old one entirely.
            foreach (var entry in (Dictionary<string, object>)packet.Dictionary)
            {
                o.Add(entry);
            }
            this.DataContext = context;
        }

        /// <summary>
        /// Sets a property of an element inside the layout
        /// </summary>
        /// <param name="packet"></param>
        public void SetProperty(SetPropertyPacket packet)
        {
            // Packets that arrive before any content exists are dropped, not recorded for replay.
            if (Content == null)
            {
                return;
            }

            // Contains uses the packet type's Equals, which keeps the replay loop from adding each
            // packet again.
            if (!ReceivedPackets.Contains(packet))
            {
                ReceivedPackets.Add(packet);
            }

            // Oldest entries go first: the 51st recorded packet evicts the first one.
            while (ReceivedPackets.Count > 50)
            {
                ReceivedPackets.RemoveAt(0);
            }

            if (!string.IsNullOrEmpty(packet.ElementName))
            {

                if (packet.ElementName.Contains("*"))
                {
                    // Every asterisk is removed and the rest is used as a prefix: Score* matches
                    // Score1 and ScoreHome, and A*B becomes the prefix AB.
                    var elementNamePrefix = packet.ElementName.Replace("*", "");
                    var elements = GetElements(Content as DependencyObject, e => IdStartsWith(e, elementNamePrefix));
                    InternalSetProperty(packet, elements);
                }
                else
                {
                    var elements = InternalGetElements(Content as DependencyObject, packet.ElementName);
                    InternalSetProperty(packet, elements);
                }

            }
            else
            {
                // An empty element name applies the property to the layout itself.
                InternalSetProperty(packet, this);
            }
        }

        /// <summary>
        /// Get the ele ment id for the specified element.
        /// It is either the element name, the tag, or the Markup.Id property value, in that order.
        /// </summary>
        /// <param name="element">The element</param>
        private string GetElementId(FrameworkElement element)
        {
            // The first non-empty of Name, string Tag and Markup id wins; a non-string Tag falls
            // through to the Markup id.
            return !element.Name.IsNullOrEmpty() ? element.Name : (element.Tag as string) ?? Screens.Exchange.UserControls.Markup.GetId(element);
        }

        private bool ElementIdIs(FrameworkElement element, string id)
        {
            // Unlike GetElementId, an element matches if any of its three ids equals the given
            // one.
            return element.Name == id || (element.Tag as string) == id ||
                   Screens.Exchange.UserControls.Markup.GetId(element) == id;
        }

        private bool IdStartsWith(FrameworkElement element, string id)
        {
            // The null-conditional calls make a missing Tag or Markup id count as no match instead
            // of throwing.
            return (element.Name?.StartsWith(id) == true) || ((element.Tag as string)?.StartsWith(id) == true) ||
                   (Screens.Exchange.UserControls.Markup.GetId(element)?.StartsWith(id) == true);
        }

        private List<FrameworkElement> GetElements(DependencyObject dependencyObject, Predicate<FrameworkElement> match)
        {
            var result = new List<FrameworkElement>();

            // Children that aren't FrameworkElement are filtered out before the recursion, so
            // their descendants are never searched; the starting object itself isn't tested
            // either.
            var elements = LogicalTreeHelper.GetChildren(dependencyObject).OfType<FrameworkElement>();

            foreach (var element in elements)
            {
                if (match(element))
                {
                    result.Add(element);
                }
                // Descendants are searched whether or not the parent matched, so nested matches
                // are all returned in depth-first order.
                result.AddRange(GetElements(element, match));
            }

            return result;
        }

        private List<FrameworkElement> InternalGetElements(DependencyObject dependencyObject, string elementName)
        {
            // Kept so that each sibling starts from the full address.
            var _elementName = elementName; // Copy since we are sharing it

            var result = new List<FrameworkElement>();

            var elements = LogicalTreeHelper.GetChildren(dependencyObject).OfType<FrameworkElement>();

            foreach (var element in elements)
            {
                // Without this reset, a name trimmed for one sibling would carry over to the next
                // sibling's search.
                elementName = _elementName; // Reset element to initial state because we may be modifying it (see below)
                var elementId = this.GetElementId(element);
                if (!elementId.IsNullOrEmpty())
                {
                    if (elementId == elementName)
                    {
                        result.Add(element);
                    }
                    else if (elementName.Contains("."))
                    {
                        // Packets from the remote preview may include the layout id in the address.
                        var commingElementId = elementName.Substring(0, elementName.IndexOf("."));

                        if (elementId == commingElementId)
                        {
                            // Discard the layout id from the element name
                            elementName = elementName.Substring(commingElementId.Length + 1);
                        }
                    }
                }

                result.AddRange(InternalGetElements(element, elementName));
            }

            return result;
        }

        private void InternalSetProperty(SetPropertyPacket packet, List<FrameworkElement> elements)
        {
            if (elements != null && elements.Count > 0)
            {
                // Each matched element receives the same packet.
                elements.ForEach(e => InternalSetProperty(packet, e));
            }
            else
            {
                _renderManager.Log.Log(LogTypes.Warning, ScreensInternals.Localization.Strings.UnableToSetPropertyElementDoesNotExist.Format(packet.LayoutName, packet.ElementName, packet.PropertyName, packet.Value));
            }
        }

        public void CallMethod(CallMethodPacket packet)
        {
            List<FrameworkElement> elementsToEdit;

            if (!string.IsNullOrEmpty(packet.ElementName))
            {
                // Unlike SetProperty, no wildcard handling is done here; asterisks are compared
                // literally.
                elementsToEdit = InternalGetElements(Content as DependencyObject, packet.ElementName);
            }
            else
            {
                elementsToEdit = new List<FrameworkElement>()
                {
                    this,
                };
            }

            if (elementsToEdit.Any())
            {
                // An empty method name is reported once for the call, not once for each element.
                if (!string.IsNullOrEmpty(packet.MethodName))
                {
                    elementsToEdit.ForEach(e => InternalCallMethod(packet, e));
                }
                else
                {
                    _renderManager.Log.Log(LogTypes.Warning, ScreensInternals.Localization.Strings.UnableToCallMethodMethodNull.Format(packet.LayoutName, packet.ElementName, packet.MethodName, string.Join(", ", packet.Values ?? new object[] { })));
                }
            }
            else
            {
                _renderManager.Log.Log(LogTypes.Warning, ScreensInternals.Localization.Strings.UnableToCallMethodElementDoesNotExist.Format(packet.LayoutName, packet.ElementName, packet.MethodName, string.Join(", ", packet.Values ?? new object[] { })));
            }
        }

        private void InternalCallMethod(CallMethodPacket packet, FrameworkElement element)
        {
            // This was implemented using reflection and MethodInfo class
            var methodInfo = element.GetType().GetMethod(packet.MethodName);
            if (methodInfo != null)
            {
                var parameters = methodInfo.GetParameters();
                // A null Values array counts as zero arguments. For example, a method with two
                // parameters receiving three values logs the count warning and isn't invoked.
                if (parameters.Length == (packet.Values?.Length ?? 0))
                {
                    try
                    {
                        var preparedParams = new object[parameters.Length];
                        for (int i = 0; i < preparedParams.Length; i++)
                        {
                            var methodParam = parameters[i];
                            var packetParam = packet.Values[i];
                            // Conversion uses the invariant culture, so a value such as "1.5"
                            // parses the same on any machine locale.
                            var preparedParam = _valueConverter.Convert(packetParam, methodParam.ParameterType, null,
                                CultureInfo.InvariantCulture); // e.g. convert byte to sbyte
                            preparedParams[i] = preparedParam;
                        }

                        methodInfo.Invoke(element, preparedParams);
                    }
                    catch (Exception ex)
                    {
                        // Failures in conversion and exceptions thrown by the invoked method both
                        // end up here and are only logged.
                        _renderManager.Log.Log(LogTypes.Warning, ScreensInternals.Localization.Strings.UnableToCallMethodTypesIncompatible.Format(packet.LayoutName, packet.ElementName, packet.MethodName, string.Join(", ", packet.Values ?? new object[] { }), ex.Message));
                    }
                }
                else
                {
                    _renderManager.Log.Log(LogTypes.Warning, ScreensInternals.Localization.Strings.UnableToCallMethodParameterCountInvalid.Format(packet.LayoutName,
                        packet.ElementName,
                        packet.MethodName,
                        string.Join(", ", packet.Values ?? new object[] { }), parameters.Length, packet.Values?.Length ?? 0));
                }
            }
            else
            {
                _renderManager.Log.Log(LogTypes.Warning, ScreensInternals.Localization.Strings.UnableToCallMethodMethodDoesNotExist.Format(packet.LayoutName, packet.ElementName, packet.MethodName, string.Join(", ", packet.Values ?? new object[] { })));
            }
        }

        private void LoadLayoutFromReceivedPackets()
        {
            // Waits 200 ms on the background thread before doing any UI work.
            System.Threading.Thread.Sleep(200);
            // Invoke blocks this task until the dispatcher has loaded, shown and replayed, so
            // _loadTask is reset only after all of it.
            Dispatcher.Invoke(() =>
            {
                LoadLayout();
                ShowLayout();

                // Packets replay in arrival order. SetProperty finds each replayed packet already
                // recorded, so the list isn't changed during this loop.
                foreach (var packet in ReceivedPackets)
                {
                    if (packet is SetPropertyPacket)
                    {
                        SetProperty((SetPropertyPacket)packet);
                    }
                    else if (packet is CallMethodPacket)
                    {
                        CallMethod((CallMethodPacket)packet);
                    }
                }
            });
            // Clearing the task lets a later BeginLoad start a new load.
            _loadTask = null;
        }
    }
}
