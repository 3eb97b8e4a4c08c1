/*
 * Collects the result of a generation step: an XML string, a ProgressivoInvio value and a list of
 * errors. IsValid depends only on whether that list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Absolute.FatturaElettronica.Models
{
    public class InvoiceGeneratorResponse
    {
        /// <summary>
        /// IsValid is computed on every read, so adding an error makes it false at once. If Errors
        /// is set to null, IsValid and GetErrors both throw.
        /// </summary>
        public virtual bool IsValid => Errors.Count == 0;
        public List<InvoiceGeneratorError> Errors { get; set; }
        public string Xml { get; set; }
        public string GetErrors()
        {
            // For example, errors with messages "A" and "B" give "A", a newline, then "B"; an
            // empty list gives an empty string.
            return String.Join(Environment.NewLine,
                Errors.Select(failure => failure.ErrorMessage));
        }

        public InvoiceGeneratorResponse()
        {
            Errors = new List<InvoiceGeneratorError>();
        }

        public string ProgressivoInvio { get; set; }
    }
    

    /// <summary>
    /// Plain holder for one error's details, of which GetErrors reads only ErrorMessage.
    /// </summary>
    public class InvoiceGeneratorError
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }
        public object AttemptedValue { get; set; }
        public object CustomState { get; set; }
        public string ErrorCode { get; set; }
        public object[] FormattedMessageArguments { get; set; }
        public Dictionary<string, object> FormattedMessagePlaceholderValues { get; set; }
        public string ResourceName { get; set; }
    }


}
