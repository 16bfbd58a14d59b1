/*
 * Wizard step that shows the analysis result as a checkable tree, so the user can choose which
 * repair tasks run. When the control is attached to a parent, it clears earlier errors and
 * rebuilds the tree with one root per non-empty task list. Each child node carries its RepairTask
 * in Tag, and AfterCheck writes the node's check state back to the task's enabled flag. Checking a
 * root cascades to its children, and BeforeCheck refuses checks on the activated-Norvevel root and
 * on its children.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    public partial class PrepareResultsControl : WizardStepControl
    {
        public PrepareResultsControl(StepsCommunicationObject communication, WizardStepControl previousStep) : base(
            communication, previousStep)
        {
            InitializeComponent();

            NextStep = new RepairWarningControl(CommunicationObject, this);
        }

        public override string Instructions
        {
            get { return Properties.Resources.Repair_PrepareResultsStep; }
        }

        private void PrepareResultsControl_ParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires when the control is removed; only attachment starts the
            // step.
            if (Parent == null)
            {
                return;
            }

            StartStep();
        }

        private void StartStep()
        {
            RaiseNavigationEvent(true, true);

            var data = CommunicationObject.RepairData;
            // Errors from an earlier run are dropped, so later steps start with an empty list.
            data.errors.Clear();
            InitSettings(data);
        }

        /// <summary>
        /// Root node names; AfterCheck and BeforeCheck use them to tell root nodes apart.
        /// </summary>
        private const string RegisteredNorvevelRoot = "registered_norvevel";
        private const string NotRegisteredNorvevelRoot = "not_registered_norvevel";
        private const string RegisteredOthersRoot = "registered_others";
        private const string UnknownSolutionsRoot = "unknown_solutions";

        private void InitSettings(RepairData data)
        {
            var result = data.analysisResult;

            // Activated Norvevel tasks get no subtree here. Only the other three lists are shown,
            // and empty ones are skipped.
            _resultsTreeView.Nodes.Clear();

            if (result.notActivatedNorvevelSvms.Count > 0)
            {
                CreateSubtree(_resultsTreeView, NotRegisteredNorvevelRoot, String.Format(Properties.Resources.Repair_NotActivatedNorvevelAppliances, result.notActivatedNorvevelSvms.Count), result.notActivatedNorvevelSvms, true);
            }
            if (result.activatedOtherSolutions.Count > 0)
            {
                // Other solutions start unchecked, so deactivating them is something the user must
                // opt into.
                CreateSubtree(_resultsTreeView, RegisteredOthersRoot, String.Format(Properties.Resources.Repair_NotNorvevelAppliances, result.activatedOtherSolutions.Count), result.activatedOtherSolutions, false);
            }
            if (result.unknownActivations.Count > 0)
            {
                CreateSubtree(_resultsTreeView, UnknownSolutionsRoot, String.Format(Properties.Resources.Repair_IncorrectActivations, result.unknownActivations.Count), result.unknownActivations, true);
            }
        }

        private void CreateSubtree(TreeView tree, string rootName, string rootText, IEnumerable<RepairTask> subnodes, bool checkedValue)
        {
            var rootNode = tree.Nodes.Add(rootName, rootText);

            // The root is checked before any children exist, so the AfterCheck cascade has nothing
            // to reach. The children get the same value directly from CreateTreeNode.
            rootNode.Checked = checkedValue;
            foreach (var task in subnodes)
            {
                rootNode.Nodes.Add(CreateTreeNode(task, checkedValue));
            }
        }

        private TreeNode CreateTreeNode(RepairTask task, bool enableTask)
        {
            // A task without a vm shows only its moid, for example "[vm-7]   " with nothing after
            // the spaces.
            var name = task.vm != null ? task.vm.Name : String.Empty;
            // Sets the task's enabled flag to match the node's initial check, so task and tree
            // agree before the user changes anything.
            task.enabled = enableTask;
            return new TreeNode
            {
                Name = task.moid,
                Text = String.Format("[{0}]   {1}", task.moid, name),
                Checked = task.enabled,
                Tag = task
            };
        }

        public override bool HandleInput()
        {
            // Accepts the step as is; the choices are already stored in each task's enabled flag.
            return true;
        }

        private void _resultsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var task = e.Node.Tag;
            // Only root nodes are created without a Tag.
            if (task == null)
            {
                var checkState = e.Node.Checked;

                switch (e.Node.Name)
                {
                    case NotRegisteredNorvevelRoot:
                    case RegisteredOthersRoot:
                    case UnknownSolutionsRoot:
                        // Setting each child's Checked raises AfterCheck for that child, which
                        // then updates that child's task.
                        foreach (TreeNode n in e.Node.Nodes)
                        {
                            n.Checked = checkState;
                        }
                        break;
                    case RegisteredNorvevelRoot:
                        if (e.Node.Checked)
                        {
                            e.Node.Checked = false;
                        }
                        break;
                    default:
                        // Any other untagged node name is rejected with an exception.
                        throw new ApplicationException("Unexpected node checked: " + e.Node.Name);
                }
            }

            var repairTask = task as RepairTask;
            if (repairTask != null)
            {
                repairTask.enabled = e.Node.Checked;
            }
        }

        private void _resultsTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Name == RegisteredNorvevelRoot || (e.Node.Parent != null && e.Node.Parent.Name == RegisteredNorvevelRoot))
                e.Cancel = true;
        }
    }
}
