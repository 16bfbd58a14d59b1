using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using EVVIVO.ObleTro.Gui.Logging;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    /// <summary>
    /// Wizard step base class.
    /// </summary>
    public class WizardStepControl : UserControl
    {
        #region Events

        /// <summary>
        /// Raised on successful execution of wizard control's ExecuteAsync method.
        /// The <see cref="IList{String}"/> parameter contains a list of all warnings, collected during execution,
        /// or empty list of there are no warnings.
        /// </summary>
        public event Action<IList<String>> ExecuteComplete;

        /// <summary>
        /// Raised when ExecuteAsync is executed with errors.
        /// </summary>
        public event Action<Exception> ExecuteError;

        /// <summary>
        /// Raised when we need to change navigation buttons (back, next, finish) state.
        /// </summary>
        public event Action<Boolean, Boolean, Boolean> ChangeNavigationEvent;

        /// <summary>
        /// Raised when need to show progress bar.
        /// </summary>
        public event Action LongLoadStartedEvent;

        /// <summary>
        /// Raised when need to hide progress bar.
        /// </summary>
        public event Action LongLoadEndedEvent;

        #endregion

        /// <summary>
        /// Field, indicating whether wizard is on first step. A wizard step should be marked with this property,
        /// if it has no previous step.
        /// </summary>
        public virtual Boolean IsFirstStep { get { return (PreviousStep == null); } }

        /// <summary>
        /// Field, indicating whether wizard is on last step. A wizard step should be marked with this property,
        /// if there is no next step.
        /// </summary>
        public virtual Boolean IsLastStep { get { return false; } }

        /// <summary>
        /// Field, indicating whether wizard step should be skipped on back. By default returns false.
        /// </summary>
        public virtual Boolean SkipOnBack { get { return false; } }

        /// <summary>
        /// Next wizard step.
        /// </summary>
        public WizardStepControl NextStep { get; protected set; }

        /// <summary>
        /// Previous wizard step
        /// </summary>
        public WizardStepControl PreviousStep { get; protected set; }

        /// <summary>
        /// Instructions text is hint for a user about what he should do.
        /// </summary>
        public virtual String Instructions
        {
            // Every step that is shown must override this; the base getter always throws.
            get { throw new InvalidOperationException("Should be overridden in derived class."); }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected WizardStepControl()
        {
            // Every constructor reaches this through the this() chain, so each step hooks Load and
            // ParentChanged and ties the long-load events to the enable and disable handlers.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor, that sets communication object.
        /// </summary>
        /// <param name="communication">Steps communication object.</param>
        protected WizardStepControl(StepsCommunicationObject communication)
            : this()
        {
            CommunicationObject = communication;
        }

        /// <summary>
        /// Constructor, that sets communication object and a reference to the previous step.
        /// </summary>
        /// <param name="communication">Steps communication object.</param>
        /// <param name="previousStep">Reference to the previous step.</param>
        protected WizardStepControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : this(communication)
        {
            PreviousStep = previousStep;
        }

        /// <summary>
        /// Perform all backgroud tasks (e.g. validation).
        /// </summary>
        public virtual void ExecuteAsync()
        {
            // A derived constructor must set this flag before ExecuteAsync is called. Otherwise
            // the step completes at once with no background work.
            if (UseDefaultExecuteAsyncImplementation)
            {
                DefaultExecuteAsyncImpl();
                return;
            }

            // A zero-length array counts as "no warnings". It is fixed-size, so listeners can read
            // it but cannot add to it.
            RaiseCompleteEvent(new String[0]);
        }

        /// <summary>
        /// Called before visual reftesh routines on long operation started in order to update controls on current step.
        /// This method should be overriden in derived classes if further additional changes are needed.
        /// </summary>
        public virtual void UpdateControlsOnLongOperationStarted()
        {
            // Disabling the UserControl also disables every child control, so the user cannot edit
            // input while work runs.
            Enabled = false;
        }

        /// <summary>
        /// Called after long operation ended in order to update controls on current step.
        /// This method should be overriden in derived classes if further additional changes are needed.
        /// </summary>
        public virtual void UpdateControlsOnLongOperationEnded()
        {
            Enabled = true;

            // In case of step with progress bar changing between disabled and enabled
            // multiple times results in focus loss, we need to return it to focusable controls on step,
            // in order to handle pressing Enter by user.
            if (!ContainsFocus)
            {
                // Moves forward in tab order to the first focusable child, so Enter again reaches
                // the step's controls.
                Select(true, true);
            }
        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        /// <returns>If true, user input is correct, otherwise returns false.</returns>
        public virtual Boolean HandleInput()
        {
            return true;
        }

        /// <summary>
        /// Indicates whether the step uses custom next button's text.
        /// </summary>
        public Boolean IsCustomNextButtonTextUsed
        {
            get { return UseCustomNextButtonText; }
        }

        /// <summary>
        /// Method that returns custom next button's text.
        /// </summary>
        /// <returns>The string custom next button's text.</returns>
        public virtual String GetCustomNextButtonText()
        {
            // This must be overridden whenever UseCustomNextButtonText is set to true.
            throw new InvalidOperationException("The method must be overridden in derived class.");
        }

        /// <summary>
        /// Indicates whether the step uses custom next button's text.
        /// </summary>
        protected Boolean UseCustomNextButtonText { get; set; }

        /// <summary>
        /// Panel for displaying errors if any.
        /// </summary>
        protected virtual TableLayoutPanel ErrorPanel
        {
            // Null means DisplayError only logs and ClearErrors does nothing.
            get { return null; }
        }

        /// <summary>
        /// Steps communication object.
        /// </summary>
        protected StepsCommunicationObject CommunicationObject { get; set; }

        /// <summary>
        /// Displays error in error panel if any.
        /// </summary>
        /// <param name="exception">Error that should be displayed.</param>
        protected void DisplayError(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            // The full exception is logged before localization; the user sees only the localized
            // text.
            Program.Log.WriteException(exception, null);

            DisplayError(ExceptionLocalizer.Localize(exception));
        }

        /// <summary>
        /// Displays specified error string in error panel if any.
        /// </summary>
        /// <param name="errMessage">Error that should be displayed.</param>
        protected void DisplayError(String errMessage)
        {
            Program.Log.WriteMessage(errMessage, TraceLevel.Error);

            if (ErrorPanel == null)
            {
                return;
            }

            ErrorPanel.Visible = true;
            // The error panel must hold its message Label at column 1, row 0, with the icon at
            // column 0. Any other layout makes the cast or the Text assignment throw.
            var label = (Label)ErrorPanel.GetControlFromPosition(1, 0);
            label.Text = errMessage;
        }

        /// <summary>
        /// Hides error panel and clears its content.
        /// </summary>
        protected virtual void ClearErrors()
        {
            if (ErrorPanel == null)
            {
                return;
            }

            var label = (Label)ErrorPanel.GetControlFromPosition(1, 0);
            label.Text = String.Empty;
            ErrorPanel.Visible = false;
        }

        /// <summary>
        /// Raises ExecuteError event if listeners are subscribed.
        /// </summary>
        /// <param name="exception">Exception object from the async execution.</param>
        protected void RaiseErrorEvent(Exception exception)
        {
            if (ExecuteError != null)
            {
                ExecuteError(exception);
            }
        }

        /// <summary>
        /// Raises ExecuteComplete event if listeners subscribed.
        /// </summary>
        /// <param name="warnings">List of warnings, collected during execution.</param>
        protected void RaiseCompleteEvent(IList<String> warnings)
        {
            if (ExecuteComplete != null)
            {
                ExecuteComplete(warnings);
            }
        }

        /// <summary>
        /// Raises ChangeNavigation button event if listeners subscribed.
        /// </summary>
        /// <param name="back">Back navigation button state.</param>
        /// <param name="next">Next navigation button state.</param>
        /// <param name="cancel">Cancel navigation button state.</param>
        protected void RaiseNavigationEvent(Boolean back, Boolean next, Boolean cancel = true)
        {
            if (ChangeNavigationEvent != null)
            {
                // Back is always forced off on the first step and Next on the last, whatever the
                // arguments. Cancel passes through unchanged. For example, (true, true) on a first
                // step yields (false, true, true).
                ChangeNavigationEvent(back && !IsFirstStep, next && !IsLastStep, cancel);
            }
        }

        /// <summary>
        /// Raises LongLoadStarted event if listeners subscribed.
        /// </summary>
        protected void RaiseLongLoadStarted()
        {
            if (LongLoadStartedEvent != null)
            {
                LongLoadStartedEvent();
            }
        }

        /// <summary>
        /// Raises LongLoadEnded event if listeners subscribed.
        /// </summary>
        protected void RaiseLongLoadEnded()
        {
            if (LongLoadEndedEvent != null)
            {
                LongLoadEndedEvent();
            }
        }

        private void WizardStepControlParentChanged(Object sender, EventArgs e)
        {
            // ParentChanged also fires when the step is removed; that case is ignored.
            if (Parent == null)
            {
                return;
            }

            // Buttons are reset each time the step is attached. Derived ParentChanged handlers run
            // after this one and may override the state.
            RaiseNavigationEvent(!IsFirstStep, !IsLastStep);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            Name = "WizardStepControl";
            Load += WizardStepControlLoad;
            ParentChanged += WizardStepControlParentChanged;

            LongLoadStartedEvent += UpdateControlsOnLongOperationStarted;
            LongLoadEndedEvent += UpdateControlsOnLongOperationEnded;

            ResumeLayout(false);
        }

        private void WizardStepControlLoad(Object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }

            // Docking is applied only at runtime, so the designer keeps the control's own size.
            Dock = DockStyle.Fill;
        }

        #region Async execution implementation

        /// <summary>
        /// Indicates whether derived class uses default implementation
        /// of ExecuteAsyc method.
        /// </summary>
        protected Boolean UseDefaultExecuteAsyncImplementation;

        /// <summary>
        /// Argument that is passed to OnDoWorkCore method if default ExecuteAsync implementation is used.
        /// </summary>
        protected Object DoWorkCoreArgument;

        /// <summary>
        /// Default async execution implementation.
        /// </summary>
        private void DefaultExecuteAsyncImpl()
        {
            // The long-load event comes first because it disables the step through the handler
            // wired in InitializeComponent. The buttons are then turned off, so nothing can
            // navigate while the worker runs.
            RaiseLongLoadStarted();
            RaiseNavigationEvent(false, false);

            // A new worker is created for each call on the UI thread, so RunWorkerCompleted comes
            // back on that thread.
            var worker = new BackgroundWorker();
            worker.DoWork += OnDoWork;
            worker.RunWorkerCompleted += OnWorkerCompleted;
            // DoWorkCoreArgument is read here, so later changes do not reach the running worker.
            worker.RunWorkerAsync(DoWorkCoreArgument);
        }

        private void OnDoWork(Object sender, DoWorkEventArgs e)
        {
            // On .NET 4.0 a worker thread does not inherit the UI culture. Without this line,
            // messages built in the worker would not be in the chosen language.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);

            OnDoWorkCore(sender, e);
        }

        private void OnWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // The long load ends before every outcome, so the step is re-enabled even on error or
            // cancel.
            RaiseLongLoadEnded();

            // Error must be checked before Cancelled and Result, because reading Result throws
            // when Error is set.
            if (e.Error != null)
            {
                // After a failure Back stays available but Next does not. The error is shown
                // before listeners get ExecuteError.
                RaiseNavigationEvent(true, false);

                OnWorkerCompletedWithError(e.Error);
                RaiseErrorEvent(e.Error);

                return;
            }

            if (e.Cancelled)
            {
                // Cancellation raises neither the complete nor the error event. It happens only if
                // OnDoWorkCore sets e.Cancel.
                OnWorkerCancelled();

                return;
            }

            List<String> handleInputWarnings;
            // The out overload is the one called. A class that overrides only the one-argument
            // overload gets an empty warning list.
            var handleInputRes = OnWorkerCompletedSuccessfully(e.Result, out handleInputWarnings);

            // Next is enabled, and ExecuteComplete raised, only when the derived class reports its
            // input as handled.
            RaiseNavigationEvent(true, handleInputRes);

            if (handleInputRes)
            {
                RaiseCompleteEvent(handleInputWarnings);
            }
        }

        /// <summary>
        /// Performs specific async execution routine in derived class.
        /// </summary>
        protected virtual void OnDoWorkCore(Object sender, DoWorkEventArgs e)
        {
            // Classes that set UseDefaultExecuteAsyncImplementation must override this.
            throw new NotImplementedException("Must be overridden in derived classes.");
        }

        /// <summary>
        /// Called on successful execution of routine. If returned value is false, derived classes should handle input.
        /// By default returns true.
        /// </summary>
        /// <returns>If true, derived class handled its input; otherwise, returns false.</returns>
        protected virtual Boolean OnWorkerCompletedSuccessfully(Object result)
        {
            return true;
        }

        /// <summary>
        /// Called on successful execution of routine. Returns out parameter, which is a pointer to a list
        /// of warnings, collected during execution (may be empty). If returned value is false,
        /// derived classes should handle input. By default returns true.
        /// </summary>
        /// <returns>If true, derived class handled its input; otherwise, returns false.</returns>
        protected virtual Boolean OnWorkerCompletedSuccessfully(Object result, out List<String> warnings)
        {
            // The list is never null, so listeners can enumerate it directly.
            warnings = new List<String>();
            return OnWorkerCompletedSuccessfully(result);
        }

        /// <summary>
        /// Called on error.
        /// </summary>
        protected virtual void OnWorkerCompletedWithError(Exception error)
        {
            DisplayError(error);
        }

        /// <summary>
        /// Called on cancellation routine.
        /// </summary>
        protected virtual void OnWorkerCancelled()
        {
            // By default a cancelled run leaves both Back and Next enabled.
            RaiseNavigationEvent(true, true);
        }

        #endregion
    }
}
