/*
 * Represents one tree node: its text, its own child collection and an accessible object made once
 * in the constructor. The accessible object reads its name from the node's text and its children
 * from the node's collection, and finds its parent through the two links that
 * NodeCollection.InsertItem sets when the node is added. A child collection is given this node and
 * no tree, so nested nodes reach the tree only through their parent nodes.
 */
using System.Windows.Forms;

namespace RentaZo.AdvTree
{
    /// <summary>
    /// Represents a node of the AdvTree, with its text and its own child nodes.
    /// </summary>
    public class Node
    {
        #region Private Variables
        private string _Text = "";
        private NodeCollection _Nodes = null;
        private NodeAccessibleObject _AccessibleObject = null;
        /// <summary>
        /// Null until a NodeCollection inserts this node; set only for top-level nodes, while
        /// nested nodes get _ParentNode instead.
        /// </summary>
        internal AdvTree _TreeControl = null;
        internal Node _ParentNode = null;
        #endregion

        #region Constructor
        public Node(string text)
        {
            _Text = text;
            // This collection has no tree, so nodes added to it point back here through
            // _ParentNode.
            _Nodes = new NodeCollection(null, this);
            // Created once, so repeated reads return the same object, which lets a child's Parent
            // be compared by identity.
            _AccessibleObject = new NodeAccessibleObject(this);
        }
        #endregion

        #region Properties
        public string Text
        {
            get { return _Text; }
        }

        public NodeCollection Nodes
        {
            get { return _Nodes; }
        }

        public AccessibleObject AccessibleObject
        {
            get { return _AccessibleObject; }
        }
        #endregion

        #region AccessibleObject
        /// <summary>
        /// Defines AccessibleObject for the Node
        /// </summary>
        public class NodeAccessibleObject : AccessibleObject
        {
            #region Private Variables
            private Node _Owner = null;
            #endregion

            #region Constructor
            public NodeAccessibleObject(Node owner)
            {
                _Owner = owner;
            }
            #endregion

            #region Name
            public override string Name
            {
                // Read live from the node, so a changed text shows here at once.
                get { return _Owner.Text; }
            }
            #endregion

            #region Role
            public override AccessibleRole Role
            {
                get { return AccessibleRole.OutlineItem; }
            }
            #endregion

            #region Parent
            public override AccessibleObject Parent
            {
                get
                {
                    // A top-level node's parent is the tree itself.
                    if (_Owner._ParentNode != null)
                        return (_Owner._ParentNode.AccessibleObject);
                    else if (_Owner._TreeControl != null)
                        return (_Owner._TreeControl.AccessibilityObject);
                    else
                        return (null);
                }
            }
            #endregion

            #region GetChildCount
            /// <summary>
            /// Counts direct children only, not deeper descendants.
            /// </summary>
            public override int GetChildCount()
            {
                return (_Owner.Nodes.Count);
            }
            #endregion

            #region GetChild
            public override AccessibleObject GetChild(int iIndex)
            {
                // An index outside the child range throws from the Collection indexer.
                return (_Owner.Nodes[iIndex].AccessibleObject);
            }
            #endregion
        }
        #endregion
    }
}
