/*
 * Adds list data binding and accessibility support to the tree control. Writing SelectedValue
 * looks up the matching row in the bound data manager and selects that index, while reading it
 * takes the selected row and returns the field named by ValueMember. Changing ValueMember can
 * rebuild the data connection, checks the member against the data manager's item properties, and
 * then raises the value-member-changed and selected-value-changed events in that order. The nested
 * accessible object forwards name, description, role, bounds, focus and child nodes from the
 * owning control, falling back to empty values once the control is disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;


namespace RentaZo.AdvTree
{
    #region AdvTree Control
    /// <summary>
    /// Summary description for AdvTree.
    /// </summary>
    public partial class AdvTree : ScrollableControl, INodeNotify, ISupportInitialize
    {
        #region DataBinding

        [Browsable(false), Bindable(true), Category("Data"), DefaultValue((string)null), Description("Indicates value of the member property specified by the ValueMember property."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedValue
        {
            get
            {
                // The row is read at SelectedIndex in the data manager's list, so this relies on
                // the selected index matching the list position; a missing data manager or an
                // index of -1 yields null.
                if (_DataManager != null && SelectedIndex != -1)
                {
                    object item = _DataManager.List[SelectedIndex];
                    // Only the field part of the member is used, so for a ValueMember of
                    // "Customer.Id" the value comes from the "Id" property of the selected row.
                    return GetPropertyValue(item, _ValueMember.BindingField);
                }
                return null;
            }
            set
            {
                // Without a data manager the assignment is ignored and the selection does not
                // change.
                if (_DataManager != null)
                {
                    string fieldName = _ValueMember.BindingField;
                    if (string.IsNullOrEmpty(fieldName))
                        throw new InvalidOperationException("ValueMember property must be set to be able to set SelectedValue");

                    PropertyDescriptor pd = _DataManager.GetItemProperties().Find(fieldName, true);
                    // The data manager's non-public instance method named Find is looked up by
                    // reflection and called with the property descriptor, the value and true.
                    MethodInfo mi = _DataManager.GetType().GetMethod("Find", BindingFlags.Instance | BindingFlags.NonPublic);
                    int index = -1;
                    // If no such method exists, index stays -1, and SelectedIndex is assigned -1.
                    if (mi != null)
                        index = (int)mi.Invoke(_DataManager, new object[] {pd, value, true });
                    SelectedIndex = index;
                }
            }
        }

        [DefaultValue(""), Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)), Description("property to use as the actual value for the items in the control. Applies to data-binding scenarios. SelectedValue property will return the value of selected node as indicated by this property."), Category("Data")]
        public string ValueMember
        {
            get
            {
                return _ValueMember.BindingMember;
            }
            set
            {
                // Null is turned into an empty string, so null and "" count as the same member
                // when compared with the current one.
                if (value == null)
                    value = "";
                BindingMemberInfo newMember = new BindingMemberInfo(value);
                if (!newMember.Equals(_ValueMember))
                {
                    // When no display members are set, the value member is passed to
                    // SetDataConnection as the only member, so the connection is rebuilt around
                    // it.
                    if (DisplayMembers.Length == 0)
                    {
                        List<BindingMemberInfo> members = new List<BindingMemberInfo>();
                        members.Add(newMember);
                        SetDataConnection(DataSource, members, false);
                    }
                    // This check runs after the connection has been rebuilt, but before
                    // _ValueMember is stored, so a member missing from the data manager throws and
                    // the previous ValueMember stays in place.
                    if (_DataManager != null && value != null && value.Length != 0 && !BindingMemberInfoInDataManager(newMember))
                    {
                        throw new System.ArgumentException("Invalid value for ValueMember", "value");
                    }
                    _ValueMember = newMember;
                    // The selected-value event also fires because the same selection now maps to a
                    // different field.
                    OnValueMemberChanged(EventArgs.Empty);
                    OnSelectedValueChanged(EventArgs.Empty);
                }
            }
        }
        protected virtual void OnValueMemberChanged(EventArgs e)
        {
            // The handler is copied to a local first, so a handler removed after the null check is
            // not called through a null reference.
            System.EventHandler eh = _ValueMemberChanged;
            if (eh != null)
                eh(this, e);
        }
        protected virtual void OnSelectedValueChanged(EventArgs e)
        {
            EventHandler eh = _SelectedValueChanged;
            if (eh != null)
                eh(this, e);
        }
        #endregion

        #region AccessibleObject
        /// <summary>
        /// Defines AccessibleObject for the AdvTree
        /// </summary>
        public class AdvTreeAccessibleObject : System.Windows.Forms.Control.ControlAccessibleObject
        {
            #region Private Variables
            private AdvTree _Owner=null;
            #endregion

            #region Constructor
            /// <summary>
            /// Keeps the owner so that every property can check whether the control still exists
            /// before reading from it.
            /// </summary>
            public AdvTreeAccessibleObject(AdvTree owner)
                : base(owner)
            {
                _Owner = owner;
            }
            #endregion

            #region Event Generation
            internal void GenerateEvent(Node sender, AccessibleEvents e)
            {
                // The child id sent to clients is the node's position among the top-level nodes,
                // so a node that is not found there sends no notification.
                int iPos = _Owner.Nodes.IndexOf(sender);
                if (iPos >= 0)
                {
                    if (_Owner != null && !_Owner.IsDisposed)
                        _Owner.AccessibilityNotifyClients(e, iPos);
                }
            }
            #endregion

            #region Name
            public override string Name
            {
                get
                {
                    // A disposed owner reports an empty name, and setting the name while disposed
                    // does nothing.
                    if (_Owner != null && !_Owner.IsDisposed)
                        return (_Owner.AccessibleName);
                    else
                        return ("");
                }
                set
                {
                    if (_Owner != null && !_Owner.IsDisposed)
                        _Owner.AccessibleName = value;
                }
            }
            #endregion

            #region Description
            public override string Description
            {
                get
                {
                    if (_Owner != null && !_Owner.IsDisposed)
                        return (_Owner.AccessibleDescription);
                    else
                        return ("");
                }
            }
            #endregion

            #region Role
            public override AccessibleRole Role
            {
                get
                {
                    if (_Owner != null && !_Owner.IsDisposed)
                        return (_Owner.AccessibleRole);
                    else
                        return (System.Windows.Forms.AccessibleRole.None);
                }
            }
            #endregion

            #region Parent
            public override AccessibleObject Parent
            {
                get
                {
                    if (_Owner != null && !_Owner.IsDisposed && _Owner.Parent != null)
                        return(_Owner.Parent.AccessibilityObject);
                    else
                        return (null);
                }
            }
            #endregion

            #region Bounds
            public override System.Drawing.Rectangle Bounds
            {
                get
                {
                    // The owner's bounds are in its parent's client coordinates and are converted
                    // to screen coordinates through the parent; without a parent the result is
                    // Rectangle.Empty.
                    if (_Owner != null && !_Owner.IsDisposed && _Owner.Parent != null)
                        return(_Owner.Parent.RectangleToScreen(_Owner.Bounds));
                    else
                        return(System.Drawing.Rectangle.Empty);
                }
            }
            #endregion

            #region GetChildCount
            public override int GetChildCount()
            {
                // Only top-level nodes are counted as children; nested nodes are reached through
                // their own accessible objects.
                if (_Owner != null && !_Owner.IsDisposed && _Owner.Nodes != null)
                    return(_Owner.Nodes.Count);
                else
                    return (0);
            }
            #endregion

            #region GetChild
            public override AccessibleObject GetChild(int iIndex)
            {
                // The index is passed straight to the node collection, so an index outside 0 to
                // GetChildCount() minus 1 is handled by that collection.
                if (_Owner != null && !_Owner.IsDisposed && _Owner.Nodes != null)
                    return (_Owner.Nodes[iIndex].AccessibleObject);
                else
                    return (null);
            }
            #endregion

            #region State
            public override System.Windows.Forms.AccessibleStates State
            {
                get
                {
                    // Only the focus flag is reported: Focused when the control has focus,
                    // otherwise Default, and None after disposal.
                    AccessibleStates iState= AccessibleStates.Default;
                    if (_Owner == null || _Owner.IsDisposed)
                        return(AccessibleStates.None);

                    if (_Owner.Focused)
                        iState = AccessibleStates.Focused;

                    return(iState);
                }
            }
            #endregion

        }
        #endregion
    }
    #endregion
}
