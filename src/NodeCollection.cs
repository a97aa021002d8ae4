using System.Collections.ObjectModel;

namespace RentaZo.AdvTree
{
    /// <summary>
    /// Holds the top-level nodes of a tree or the child nodes of a node.
    /// </summary>
    public class NodeCollection : Collection<Node>
    {
        #region Private Variables
        private AdvTree _TreeControl = null;
        private Node _ParentNode = null;
        #endregion

        #region Constructor
        internal NodeCollection(AdvTree treeControl, Node parentNode)
        {
            _TreeControl = treeControl;
            _ParentNode = parentNode;
        }
        #endregion

        #region Methods
        protected override void InsertItem(int index, Node item)
        {
            // An added node learns which tree or node holds it, so that its accessible object can
            // report its parent.
            item._TreeControl = _TreeControl;
            item._ParentNode = _ParentNode;
            base.InsertItem(index, item);
        }
        #endregion
    }
}
