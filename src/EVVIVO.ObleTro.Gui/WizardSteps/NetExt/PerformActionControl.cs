/*
 * The base wizard step for the action screen. When attached to a parent, it shows a summary prompt
 * supplied by a subclass, and it renames the Next button to the execute text. Its next step is
 * always a ResultInfoControl sharing the same communication object. A worker error is not thrown;
 * it is stored in NetExtConfig and completion is still raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    public class PerformActionControl : WizardStepControl
    {
        private IContainer components = null;
        private Label _summaryPromptLabel;
        private Panel _summaryPromptPanel;

        /// <summary>
        /// Exists only for the forms designer. Calling it at runtime throws.
        /// </summary>
        public PerformActionControl( )
        {
            if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
            {
                throw new InvalidOperationException( "This constructor intended only for design mode." );
            }
            InitializeComponent( );
        }

        public PerformActionControl( StepsCommunicationObject communication, WizardStepControl previousStep )
            : base( communication, previousStep )
        {
            UseCustomNextButtonText = true;
            InitializeComponent( );
            // The result step is created once here and shares the communication object with this
            // step.
            NextStep = new ResultInfoControl( CommunicationObject );
        }

        /// <summary>
        /// Paired with UseCustomNextButtonText, which is set in the constructor.
        /// </summary>
        public override string GetCustomNextButtonText( )
        {
            return Resources.ExecuteButtonText;
        }

        protected override void OnParentChanged( EventArgs e )
        {
            base.OnParentChanged( e );
            // Runs on every attach to a parent outside the designer. Detaching, which makes Parent
            // null, skips the refresh.
            if( Parent == null || DesignMode )
            {
                return;
            }
            // The prompt is recomputed on each attach, then the subclass hook runs after the label
            // is filled.
            _summaryPromptLabel.Text = GetSummaryPromptText( );
            _summaryPromptLabel.Visible = true;
            OnStepLoaded( );
        }

        protected virtual void OnStepLoaded( )
        {
        }

        /// <summary>
        /// The default throws, so any instance attached to a parent at runtime must come from a
        /// subclass that overrides this method.
        /// </summary>
        protected virtual string GetSummaryPromptText( )
        {
            throw new InvalidOperationException( "The method must be overridden in derived class." );
        }

        protected override void OnWorkerCompletedWithError( Exception error )
        {
            // The error is kept on the shared config, and completion is raised with an empty list
            // instead of letting the exception escape.
            CommunicationObject.NetExtConfig.ActionExecutionError = error;
            RaiseCompleteEvent( new List<string>( ) );
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformActionControl));
            this._summaryPromptLabel = new System.Windows.Forms.Label();
            this._summaryPromptPanel = new System.Windows.Forms.Panel();
            this._summaryPromptPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _summaryPromptLabel
            // 
            resources.ApplyResources(this._summaryPromptLabel, "_summaryPromptLabel");
            this._summaryPromptLabel.Name = "_summaryPromptLabel";
            // 
            // _summaryPromptPanel
            // 
            this._summaryPromptPanel.Controls.Add(this._summaryPromptLabel);
            resources.ApplyResources(this._summaryPromptPanel, "_summaryPromptPanel");
            this._summaryPromptPanel.Name = "_summaryPromptPanel";
            // 
            // PerformActionControl
            // 
            this.Controls.Add(this._summaryPromptPanel);
            this.Name = "PerformActionControl";
            resources.ApplyResources(this, "$this");
            this._summaryPromptPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
