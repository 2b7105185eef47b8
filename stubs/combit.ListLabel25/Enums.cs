// Stand-in for combit List & Label: the option names and kinds the evdaro wrapper passes.
namespace combit.Reporting
{
    public enum LlProject { List, Label, Card }
    public enum LlOption { LlLightInfo, DefaultLcid, Country }
    public enum LlOptionString { StringFilePara, StringFilePti, StringPrintFilename }
    public enum LlPrintOptionString { PrvSaveAsDefault }
    public enum LlExportOption { XlsMultipleSheets, PdfDocuTitle, PdfCreator, ExportPath, ExportFile, ExportShowResult, ExportTarget, ExportQuiet }
    public enum LlDebug { None, Enabled }
    public enum LlLanguage { English, German }
    public enum LlPrintMode { Preview, Export, Normal }
    public enum LlParamType { String, Numeric, Boolean, Date, ExpressionParameter }
}
