/*
 * Builds one Scriban environment: a global ScriptObject with case-insensitive keys that holds the
 * helper functions and the caller's values, pushed as the global scope of a
 * ScribanTemplateContext. Functions are loaded before the context is created. Import, Add and
 * Remove later change that same global object, so their changes are seen by subsequent renders of
 * every template obtained through GetTemplate.
 */
using Scriban;
using Scriban.Runtime;
using System;
using System.Collections.Generic;
using System.Reflection;

using evdaro.Scriban.Functions;
using evdaro.Assorted;



namespace evdaro.Scriban
{
    public class ScribanContext
    {
        internal TemplateContext _ctx;
        internal ScriptObject _so;

        /// <summary>
        /// Keeps .NET member names unchanged, so the first import exposes members under their C#
        /// names.
        /// </summary>
        MemberRenamerDelegate _renamer = delegate (MemberInfo member) { return member.Name; };
        IEqualityComparer<string> _comparer = StringComparer.InvariantCultureIgnoreCase;

        public ScribanContext(object parent = null)
        {
            _so = new ScriptObject(_comparer);
            AddFunctions();

            _ctx = new ScribanTemplateContext(parent, _comparer) { MemberRenamer = _renamer };
            _ctx.PushGlobal(_so);

        }

        protected virtual void AddFunctions()
        {
            AddFunction(typeof(BaseFunctions));

            // Each helper class sits under its own name, as in string.TrimPad, while BaseFunctions
            // alone is imported at the root.
            AddFunction("string", typeof(StringFunctions));
            AddFunction("timespan", typeof(TimeSpanFunctions));
            AddFunction("datetime", typeof(DateTimeFunctions));
            AddFunction("math", typeof(MathFunctions));
            AddFunction("array", typeof(ArrayFunctions));
            AddFunction("numbers", typeof(NumberFunctions));

            AddFunction("date", typeof(global::Scriban.Functions.DateTimeFunctions));
            AddFunction("html", typeof(global::Scriban.Functions.HtmlFunctions));
            AddFunction("object", typeof(global::Scriban.Functions.ObjectFunctions));
            AddFunction("regex", typeof(global::Scriban.Functions.RegexFunctions));


            return;
        }

        protected void AddFunction(Type functionsType)
        {
            // Imported twice: once with original names and once with Scriban's default snake_case
            // renaming. Both FormatRaceResult and format_race_result therefore resolve, and any
            // casing works because of the case-insensitive comparer.
            _so.Import(functionsType, renamer: _renamer);
            _so.Import(functionsType);

            return;
        }

        protected void AddFunction(string ns, Type functionsType)
        {
            var so = new ScriptObject(_comparer);

            so.Import(functionsType, renamer: _renamer);
            so.Import(functionsType);

            // The namespace object is stored read-only so templates cannot overwrite it, unlike
            // values stored by Add.
            _so.SetValue(ns, so, true);
            return;
        }

        public ScribanTemplate GetTemplate(string templateString)
        {
            return new ScribanTemplate(this, templateString);
        }

        public void Import(object value)
        {
            if (value == null)
            {
                return;
            }


            _so.Import(value, renamer: _renamer);

            return;
        }

        public void Add(string key, object value)
        {
            if (key.IsNullOrEmpty())
            { return; }

            _so.SetValue(key, value, false);

            return;
        }

        public void Remove(string key)
        {
            if (_so.ContainsKey(key))
            {
                _so.Remove(key);
            }

            return;
        }
    }
}
