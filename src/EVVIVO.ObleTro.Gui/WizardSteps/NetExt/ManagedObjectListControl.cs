using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Common.VSphere;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    /// <summary>
    /// Base wizard control for listing managed objects.
    /// </summary>
    public abstract class ManagedObjectListControl : WizardStepControl
    {
        #region Properties

        /// <summary>
        /// Panel for displaying errors if any.
        /// </summary>
        protected override TableLayoutPanel ErrorPanel
        {
            // Returning the panel lets the base DisplayError and ClearErrors show and hide errors
            // for this step.
            get { return _errorPanel; }
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="managedObjectTypeName">Type name of listed <see cref="ManagedObjectReference"/>s.</param>
        /// <param name="communication">Steps communication object.</param>
        /// <param name="previousStep">Reference to the previous step.</param>
        protected ManagedObjectListControl(String managedObjectTypeName, StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            // The type name must be a valid string. It is passed to the loader on every load.
            Invariant.IsValidString(managedObjectTypeName, "managedObjectTypeName");
            _managedObjectTypeName = managedObjectTypeName;
            InitializeComponent();
        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        /// <returns>If true, user input is correct, otherwise returns false.</returns>
        public override bool HandleInput()
        {
            // Do not allow finishing the wizard step if there are no listed objects.
            if (_managedObjectTable.RowCount == 0)
            {
                // Blocks leaving the step after a failed or empty load. This also ensures
                // _objectsSelectedInitially is set whenever OnInputCollected runs.
                return false;
            }

            // Enumerate the lists rows to find out chosen ones.
            HashSet<ManagedObjectInfo> moidsSelectedFinally = new HashSet<ManagedObjectInfo>();
            foreach (DataGridViewRow row in _managedObjectTable.Rows)
            {
                // The name cell holds the ManagedObjectInfo itself, as stored by
                // OnLoadingCompleted, not a display string.
                var managedObjectToProcess = (ManagedObjectInfo)row.Cells[_nameColumn.Index].Value;
                var isChecked = _managedObjectTable.IsRowChecked(row.Index);

                if (isChecked)
                {
                    var addResult = moidsSelectedFinally.Add(managedObjectToProcess);
                    // Two checked rows that are equal under ManagedObjectInfo's equality fail this
                    // invariant.
                    Invariant.IsTrue(addResult, "Duplicate MOID.");
                }
            }

            OnInputCollected(_objectsSelectedInitially, moidsSelectedFinally);
            return true;
        }

        /// <summary>
        /// Specifies if a managed object represented by <paramref name="managedObjectInfo"/> should be displayed.
        /// </summary>
        /// <param name="managedObjectInfo">A managed object info to check.</param>
        /// <returns>True if the managed object should be displayed; false otherwise.</returns>
        protected virtual bool IsDisplayable(ManagedObjectInfo managedObjectInfo)
        {
            // The filter is applied before the emptiness check, so filtering out every object
            // produces the not-found message.
            return true;
        }

        /// <summary>
        /// Specifies initial value of name column for a managed object represented by <paramref name="managedObjectInfo"/>.
        /// </summary>
        /// <param name="managedObjectInfo">A managed object info to check.</param>
        /// <returns>True if the managed object should be initially checked; false otherwise.</returns>
        protected abstract bool GetCheckState(ManagedObjectInfo managedObjectInfo);

        /// <summary>
        /// Converts check state for a managed object the state string.
        /// </summary>
        /// <param name="checkState">Check state.</param>
        /// <returns>String wiht state name.</returns>
        protected abstract string GetCheckStateString(bool checkState);
        
        /// <summary>
        /// Gets an error message to show when there are not managed objects to display.
        /// </summary>
        /// <returns>String with an error message.</returns>
        protected abstract string GetObjectsNotFoundMessage();

        /// <summary>
        /// A method that is called after the user has made the inputs.
        /// </summary>
        /// <param name="moidsSelectedInitially">Managed objects MOIDs that were initially selected.</param>
        /// <param name="moidsSelectedFinally">Finally selected managed objects MOIDs.</param>
        protected abstract void OnInputCollected(
            HashSet<ManagedObjectInfo> moidsSelectedInitially,
            HashSet<ManagedObjectInfo> moidsSelectedFinally);

        /// <summary>
        /// A method that is called each time the control becomes visible.
        /// </summary>
        /// <param name="sender">Object that invoked the evenst handler.</param>
        /// <param name="e">Additional event parameters.</param>
        private void OnParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
            {
                return;
            }

            ClearErrors();

            if (_managedObjectTable.RowCount > 0)
            {
                // The list loads only once. Showing the step again keeps the user's checks and
                // does not query vCenter again. A failed or empty load leaves no rows, so the next
                // attach retries.
                return;
            }

            // This overrides the buttons set by the base ParentChanged handler, which runs first
            // because it is subscribed first. Next stays off until loading succeeds.
            RaiseNavigationEvent(true, false);

            _managedObjectTable.Visible = false;

            if (_loading)
            {
                // The load still running fills the table and enables Next.
                return;
            }
            _loading = true;

            // Completion is marshalled back to the UI thread because the worker is created there.
            var loadingWorker = new BackgroundWorker();
            loadingWorker.DoWork += LoadManagedObjectList;
            loadingWorker.RunWorkerCompleted += OnLoadingCompleted;
            loadingWorker.RunWorkerAsync();
        }

        /// <summary>
        /// A method to retrive a required list of managed objects.
        /// </summary>
        /// <param name="sender">Object that invoked the evenst handler.</param>
        /// <param name="e">Additional event parameters.</param>
        private void LoadManagedObjectList(object sender, DoWorkEventArgs e)
        {
            // Worker threads do not inherit the UI culture on .NET 4.0; this keeps loader messages
            // localized.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);

            VCenterConnection vCenter = CommunicationObject.VCenter;
            // CommunicationObject.VCenter must already be connected by an earlier step. Anything
            // thrown here reaches OnLoadingCompleted as e.Error.
            var managedObjectLoader = new ManagedObjectLoader(vCenter.Service, vCenter.ServiceContent);
            var managedObjectInfos = managedObjectLoader.Load(_managedObjectTypeName);
            e.Result = managedObjectInfos;
        }

        /// <summary>
        /// A method that is called when retrieving a managed oblects list has completed.
        /// </summary>
        /// <param name="sender">Object that invoked the evenst handler.</param>
        /// <param name="e">Additional event parameters.</param>
        private void OnLoadingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _loading = false;
            // Check if an exception has occurred while loading managed objects.
            if (e.Error != null)
            {
                // The table stays hidden and Next stays disabled; the next attach retries the
                // load.
                DisplayError(e.Error);
                return;
            }

            ClearErrors();

            // Add managed objects to the list.
            ManagedObjectInfo[] managedObjectInfos =
                ((IList<ManagedObjectInfo>)e.Result).Where(IsDisplayable).ToArray();
            if (managedObjectInfos.Length == 0)
            {
                // The empty table is shown with the message. Next stays disabled and the initial
                // selection is left unchanged.
                _managedObjectTable.Visible = true;
                DisplayError(GetObjectsNotFoundMessage());
                return;
            }

            var moidsSelectedInitially = new HashSet<ManagedObjectInfo>();
            foreach (ManagedObjectInfo managedObjectInfo in managedObjectInfos)
            {
                // This is called once per displayed object, on the UI thread.
                var checkState = GetCheckState(managedObjectInfo);
                var checkStateString = GetCheckStateString(checkState);
                var inventoryPath = managedObjectInfo.Path;

                // The ManagedObjectInfo is stored as a cell value for HandleInput; Path is stored
                // separately as text.
                _managedObjectTable.Rows.Add(new object[]
                {
                    checkState,
                    managedObjectInfo,
                    inventoryPath,
                    checkStateString
                });

                if (checkState)
                {
                    var addResult = moidsSelectedInitially.Add(managedObjectInfo);
                    // Duplicate objects among the initially checked rows fail this invariant.
                    Invariant.IsTrue(addResult, "Duplicate MOID.");
                }
            }

            // This set is handed unchanged to OnInputCollected as the "before" state.
            _objectsSelectedInitially = moidsSelectedInitially;

            _managedObjectTable.Visible = true;
            // Next becomes available only after a non-empty list has been filled.
            RaiseNavigationEvent(true, true);
        }

        /// <summary>
        /// Sets a header text for the name column.
        /// </summary>
        /// <param name="headerText">New header text.</param>
        protected void SetNameColumnHeader(string headerText)
        {
            // The header text must be a valid string.
            Invariant.IsValidString(headerText, "headerText");

            _nameColumn.HeaderText = headerText;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ManagedObjectListControl));
            _managedObjectTable = new Controls.CheckBoxedDataGridView();
            _mainLayout = new TableLayoutPanel();
            _errorPanel = new TableLayoutPanel();
            _errorPicture = new PictureBox();
            _errorMessage = new Label();
            _nameColumn = new DataGridViewTextBoxColumn();
            _inventoryPathColumn = new DataGridViewTextBoxColumn();
            _protectionStatusColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)_managedObjectTable).BeginInit();
            _mainLayout.SuspendLayout();
            _errorPanel.SuspendLayout();
            ((ISupportInitialize)_errorPicture).BeginInit();
            SuspendLayout();

            _managedObjectTable.AllowUserToAddRows = false;
            _managedObjectTable.AllowUserToDeleteRows = false;
            _managedObjectTable.AllowUserToResizeRows = false;
            _managedObjectTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _managedObjectTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _managedObjectTable.Columns.AddRange(new DataGridViewColumn[]
            {
                _nameColumn,
                _inventoryPathColumn,
                _protectionStatusColumn
            });
            resources.ApplyResources(_managedObjectTable, "_managedObjectTable");
            _managedObjectTable.Name = "_managedObjectTable";
            _managedObjectTable.RowHeadersVisible = false;
            _managedObjectTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            resources.ApplyResources(_mainLayout, "_mainLayout");
            _mainLayout.Controls.Add(_managedObjectTable, 0, 0);
            _mainLayout.Controls.Add(_errorPanel, 0, 1);
            _mainLayout.Name = "_mainLayout";

            resources.ApplyResources(_errorPanel, "_errorPanel");
            _errorPanel.Controls.Add(_errorPicture, 0, 0);
            _errorPanel.Controls.Add(_errorMessage, 1, 0);
            _errorPanel.Name = "_errorPanel";

            _errorPicture.Image = Properties.Resources.IconWarning;
            resources.ApplyResources(_errorPicture, "_errorPicture");
            _errorPicture.Name = "_errorPicture";
            _errorPicture.TabStop = false;

            resources.ApplyResources(_errorMessage, "_errorMessage");
            _errorMessage.Name = "_errorMessage";

            resources.ApplyResources(_nameColumn, "_nameColumn");
            _nameColumn.Name = "_nameColumn";
            _nameColumn.ReadOnly = true;

            resources.ApplyResources(_inventoryPathColumn, "_inventoryPathColumn");
            _inventoryPathColumn.Name = "_inventoryPathColumn";
            _inventoryPathColumn.ReadOnly = true;

            resources.ApplyResources(_protectionStatusColumn, "_protectionStatusColumn");
            _protectionStatusColumn.Name = "_protectionStatusColumn";
            _protectionStatusColumn.ReadOnly = true;

            Controls.Add(_mainLayout);
            Name = "ManagedObjectListControl";
            resources.ApplyResources(this, "$this");
            ParentChanged += OnParentChanged;

            ((ISupportInitialize)_managedObjectTable).EndInit();
            _mainLayout.ResumeLayout(false);
            _errorPanel.ResumeLayout(false);
            _errorPanel.PerformLayout();
            ((ISupportInitialize)_errorPicture).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Holds a type name of displayable objects.
        /// </summary>
        private readonly string _managedObjectTypeName;

        /// <summary>
        /// Managed objects that were initially selected.
        /// </summary>
        private HashSet<ManagedObjectInfo> _objectsSelectedInitially;

        /// <summary>
        /// True while a load runs, so that showing the step again does not start a second one.
        /// </summary>
        private bool _loading;

        /// <summary>
        /// A container for UI controls.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A control to display the list of managed objects.
        /// </summary>
        private Controls.CheckBoxedDataGridView _managedObjectTable;

        /// <summary>
        /// A control with the main layout. Contains menaged objects list and an error panel.
        /// </summary>
        private TableLayoutPanel _mainLayout;

        /// <summary>
        /// Panel containing an error visualization controls.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel _errorPanel;

        /// <summary>
        /// Picture box displaying an error icon.
        /// </summary>
        private System.Windows.Forms.PictureBox _errorPicture;

        /// <summary>
        /// Label displaying an error message.
        /// </summary>
        private System.Windows.Forms.Label _errorMessage;

        /// <summary>
        /// Column displaying managed object's name.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn _nameColumn;

        /// <summary>
        /// Column displaying managed object's inventory path.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn _inventoryPathColumn;

        /// <summary>
        /// Column that describes managed object's protection status.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn _protectionStatusColumn;
    }
}
