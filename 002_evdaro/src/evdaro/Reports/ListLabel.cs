/*
 * Wraps the combit.Reporting ListLabel engine in an abstract base class; derived report classes
 * supply the export directory, window titles, precision, application name and variables. A call to
 * Process runs a fixed sequence. It sets a wait cursor, then Initialize raises Refresh, builds a
 * fresh engine in Setup and registers designer functions, translations and variables. A file
 * dialog follows if Shift was held, then the chosen output runs (preview, designer, print or PDF
 * export), and finally the engine is disposed and the cursor restored. The engine lives in the
 * public LL field. The property setters push values into it only while it exists; otherwise Setup
 * applies the stored values when it builds the engine. Static helpers copy tables between two
 * project files.
 */
using combit.Reporting;
using combit.Reporting.Dom;
using combit.Reporting.DesignerExtensions;
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.Localization;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Keyboard = System.Windows.Input.Keyboard;
using Path = System.IO.Path;

namespace evdaro.Reports
{
  public abstract class ListLabel
  {
    #region IV
    private string _projectsDirectory = "";
    private string _projectFilename = "";
    private LlProject _projectType = LlProject.List;
    private string _title = "";
    /// <summary>
    /// Assigned to LicensingInfo on every engine this class creates, both in Setup and in
    /// CopyTemplateTables.
    /// </summary>
    internal const string LicCustID = "<LICENSE_INFO>";
    private string _exportFilename;
    private bool _autoShowSelectFile;
    /// <summary>
    /// Left Shift state sampled at the start of Initialize; together with _shiftWasPressedOnMenu it
    /// decides whether OnProcessInitialized shows the project file dialog.
    /// </summary>
    private bool _shiftIsPressed;
    private bool _shiftWasPressedOnMenu;
    /// <summary>
    /// Guards DefineCallbackProc during a preview: Preview sets it true, and the first
    /// DefinePrintOptions callback clears it, so the preview option string is applied once per
    /// preview run.
    /// </summary>
    private bool _preview = true;
    protected string _defaultProjectFilename;
    protected string _defaultProjectDirectory;
    /// <summary>
    /// Objects already expanded by AddObject in the current AddVariables call, used to stop cycles;
    /// it is cleared by both Initialize and AddVariables.
    /// </summary>
    private readonly List<object> _references = new List<object>();
    /// <summary>
    /// Counts every object AddObject expands in one AddVariables call; it is never decremented, so
    /// it limits the total number of expanded objects rather than the nesting depth.
    /// </summary>
    private int _recursionCounter = 0;
    private ListLabelReportSettingsBase _reportSettings;
    private FrameworkElement _element;
    private bool _allowExportsInPreview = true;
    /// <summary>
    /// Output type of the current Process call, read later by DefineCallbackProc while the engine
    /// is printing.
    /// </summary>
    protected OutputTypes outputType;
    /// <summary>
    /// A single callback set by OnRefresh, invoked after the Refresh event handlers; setting it
    /// again replaces the previous one.
    /// </summary>
    private Action<RefreshEventArgs> _refreshAction;
    private EventHandler<RefreshEventArgs> _refresh;
    private bool _quietExport;
    private bool _openExportedFile;
    #endregion

    #region ctor
    /// <summary>
    /// LL is still null here, so the property setters and SetExportFilename only store their
    /// values; Setup reads them later. The two _default fields keep the starting directory and file
    /// so that ShowOpenSelectFile can offer them even after ProjectFilename changes.
    /// </summary>
    public ListLabel(string projectsDirectory, string projectFile, string title = "", string exportFilename = "Report", FrameworkElement element = null, ListLabelReportSettingsBase reportSettings = null)
    {
      ProjectsDirectory = projectsDirectory;
      _defaultProjectDirectory = projectsDirectory;
      ProjectFilename = projectFile;
      _defaultProjectFilename = projectFile;
      Title = title;
      SetExportFilename(exportFilename);
      ReportSettings = reportSettings;
      Element = element;
      if (element != null)
      {
        // Attaches the context menu only when an element is given; without one, output has to be
        // started by calling Process directly.
        SetupButtons(element);
      }
    }
    #endregion
    #region methods
    /// <summary>
    /// Defines ContextMenu for Element.
    /// </summary>
    /// <param name="element"></param>
    private void SetupButtons(FrameworkElement element)
    {
      // Builds a context menu with Print, PDF export, a separator and Design entries. If the
      // element is a Button, a plain click starts a preview, so the menu offers the other output
      // types.
      ContextMenu cm = new ContextMenu();
      cm.Opened += Cm_Opened;

      MenuItem mi = new MenuItem();
      mi.Header = Localization.Strings.Print;
      mi.Click += OnButtonPrint;
      cm.Items.Add(mi);

      mi = new MenuItem();
      mi.Header = Localization.Strings.PdfExport;
      mi.Click += OnButtonPdfExport;
      cm.Items.Add(mi);

      cm.Items.Add(new Separator());

      mi = new MenuItem();
      mi.Header = Localization.Strings.Design;
      mi.Click += OnButtonDesign;
      cm.Items.Add(mi);

      element.ContextMenu = cm;

      if (element is Button)
      {
        (element as Button).Click += OnButtonPreview;
      }
    }

    private void Cm_Opened(object sender, RoutedEventArgs e)
    {
      // Records Left Shift at the moment the menu opens, because by the time a menu item is
      // clicked the user may have released the key; OnProcessInitialized treats this like Shift
      // held at Initialize.
      _shiftWasPressedOnMenu = Keyboard.IsKeyDown(Key.LeftShift);
    }

