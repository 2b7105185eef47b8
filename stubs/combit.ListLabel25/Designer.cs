// Stand-in for combit List & Label: designer functions, static texts and designer languages are
// kept as registered (nothing is shown: there is no designer here).
using System;
using System.Collections.Generic;

namespace combit.Reporting.DesignerExtensions
{
    public class DesignerFunctionParameter
    {
        public DesignerFunctionParameter() { }
        public DesignerFunctionParameter(string description) { Description = description; }
        public string Description { get; set; }
        public LlParamType Type { get; set; }
    }

    public class EvaluateFunctionEventArgs : EventArgs
    {
        public int Parameters { get; set; }
        public object Parameter1 { get; set; }
        public object Parameter2 { get; set; }
        public object Parameter3 { get; set; }
        public object Parameter4 { get; set; }
        public LlParamType ResultType { get; set; }
        public object ResultValue { get; set; }
    }

    public delegate void EvaluateFunctionHandler(object sender, EvaluateFunctionEventArgs e);

    public class DesignerFunction
    {
        public string FunctionName { get; set; }
        public string Description { get; set; }
        public int MinimalParameters { get; set; }
        public int MaximumParameters { get; set; }
        public DesignerFunctionParameter Parameter1 { get; set; }
        public DesignerFunctionParameter Parameter2 { get; set; }
        public DesignerFunctionParameter Parameter3 { get; set; }
        public DesignerFunctionParameter Parameter4 { get; set; }
        public LlParamType ResultType { get; set; }
        public event EvaluateFunctionHandler EvaluateFunction;

        /// <summary>Runs the function as a layout expression would: the handler gets the arguments and returns the result.</summary>
        public object Evaluate(params object[] args)
        {
            var e = new EvaluateFunctionEventArgs { Parameters = args.Length };
            if (args.Length > 0) e.Parameter1 = args[0];
            if (args.Length > 1) e.Parameter2 = args[1];
            if (args.Length > 2) e.Parameter3 = args[2];
            if (args.Length > 3) e.Parameter4 = args[3];
            EvaluateFunction?.Invoke(this, e);
            return e.ResultValue;
        }
    }

}

namespace combit.Reporting
{
    using combit.Reporting.DesignerExtensions;

    public class DesignerFunctionCollection : List<DesignerFunction>
    {
        public DesignerFunction this[string name] => Find(f => f.FunctionName == name);
    }

    public class DesignerWorkspace
    {
        public List<int> DesignerLanguages { get; } = new List<int>();
    }

    public class StaticTextCollection
    {
        readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        /// <summary>Throws for a key that the language already holds, or for a null text.</summary>
        public void Add(string key, string text, int lcid)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            _texts.Add(lcid + "|" + key, text);
        }
        public string this[string key, int lcid] => _texts.TryGetValue(lcid + "|" + key, out var t) ? t : null;
        public int Count => _texts.Count;
    }

    public class LlDictionary
    {
        public StaticTextCollection StaticTexts { get; } = new StaticTextCollection();
    }
}
