/*
 * Abstract wrapper around the List & Label reporting engine that builds a fresh engine for every
 * output run, fills it with designer functions, translated static texts and reflected variables,
 * and then runs preview, design, print or PDF export. Process is the single entry point: it
 * switches to the wait cursor, calls Initialize (refresh callbacks, then DefineProject,
 * AddDataSource, AddDesignerFunctions, AddTranslations, AddVariables), lets OnProcessInitialized
 * adjust the engine, runs the chosen output and disposes the engine. Settings such as project
 * path, title and export filename are kept in fields and copied onto ReportEngine whenever one
 * exists. Derived classes supply the export directory, window titles, time precision, application
 * name and variables. Static helpers copy table objects between project files and look up project
 * objects by type.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;
using System.Resources;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using combit.Reporting;
using combit.Reporting.DesignerExtensions;
using combit.Reporting.Dom;
using evdaro.Assorted;
using evdaro.Localization;
using System.Reflection;
using System.Drawing;

using T = evdaro.Reports.Localization.Strings;
using Time = evdaro.Competition.Time;
using Precision = evdaro.Competition.Precision;

namespace evdaro.Reports
{
    /// <summary>
    /// Bassiert auf ListLabel V28
    /// </summary>
    public abstract class ListLabel
    {
        /// <summary>
        /// Constructor values kept unchanged so AskForFiles can offer the original project even
        /// after ProjectsDirectory or ProjectFilename have been changed.
        /// </summary>
        protected string _defaultProjectFilename;
        protected string _defaultProjectDirectory;

        /// <summary>
        /// Licensing string assigned to every engine this class creates, including the temporary
        /// engines in CopyTemplateTables.
        /// </summary>
        internal const string LicenseKey = "<LICENSE_KEY>";

        /// <summary>
        /// Set each time the context menu opens, true when left Shift was held then; it stays at
        /// that value until the menu opens again and makes OnProcessInitialized show the project
        /// file dialog.
        /// </summary>
        bool _forceDesigner = false;
        /// <summary>
        /// Captured at the start of each Initialize, so holding left Shift while starting any
        /// output also triggers the project file dialog.
        /// </summary>
        bool _shiftKeyPressed;

        /// <summary>
        /// Replaced by a new engine in every Initialize and disposed at the end of Process, so it
        /// is only valid during a run; it stays null when a refresh handler cancels.
        /// </summary>
        public combit.Reporting.ListLabel ReportEngine;

        /// <summary>
        /// Full project path combined from the current directory and filename; unlike DefineProject
        /// it does not look at ReportEngine.
        /// </summary>
        public string ProjectFile
        {
            get => Path.Combine(ProjectsDirectory, ProjectFilename);
        }

        string _projectsDirectory = "";

        /// <summary>
        /// Called by Initialize after the engine's variable list has been cleared; implementations
        /// usually go through the protected AddVariables(ns, obj) helper.
        /// </summary>
        protected abstract void AddVariables();

        /// <summary>
        /// Used as the folder for the list file option and as the default export path; combined
        /// with the export filename in SetExportFilename.
        /// </summary>
        protected abstract string ExportDirectory { get; }
        protected abstract string MainWindowDesignerTitle { get; }
        protected abstract string MainWindowTitle { get; }
        /// <summary>
        /// Default precision for LocalizeTIME and LocalizeTSPAN when the formula gives no override.
        /// </summary>
        protected abstract Precision Precision { get; }
        protected abstract string ApplicationName { get; }

        /// <summary>
        /// The setter only updates the engine's project file while an engine exists and a filename
        /// is set; otherwise the value is merely stored and picked up by the next DefineProject.
        /// </summary>
        public string ProjectsDirectory
        {
            get => _projectsDirectory;
            set
            {
                _projectsDirectory = value;
                if (ReportEngine != null)
                {
                    if (!ProjectFilename.IsNullOrEmpty())
                    {
                        ReportEngine.AutoProjectFile = Path.Combine(ProjectsDirectory, ProjectFilename);
                    }
                }
            }
        }

        string _projectFilename = "";
        /// <summary>
        /// Mirrors ProjectsDirectory: the live engine's project file is recomputed from both parts
        /// on each assignment.
        /// </summary>
        public string ProjectFilename
        {
            get => _projectFilename;
            set
            {
                _projectFilename = value;
                if (ReportEngine != null)
                {
                    if (!ProjectFilename.IsNullOrEmpty())
                    {
                        ReportEngine.AutoProjectFile = Path.Combine(ProjectsDirectory, ProjectFilename);
                    }
                }
            }
        }



        LlProject _projectType = LlProject.List;
        /// <summary>
        /// Defaults to a list project; DefineProject copies it to the engine, and the setter also
        /// updates a running engine.
        /// </summary>
        public LlProject ProjectType
        {
            get => _projectType;
            set
            {
                _projectType = value;
                if (ReportEngine != null)
                {
                    ReportEngine.AutoProjectType = value;
                }
            }
        }

        string _title = "";
        /// <summary>
        /// Never returns null, so DefineProject and the PDF abstract export option can use it
        /// directly; an empty title is not pushed to the engine.
        /// </summary>
        public string Title
        {
            get => _title ?? "";
            set
            {
                _title = value;
                if (ReportEngine != null)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        ReportEngine.AutoDialogTitle = value;
                    }
                }
            }
        }

        bool _showPrintOptions = false;
        /// <summary>
        /// Copied to the engine in Preview, PrintReport and Export; the setter also updates a
        /// running engine.
        /// </summary>
        public bool ShowPrintOptions
        {
            get => _showPrintOptions;
            set
            {
                _showPrintOptions = value;
                if (ReportEngine != null)
                {
                    ReportEngine.AutoShowPrintOptions = value;
                }
            }
        }

        string _exportFilename = null;
        /// <summary>
        /// The setter goes through SetExportFilename, so every assignment, including the ".pdf"
        /// append in Export, is sanitised and reaches the engine's list file option.
        /// </summary>
        public string ExportFilename
        {
            get => _exportFilename;
            set => SetExportFilename(value);
        }

        /// <summary>
        /// The optional engine parameter lets callers target an engine other than ReportEngine;
        /// with neither available the name is only stored.
        /// </summary>
        public void SetExportFilename(string filename, combit.Reporting.ListLabel ll = null)
        {
            // The sanitised name, not the raw argument, is what ExportFilename returns afterwards.
            filename = evdaro.Assorted.Environment.ToSafeFilename(filename, "", '_');

            _exportFilename = filename;

            if (ll == null)
            {
                ll = ReportEngine;
            }

            // The constructor calls this before any engine exists, so ExportDirectory is not read
            // then; derived state it depends on only has to be ready by the first run.
            if (ll != null)
            {
                ll.Core.LlSetOptionString(LlOptionString.LstFileName, Path.Combine(ExportDirectory, filename));
            }

        }



        bool _autoShowSelectFile = false;
        /// <summary>
        /// Copied to the engine in DefineProject only, so changes apply from the next run.
        /// </summary>
        public bool AutoShowSelectFile
        {
            get => _autoShowSelectFile;
            set => _autoShowSelectFile = value;
        }

        ListLabelReportSettingsBase _reportSettings = null;
        /// <summary>
        /// Optional; DefineProject reads its DebugOutput and Language, and the null case is handled
        /// for DebugOutput by the null-conditional operator.
        /// </summary>
        public ListLabelReportSettingsBase ReportSettings
        {
            get => _reportSettings;
            set => _reportSettings = value;
        }


        bool _allowExportsInPreview = true;
        /// <summary>
        /// When true Preview runs with the export destination instead of the plain preview
        /// destination.
        /// </summary>
        public bool AllowExportsInPreview
        {
            get => _allowExportsInPreview;
            set => _allowExportsInPreview = value;
        }

        FrameworkElement _element = null;
        /// <summary>
        /// UI element passed to refresh handlers through RefreshEventArgs; it also receives the
        /// context menu when given to the constructor.
        /// </summary>
        public FrameworkElement Element
        {
            get => _element;
            set => _element = value;
        }

        /// <summary>
        /// Assigns through the property setters while ReportEngine is still null, so nothing
        /// reaches an engine here; the default* fields keep the initial project location.
        /// </summary>
        public ListLabel(string projectsDirectory, string projectFile, string title = "",
            string exportFilename = "Report", FrameworkElement element = null, ListLabelReportSettingsBase reportSettings = null
            )
        {
            ProjectsDirectory = projectsDirectory;
            _defaultProjectDirectory = projectsDirectory;

            ProjectFilename = projectFile;
            _defaultProjectFilename = projectFile;

            Title = title;
            SetExportFilename(exportFilename);
            ReportSettings = reportSettings;
            Element = element;

            // Without an element no context menu or button click is wired, and outputs must be
            // started by calling Process directly.
            if (element != null)
            {
                AddContextMenu(element);
            }
        }

        /// <summary>
        /// Builds a menu with Print, PDF export and Design entries, each calling Process with its
        /// output type.
        /// </summary>
        private void AddContextMenu(FrameworkElement e)
        {
            ContextMenu mnu = new ContextMenu();

            // Reading the Shift key when the menu opens, not when an item is clicked, decides
            // whether the chosen output asks for a project file.
            mnu.Opened += new RoutedEventHandler((_1, _2) => _forceDesigner = Keyboard.IsKeyDown(Key.LeftShift));

            MenuItem menu;

            menu = new MenuItem() { Header = T.Print };
            menu.Click += new RoutedEventHandler((_1, _2) => Process(OutputTypes.Print));
            mnu.Items.Add(menu);

            menu = new MenuItem() { Header = T.PdfExport };
            menu.Click += new RoutedEventHandler((_1, _2) => Process(OutputTypes.ExportPdf));
            mnu.Items.Add(menu);


            mnu.Items.Add(new Separator());

            menu = new MenuItem() { Header = T.Design };
            menu.Click += new RoutedEventHandler((_1, _2) => Process(OutputTypes.Designer));
            mnu.Items.Add(menu);

            e.ContextMenu = mnu;

            // A button additionally gets a left-click handler that starts a preview.
            if (e is Button)
            {
                (e as Button).Click += new RoutedEventHandler((_1, _2) => Process(OutputTypes.Preview));
            }
        }

        /// <summary>
        /// Hook called after the engine exists and before designer functions and variables are
        /// added.
        /// </summary>
        protected virtual void AddDataSource()
        {
        }
        /// <summary>
        /// Written by Process before anything else, so DefinePrintOptions can choose the dialog
        /// title for the current run.
        /// </summary>
        protected OutputTypes outputType;

        /// <summary>
        /// Löst Refresh aus und definiert danach, sofern nicht abgebrochen, das Projekt mit Datenquelle,
        /// Designer-Funktionen, Übersetzungen und Variablen.
        /// </summary>
        public virtual void Initialize()
        {
            _shiftKeyPressed = Keyboard.IsKeyDown(Key.LeftShift);

            // Clearing first means a cancelled refresh leaves no engine, and Process then skips
            // output and Dispose.
            ReportEngine = null;

            // Handlers see the object before any engine is built and can cancel the whole run
            // through RefreshEventArgs.Cancel.
            bool cancel = OnRefresh();
            // Empties the set of objects seen by the variable reflection so nothing from an
            // earlier run suppresses variables now.
            alreadyAdded.Clear();

            if (!cancel)
            {
                // DefineProject must come first, because every later step writes into the engine
                // it creates.
                DefineProject();
                AddDataSource();
                AddDesignerFunctions();
                AddTranslations();

                // Clears the engine's variables right before AddVariables fills them.
                ReportEngine.Variables.Clear();
                AddVariables();
            }
        }

        /// <summary>
        /// Tritt vor einem ListLabel-Durchlauf ein. Anwendungscode kann die Variablen anpassen, also
        /// berechnen und ihnen zuweisen.
        /// </summary>
        public event EventHandler<RefreshEventArgs> Refresh;

        /// <summary>
        /// Only one action is held; a second call to OnRefresh(Action) replaces the first.
        /// </summary>
        Action<RefreshEventArgs> _onRefresh;

        /// <summary>
        /// Wird tatsächlich vor Ausgabe ausgelöst und triggert das Berechnen der Variablen
        /// </summary>
        /// <returns>Cancel-Value</returns>
        private bool OnRefresh()
        {
            // The event handlers run first and the single registered action second, both on the
            // same args, so either can set Cancel.
            var e = new RefreshEventArgs(this, Element);
            evdaro.Assorted.Events.OnEvent(Refresh, this, e);
            _onRefresh?.Invoke(e);
            return e.Cancel;
        }

        /// <summary>
        /// Fügt einen Action-Listener hinzu, der vor Ausgabe ausgelöst wird.
        /// </summary>
        /// <param name="e">Action-Listener</param>
        public void OnRefresh(Action<RefreshEventArgs> e)
        {
            _onRefresh = e;
        }

        /// <summary>
        /// Gibt eine Liste mit den benötigen Kulturen (nur die benötigten Texte) zurück.
        /// </summary>
        /// <returns></returns>
        private List<CultureInfo> GetAvailableCultures(ResourceManager rm)
        {
            // Every known culture is probed, not only neutral ones, despite the variable name.
            var neutralCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            var cultures = new List<CultureInfo>();

            foreach (var c in neutralCultures)
            {
                try
                {
                    // With createIfNotExists true and tryParents false only cultures that have
                    // their own resource set are returned, so fallbacks to parent cultures are not
                    // counted twice.
                    if (rm.GetResourceSet(c, true, false) != null)
                    {
                        cultures.Add(c);
                    }
                }
                catch (CultureNotFoundException)
                {
                    Console.WriteLine(c + " nicht gefunden");
                }
            }

            return cultures;

        }




        /// <summary>
        /// Set by AddTranslations(ResourceManager); while null, Localize and LocalizeF return the
        /// literal "GetText".
        /// </summary>
        protected ResourceManager _resourceManager;

        /// <summary>
        /// Vorbereiten der verschiedenen Sprach-Versionen für Formeln etc. im Designer.
        /// </summary>
        protected virtual void AddTranslations()
        {
        }

        /// <summary>
        /// Registers each culture found in the resources as a designer language and adds all its
        /// string entries as static texts under that culture's LCID.
        /// </summary>
        protected void AddTranslations(ResourceManager rm)
        {
            _resourceManager = rm;
            // Becomes true once the invariant resources have been registered under the en-GB LCID.
            bool defaultWurdeHinzugefuegt = false;
            foreach (CultureInfo culture in GetAvailableCultures(rm))
            {
                // Once the invariant set has been mapped to en-GB, a later en-GB culture is
                // skipped so its LCID is not filled twice.
                if (culture.Name != "en-GB" || !defaultWurdeHinzugefuegt)
                {
                    CultureInfo rmc = culture;
                    // LCID 127 is the invariant culture; the engine gets the en-GB LCID for it,
                    // while the texts are still read from the invariant resource set.
                    if (culture.LCID == 127)
                    {
                        rmc = new CultureInfo("en-GB");
                        defaultWurdeHinzugefuegt = true;
                    }

                    int lcid = (rmc).LCID;

                    ReportEngine.DesignerWorkspace.DesignerLanguages.Add(lcid);
                    // Entries are enumerated from the actual culture's set; only DictionaryEntry
                    // items are used.
                    foreach (object entry in rm.GetResourceSet(culture, true, false))
                    {
                        if (entry is System.Collections.DictionaryEntry e)
                        {
                            try
                            {
                                // Keys and values are converted with ToString; any exception from
                                // Add is ignored, so that entry is skipped and the loop continues.
                                ReportEngine.Dictionary.StaticTexts.Add(e.Key.ToString(), e.Value.ToString(), lcid);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Fügt Designer-Funktionen, die so nur im Framework und nicht in der normalen Compact-Version verfügbar sind hinzu.
        /// </summary>	
        protected virtual void AddDesignerFunctions(combit.Reporting.ListLabel ll = null)
        {
            // Defaults to ReportEngine so the same functions can also be registered on a
            // separately created engine.
            if (ll == null)
            {
                ll = ReportEngine;
            }
            funLocalizeTIME(ll);
            funLocalizeTDIFF(ll);
            funLocalize(ll);
            funLocalizeF(ll);
            funToBGR(ll);

        }

        /// <summary>
        /// Registers Localize(format, up to three placeholders), which resolves the format through
        /// the resource manager and fills in the placeholders.
        /// </summary>
        private void funLocalize(combit.Reporting.ListLabel e)
        {
            DesignerFunction work = new DesignerFunction();

            work.FunctionName = "Localize";
            work.MinimalParameters = 1;
            work.MaximumParameters = 4;
            work.Parameter1 = new DesignerFunctionParameter() { Description = "String With Placeholders", Type = LlParamType.Text };
            work.Parameter2 = new DesignerFunctionParameter() { Description = "Placeholder 1 (Optional)", Type = LlParamType.Any };
            work.Parameter3 = new DesignerFunctionParameter() { Description = "Placeholder 2 (Optional)", Type = LlParamType.Any };
            work.Parameter4 = new DesignerFunctionParameter() { Description = "Placeholder 3 (Optional)", Type = LlParamType.Any };

            work.ResultType = LlParamType.Text;
            work.EvaluateFunction += new EvaluateFunctionHandler(funLocalize_EvaluateFunction);
            e.DesignerFunctions.Add(work);
        }
        /// <summary>
        /// Method is called when the formula is evaluated.
        /// </summary>
        private void funLocalize_EvaluateFunction(object sender, EvaluateFunctionEventArgs e)
        {
            // The result type is set before the resource manager check so both branches return
            // text.
            e.ResultType = LlParamType.Text;

            if (_resourceManager != null)
            {
                string format = e.Parameter1 as string;

                object[] parameters = null;

                // Parameters counts the format too: Localize("A {0} {1}", 1, 2) gives Parameters =
                // 3 and an array of two values, Parameter2 and Parameter3.
                if (e.Parameters > 1)
                {
                    parameters = new object[e.Parameters - 1];


                    for (int i = 0; i < parameters.Length; i++)
                    {

                        object p = null;

                        // The default branch cannot be reached, because MaximumParameters 4 limits
                        // the array to three entries.
                        switch (i)
                        {
                            case 0:
                                p = e.Parameter2;
                                break;
                            case 1:
                                p = e.Parameter3;
                                break;
                            case 2:
                                p = e.Parameter4;
                                break;
                            default:
                                throw new NotSupportedException();

                        }

                        parameters[i] = p;




                    }
                }

                // With only the format given, parameters stays null and GetText receives null.
                e.ResultValue = WpfLocalization.GetText(_resourceManager, format, parameters);
            }
            else
            {
                e.ResultValue = "GetText";
            }


        }

        /// <summary>
        /// Registers LocalizeF, with the same parameters as Localize but an empty result when any
        /// placeholder is an empty string.
        /// </summary>
        private void funLocalizeF(combit.Reporting.ListLabel e)
        {
            DesignerFunction work = new DesignerFunction();

            work.FunctionName = "LocalizeF";

            work.Description = "Like Localize but does not return blank if one of placeholders contains blank";
            work.MinimalParameters = 1;
            work.MaximumParameters = 4;
            work.Parameter1 = new DesignerFunctionParameter() { Description = "String With Placeholders", Type = LlParamType.Text };
            work.Parameter2 = new DesignerFunctionParameter() { Description = "Placeholder 1 (Optional)", Type = LlParamType.Any };
            work.Parameter3 = new DesignerFunctionParameter() { Description = "Placeholder 2 (Optional)", Type = LlParamType.Any };
            work.Parameter4 = new DesignerFunctionParameter() { Description = "Placeholder 3 (Optional)", Type = LlParamType.Any };

            work.ResultType = LlParamType.Text;
            work.EvaluateFunction += new EvaluateFunctionHandler(funLocalizeF_EvaluateFunction);
            e.DesignerFunctions.Add(work);
        }

        private void funLocalizeF_EvaluateFunction(object sender, EvaluateFunctionEventArgs e)
        {
            e.ResultType = LlParamType.Text;

            // Cleared by any placeholder that is an empty or null string; non-string placeholders
            // never clear it.
            bool ok = true;
            if (_resourceManager != null)
            {
                string format = e.Parameter1 as string;

                object[] parameters = null;

                if (e.Parameters > 1)
                {
                    parameters = new object[e.Parameters - 1];


                    for (int i = 0; i < parameters.Length; i++)
                    {

                        object p = null;

                        switch (i)
                        {
                            case 0:
                                p = e.Parameter2;
                                break;
                            case 1:
                                p = e.Parameter3;
                                break;
                            case 2:
                                p = e.Parameter4;
                                break;
                            default:
                                throw new NotSupportedException();

                        }

                        parameters[i] = p;
                        if ((p is string) && string.IsNullOrEmpty(p as string))
                        {
                            ok = false;
                        }
                    }
                }

                // Example: LocalizeF("{0} m", "") returns "" instead of formatting, while
                // LocalizeF("{0} m", 0) is formatted normally.
                e.ResultValue = ok ? WpfLocalization.GetText(_resourceManager, format, parameters) : "";
            }
            else
            {
                e.ResultValue = "GetText";
            }
        }

        /// <summary>
        /// Registers ToBGR(hex), returning a number with blue in the high byte, green in the middle
        /// and red in the low byte.
        /// </summary>
        private void funToBGR(combit.Reporting.ListLabel e)
        {
            DesignerFunction work = new DesignerFunction();

            work.FunctionName = "ToBGR";
            work.MinimalParameters = 1;
            work.MaximumParameters = 1;
            work.Parameter1 = new DesignerFunctionParameter("RGB hex string") { Type = LlParamType.Text };

            work.ResultType = LlParamType.Number;
            work.EvaluateFunction += new EvaluateFunctionHandler(funToBGR_EvaluateFunction);
            e.DesignerFunctions.Add(work);
        }

        private void funToBGR_EvaluateFunction(object sender, EvaluateFunctionEventArgs e)
        {
            // A non-text argument makes this cast throw before the try block.
            string hexColor = (string)e.Parameter1;
            int bgrColor = 0;

            try
            {
                // ColorConverter accepts "#RRGGBB", "#AARRGGBB" and named colours; any text it
                // rejects leaves the result at 0.
                var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hexColor); // Konvertiere den Hex-String in eine Color

                // Example: "#FF8000" gives R=255, G=128, B=0, so the result is 0 << 16 | 128 << 8
                // | 255 = 33023; alpha is dropped.
                bgrColor = ((int)color.B & 0xFF) << 16 |
                                                ((int)color.G & 0xFF) << 8 |
                                                (int)color.R & 0xFF;

            }
            catch (System.Exception)
            {

            }

            // Set after the try block, so a failed conversion still returns the number 0.
            e.ResultType = LlParamType.Number;
            e.ResultValue = bgrColor;

        }

        /// <summary>
        /// Registers LocalizeTIME(milliseconds, clip, precision override) returning a formatted
        /// time of day text.
        /// </summary>
        private void funLocalizeTIME(combit.Reporting.ListLabel e)
        {
            DesignerFunction work = new DesignerFunction();
            work.FunctionName = "LocalizeTIME";
            work.MinimalParameters = 1;
            work.MaximumParameters = 3;
            work.Parameter1 = new DesignerFunctionParameter("LiftTime Value") { Type = LlParamType.Number };
            work.Parameter2 = new DesignerFunctionParameter("Clip") { Type = LlParamType.Bool };

            work.Parameter3 = new DesignerFunctionParameter() { Description = "Override Precision", Type = LlParamType.Number };
            work.ResultType = LlParamType.Text;
            work.EvaluateFunction += new EvaluateFunctionHandler(funLocalizeTIME_EvaluateFunction);
            e.DesignerFunctions.Add(work);
        }

        /// <summary>
        /// Registered under the formula name LocalizeTSPAN, formatting the value as a time
        /// difference.
        /// </summary>
        private void funLocalizeTDIFF(combit.Reporting.ListLabel e)
        {
            DesignerFunction work = new DesignerFunction();
            work.FunctionName = "LocalizeTSPAN";
            work.MinimalParameters = 1;
            work.MaximumParameters = 3;
            work.Parameter1 = new DesignerFunctionParameter("LiftTime Value") { Type = LlParamType.Number };
            work.Parameter2 = new DesignerFunctionParameter("Clip") { Type = LlParamType.Bool };

            work.Parameter3 = new DesignerFunctionParameter() { Description = "Override Precision", Type = LlParamType.Number };
            work.ResultType = LlParamType.Text;
            work.EvaluateFunction += new EvaluateFunctionHandler(funLocalizeTDIFF_EvaluateFunction);
            e.DesignerFunctions.Add(work);
        }

        private void funLocalizeTIME_EvaluateFunction(object sender, EvaluateFunctionEventArgs e)
        {
            // The engine passes numbers as double; the fractional part is truncated to whole
            // milliseconds.
            int value = (int)(double)e.Parameter1;
            // Clip defaults to true here, while LocalizeTSPAN defaults it to false.
            bool clip = true;
            if (e.Parameter2 != null)
            {
                clip = (bool)e.Parameter2;
            }

            Precision prec = Precision;

            if (e.Parameter3 != null)
            {
                int value2 = (int)(double)e.Parameter3;
                // Only 0 to 4 are accepted as precision override; any other number keeps the
                // class's Precision.
                if (value2 >= 0 && value2 <= 4)
                {
                    prec = (Precision)value2;
                }
            }

            // The input is always read in milliseconds; the chosen precision only affects
            // formatting.
            Time t = new Time((int)value, Precision.Milliseconds);

            e.ResultType = LlParamType.Text;
            // A zero value returns an empty text, so blank times stay empty in the report.
            e.ResultValue = (value != 0 ? t.ToString(prec, clip) : "");
        }
        private void funLocalizeTDIFF_EvaluateFunction(object sender, EvaluateFunctionEventArgs e)
        {
            int value = (int)(double)e.Parameter1;
            // Here clip also decides whether a zero difference is shown; it is not passed to
            // ToDifferenceString.
            bool clip = false;
            if (e.Parameter2 != null)
            {
                clip = (bool)e.Parameter2;
            }

            Precision prec = Precision;

            if (e.Parameter3 != null)
            {
                int value2 = (int)(double)e.Parameter3;
                if (value2 >= 0 && value2 <= 4)
                {
                    prec = (Precision)value2;
                }
            }

            Time t = new Time((int)value, Precision.Milliseconds);

            e.ResultType = LlParamType.Text;
            // A zero difference gives "" unless clip is true, in which case it is formatted like
            // any other value.
            e.ResultValue = (t.Value != 0 || clip ? t.ToDifferenceString(prec) : "");
        }

        /// <summary>
        /// Creates the engine and copies all stored settings, options and event handlers onto it;
        /// called only from Initialize.
        /// </summary>
        private void DefineProject()
        {
            ReportEngine = new combit.Reporting.ListLabel();

            // Sets the engine's expression timeout option to 100.
            ReportEngine.Core.LlSetOption(LlOption.TimeoutForExpressions, 100);

            // DefinePrintOptions uses outputType, which Process has already set when this runs.
            ReportEngine.DefinePrintOptions += DefinePrintOptions;

            ReportEngine.DrawPage += new DrawPageHandler(LL_DrawPage);

            ReportEngine.LicensingInfo = ListLabel.LicenseKey;

            // The engine opens or creates the project from these settings; AutoFileAlsoNew allows
            // a project file that does not yet exist.
            ReportEngine.AutoProjectType = ProjectType;
            ReportEngine.AutoFileAlsoNew = true;
            ReportEngine.AutoProjectFile = Path.Combine(ProjectsDirectory, ProjectFilename);

            if (!string.IsNullOrEmpty(Title))
            {
                ReportEngine.AutoDialogTitle = Title;
            }

            ReportEngine.AutoShowSelectFile = AutoShowSelectFile;
            ReportEngine.DebugLogFilePath = @"c:\temp\log.txt";
            // Logging is enabled only when report settings exist and request debug output.
            ReportEngine.Debug = (ReportSettings?.DebugOutput ?? false) ? LlDebug.Enabled : LlDebug.Nothing;

            // One list of fonts serves as both alternative and emergency font.
            string fontAlternative = "Verdana#MT#E#Lucida Sans";

            ReportEngine.Core.LlSetOptionString(LlOptionString.FontAlternative, fontAlternative);
            ReportEngine.Core.LlSetOptionString(LlOptionString.EmergencyFont, fontAlternative);

            // Initially only the directory; SetExportFilename later sets the full path including
            // the filename.
            ReportEngine.Core.LlSetOptionString(LlOptionString.LstFileName, ExportDirectory);
            ReportEngine.ExportOptions.Add(LlExportOption.FilterName, "(*.pdf)|*.pdf");
            // After each save the written file is copied into an archive folder.
            ReportEngine.SaveFilename += LL_SaveFilename;



            ReportEngine.ExportOptions.Add(LlExportOption.PdfDocumentabstractStr, Title);
            ReportEngine.ExportOptions.Add(LlExportOption.PdfDocumentChar, ApplicationName);
            ReportEngine.ExportOptions.Add(LlExportOption.DefaultPath, ExportDirectory);
            ReportEngine.ExportOptions.Add(LlExportOption.DefaultFileSpec, ExportFilename);
            ReportEngine.ExportOptions.Add(LlExportOption.DoNotOpenAfterExport, "(*.pdf)|*.pdf");

            // The engine's UI language follows the current UI culture: German for any "de"
            // culture, English for all others.
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
            {
                ReportEngine.Language = LlLanguage.German;
            }
            else
            {
                ReportEngine.Language = LlLanguage.English;
            }

            // A null ReportSettings or a name CultureInfo rejects ends in the empty catch and
            // leaves the engine's country option unchanged.
            try
            {
                if (!ReportSettings.Language.IsNullOrEmpty())
                {
                    ReportEngine.Core.LlSetOption(LlOption.Country, new CultureInfo(ReportSettings.Language).LCID);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the engine's page drawing event to the overridable OnDrawPage.
        /// </summary>
        private void LL_DrawPage(object sender, DrawPageEventArgs e)
        {
            OnDrawPage(e);
        }

        /// <summary>
        /// Hook for drawing on each page, for example with DrawDemoString.
        /// </summary>
        protected virtual void OnDrawPage(DrawPageEventArgs e)
        {
        }


        /// <summary>
        /// Archives every file the engine reports as saved.
        /// </summary>
        private void LL_SaveFilename(object sender, SaveFilenameEventArgs e)
        {
            CopyExportToExportFolder(e.SaveFilename);
        }

        /// <summary>
        /// Copies the file into an "archivedPdfs" folder beside it, created on demand, under a name
        /// made of a yyMMdd_HHmmss timestamp, a fixed word and the original filename.
        /// </summary>
        private void CopyExportToExportFolder(string remoteFilename, bool withDate = true)
        {
            try
            {
                string folder = Path.Combine(Path.GetDirectoryName(remoteFilename), "archivedPdfs");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // The only caller uses the default withDate, so the fixed word is "dateiname"; the
                // timestamp keeps copies from overwriting each other.
                folder = Path.Combine(folder, DateTime.Now.ToString("yyMMdd_HHmmss") + "_" + (withDate ? "dateiname" : "download") + "_" + Path.GetFileName(remoteFilename));

                // Any failure, such as a missing source or an existing target, is swallowed so
                // archiving never interrupts the export.
                File.Copy(remoteFilename, folder);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Called when a process is starting (prior to printing, previewing, designing or exporting). Can be overriden
        /// in derived classes.
        /// </summary>
        protected virtual void OnProcessStarted()
        {
            // Assumes a running WPF application with a main window; OnProcessFinished resets the
            // cursor.
            Application.Current.MainWindow.Cursor = Cursors.Wait;
        }

        /// <summary>
        /// Lets the user pick another project file for this run; cancelling keeps the configured
        /// one.
        /// </summary>
        private void AskForFiles()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filter label shows the default project's name, and the pattern matches files
            // whose extension starts with ".lst".
            openFileDialog.Filter = "lst-File (" + Path.GetFileNameWithoutExtension(_defaultProjectFilename) + ")|*.lst*";
            openFileDialog.InitialDirectory = _defaultProjectDirectory;
            openFileDialog.FileName = _defaultProjectFilename;

            // Only the current engine is changed, so the next run starts again from
            // ProjectsDirectory and ProjectFilename.
            if (openFileDialog.ShowDialog().GetValueOrDefault())
            {
                ReportEngine.AutoProjectFile = openFileDialog.FileName;
            }
        }





        /// <summary>
        /// Called when a process has been initialized from within Process. At this point,
        /// the data-source has been set in place. Also, you can set LL properties RIGHT BEFORE printing etc. 
        /// occurs. Override when needed. 
        /// </summary>
        protected virtual void OnProcessInitialized()
        {
            // Shift held at the start of Initialize or when the context menu opened asks for a
            // project file before any output, not only the designer.
            if (_shiftKeyPressed || _forceDesigner)
            {
                AskForFiles();
            }



        }

        /// <summary>
        /// Called when a process is finished (after printing, previewing, designing or exporting). Can be overriden in derived 
        /// classes to perform additional tasks.
        /// </summary>
        protected virtual void OnProcessFinished()
        {
            if (Application.Current != null)
            {
                Application.Current.MainWindow.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Runs one complete output of the given type, from initialization to disposal of the
        /// engine.
        /// </summary>
        public void Process(OutputTypes type)
        {
            this.outputType = type;
            // The wait cursor is set before Initialize so refresh handlers and variable reflection
            // run under it.
            OnProcessStarted();
            // A cancelled refresh leaves ReportEngine null, which skips both output and Dispose
            // below.
            Initialize();
            OnProcessInitialized();
            // Output types other than the four handled only initialize and dispose the engine.
            if (ReportEngine != null)
            {
                switch (type)
                {
                    case OutputTypes.Preview:
                        Preview();
                        break;
                    case OutputTypes.Designer:
                        Design();
                        break;
                    case OutputTypes.Print:
                        PrintReport();
                        break;
                    case OutputTypes.ExportPdf:
                        Export();
                        break;
                }

                // Every run disposes its engine, so ReportEngine must not be used after Process
                // returns.
                Dispose();
            }

            OnProcessFinished();
        }

        /// <summary>
        /// Disposes the current engine; callers must ensure it is not null.
        /// </summary>
        private void Dispose()
        {
            ReportEngine.Dispose();
        }

        /// <summary>
        /// Handles the engine's print options event to set the print dialog title for preview and
        /// print runs.
        /// </summary>
        private void DefinePrintOptions(object sender, EventArgs e)
        {
            switch (this.outputType)
            {
                case OutputTypes.Preview:
                    // The flag limits the preview title to the first event of a preview run.
                    if (firstWork == true)
                    {
                        firstWork = false;
                        ReportEngine.Core.LlPrintSetOptionString(LlPrintOptionString.DialogTitle, "Güte: " + T.Preview);
                    }
                    break;
                case OutputTypes.Print:
                    ReportEngine.Core.LlPrintSetOptionString(LlPrintOptionString.DialogTitle, "Güte: " + T.Print);
                    break;
            }
        }


        /// <summary>
        /// Reset to true by each Preview and cleared on the first print options event of that run.
        /// </summary>
        bool firstWork = true;
        private void Preview()
        {
            firstWork = true;

            // With exports allowed the export destination is used, otherwise the plain preview
            // destination.
            ReportEngine.AutoDestination = AllowExportsInPreview ? LlPrintMode.Export : LlPrintMode.Preview;

            ReportEngine.AutoShowPrintOptions = ShowPrintOptions;

            // The default file name is only set when one exists, keeping the one from
            // DefineProject otherwise.
            if (!string.IsNullOrEmpty(ExportFilename))
            {
                ReportEngine.ExportOptions.Add(LlExportOption.DefaultFileSpec, ExportFilename);
            }



            // Expression errors get a dedicated message, a user abort is silent, and any other
            // exception shows its message.
            try
            {
                ReportEngine.Print();
            }
            catch (LL_Expression_Exception)
            {
                MessageBox.Show(T.PreviewExceptionExplained, T.PreviewException, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (LL_User_Aborted_Exception)
            {

            }
            catch (Exception e)
            {
                MessageBox.Show(T.PreviewExceptionExplained + "\n" + e.Message);
            }
        }

        /// <summary>
        /// Shows the designer title on the main window during design and restores the normal title
        /// afterwards.
        /// </summary>
        private void Design()
        {
            // Only a non-empty title is set, and the old title is not saved but replaced by
            // MainWindowTitle afterwards.
            if (!MainWindowDesignerTitle.IsNullOrEmpty())
            {
                Application.Current.MainWindow.Title = MainWindowDesignerTitle;
            }

            try
            {
                ReportEngine.Design();
            }
            catch (LL_User_Aborted_Exception)
            {

            }
            catch (Exception e)
            {
                MessageBox.Show(T.DesignerExceptionExplained + "\n" + e.Message);
            }

            // The Application.Current check covers the case where no application exists any more
            // after the designer closes.
            if (!MainWindowTitle.IsNullOrEmpty() && Application.Current != null)
            {
                Application.Current.MainWindow.Title = MainWindowTitle;
            }
        }


        /// <summary>
        /// Printing also runs with the export destination; ShowPrintOptions decides whether the
        /// options dialog appears.
        /// </summary>
        private void PrintReport()
        {
            ReportEngine.AutoShowPrintOptions = ShowPrintOptions;
            // Expression errors, invalid parameters and other errors each show a different
            // message; a user abort is silent.
            ReportEngine.AutoDestination = LlPrintMode.Export;

            try
            {
                ReportEngine.Print();
            }
            catch (LL_Expression_Exception)
            {
                MessageBox.Show(T.PrintExceptionExplained, T.PrintException, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (LL_User_Aborted_Exception)
            {

            }
            catch (LL_Parameter_Exception)
            {
                MessageBox.Show(T.InvalidParameters, T.PrintException, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                MessageBox.Show(T.PrintExceptionExplained2 + "\n" + e.Message);
            }
        }

        /// <summary>
        /// QuietExport asks the engine to export without dialogs; OpenExportedFile controls whether
        /// the file is opened afterwards.
        /// </summary>
        public bool QuietExport { get; set; } = false;
        public bool OpenExportedFile { get; set; } = false;

        /// <summary>
        /// Exports with the first export filter, with the filename ending in ".pdf".
        /// </summary>
        private void Export()
        {
            ReportEngine.AutoShowPrintOptions = ShowPrintOptions;
            ReportEngine.AutoDestination = LlPrintMode.Export;

            // Selects the first entry in the export filter list, matching the PDF filter set in
            // DefineProject.
            ReportEngine.ExportOptions.Add(LlExportOption.FilterIndex, "1");

            // Example: "Results" becomes "Results.pdf", while "Results.PDF" is kept because the
            // comparison ignores case.
            if (!string.IsNullOrEmpty(ExportFilename) && !ExportFilename.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                // Assigning through the property sanitises the name again and updates the engine's
                // list file option with the full path.
                ExportFilename += ".pdf";
            }

            if (!string.IsNullOrEmpty(ExportFilename))
            {
                ReportEngine.ExportOptions.Add(LlExportOption.DefaultFileSpec, ExportFilename);
            }

            // The engine expects "Yes" or "No" text for these export options.
            ReportEngine.ExportOptions.Add(LlExportOption.DefaultSilent, QuietExport ? "Yes" : "No");
            // The option is negative, so OpenExportedFile true becomes "No".
            ReportEngine.ExportOptions.Add(LlExportOption.DoNotOpenAfterExport, OpenExportedFile ? "No" : "Yes");

            try
            {
                ReportEngine.Print();
            }
            catch (LL_User_Aborted_Exception)
            { }
            catch (Exception e)
            {
                MessageBox.Show(T.PrintExceptionExplained2 + "\n" + e.Message);
            }
        }



        /// <summary>
        /// Objects already turned into variables in the current AddVariables call; the list uses
        /// Equals, so equal objects also count as seen.
        /// </summary>
        List<object> alreadyAdded = new List<object>();
        /// <summary>
        /// Counts reference objects added in one AddVariables call, not nesting depth; it caps how
        /// many objects get their properties expanded.
        /// </summary>
        int objectCount = 0;
        /// <summary>
        /// Adds obj under the prefix ns and its public properties as "ns.Property" variables,
        /// recursing into nested objects.
        /// </summary>
        protected void AddVariables(string ns, object obj, combit.Reporting.ListLabel ll = null, int maximumRecursionDepth = 4)
        {
            // Each call starts with empty tracking, so every top-level object gets its own object
            // budget.
            alreadyAdded.Clear();
            objectCount = 0;

            if (ll == null)
            {
                ll = ReportEngine;
            }
            // A null root adds nothing, not even the prefix variable.
            if (obj == null)
            {
                return;
            }

            AddVariable(ns, obj, obj.GetType(), ll, maximumRecursionDepth);
        }

        /// <summary>
        /// Chooses a representation per value: strings, bitmaps, time spans, arrays, lists and
        /// value types are added directly, other objects as text plus their properties.
        /// </summary>
        private void AddVariable(string name, object value, Type type, combit.Reporting.ListLabel ll, int maximumRecursionDepth)
        {
            // The declared type decides here, so a null string property becomes an empty text
            // variable instead of being dropped.
            if (type == typeof(string))
            {
                if (value == null)
                {
                    value = "";
                }
                ll.Variables.Add(name, value);
                return;
            }



            // The checks from here on use the runtime value, so a property declared as object
            // holding a bitmap is still added as an image.
            Bitmap bitmapImage = value as Bitmap;
            if (bitmapImage != null)
            {
                ll.Variables.Add(name, bitmapImage);
                return;
            }

            // Time values are converted with ToTimeSpan so the engine receives a standard time
            // span.
            if (value is TimeSpan timeSpan)
            {
                ll.Variables.Add(name, timeSpan);
                return;
            }
            Time time = value as Time;
            if (time != null)
            {
                ll.Variables.Add(name, time.ToTimeSpan());
                return;
            }

            // Arrays and lists are handed to the engine as a whole, without recursing into their
            // elements.
            Array arr = value as Array;
            if (arr != null)
            {
                ll.Variables.Add(name, arr);
                return;
            }

            var list = value as System.Collections.IList;
            if (list != null)
            {

                ll.Variables.Add(name, list);
                return;
            }

            // Value types are added as they are, including a null Nullable value; the declared
            // type is used here.
            if (type.IsPrimitive || type.IsValueType)
            {
                ll.Variables.Add(name, value);
                return;
            }

            // Reference type
            if (value != null)
            {
                // Prevents endless recursion on cyclic references and repeated names for shared
                // objects.
                if (alreadyAdded.Contains(value))
                {
                    return;
                }

                alreadyAdded.Add(value);

                // The object itself is added as its ToString text before its properties.
                ll.Variables.Add(name, value.ToString());

                objectCount++;
                // Example with the default limit 4: the fifth reference object is still added as
                // text, but its properties and those of every later object are not expanded.
                if (objectCount > maximumRecursionDepth)
                {
                    return;
                }

                // Objekt als Variable
                foreach (PropertyInfo prop in value.GetType().GetProperties())
                {
                    // Names are built from the path, e.g. "Athlete.Club.Name" for a property two
                    // levels down.
                    string propName = name + "." + prop.Name;

                    // Indexed properties make GetValue throw, and so does any getter that throws;
                    // such a property is skipped.
                    object propValue;
                    try
                    {
                        propValue = prop.GetValue(value);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    // The declared property type is passed on, which the string and value type
                    // checks rely on.
                    AddVariable(propName, propValue, prop.PropertyType, ll, maximumRecursionDepth);
                }
            }



        }

        /// <summary>
        /// Template must be project type "List & Label Tables and Cross Tabs Report"
        /// </summary>
        public static void CopyTemplateTables(string sourceProjectFile, string targetProjectFile, bool insertAtTop, params string[] tableNames)
        {
            // Two independent engines are needed because each project DOM is opened on its own
            // engine; both are disposed when done.
            using (var source = new combit.Reporting.ListLabel())
            {
                source.LicensingInfo = ListLabel.LicenseKey;
                source.AutoProjectType = LlProject.List;

                using (var target = new combit.Reporting.ListLabel())
                {
                    target.LicensingInfo = ListLabel.LicenseKey;
                    target.AutoProjectType = LlProject.List;

                    using (var sourceProject = new combit.Reporting.Dom.ProjectList(source))
                    {
                        // OpenOrCreate means a missing file is opened as a new empty project
                        // instead of failing.
                        sourceProject.Open(sourceProjectFile, LlDomFileMode.OpenOrCreate, LlDomAccessMode.ReadWrite, LlDomSettings.AllowObjectProject);
                        // Only the first report container of each project is used.
                        ObjectReportContainer sourceContainer = GetFirstOrDefaultObject<ObjectReportContainer>(sourceProject);

                        using (var targetProject = new combit.Reporting.Dom.ProjectList(target))
                        {
                            targetProject.Open(targetProjectFile, LlDomFileMode.OpenOrCreate, LlDomAccessMode.ReadWrite, LlDomSettings.AllowObjectProject);
                            ObjectReportContainer targetContainer = GetFirstOrDefaultObject<ObjectReportContainer>(targetProject);

                            // Table names not found in the source container are skipped.
                            foreach (string tableName in tableNames)
                            {
                                SubItemCore sourceItem = sourceContainer.SubItems[tableName];
                                if (sourceItem != null)
                                {
                                    SubItemCore targetItem = targetContainer.SubItems[tableName];

                                    // An existing target table is overwritten only when its type
                                    // matches the source; a same-named table of a different type
                                    // is left unchanged.
                                    if (targetItem != null)
                                    {

                                        if (targetItem.GetType() == sourceItem.GetType())
                                        {
                                            targetItem.CopyFrom(sourceItem, false);
                                        }
                                    }
                                    else
                                    {
                                        // A missing table is created as a static or normal table
                                        // like the source, at index 0 when insertAtTop is set and
                                        // at the end otherwise.
                                        if (insertAtTop)
                                        {
                                            DomItem item;
                                            if (!(sourceItem is SubItemStaticTable))
                                            {
                                                item = new SubItemTable(targetContainer.SubItems, 0);
                                            }
                                            else
                                            {
                                                item = new SubItemStaticTable(targetContainer.SubItems, 0);
                                            }

                                            item.CopyFrom(sourceItem, false);
                                        }
                                        else
                                        {
                                            DomItem item;
                                            if (!(sourceItem is SubItemStaticTable))
                                            {
                                                item = new SubItemTable(targetContainer.SubItems);
                                            }
                                            else
                                            {
                                                item = new SubItemStaticTable(targetContainer.SubItems);
                                            }

                                            item.CopyFrom(sourceItem, false);
                                        }
                                    }
                                }
                            }

                            // Only the target project is saved; changes to the source DOM are
                            // discarded.
                            targetProject.Save();
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Tried to get the first or default instanc of a given object type T with a given name (if name is not null).
        /// </summary>
        public static T GetFirstOrDefaultObject<T>(ProjectList project, string name = null) where T : class
        {
            // Objects are checked in the project's order, so the first match wins.
            foreach (ObjectBase o in project.Objects)
            {
                // T here is the method's type parameter, which hides the file's alias T for the
                // string resources.
                if (o is T)
                {
                    if (name == null || o.Name == name)
                    {
                        return o as T;
                    }
                }
            }
            // Returns null when no object has the type or the requested name.
            return default(T);
        }


        /// <summary>
        /// Draws the text in red, rotated 45 degrees, centred on a fixed point on the page.
        /// </summary>
        protected void DrawDemoString(string text, DrawPageEventArgs e)
        {
            // The rotation centre and text centre in the page's drawing units.
            int left = 10000;
            int top = 15000;

            // Apply transformation matrix
            e.Graphics.TranslateTransform(left, top);
            // Translating to the centre, rotating and translating back turns the drawing around
            // that point.
            e.Graphics.RotateTransform(-45);
            e.Graphics.TranslateTransform(-left, -top);

            // The font size is given in the same units as the coordinates.
            const float size = 1000;

            Font f = new Font("Times New Roman", (float)size, System.Drawing.FontStyle.Bold);
            var sizeF = e.Graphics.MeasureString(text, f);

            // Half the measured width and height are subtracted so the text's centre sits on the
            // rotation point.
            e.Graphics.DrawString(text, f, new SolidBrush(Color.Red), new PointF((float)(left - sizeF.Width / 2), (float)(top - sizeF.Height / 2)));

            // Reset to original transformation
            e.Graphics.ResetTransform();
            // ResetTransform sets the identity matrix, so any transform in place before this call
            // is also lost.
            return;


        }
    }
}
