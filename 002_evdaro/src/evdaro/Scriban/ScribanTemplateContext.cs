/*
 * Scriban template context that carries the caller's parent object and passes the key comparer on
 * to the base context.
 */
using Scriban;

using System.Collections.Generic;

namespace evdaro.Scriban
{
    public class ScribanTemplateContext : TemplateContext
    {
        private readonly object _parent;
        public object Parent => _parent;

        public ScribanTemplateContext(object parent, IEqualityComparer<string> keyComparer) : base(keyComparer)
        { 
            _parent = parent;
        }


    }
}
