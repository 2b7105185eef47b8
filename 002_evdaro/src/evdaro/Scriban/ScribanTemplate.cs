/*
 * Wraps a Scriban template bound to a ScribanContext. The constructor parses the text and records
 * parse errors; if parsing succeeds, it renders once against the shared context to surface runtime
 * errors early and discards the output. Render renders again against the same context and turns
 * exceptions into text beginning with "Error: ".
 */
using Scriban;
using System;



namespace evdaro.Scriban
{
    public class ScribanTemplate
    {
        private ScribanContext _context;
        private readonly Template? _template;

        private string _ErrorMessages;
        private bool _HasErrors;

        public Template? Template => _template;


        public ScribanTemplate(ScribanContext scribanContext, string str)
        {
            _context = scribanContext;
            _template = Template.Parse(str);
            // Parse errors set the flag and messages first; a failed trial render then sets the
            // flag and replaces the messages with the exception message.
            HasErrors = Template.HasErrors;
            ErrorMessages = Template.Messages.ToString();

            if (HasErrors == false)
            {
                try
                {
                    Template.Render(_context._ctx);
                }
                catch (Exception ex)
                {
                    HasErrors = true;
                    ErrorMessages = ex.Message;
                }
            }
        }

        public string ErrorMessages
        {
            get { return _ErrorMessages;}
            set { _ErrorMessages = value;}
        }

        public bool HasErrors
        {
            get { return _HasErrors; }
            set { _HasErrors = value; }
        }

        public string Render()
        {
            try
            {
                return Template.Render(_context._ctx);
            }
            catch (Exception ex)
            {
                return  "Error: " + ex.Message;
            }

        }
    }
}
