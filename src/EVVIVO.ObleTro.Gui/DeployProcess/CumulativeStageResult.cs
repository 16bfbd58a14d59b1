/*
 * Collects failed StageResult objects into separate error and warning lists and reports whether
 * any of each were collected. On request it joins their ErrorInfo texts line by line. Results that
 * report success are dropped on entry, so both lists hold only failures. Add merges another
 * collector's lists into this one, which lets results from several stages be combined. Callers
 * must check ErrorsOccured or WarningsOccured before asking for the joined text.
 */
using System.Collections.Generic;
using System.Text;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.DeployProcess
{
    /// <summary>
    /// Предоставляет информацию о совокупном результат работы этапа.
    /// А именно о том, что ошибок/предупреждений не произошло,
    /// произошло только предупреждение или же произошла ошибка.
    /// </summary>
    internal sealed class CumulativeStageResult
    {
        /// <summary>
        /// A successful result is ignored, so every stage result can be passed here; only failures
        /// make ErrorsOccured true.
        /// </summary>
        public void AddError(StageResult stageResult)
        {
            if (!stageResult.IsSuccessful)
            {
                _errors.Add(stageResult);
            }
        }

        public void AddWarning(StageResult stageResult)
        {
            if (!stageResult.IsSuccessful)
            {
                _warnings.Add(stageResult);
            }
        }

        /// <summary>
        /// The other collector's entries are appended after the existing ones in their own order,
        /// and the other collector is not changed.
        /// </summary>
        public void Add(CumulativeStageResult cumulativeStageResult)
        {
            _errors.AddRange(cumulativeStageResult._errors);
            _warnings.AddRange(cumulativeStageResult._warnings);
        }

        public bool ErrorsOccured
        {
            get { return _errors.Count != 0; }
        }

        public bool WarningsOccured
        {
            get { return _warnings.Count != 0; }
        }

        public string GetCumulativeErrorInfo()
        {
            // Asking for text when there are no errors is reported through Invariant rather than
            // returning an empty string.
            Invariant.IsTrue(ErrorsOccured, "No error info. Check with ErrorsOccured first.");
            var errorInfo = new StringBuilder();
            foreach (var stageResult in _errors)
            {
                // Each failed result adds one line, in the order it was added, so two errors give
                // two newline-terminated lines.
                errorInfo.AppendLine(stageResult.ErrorInfo);
            }
            return errorInfo.ToString();
        }

        public string GetCumulativeWarningInfo()
        {
            Invariant.IsTrue(WarningsOccured, "No warning info. Check with WarningsOccured first.");
            var warningInfo = new StringBuilder();
            foreach (var stageResult in _warnings)
            {
                // Warnings carry their text in the same ErrorInfo property as errors.
                warningInfo.AppendLine(stageResult.ErrorInfo);
            }
            return warningInfo.ToString();
        }

        private readonly List<StageResult> _errors = new List<StageResult>();
        private readonly List<StageResult> _warnings = new List<StageResult>();
    }
}
