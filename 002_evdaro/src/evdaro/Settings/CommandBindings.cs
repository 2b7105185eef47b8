using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace evdaro.Settings
{
    public class BindingsChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// One key (with modifiers) bound to a meaning; Key.None means the meaning has no key.
    /// </summary>
    [Serializable]
    public class CommandBinding
    {
        public CommandBinding()
        {
        }

        public CommandBinding(object meaning) : this(meaning, ModifierKeys.None, Key.None)
        {
        }

        public CommandBinding(object meaning, Key key) : this(meaning, ModifierKeys.None, key)
        {
        }

        public CommandBinding(object meaning, ModifierKeys modifiers, Key key)
        {
            Meaning = meaning?.ToString();
            Modifiers = modifiers;
            Key = key;
        }

        public string Meaning { get; set; }
        public ModifierKeys Modifiers { get; set; }
        public Key Key { get; set; }

        /// <summary>
        /// e.g. "Control+NumPad1"; empty without a key.
        /// </summary>
        [XmlIgnore]
        public string KeyboardKeys
        {
            get
            {
                if (Key == Key.None)
                    return "";
                string modifiers = Modifiers == ModifierKeys.None ? "" : Modifiers.ToString().Replace(", ", "+") + "+";
                return modifiers + Key;
            }
        }

        /// <summary>
        /// e.g. "Ctrl+Num 1"; null without a key.
        /// </summary>
        [XmlIgnore]
        public string ReadableKeyboardKeys => Key == Key.None ? null : KeyboardKeys.Replace("Control", "Ctrl").Replace("NumPad", "Num ");
    }

    /// <summary>
    /// The keyboard bindings of a program: the defaults, overridden by those saved in a file, plus
    /// an unbound entry for each other meaning the program has.
    /// </summary>
    public abstract class CommandBindings
    {
        private string filename;

        public List<CommandBinding> Bindings { get; private set; } = new List<CommandBinding>();

        public event EventHandler<BindingsChangedEventArgs> BindingsChanged;

        /// <summary>The bindings used while none are saved.</summary>
        protected abstract List<CommandBinding> GetDefaultBindings();

        /// <summary>One entry for each meaning that can be bound.</summary>
        protected abstract List<CommandBinding> GetAllBindings();

        /// <summary>
        /// Loads the bindings saved in the file; a missing or unreadable file gives the defaults.
        /// </summary>
        public void Initialize(string filename)
        {
            this.filename = filename;
            List<CommandBinding> bindings = null;
            try
            {
                if (File.Exists(filename))
                {
                    using (var reader = new StreamReader(filename))
                        bindings = (List<CommandBinding>)new XmlSerializer(typeof(List<CommandBinding>)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                bindings = null;
            }
            SetBindings(bindings ?? GetDefaultBindings());
        }

        private void SetBindings(IEnumerable<CommandBinding> bindings)
        {
            Bindings = bindings.Where(b => b.Key != Key.None).ToList();
            foreach (var unbound in GetAllBindings())
            {
                if (!Bindings.Any(b => b.Meaning == unbound.Meaning))
                    Bindings.Add(unbound);
            }
        }

        /// <summary>
        /// Saves the bound keys to the file.
        /// </summary>
        public void SaveBindings()
        {
            if (string.IsNullOrEmpty(filename))
                return;
            using (var writer = new StreamWriter(filename))
                new XmlSerializer(typeof(List<CommandBinding>)).Serialize(writer, Bindings.Where(b => b.Key != Key.None).ToList());
        }

        /// <summary>
        /// The binding of the meaning: one with a key if there is one, else its unbound entry,
        /// null for an unknown meaning.
        /// </summary>
        public CommandBinding GetCommand(string meaning)
        {
            return Bindings.FirstOrDefault(b => b.Meaning == meaning && b.Key != Key.None)
                ?? Bindings.FirstOrDefault(b => b.Meaning == meaning);
        }

        /// <summary>
        /// Lets the user edit the bindings; OK saves them and raises BindingsChanged.
        /// </summary>
        public void ShowWindow()
        {
            var edited = new ObservableCollection<CommandBinding>(Bindings.Select(b => new CommandBinding(b.Meaning, b.Modifiers, b.Key)));
            var grid = new DataGrid { ItemsSource = edited, AutoGenerateColumns = true, CanUserAddRows = true };
            var ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(grid);
            var window = new Window { Title = "Keyboard", Content = panel, Width = 600, Height = 600, Owner = System.Windows.Application.Current?.MainWindow };
            ok.Click += (sender, e) => window.DialogResult = true;

            if (window.ShowDialog() == true)
            {
                SetBindings(edited);
                SaveBindings();
                BindingsChanged?.Invoke(this, new BindingsChangedEventArgs());
            }
        }
    }
}
