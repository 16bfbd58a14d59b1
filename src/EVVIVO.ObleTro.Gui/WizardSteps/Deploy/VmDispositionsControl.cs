using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    /// <summary>
    /// Deploy and Update step where each host's appliance gets its name and the datastore it is
    /// placed on. The choices go into the host's UserInputParams.
    /// </summary>
    public partial class VmDispositionsControl : WizardStepControl
    {
        /// <summary>
        /// vCenter accepts inventory names of at most 80 characters.
        /// </summary>
        private const int MaxSvmNameLength = 80;
        private static readonly char[] InvalidNameChars = { '/', '\\', '%' };

        public VmDispositionsControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            NextStep = new NetworkMappingControl(communication, this);
        }

        public override string Instructions
        {
            get { return Resources.SelectDatastore; }
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }

        public override bool HandleInput()
        {
            ClearErrors();
            // Commits the cell being edited, so its value is read below rather than the one it had
            // before editing.
            _dispositionsGrid.EndEdit();

            // Names are compared after trimming and ignoring case, so "Svm A" and " svm a" clash.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataGridViewRow row in _dispositionsGrid.Rows)
            {
                var name = ((string)row.Cells[_vmNameColumn.Index].Value ?? String.Empty).Trim();
                string error = null;
                if (name.Length == 0)
                {
                    error = Messages.SvmNameEmpty;
                }
                else if (name.Length > MaxSvmNameLength)
                {
                    error = Messages.SvmNameTooLong;
                }
                else if (name.IndexOfAny(InvalidNameChars) >= 0)
                {
                    error = Messages.InvalidSvmName;
                }
                else if (!names.Add(name))
                {
                    error = Messages.DublicateItemName;
                }
                else if (row.Cells[_datastoreColumn.Index].Value == null)
                {
                    error = Messages.MustSpecifyValue;
                }

                if (error != null)
                {
                    // Focus goes to the row's name cell even when the datastore is what failed.
                    _dispositionsGrid.CurrentCell = row.Cells[_vmNameColumn.Index];
                    DisplayError(error);
                    return false;
                }
            }

            // Values are written only after every row has passed, so a failed check leaves
            // UserInputParams unchanged.
            foreach (DataGridViewRow row in _dispositionsGrid.Rows)
            {
                var disposition = (VmDisposition)row.Tag;
                var inputParams = CommunicationObject.DeployParameters[disposition.Host];
                inputParams.SvmName = ((string)row.Cells[_vmNameColumn.Index].Value).Trim();
                // Found by name, which matches because the combo list is built from these same
                // names.
                inputParams.Datastore = disposition.Datastores.First(d => d.Name == (string)row.Cells[_datastoreColumn.Index].Value).ServerObject;
                Program.Log.WriteMessage(string.Format("Host {0}: SVM name \"{1}\", datastore {2}",
                    disposition.Host, inputParams.SvmName, row.Cells[_datastoreColumn.Index].FormattedValue), TraceLevel.Debug);
            }

            return true;
        }

        /// <summary>
        /// The rows are rebuilt each time the step is shown, keeping the values already chosen.
        /// </summary>
        private void ControlParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
            {
                return;
            }

            // Rows are cleared and rebuilt on every attach. Names and datastores already saved in
            // DeployParameters are shown again.
            _dispositionsGrid.Rows.Clear();
            foreach (var pair in CommunicationObject.DeployParameters)
            {
                var traversal = new HostObjectTraversal(pair.Value.Host.ServerObjectReference,
                    CommunicationObject.VCenter.Service, CommunicationObject.VCenter.ServiceContent);
                // Default name is the OVF product name plus the host key, e.g. product "Agent" on
                // host "esx1" gives "Agent (esx1)".
                var disposition = new VmDisposition
                    {
                        Host = pair.Key,
                        VmName = pair.Value.SvmName ?? string.Format("{0} ({1})", CommunicationObject.OvfParsed.productInfo.name, pair.Key),
                        Datastores = traversal.GetDatastores()
                    };

                int rowIndex = _dispositionsGrid.Rows.Add(disposition.Host, disposition.VmName);
                var row = _dispositionsGrid.Rows[rowIndex];
                row.Tag = disposition;

                var datastore = (DataGridViewComboBoxCell)row.Cells[_datastoreColumn.Index];
                // Names, not references: a host's datastores have distinct names, and Mono's cell shows the value itself.
                datastore.DataSource = disposition.Datastores.Select(d => d.Name).ToList();

                var chosen = pair.Value.Datastore == null ? null
                    : disposition.Datastores.FirstOrDefault(d => d.ServerObject.Value == pair.Value.Datastore.Value);
                // If the saved datastore is no longer among the host's datastores, the first one
                // listed is selected instead.
                datastore.Value = (chosen ?? disposition.Datastores.First()).Name;
            }
        }
    }
}