    private void OnButtonPdfExport(object sender, RoutedEventArgs e)
    {
      Process(OutputTypes.ExportPdf);
    }

    private void OnButtonPreview(object sender, RoutedEventArgs e)
    {
      Process(OutputTypes.Preview);
    }

    private void OnButtonPrint(object sender, RoutedEventArgs e)
    {
      Process(OutputTypes.Print);
    }

    private void OnButtonDesign(object sender, RoutedEventArgs e)
    {
      Process(OutputTypes.Designer);
    }

    protected virtual void AddDataSource()
    {
    }

    public virtual void Initialize()
    {
      // Sampled before any engine work so the key state reflects the click that started the
      // process.
      _shiftIsPressed = Keyboard.IsKeyDown(Key.LeftShift);

      // Drops the previous engine reference first; if a Refresh handler cancels, LL stays null and
      // Process skips the output step entirely.
      LL = null;
      var preventExecution = RaiseRefresh();
      // Clears the cycle-tracking list here as well, so objects from a previous run cannot block
      // expansion in this one.
      _references.Clear();
      if (!preventExecution)
      {
        // Order matters: Setup creates LL, which every later step dereferences. Variables are
        // cleared right before AddVariables so values from an earlier run of the same engine
        // cannot remain.
        Setup();
        AddDataSource();
        AddDesignerFunctions();
        AddTranslations();
        LL.Variables.Clear();
        AddVariables();
      }
    }

    /// <summary>
    /// Triggers an event that is fired by all derived ListLabel classes.
    /// </summary>
    /// <returns>Returns true if a Refresh handler explicitly wants to cancel the execution.</returns>
    private bool RaiseRefresh()
    {
      // Handlers attached with Refresh run first and the OnRefresh action runs second, both on the
      // same args object; Cancel is read only after both, so the last writer decides whether
      // Initialize proceeds.
      var refreshEventArgs = new RefreshEventArgs(this, Element);
      Events.OnEvent(_refresh, this, refreshEventArgs);
      _refreshAction?.Invoke(refreshEventArgs);
      return refreshEventArgs.Cancel;
    }

    public event EventHandler<RefreshEventArgs> Refresh
    {
      // Adds and removes handlers on the private delegate directly, so RaiseRefresh can pass it to
      // Events.OnEvent.
      add => _refresh = (EventHandler<RefreshEventArgs>)Delegate.Combine(_refresh, value);
      remove => _refresh = (EventHandler<RefreshEventArgs>)Delegate.Remove(_refresh, value);
    }

    public void OnRefresh(Action<RefreshEventArgs> e)
    {
      _refreshAction = e;
    }

    protected virtual void AddTranslations()
    {
    }

    private ResourceManager _resourceManager;

    /// <summary>
    /// Stores the resource manager for LsGetString and LsGetStringIfNEmpty, which return an error
    /// text until this has run. Every culture that has its own resource set becomes a designer
    /// language, and each string entry is added as a static text under that culture's LCID.
    /// </summary>
    protected void AddTranslations(ResourceManager rm)
    {
      _resourceManager = rm;

      // Becomes true once the invariant culture (LCID 127) has been handled; after that, a culture
      // named fr-CA is skipped so its LCID is not registered twice.
      bool inCase = false;
      foreach (CultureInfo ci in GetSupportedCultures(rm))
      {
        if (ci.Name == "fr-CA" && inCase)
        {
          continue;
        }

        CultureInfo ci2 = ci;
        // The invariant culture's resource set is registered under the LCID of fr-CA, while still
        // being read from the invariant culture ci itself.
        if (ci.LCID == 127)
        {
          ci2 = new CultureInfo("fr-CA");
          inCase = true;
        }
        int lcid = ci2.LCID;
        LL.DesignerWorkspace.DesignerLanguages.Add(lcid);
        // Reads by ci, not ci2, so the remapped invariant case still loads the neutral resources;
        // tryParents is false, so each culture contributes only its own entries.
        var rs = rm.GetResourceSet(ci, true, false);
        foreach (object item in rs)
        {
          if (item is DictionaryEntry)
          {
            var de = (DictionaryEntry)item;
            try
            {
              // Any entry whose Add throws is skipped, so one bad entry does not stop the rest of
              // the set.
              LL.Dictionary.StaticTexts.Add(de.Key.ToString(), de.Value.ToString(), lcid);
            }
            catch
            { }
          }
        }
      }
    }

    private static List<CultureInfo> GetSupportedCultures(ResourceManager rm)
    {
      // Probes every culture known to .NET and keeps those for which GetResourceSet returns a set
      // with tryParents off; cultures that raise CultureNotFoundException are written to the
      // console and left out.
      CultureInfo[] allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
      List<CultureInfo> supportedCultures = new List<CultureInfo>();
      foreach (CultureInfo ci in allCultures)
      {
        try
        {
          if (rm.GetResourceSet(ci, true, false) != null)
          {
            supportedCultures.Add(ci);
          }
        }
        catch (CultureNotFoundException ex)
        {
          Console.WriteLine($@"{ci} not supported by assembly");
        }
      }
      return supportedCultures;
    }

