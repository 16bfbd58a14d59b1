/*
 * Wizard step that lists the vCenter's hosts with their state and protection status and lets the
 * user check which hosts to deploy to. The first time the control gets a parent, a
 * BackgroundWorker fetches the hosts' security info into _hostsSecurity. The completion handler,
 * back on the UI thread, fills the grid and disables rows for hosts that are not available or are
 * already protected. ExecuteAsync then turns the checked rows into DeployParameters keyed by host
 * name, so it relies on the list having loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.HostsSecurity;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
	public class HostListControl : WizardStepControl
	{
		private System.ComponentModel.IContainer components = null;
		private BackgroundWorker _loadListWorker;
		private Controls.CheckBoxedDataGridView _hostsView;
		private TableLayoutPanel _errorLayout;
		private PictureBox _warningPicture;
		private Label _errorText;
		private HostsSecurityInfo _hostsSecurity;
		private DataGridViewTextBoxColumn _nameColumn;
		private DataGridViewTextBoxColumn _state;
		private DataGridViewTextBoxColumn _protectionColumn;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HostListControl));
			this._loadListWorker = new System.ComponentModel.BackgroundWorker();
			this._hostsView = new EVVIVO.ObleTro.Gui.Controls.CheckBoxedDataGridView();
			this._errorLayout = new System.Windows.Forms.TableLayoutPanel();
			this._warningPicture = new System.Windows.Forms.PictureBox();
			this._errorText = new System.Windows.Forms.Label();
			this._nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._state = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._protectionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this._hostsView)).BeginInit();
			this._errorLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// _loadListWorker
			// 
			this._loadListWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.LoadListWorkerDoWork);
			this._loadListWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.LoadListWorkerCompleted);
			// 
			// _hostsView
			// 
			this._hostsView.AllowUserToAddRows = false;
			this._hostsView.AllowUserToDeleteRows = false;
			this._hostsView.AllowUserToResizeRows = false;
			resources.ApplyResources(this._hostsView, "_hostsView");
			this._hostsView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this._hostsView.BackgroundColor = System.Drawing.Color.White;
			this._hostsView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._hostsView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this._nameColumn,
			this._state,
			this._protectionColumn});
			this._hostsView.GridColor = System.Drawing.SystemColors.ControlDarkDark;
			this._hostsView.MultiSelect = false;
			this._hostsView.Name = "_hostsView";
			this._hostsView.RowHeadersVisible = false;
			this._hostsView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// _errorLayout
			// 
			resources.ApplyResources(this._errorLayout, "_errorLayout");
			this._errorLayout.Controls.Add(this._warningPicture, 0, 0);
			this._errorLayout.Controls.Add(this._errorText, 1, 0);
			this._errorLayout.Name = "_errorLayout";
			// 
			// _warningPicture
			// 
			resources.ApplyResources(this._warningPicture, "_warningPicture");
			this._warningPicture.Image = Gui.Properties.Resources.IconWarning;
			this._warningPicture.Name = "_warningPicture";
			this._warningPicture.TabStop = false;
			// 
			// _errorText
			// 
			resources.ApplyResources(this._errorText, "_errorText");
			this._errorText.Name = "_errorText";
			// 
			// _nameColumn
			// 
			this._nameColumn.DataPropertyName = "Name";
			resources.ApplyResources(this._nameColumn, "_nameColumn");
			this._nameColumn.Name = "_nameColumn";
			this._nameColumn.ReadOnly = true;
			// 
			// _state
			// 
			this._state.DataPropertyName = "State";
			resources.ApplyResources(this._state, "_state");
			this._state.Name = "_state";
			this._state.ReadOnly = true;
			// 
			// _protectionColumn
			// 
			this._protectionColumn.DataPropertyName = "ProtectionDescription";
			resources.ApplyResources(this._protectionColumn, "_protectionColumn");
			this._protectionColumn.Name = "_protectionColumn";
			this._protectionColumn.ReadOnly = true;
			// 
			// HostListControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._errorLayout);
			this.Controls.Add(this._hostsView);
			this.Name = "HostListControl";
			this.ParentChanged += new System.EventHandler(this.HostListControlParentChanged);
			((System.ComponentModel.ISupportInitialize)(this._hostsView)).EndInit();
			this._errorLayout.ResumeLayout(false);
			this._errorLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public HostListControl(StepsCommunicationObject communication,
							   WizardStepControl previousStep)
			: base(communication, previousStep)
		{
			InitializeComponent();
			// Each check change re-evaluates whether the next step can be entered.
			_hostsView.CheckStateChanged += (o, e) => RefreshNextButton();
			NextStep = new CommonParametersControl(communication, this);
		}

		public HostListControl(StepsCommunicationObject communication)
			: this(communication, null)
		{
		}

		#region WizardControlBase members overriding

		public override string Instructions
		{
			get { return Resources.HostSelection; }
		}

		public override void ExecuteAsync()
		{
			// A fresh dictionary is built each time, so returning to this step and going on again
			// does not keep earlier picks.
			CommunicationObject.DeployParameters = new Dictionary<string, UserInputParams>();
			foreach (DataGridViewRow row in _hostsView.Rows)
			{
				// Cell 0 holds the check flag and cell 1 the host name, matching the values passed
				// to Rows.Add; read-only rows are skipped.
				if (!row.ReadOnly && (bool) row.Cells[0].Value)
				{
					HostInfo host = _hostsSecurity.FindHostByName((string) row.Cells[1].Value);
					var deployParameters = new UserInputParams
					                       	{
					                       		Host = host,
					                       		CustomProperties = new Dictionary<string, string>()
					                       	};
					if(!string.IsNullOrEmpty(Program.TzId))
					{
						deployParameters.CustomProperties.Add(StepsCommunicationObject.TimezoneProperty, Program.TzId);
					}
					// Dictionary.Add throws if two checked rows carry the same host name.
					CommunicationObject.DeployParameters.Add(host.Name, deployParameters);
				}
			}
			string message = "Hosts selected:" + Environment.NewLine;
			foreach (KeyValuePair<string, UserInputParams> entry in CommunicationObject.DeployParameters)
			{
				message += entry.Key + Environment.NewLine;
			}
			Program.Log.WriteMessage(message, Logging.TraceLevel.Debug);
			// Completion is raised synchronously, with an empty argument array.
			RaiseCompleteEvent(new String[0]);
		}

	    protected override TableLayoutPanel ErrorPanel
		{
			get { return _errorLayout; }
		}

		#endregion

		private void HostListControlParentChanged(object sender, EventArgs e)
		{
			// ParentChanged also fires when the control is removed, and there is nothing to do
			// then.
			if (Parent == null)
			{
				return;
			}

			// Rows already present mean the list was loaded on an earlier visit, so only the
			// navigation state is restored instead of reloading.
			if (_hostsView.Rows.Count > 0)
			{
				RaiseNavigationEvent(true, _hostsView.AnyCheckBoxChecked(), true);
			}
			else
			{
				RaiseNavigationEvent(false, false, true);
				RaiseLongLoadStarted();
				_loadListWorker.RunWorkerAsync();
			}
		}

		private void LoadListWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			// Set so that resources loaded on this worker thread use the program's chosen
			// language.
			Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);
			
			var infoRetrival = new SecurityInfoRetrival();
			_hostsSecurity = infoRetrival.GetSecurityInfo(CommunicationObject.VCenter.Service,
				CommunicationObject.VCenter.ServiceContent);
			Program.Log.WriteMessage(_hostsSecurity.ToString(), Logging.TraceLevel.Debug);
		}

		private void LoadListWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			RaiseLongLoadEnded();
			RaiseNavigationEvent(true, false, true);
			// An error leaves the grid empty, so the next time the control gets a parent the load
			// is tried again.
			if (e.Error != null)
			{
				DisplayError(e.Error);
				return;
			}
			
			ClearErrors();
			_hostsView.Rows.Clear();
			foreach (var host in _hostsSecurity.GetAllHosts())
			{
				HostState state = GetHostState(host);
				bool isProtected = _hostsSecurity.IsEpSecSvmInstalled(host);
				int rowIndex = _hostsView.Rows.Add(false,
							host.Name,
							GetHostStateName(state),
							isProtected ? Resources.Protected : Resources.Unprotected);
				// For example, an available host that already has the protection installed is
				// listed but its row is disabled.
				if (state != HostState.Available || isProtected)
				{
					_hostsView.DisableRow(rowIndex);	
				}
			}

            // Column 1 is the host name column, so hosts appear in alphabetical order.
            _hostsView.Sort(_hostsView.Columns[1], ListSortDirection.Ascending); 
		}

		private static string GetHostStateName(HostState state)
		{
			switch (state)
			{
				case HostState.Disconnected:
					return Resources.HostDisconnected;
				case HostState.InMaintenanceMode:
					return Resources.HostMaintenance;				
				case HostState.PoweredOff:
					return Resources.HostPoweredOff;
                case HostState.StandBy:
                    return Resources.HostStandBy;                    
				case HostState.Available:
					return Resources.HostAvailable;
                case HostState.NotResponding:
                    return Resources.HostNotResponding;                    
				default:
					// A host state without a mapping here throws rather than showing a blank cell.
					throw new NotImplementedException("Unknown host state");
			}
		}

		private HostState GetHostState(HostInfo host)
		{
			// Each call queries vCenter for the runtime info of this one host.
			var propertyWorker = new HostObjectProperties(host.ServerObjectReference,
				CommunicationObject.VCenter.Service,
				CommunicationObject.VCenter.ServiceContent);
			VimApi.HostRuntimeInfo runtimeProperties = propertyWorker.GetRuntimeInfo();
			var stateWorker = new HostStateChecker(runtimeProperties);
			return stateWorker.GetState();
		}

		private void RefreshNextButton()
		{
			RaiseNavigationEvent(true, _hostsView.AnyCheckBoxChecked(), true);
		}
	}
}
