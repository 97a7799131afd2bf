using System;

namespace OneLineConfig.Business
{
    /// <summary>
    /// Class to generate strings for the export.
    /// </summary>
    public class StringGenerator<T> where T : ABasicProperties
    {
        private string StringFormatter
        {
            get;
            set;
        }

        private Func<T, string>[] Parameters
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameter">Parameter to place in the formatter. ("{0}" will be used as a template.)</param>
        public StringGenerator(Func<T, string> parameter)
        {
            // With one parameter the output is exactly that parameter's result.
            StringFormatter = "{0}";
            Parameters = new Func<T, string>[1];
            Parameters[0] = parameter;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="formatter">String formatter used to construct the output.</param>
        /// <param name="parameters">Parameters to be placed in the formatter.</param>
        public StringGenerator(string formatter, Func<T, string>[] parameters)
        {
            // The number of {n} placeholders in the formatter must fit the parameters array; a
            // placeholder past its end makes string.Format throw FormatException.
            StringFormatter = formatter;
            Parameters = parameters;
        }

        /// <summary>
        /// Formats the string.
        /// </summary>
        /// <param name="genieObject">The genie object.</param>
        /// <returns></returns>
        public string FormatString (T genieObject)
        {
            // Every function runs on each call, in array order, and its results fill {0}, {1}, ...
            // in that order.
            var parameters = new string[Parameters.Length];

            for (int i = 0; i < Parameters.Length; i++)
            {
                parameters[i] = Parameters[i].Invoke(genieObject);
            }

            // A null result formats as an empty string. Example: "{0}_{1}" with results "A" and
            // "7" gives "A_7".
            return string.Format(StringFormatter, parameters);
        }
    }
}