    /// <summary>
    /// Registers five expression functions on the given engine, or on LL when none is passed, so
    /// derived classes can also fill another engine: IlfTime, IlfTimeSpan, LsGetString,
    /// LsGetStringIfNEmpty and IlfDifference.
    /// </summary>
    protected virtual void AddDesignerFunctions(combit.Reporting.ListLabel ll = null)
    {
      if (ll == null)
      {
        ll = LL;
      }
      AddVars(ll);
      AddIlfTime(ll);

      var designerFunction1 = new DesignerFunction();
      designerFunction1.FunctionName = "LsGetString";
      designerFunction1.MinimalParameters = 1;
      designerFunction1.MaximumParameters = 4;
      designerFunction1.Parameter1 = new DesignerFunctionParameter {Description = "Name", Type = LlParamType.String};
      designerFunction1.Parameter2 = new DesignerFunctionParameter {Description = "Param1", Type = LlParamType.ExpressionParameter};
      designerFunction1.Parameter3 = new DesignerFunctionParameter {Description = "Param2", Type = LlParamType.ExpressionParameter};
      designerFunction1.Parameter4 = new DesignerFunctionParameter {Description = "Param3", Type = LlParamType.ExpressionParameter};
      designerFunction1.ResultType = LlParamType.String;
      designerFunction1.EvaluateFunction += _lsGetString;
      ll.DesignerFunctions.Add(designerFunction1);

      var designerFunction2 = new DesignerFunction();
      designerFunction2.FunctionName = "LsGetStringIfNEmpty";
      designerFunction2.Description = "Loads string from ResourceManager if all parameters are not null or empty.";
      designerFunction2.MinimalParameters = 1;
      designerFunction2.MaximumParameters = 4;
      designerFunction2.Parameter1 = new DesignerFunctionParameter {Description = "Name", Type = LlParamType.String};
      designerFunction2.Parameter2 = new DesignerFunctionParameter {Description = "Param1", Type = LlParamType.ExpressionParameter};
      designerFunction2.Parameter3 = new DesignerFunctionParameter {Description = "Param2", Type = LlParamType.ExpressionParameter};
      designerFunction2.Parameter4 = new DesignerFunctionParameter {Description = "Param3", Type = LlParamType.ExpressionParameter};
      designerFunction2.ResultType = LlParamType.String;
      designerFunction2.EvaluateFunction += _lsGetStringIfNEmpty;
      ll.DesignerFunctions.Add(designerFunction2);

      AddIlfDifference(ll);
    }

    /// <summary>
    /// Passes the first parameter as the resource name and any remaining parameters, up to three,
    /// as an argument array to WpfLocalization.GetText. For example, LsGetString("Key", 5) gives
    /// Parameters = 2, so args = [5]; with only the name, args stays null.
    /// </summary>
    private void _lsGetString(object sender, EvaluateFunctionEventArgs e)
    {
      e.ResultType = LlParamType.String;
      if (_resourceManager != null)
      {
        var name = e.Parameter1 as string;
        object[] args = null;
        if (e.Parameters > 1)
        {
          args = new object[e.Parameters - 1];
          for (int i = 0; i < args.Length; i++)
          {
            object arg = null;
            switch (i)
            {
              case 0:
                arg = e.Parameter2;
                break;
              case 1:
                arg = e.Parameter3;
                break;
              case 2:
                arg = e.Parameter4;
                break;
              default:
                // Unreachable while MaximumParameters is 4, because args never has more than three
                // slots.
                throw new NotSupportedException();
            }

            args[i] = arg;
          }
        }


        e.ResultValue = WpfLocalization.GetText(_resourceManager, name, args);
      }
      else
      {
        e.ResultValue = "Resource manager was null. Please use AddTranslations.";
      }
    }

    /// <summary>
    /// Same argument collection as _lsGetString, but any string argument that is null or empty
    /// makes the result an empty string; LsGetStringIfNEmpty("Key", "") yields "". Arguments that
    /// are not strings are not checked.
    /// </summary>
    private void _lsGetStringIfNEmpty(object sender, EvaluateFunctionEventArgs e)
    {
      e.ResultType = LlParamType.String;
      var isOk = true;
      if (_resourceManager != null)
      {
        var name = e.Parameter1 as string;
        object[] args = null;
        if (e.Parameters > 1)
        {
          args = new object[e.Parameters - 1];
          for (int i = 0; i < args.Length; i++)
          {
            object arg = null;
            switch (i)
            {
              case 0:
                arg = e.Parameter2;
                break;
              case 1:
                arg = e.Parameter3;
                break;
              case 2:
                arg = e.Parameter4;
                break;
              default:
                throw new NotSupportedException();
            }

            args[i] = arg;
            if (arg is string && string.IsNullOrEmpty((string) arg)) isOk = false;
          }
        }


        e.ResultValue = isOk ? WpfLocalization.GetText(_resourceManager, name, args) : "";
      }
      else
      {
        e.ResultValue = "Resource manager was null. Please use AddTranslations.";
      }
    }

    /// <summary>
    /// Registers the designer function IlfTime, which is evaluated by Evaluate.
    /// </summary>
    private void AddVars(combit.Reporting.ListLabel ll)
    {
      var ilfUpYear = new DesignerFunction();
      ilfUpYear.FunctionName = "IlfTime";
      ilfUpYear.MinimalParameters = 1;
      ilfUpYear.MaximumParameters = 3;
      ilfUpYear.Parameter1 = new DesignerFunctionParameter("Centi|1|10000") {Type = LlParamType.Numeric};
      ilfUpYear.Parameter2 = new DesignerFunctionParameter("Trim") {Type = LlParamType.Boolean};
      ilfUpYear.Parameter3 = new DesignerFunctionParameter("Precision") {Type = LlParamType.Numeric};
      ilfUpYear.ResultType = LlParamType.String;
      ilfUpYear.EvaluateFunction += Evaluate;
      ll.DesignerFunctions.Add(ilfUpYear);
    }

