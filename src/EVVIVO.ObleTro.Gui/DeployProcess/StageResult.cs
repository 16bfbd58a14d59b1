/*
 * Represents the outcome of one deploy stage: success is a null error text, and failure is a
 * non-empty text built from an exception, from a description plus an exception, or from a plain
 * message. Callers check IsSuccessful before reading ErrorInfo.
 */
using System;

using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.DeployProcess
{
    internal sealed class StageResult
    {
        private readonly string _errorInfo;

        public StageResult(Exception exception)
        {
            Invariant.IsNotNull(exception, "exception");
            _errorInfo = exception.ToString();
        }

        public StageResult(Exception exception, string description)
        {
            Invariant.IsNotNull(exception, "exception");
            Invariant.IsNotNull(description, "description");

            // The description goes on its own line, followed by the exception's ToString text with
            // its type, message and stack trace.
            _errorInfo = description + Environment.NewLine;
            _errorInfo += exception.ToString();
        }

        public StageResult(string errorDescription)
        {
            Invariant.IsValidString(errorDescription, "errorDescription");
            _errorInfo = errorDescription;
        }

        public static StageResult Successful()
        {
            return new StageResult();
        }

        public bool IsSuccessful
        {
            get
            {
                // Success and failure are told apart only by whether error text was stored.
                return _errorInfo == null;
            }
        }

        public string ErrorInfo
        {
            get
            {
                // Reading ErrorInfo on a successful result fails this check.
                Invariant.IsValidString(_errorInfo, "_errorInfo");
                return _errorInfo;
            }
        }

        /// <summary>
        /// Only Successful uses this constructor, leaving _errorInfo null.
        /// </summary>
        StageResult() { }
    }
}
