/*
 * The rest of the tree control: its top-level nodes, the selection, the events and the data
 * connection that the binding part of the class relies on, and the creation of its accessible
 * object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace RentaZo.AdvTree
{
    public partial class AdvTree
    {
        #region Private Variables
        /// <summary>
        /// Top-level nodes; the collection is given this tree and no parent node, so each node
        /// added to it reports the tree as its accessible parent.
        /// </summary>
        private NodeCollection _Nodes = null;
        /// <summary>
        /// The selection is held as a node reference rather than an index, so SelectedIndex is
        /// looked up each time and turns -1 once the nodes are rebuilt without this node.
        /// </summary>
        private Node _SelectedNode = null;
        private object _DataSource = null;
        private string _DisplayMembers = "";
        private BindingMemberInfo _ValueMember;
        /// <summary>
        /// The currency manager the current nodes were built from; SetDataConnection compares
        /// against it to skip rebuilding when the same manager comes back.
        /// </summary>
        private CurrencyManager _DataManager = null;
        /// <summary>
        /// True between BeginInit and EndInit; while set, SetDataConnection only records the data
        /// source and builds nothing.
        /// </summary>
        private bool _Initializing = false;
        private EventHandler _ValueMemberChanged;
        private EventHandler _SelectedValueChanged;
        #endregion

        #region Constructor
        public AdvTree()
        {
            _Nodes = new NodeCollection(this, null);
        }
        #endregion

        #region Nodes and Selection
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NodeCollection Nodes
        {
            get { return _Nodes; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get
            {
                // A selected node that has left the top-level nodes gives -1.
                if (_SelectedNode == null)
                    return (-1);
                return (_Nodes.IndexOf(_SelectedNode));
            }
            set
            {
                // -1 clears the selection; any other index outside 0..Count-1 makes the Collection
                // indexer throw ArgumentOutOfRangeException before any state changes.
                Node node = (value == -1) ? null : _Nodes[value];
                // Selecting the node already selected returns here, so setting index 1 twice
                // raises SelectedValueChanged only once.
                if (node == _SelectedNode)
                    return;
                _SelectedNode = node;
                if (node != null)
                {
                    // The cast holds because CreateAccessibilityInstance below supplies an
                    // AdvTreeAccessibleObject.
                    AdvTreeAccessibleObject accessibleObject = (AdvTreeAccessibleObject)AccessibilityObject;
                    accessibleObject.GenerateEvent(node, AccessibleEvents.Focus);
                    accessibleObject.GenerateEvent(node, AccessibleEvents.Selection);
                }
                // Also raised when the selection is cleared to -1, since only an unchanged node
                // returns early.
                OnSelectedValueChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region Events
        [Category("PropertyChanged"), Description("Occurs when ValueMember property has changed.")]
        public event EventHandler ValueMemberChanged
        {
            add { _ValueMemberChanged += value; }
            remove { _ValueMemberChanged -= value; }
        }

        [Category("PropertyChanged"), Description("Occurs when SelectedValue property has changed.")]
        public event EventHandler SelectedValueChanged
        {
            add { _SelectedValueChanged += value; }
            remove { _SelectedValueChanged -= value; }
        }
        #endregion

        #region DataBinding
        [DefaultValue((string)null), RefreshProperties(RefreshProperties.Repaint), AttributeProvider(typeof(IListSource)), Description("Indicates list whose items are shown as the top-level nodes. Applies to data-binding scenarios."), Category("Data")]
        public object DataSource
        {
            get { return _DataSource; }
            // Passing force as false means assigning a source whose manager is the one already in
            // use leaves the nodes as they are.
            set { SetDataConnection(value, GetBindingMembers(), false); }
        }

        [DefaultValue(""), Description("Comma separated list of properties whose values make up the text of each node. Applies to data-binding scenarios."), Category("Data")]
        public string DisplayMembers
        {
            get { return _DisplayMembers; }
            set
            {
                // Null is stored as empty, so the getter never returns null and the
                // no-display-members path applies.
                if (value == null)
                    value = "";
                if (value != _DisplayMembers)
                {
                    // The node texts change, so the nodes are rebuilt even for the same data manager.
                    _DisplayMembers = value;
                    SetDataConnection(_DataSource, GetBindingMembers(), true);
                }
            }
        }

        /// <summary>
        /// For "Name, Id" the split gives "Name" and " Id", trimmed to Name and Id; for "" the list
        /// holds only the value member.
        /// </summary>
        private List<BindingMemberInfo> GetBindingMembers()
        {
            // The display members, or with none, the value member alone, as ValueMember's setter does.
            List<BindingMemberInfo> members = new List<BindingMemberInfo>();
            if (_DisplayMembers.Length == 0)
                members.Add(_ValueMember);
            else
                foreach (string member in _DisplayMembers.Split(','))
                    members.Add(new BindingMemberInfo(member.Trim()));
            return (members);
        }

        /// <summary>
        /// The data source is stored before the initialization check so that the value survives
        /// BeginInit; with no BindingContext yet, the manager is null and the nodes are cleared
        /// until OnBindingContextChanged calls back in.
        /// </summary>
        private void SetDataConnection(object dataSource, List<BindingMemberInfo> members, bool force)
        {
            _DataSource = dataSource;
            if (_Initializing)
                return;
            CurrencyManager manager = null;
            // The manager is keyed on the first member's BindingPath, the part before its last
            // dot; for "Name" that is empty, giving the list's own manager.
            if (dataSource != null && BindingContext != null)
                manager = (CurrencyManager)BindingContext[dataSource, members[0].BindingPath];
            if (manager != _DataManager || force)
            {
                _DataManager = manager;
                // The selected node is not cleared here, which is what turns SelectedIndex to -1
                // after a rebuild.
                _Nodes.Clear();
                if (_DataManager == null)
                    return;
                // One node per row in list order, so that a node's index is its row's position.
                foreach (object item in _DataManager.List)
                {
                    // Without display members a node shows the row's own string, so a List<string>
                    // of "a" and "b" gives nodes "a" and "b".
                    string text = Convert.ToString(item);
                    if (_DisplayMembers.Length != 0)
                    {
                        List<string> values = new List<string>();
                        foreach (BindingMemberInfo member in members)
                            values.Add(Convert.ToString(GetPropertyValue(item, member.BindingField)));
                        text = string.Join(", ", values.ToArray());
                    }
                    _Nodes.Add(new Node(text));
                }
            }
        }

        private object GetPropertyValue(object item, string field)
        {
            // An empty field names the row itself rather than one of its properties.
            if (string.IsNullOrEmpty(field))
                return (item);
            // Find is called with ignoreCase true, so "name" also matches Name.
            return (TypeDescriptor.GetProperties(item).Find(field, true).GetValue(item));
        }

        private bool BindingMemberInfoInDataManager(BindingMemberInfo member)
        {
            return (_DataManager.GetItemProperties().Find(member.BindingField, true) != null);
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            // A control gets its BindingContext once it is put on a form, so a data source set
            // before that connects here.
            SetDataConnection(_DataSource, GetBindingMembers(), true);
            // Forcing the rebuild refreshes the nodes even when the new context yields the same
            // manager.
            base.OnBindingContextChanged(e);
        }
        #endregion

        #region ISupportInitialize
        public void BeginInit()
        {
            _Initializing = true;
        }

        public void EndInit()
        {
            _Initializing = false;
            // The forced rebuild applies every setting made during initialization at once; a
            // DataSource followed by DisplayMembers "Name" yields only "Oslo" and "Lima".
            SetDataConnection(_DataSource, GetBindingMembers(), true);
        }
        #endregion

        #region AccessibleObject
        protected override AccessibleObject CreateAccessibilityInstance()
        {
            // The base Control calls this and keeps the result, so every read of
            // AccessibilityObject returns the same instance.
            return (new AdvTreeAccessibleObject(this));
        }
        #endregion
    }
}