    /// <summary>
    /// The designer passes numerics as double, hence the double-then-int casts, which truncate
    /// fractions. The number is read as a Time at Precision.p1_10000 and formatted at the requested
    /// precision with trimming on by default; a zero input gives an empty string.
    /// </summary>
    private void Evaluate(object sender, EvaluateFunctionEventArgs e)
    {
      var centi = (int) (double) e.Parameter1;
      var trim = true;
      if (e.Parameter2 != null)
        trim = (bool) e.Parameter2;
      var prec = Precision;
      if (e.Parameter3 != null)
      {
        var pr = (int) (double) e.Parameter3;
        // Only 0 to 4 are accepted as a precision code; any other number keeps the derived class's
        // Precision.
        if (pr >= 0 && pr <= 4)
          prec = (Precision) pr;
      }

      var time = new Time(centi, Precision.p1_10000);
      e.ResultType = LlParamType.String;
      e.ResultValue = centi != 0 ? time.ToString(prec, trim, RoundingMode.Trim) : "";
    }

    /// <summary>
    /// Registers the designer function IlfTimeSpan, which is evaluated by Evaluate2.
    /// </summary>
    private void AddIlfTime(combit.Reporting.ListLabel ll)
    {
      var ilfUpYear = new DesignerFunction();
      ilfUpYear.FunctionName = "IlfTimeSpan";
      ilfUpYear.MinimalParameters = 1;
      ilfUpYear.MaximumParameters = 3;
      ilfUpYear.Parameter1 = new DesignerFunctionParameter("Centi|1|10000") {Type = LlParamType.Numeric};
      ilfUpYear.Parameter2 = new DesignerFunctionParameter("Trim") {Type = LlParamType.Boolean};
      ilfUpYear.Parameter3 = new DesignerFunctionParameter("Precision") {Type = LlParamType.Numeric};
      ilfUpYear.ResultType = LlParamType.String;
      ilfUpYear.EvaluateFunction += Evaluate2;
      ll.DesignerFunctions.Add(ilfUpYear);
    }

    /// <summary>
    /// Like Evaluate, but formats with ToDifferenceString and defaults Trim to false. Here Trim
    /// decides whether a zero value still produces text: with Trim false a zero returns "", with
    /// Trim true it returns the formatted zero difference.
    /// </summary>
    private void Evaluate2(object sender, EvaluateFunctionEventArgs e)
    {
      var centi = (int) (double) e.Parameter1;
      var trim = false;
      if (e.Parameter2 != null)
        trim = (bool) e.Parameter2;
      var prec = Precision;
      if (e.Parameter3 != null)
      {
        var pr = (int) (double) e.Parameter3;
        if (pr >= 0 && pr <= 4)
          prec = (Precision) pr;
      }

      var time = new Time(centi, Precision.p1_10000);
      e.ResultType = LlParamType.String;
      e.ResultValue = time.Value != 0   || trim? time.ToDifferenceString(prec) : "";
    }

    /// <summary>
    /// Registers the designer function IlfDifference, which is evaluated by Evaluate3 and returns a
    /// number.
    /// </summary>
    private void AddIlfDifference(combit.Reporting.ListLabel ll)
    {
      var ilfUpYear = new DesignerFunction();
      ilfUpYear.FunctionName = "IlfDifference";
      ilfUpYear.MinimalParameters = 1;
      ilfUpYear.MaximumParameters = 1;
      ilfUpYear.Parameter1 = new DesignerFunctionParameter("Centi") {Type = LlParamType.String};
      ilfUpYear.ResultType = LlParamType.Numeric;
      ilfUpYear.EvaluateFunction += Evaluate3;
      ll.DesignerFunctions.Add(ilfUpYear);
    }

    /// <summary>
    /// Parses the string parameter as a WPF color and packs it as R in the low byte, G in the next
    /// and B in the third, the Win32 COLORREF order. For example, "#FF0000" gives 255 and "#0000FF"
    /// gives 16711680; a string that fails to parse leaves 0.
    /// </summary>
    private void Evaluate3(object sender, EvaluateFunctionEventArgs e)
    {
      var color = (string) e.Parameter1;
      var value = 0;
      try
      {
        var c = (System.Windows.Media.Color) System.Windows.Media.ColorConverter.ConvertFromString(color);
        value = (((int) c.B & 0xff) << 16) | //B
                (((int) c.G & 0xff) << 8) | //G
                ((int) c.R & 0xff); //R
      }
      catch (Exception)
      {
      }

      e.ResultType = LlParamType.Numeric;
      e.ResultValue = value;
    }
    #endregion
    #region ListLabel
    /// <summary>
    /// Recreated by every Initialize run and disposed, but not set to null, at the end of Process.
    /// </summary>
    public combit.Reporting.ListLabel LL;

