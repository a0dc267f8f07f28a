using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NETCommon.Variables
{
    /// <summary>
    /// Replaces variables written as %NAME% (NAME: letters, digits and underscores) in a text with
    /// the values given to SetVariable, for example "%CONFIG_FOLDER%\Input".
    /// </summary>
    public class VariableSolver
    {
        #region Fields

        /// <summary>
        /// Solving passes at most, so values that refer to each other cannot loop forever.
        /// </summary>
        private const int MaxPasses = 10;

        private static readonly Regex variablePattern = new Regex(@"%(\w+)%");

        private Dictionary<string, string> variables;
        private bool useEnvironment;

        #endregion

        #region Constructor

        /// <summary>
        /// ignoreCase: variable names match whatever their case (%config_folder% is CONFIG_FOLDER).
        /// useEnvironment: a name not given to SetVariable is looked up among the process's
        /// environment variables (such as %TEMP%).
        /// </summary>
        public VariableSolver(bool ignoreCase, bool useEnvironment)
        {
            variables = new Dictionary<string, string>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            this.useEnvironment = useEnvironment;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets or replaces the value of a variable, named without the % signs.
        /// </summary>
        public void SetVariable(string name, string value)
        {
            variables[name] = value ?? "";
        }

        /// <summary>
        /// Returns the text with its variables replaced.
        /// recursive: variables found in the replaced values are solved as well.
        /// unknownValue: what an unknown variable becomes when replaceUnknown is true.
        /// replaceUnknown: false leaves an unknown %NAME% as written (so a path that merely
        /// contains % signs is kept).
        /// A null text returns "".
        /// </summary>
        public string Solve(string text, bool recursive, string unknownValue, bool replaceUnknown)
        {
            if (string.IsNullOrEmpty(text))
                return "";

            string result = text;
            for (int pass = 0; pass < MaxPasses; pass++)
            {
                string solved = variablePattern.Replace(result, m =>
                {
                    string value;
                    if (TryGetValue(m.Groups[1].Value, out value))
                        return value;
                    return replaceUnknown ? (unknownValue ?? "") : m.Value;
                });
                if (!recursive || solved == result)
                    return solved;
                result = solved;
            }
            return result;
        }

        #endregion

        #region Private methods

        private bool TryGetValue(string name, out string value)
        {
            if (variables.TryGetValue(name, out value))
                return true;
            if (useEnvironment)
            {
                value = Environment.GetEnvironmentVariable(name);
                if (value != null)
                    return true;
            }
            value = null;
            return false;
        }

        #endregion
    }
}