    /// <summary>
    /// Sets all required properties of LL and attaches event handlers.
    /// </summary>
    private void Setup()
    {
      // A new engine is created for each process run; LicensingInfo, project settings and export
      // options are applied before any print or design call uses it.
      LL = new combit.Reporting.ListLabel();
      LL.Core.LlSetOption(LlOption.LlLightInfo, 100);
      LL.DefinePrintOptions += DefineCallbackProc;
      LL.DrawPage += LL_DrawPage;
      LL.LicensingInfo = LicCustID;

      // AutoProjectFile combines the current directory and file name. ShowOpenSelectFile may
      // replace it later in the same run, but that replacement only lasts for this engine.
      LL.AutoProjectType = ProjectType;
      LL.AutoFileAlsoNew = true;
      LL.AutoProjectFile = Path.Combine(ProjectsDirectory, ProjectFilename);

      if (!String.IsNullOrEmpty(Title))
      {
        LL.AutoDialogTitle = Title;
      }

      LL.AutoShowSelectFile = AutoShowSelectFile;

      LL.DebugLogFilePath = "debug.txt";
      // Debug logging is switched on only when ReportSettings exists and asks for it.
      LL.Debug = ReportSettings == null
        ? LlDebug.None
        : ReportSettings.DebugOutput ? LlDebug.Enabled : LlDebug.None;
      string para = "PARA";
      LL.Core.LlSetOptionString(LlOptionString.StringFilePara, para);
      LL.Core.LlSetOptionString(LlOptionString.StringFilePti, para);

      // Sets the print file name to the export directory alone; SetExportFilename, called when
      // ExportFilename is assigned, later sets it to the directory combined with the file name.
      LL.Core.LlSetOptionString(LlOptionString.StringPrintFilename, ExportDirectory);

      LL.ExportOptions.Add(LlExportOption.XlsMultipleSheets, "autoname");

      LL.SaveFilename += LL_SaveFilename;
      LL.ExportOptions.Add(LlExportOption.PdfDocuTitle, Title);
      LL.ExportOptions.Add(LlExportOption.PdfCreator, ApplicationName);
      LL.ExportOptions.Add(LlExportOption.ExportPath, ExportDirectory);
      LL.ExportOptions.Add(LlExportOption.ExportFile, ExportFilename);
      LL.ExportOptions.Add(LlExportOption.ExportShowResult, "autoname");

      // Engine UI language is German only for a German UI culture; every other culture falls back
      // to English.
      LL.Language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de"
        ? LlLanguage.German
        : LlLanguage.English;
      // Any failure here is swallowed and the default LCID stays unset, including a null
      // ReportSettings or a language name that CultureInfo does not accept.
      try
      {
        if (!ReportSettings.Language.IsNullOrEmpty())
        {
          LL.Core.LlSetOption(LlOption.DefaultLcid, new CultureInfo(ReportSettings.Language).LCID);
        }
      }
      catch (Exception e)
      {
      }
    }

    private void LL_DrawPage(object sender, DrawPageEventArgs e)
    {
      OnDrawPage(e);
    }

    /// <summary>
    /// Hook for derived classes to draw on each page, for example with DrawDemoString.
    /// </summary>
    protected virtual void OnDrawPage(DrawPageEventArgs e)
    {
    }

    private void LL_SaveFilename(object sender, SaveFilenameEventArgs e)
    {
      // Runs whenever the engine reports a save file name; this call passes true, so the backup is
      // tagged "pre-run".
      CopyLocalChangesToBackup(e.SaveFilename, true);
    }

    /// <summary>
    /// Saves a backup for every recently run list in a Backups folder. This is useful
    /// for debugging errors that may occur on other peoples PCs.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="listLabelProject"></param>
    private void CopyLocalChangesToBackup(string filepath, bool listLabelProject)
    {
      // The backup goes into a Backups folder beside the file, named yyMMdd_HHmm, then the tag,
      // then the original file name. File.Copy does not overwrite, so a second backup of the same
      // file within the same minute fails; that failure, like any other here, is ignored.
      try
      {
        string folderpath = Path.Combine(Path.GetDirectoryName(filepath), "Backups");
        if (!Directory.Exists(folderpath))
        {
          Directory.CreateDirectory(folderpath);
        }

        folderpath = Path.Combine(folderpath,
          DateTime.Now.ToString("yyMMdd_HHmm") + "_" + (listLabelProject ? "pre-run" : "designer") + "_" +
          Path.GetFileName(filepath));
        File.Copy(filepath, folderpath);
      }
      catch (Exception ex)
      {
      }
    }

    #endregion
    #region Properties
    public string ProjectFile
    {
      get { return Path.Combine(ProjectsDirectory, ProjectFilename); }
    }

    /// <summary>
    /// The setters of ProjectsDirectory and ProjectFilename update AutoProjectFile only while LL
    /// exists and the file name is not empty; otherwise Setup uses the stored values.
    /// </summary>
    public string ProjectsDirectory
    {
      get { return _projectsDirectory; }
      set
      {
        _projectsDirectory = value;
        if (LL != null)
        {
          if (!ProjectFilename.IsNullOrEmpty())
          {
            LL.AutoProjectFile = Path.Combine(ProjectsDirectory, ProjectFilename);
          }
        }
      }
    }

    public string ProjectFilename
    {
      get { return _projectFilename; }
      set
      {
        _projectFilename = value;
        if (LL != null)
        {
          if (!ProjectFilename.IsNullOrEmpty())
          {
            LL.AutoProjectFile = Path.Combine(ProjectsDirectory, ProjectFilename);
          }
        }
      }
    }

    public LlProject ProjectType
    {
      get { return _projectType; }
      set
      {
        _projectType = value;
        if (LL != null)
        {
          LL.AutoProjectType = value;
        }
      }
    }

    public string Title
    {
      // Never returns null, so callers can test the result with IsNullOrEmpty or use it directly
      // as a PDF title.
      get { return _title ?? ""; }
      set
      {
        _title = value;
        if (LL != null)
        {
          // An empty title leaves the engine's dialog title as it was.
          if (!string.IsNullOrEmpty(value))
          {
            LL.AutoDialogTitle = value;
          }
        }
      }
    }

    private bool _showPrintOptions;

    public bool ShowPrintOptions
    {
      get { return _showPrintOptions; }
      set
      {
        _showPrintOptions = value;
        if (LL != null)
        {
          LL.AutoShowPrintOptions = value;
        }
      }
    }

    public string ExportFilename
    {
      get { return _exportFilename; }
      set { SetExportFilename(value); }
    }

    /// <summary>
    /// Replaces invalid file-name characters with '_' using ReplaceAll before storing the name.
    /// When an engine is given or LL exists, the engine's print file name becomes ExportDirectory
    /// combined with the name; before Setup, only the field is updated.
    /// </summary>
    public void SetExportFilename(string filename, combit.Reporting.ListLabel ll = null)
    {
      filename = Path.GetInvalidFileNameChars().ReplaceAll(filename, '_');
      _exportFilename = filename;
      if (ll == null)
      {
        ll = LL;
      }
      if (ll != null)
      {
        ll.Core.LlSetOptionString(LlOptionString.StringPrintFilename, Path.Combine(ExportDirectory, filename));
      }
    }

    public bool AutoShowSelectFile
    {
      get { return _autoShowSelectFile; }
      set { _autoShowSelectFile = value; }
    }

    public ListLabelReportSettingsBase ReportSettings
    {
      get { return _reportSettings; }
      set { _reportSettings = value; }
    }

    public FrameworkElement Element
    {
      get { return _element; }
      set { _element = value; }
    }
    #endregion
    #region Processing
    /// <summary>
    /// Called at the end of Initialize after Variables has been cleared; implementations typically
    /// call the AddVariables(ns, obj) overload.
    /// </summary>
    protected abstract void AddVariables();
    protected abstract string ExportDirectory { get; }
    protected abstract string MainWindowDesignerTitle { get; }
    protected abstract string MainWindowTitle { get; }

    protected abstract Precision Precision { get; }

    protected abstract string ApplicationName { get; }

    protected virtual void OnProcessStarted()
    {
      // Assumes a running application with a main window; OnProcessFinished restores the cursor
      // only if Application.Current exists.
      global::System.Windows.Application.Current.MainWindow.Cursor = Cursors.Wait;
    }

    /// <summary>
    /// The filter is built from the default project file name without its extension; for a default
    /// of Results.lst it matches *Results*.lst. Only an accepted dialog changes AutoProjectFile,
    /// and only on the current engine.
    /// </summary>
    private void ShowOpenSelectFile()
    {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "Exchange Reportvorlagen (*" + Path.GetFileNameWithoutExtension(_defaultProjectFilename) +
                   "*.lst)|*.lst";
      ofd.InitialDirectory = _defaultProjectDirectory;
      ofd.FileName = _defaultProjectFilename;

      if (ofd.ShowDialog() == true)
      {
        LL.AutoProjectFile = ofd.FileName;
      }
    }

    protected virtual void OnProcessInitialized()
    {
      // Either Shift held when the process started or Shift held when the context menu opened lets
      // the user pick a different project file before output.
      if (_shiftIsPressed || _shiftWasPressedOnMenu)
      {
        ShowOpenSelectFile();
      }
    }

    protected virtual void OnProcessFinished()
    {
      if (global::System.Windows.Application.Current != null)
        global::System.Windows.Application.Current.MainWindow.Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// OnProcessStarted and OnProcessFinished run in every case; the output step and disposal run
    /// only when Initialize produced an engine, which does not happen when Refresh was cancelled.
    /// </summary>
    public void Process(OutputTypes type)
    {
      outputType = type;
      OnProcessStarted();
      Initialize();
      OnProcessInitialized();
      if (LL != null)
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
            Print();
            break;
          case OutputTypes.ExportPdf:
            ExportPdf();
            break;
        }

        OnProcessDone();
      }

      OnProcessFinished();
    }

    /// <summary>
    /// Disposes the engine after each output type, so any further use of LL needs another
    /// Initialize.
    /// </summary>
    private void OnProcessDone()
    {
      LL.Dispose();
    }



    /// <summary>
    /// Called by the engine while it defines print options; sets the preview option string once per
    /// Preview run and the print option string on every print callback, and does nothing for the
    /// designer or PDF export.
    /// </summary>
    private void DefineCallbackProc(object sender, EventArgs e)
    {
      if (outputType == OutputTypes.Preview)
      {
        if (_preview)
        {
          LL.Core.LlPrintSetOptionString(LlPrintOptionString.PrvSaveAsDefault, "designer;close");
          _preview = false;
        }
      }
      else if (outputType == OutputTypes.Print)
      {
        LL.Core.LlPrintSetOptionString(LlPrintOptionString.PrvSaveAsDefault, @"designer;printpre;printeast;close;hide");
      }
    }

    private void Preview()
    {
      _preview = true;
      // With AllowExportsInPreview the engine runs in export mode, so the user can choose a target
      // including the preview; otherwise it goes straight to the preview.
      LL.AutoDestination = AllowExportsInPreview ? LlPrintMode.Export : LlPrintMode.Preview;
      LL.AutoShowPrintOptions = ShowPrintOptions;
      if (!string.IsNullOrEmpty(ExportFilename))
        LL.ExportOptions.Add(LlExportOption.ExportFile, ExportFilename);
      try
      {
        // Expression errors are shown with their own message, a user abort is ignored, and every
        // other exception is shown in a generic message box.
        LL.Print();
      }
      catch (LL_Expression_Exception e2)
      {
        // Some expression could not be evaluated. User should get correct error messages.
        string s = e2.Message;

        MessageBox.Show(s, "Reportvorlage", MessageBoxButton.OK,
          MessageBoxImage.Hand);
      }
      catch (LL_User_Aborted_Exception e1)
      {
      }
      catch (Exception e)
      {
        MessageBox.Show("Fehler in der Druckansicht aufgetreten: " + e.Message);
      }
    }

    private void Design()
    {
      // Swaps the main window title while the designer is open and restores MainWindowTitle
      // afterwards, provided the application still exists; an empty title leaves the window title
      // unchanged.
      if (!string.IsNullOrEmpty(MainWindowDesignerTitle))
      {
        global::System.Windows.Application.Current.MainWindow.Title = MainWindowDesignerTitle;
      }

      try
      {
        LL.Design();
      }
      catch (LL_User_Aborted_Exception e)
      {
      }
      catch (Exception e)
      {
        MessageBox.Show("Fehler im Designer aufgetreten: " + e.Message);
      }

      if (!string.IsNullOrEmpty(MainWindowTitle))
      {
        if (global::System.Windows.Application.Current != null)
          global::System.Windows.Application.Current.MainWindow.Title = MainWindowTitle;
      }
    }

    private void Print()
    {
      // Uses export mode, so the destination is chosen in the engine's own dialog.
      LL.AutoShowPrintOptions = ShowPrintOptions;
      LL.AutoDestination = LlPrintMode.Export;
      try
      {
        LL.Print();
      }
      catch (LL_Expression_Exception ex)
      {
        // Some expression could not be evaluated. User should get correct error messages.
        string s = ex.Message;

        MessageBox.Show(s, BezeichnerListen.Template, MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      catch (LL_User_Aborted_Exception e)
      {
      }
      catch (combit.Reporting.LL_Parameter_Exception e)
      {
        // A parameter error from Print is reported as a missing template so the user can choose
        // another file.
        MessageBox.Show(
          "Vorlage konnte nicht gefunden werden. Wählen Sie im Dialog eine andere Datei.",
          BezeichnerListen.Template, MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      catch (Exception e)
      {
        MessageBox.Show("Fehler in der Druckansicht aufgetreten: " + e.Message);
      }
    }

    public bool QuietExport
    {
      get { return _quietExport; }
      set { _quietExport = value; }
    }

    public bool OpenExportedFile
    {
      get { return _openExportedFile; }
      set { _openExportedFile = value; }
    }

    /// <summary>
    /// Forces the pdf target and makes sure the file name ends in .pdf. Assigning through
    /// ExportFilename calls SetExportFilename again, which also updates the engine's print file
    /// name. A name of Report becomes Report.pdf, and a later run leaves it unchanged because of
    /// the EndsWith check.
    /// </summary>
    private void ExportPdf()
    {
      LL.AutoShowPrintOptions = ShowPrintOptions;
      LL.AutoDestination = LlPrintMode.Export;
      LL.ExportOptions.Add(LlExportOption.ExportTarget, "pdf");
      if (!String.IsNullOrEmpty(ExportFilename) &&
          !ExportFilename.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
      {
        ExportFilename += ".pdf";
      }
      if (!string.IsNullOrEmpty(ExportFilename))
        LL.ExportOptions.Add(LlExportOption.ExportFile, ExportFilename);
      // These flags are written as the strings TRUE and FALSE from the QuietExport and
      // OpenExportedFile properties.
      LL.ExportOptions.Add(LlExportOption.ExportQuiet, QuietExport ? "TRUE" : "FALSE");
      LL.ExportOptions.Add(LlExportOption.ExportShowResult, OpenExportedFile ? "TRUE" : "FALSE");
      try
      {
        LL.Print();
      }
      catch (LL_User_Aborted_Exception e1)
      {
      }
      catch (Exception e)
      {
        MessageBox.Show("Fehler beim PDF-Export aufgetreten: " + e.Message);
      }
    }

    /// <summary>
    /// Resets cycle tracking and the expansion counter for each call. The root object is added
    /// under ns with its runtime type, and a null object adds nothing.
    /// </summary>
    protected void AddVariables(string ns, object obj, combit.Reporting.ListLabel ll = null, int maximumRecursionDepth = 4)
    {
      _references.Clear();
      _recursionCounter = 0;

      if (ll == null)
      {
        ll = LL;
      }
      if (obj == null)
      {
        return;
      }
      AddObject(ns, obj, obj.GetType(), ll, maximumRecursionDepth);
    }

    /// <summary>
    /// Checks run in a fixed order: string, Bitmap, TimeSpan, Time (converted to TimeSpan), array,
    /// IList, value type, then any other object. The first match is added as one variable. A null
    /// string becomes "", while other nulls of reference type add nothing.
    /// </summary>
    private void AddObject(string name, object obj, Type type, combit.Reporting.ListLabel ll, int maximumRecursionDepth)
    {
      if (type == typeof(string))
      {
        if (obj == null)
        {
          obj = "";
        }
        ll.Variables.Add(name, obj);
        return;
      }

      var bitmap = obj as Bitmap;
      if (bitmap != null)
      {
        ll.Variables.Add(name, bitmap);
        return;
      }

      if (obj is TimeSpan)
      {
        TimeSpan time = (TimeSpan)obj;
        ll.Variables.Add(name, time);
        return;
      }

      Time time2 = obj as Time;
      if (time2 != null)
      {
        ll.Variables.Add(name, time2.ToTimeSpan());
        return;
      }

      var array = obj as Array;
      if (array != null)
      {
        ll.Variables.Add(name,array);
        return;
      }

      var list = obj as IList;
      if (list != null)
      {
        ll.Variables.Add(name, list);
        return;
      }

      if (type.IsPrimitive || type.IsValueType)
      {
        ll.Variables.Add(name, obj);
        return;
      }

      if (obj != null)
      {
        // Contains uses Equals, so an object equal to one already expanded is skipped as well, not
        // only the same instance.
        if (_references.Contains(obj))
          return;
        _references.Add(obj);
        // The object itself appears as a variable holding its ToString text, and its properties
        // follow as name.Property entries.
        ll.Variables.Add(name, obj.ToString());
        _recursionCounter++;
        // With maximumRecursionDepth 4, the root and the next three expanded objects bring the
        // counter to 4 and are walked; the fifth still gets its ToString variable, but its
        // properties are not read.
        if (_recursionCounter > maximumRecursionDepth)
          return;
        foreach (var p in obj.GetType().GetProperties())
        {
          var newName = name + "." + p.Name;
          // Every public property is read; an indexer or a throwing getter raises an exception
          // here, and such a property is skipped.
          object v;
          try
          {
            v = p.GetValue(obj);
          }
          catch (Exception)
          {
            continue;
          }
          AddObject(newName, v, p.PropertyType, ll, maximumRecursionDepth);
        }
      }
    }

    public bool AllowExportsInPreview
    {
      get { return _allowExportsInPreview; }
      set { _allowExportsInPreview = value; }
    }

    /// <summary>
    /// Uses two separate engines, one opening the source read-only and one opening the target
    /// read-write. Both projects must contain an ObjectReportContainer, because the first one of
    /// each is used without a null check.
    /// </summary>
    public static void CopyTemplateTables(string sourceProjectFile, string targetProjectFile, bool insertAtTop,
      params string[] tableNames)
    {
      using (var ll1 = new combit.Reporting.ListLabel())
      {
        ll1.LicensingInfo = LicCustID;
        ll1.AutoProjectType = LlProject.List;
        using (var ll2 = new combit.Reporting.ListLabel())
        {
          ll2.LicensingInfo = LicCustID;
          ll2.AutoProjectType = LlProject.List;
          using (var sourceProject = new ProjectList(ll1))
          {
            sourceProject.Open(sourceProjectFile, LlDomFileMode.Read, LlDomAccessMode.ForceMode, LlDomSettings.SearchAllDirsRead);
            var sourceContainer = GetFirstOrDefaultObject<ObjectReportContainer>(sourceProject);
            using (var project = new ProjectList(ll2))
            {
              project.Open(targetProjectFile, LlDomFileMode.ReadWrite, LlDomAccessMode.ForceMode, LlDomSettings.SearchAllDirsRead);
              var recordSet = GetFirstOrDefaultObject<ObjectReportContainer>(project);
              foreach (var name in tableNames)
              {
                // Names missing from the source are skipped. A target table of the same name and
                // the same DOM type is overwritten; one of a different type is left as it was.
                var sourceTable = sourceContainer.SubItems[name];
                if (sourceTable != null)
                {
                  var targetItem = recordSet.SubItems[name];
                  if (targetItem != null)
                  {
                    if (targetItem.GetType() == sourceTable.GetType())
                    {
                      targetItem.CopyFrom(sourceTable);
                    }
                  }
                  else
                  {
                    // A missing table is created as the same kind, static or normal, either at
                    // index 0 or appended at the end, and then filled from the source.
                    if (insertAtTop)
                    {
                      DomItem item = sourceTable is SubItemStaticTable
                        ? (DomItem) new SubItemStaticTable(recordSet.SubItems, 0)
                        : new SubItemTable(recordSet.SubItems, 0);
                      item.CopyFrom(sourceTable);
                    }
                    else
                    {
                      DomItem item = sourceTable is SubItemStaticTable
                        ? (DomItem) new SubItemStaticTable(recordSet.SubItems)
                        : new SubItemTable(recordSet.SubItems);
                      item.CopyFrom(sourceTable);
                    }
                  }
                }
              }
              // The target project is opened with LlDomFileMode.ReadWrite and saved here, so the
              // copied tables are written back to targetProjectFile.
              project.Save();
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the first top-level project object of type T, and when a name is given the first one
    /// whose Name matches exactly; returns null if none matches.
    /// </summary>
    public static T GetFirstOrDefaultObject<T>(ProjectList project, string name = null) where T : class
    {
      foreach (var p in project.Objects)
      {
        if (!(p is T))
          continue;
        if (name != null)
        {
          if (p.Name != name)
            continue;
        }

        return p as T;
      }
      return null;
    }

    /// <summary>
    /// Rotates the page by -45 degrees around the point (10000, 15000) and draws the text in bold
    /// red Tahoma, centered on that point using its measured size. ResetTransform afterwards keeps
    /// later drawing on the page unrotated.
    /// </summary>
    protected void DrawDemoString(string text, DrawPageEventArgs e)
    {
      int x = 10000;
      int y = 15000;
      e.Graphics.TranslateTransform(x, y);
      e.Graphics.RotateTransform(-45);
      e.Graphics.TranslateTransform(-x, -y);

      var font = new Font("Tahoma", 1000, System.Drawing.FontStyle.Bold);
      var size = e.Graphics.MeasureString(text, font);

      e.Graphics.DrawString(text, font, new SolidBrush(System.Drawing.Color.Red), new PointF(x - size.Width/2, y - size.Height/2));
      e.Graphics.ResetTransform();
    }
    #endregion
  }
}
