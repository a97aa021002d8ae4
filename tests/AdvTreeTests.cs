/*
 * xUnit tests that drive AdvTree on shown forms: building nodes from a data source, selection and
 * SelectedValue, ValueMember events, the SelectedValue setter, and the accessible tree. Rows
 * supplies two City rows, Texts reads node texts, and BoundTree binds a tree before placing and
 * showing it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RentaZo.AdvTree;
using Xunit;

public class City
{
    public int Id { get; set; }
    public string Name { get; set; }
}

// Every tree sits on a shown form, as a program holds it: under Mono, only then does it get a BindingContext.
public class AdvTreeTests
{
    static City[] Rows()
    {
        return new[] { new City { Id = 1, Name = "Oslo" }, new City { Id = 2, Name = "Lima" } };
    }

    static string[] Texts(AdvTree tree)
    {
        return tree.Nodes.Select(node => node.Text).ToArray();
    }

    static AdvTree BoundTree(Form form)
    {
        AdvTree tree = new AdvTree();
        // Set before the tree is on a form, so the nodes are built when it gets its
        // BindingContext; with no display members they show each row's ToString.
        tree.DataSource = Rows();
        form.Controls.Add(tree);
        form.Show();
        return tree;
    }

    [Fact]
    public void DataSourceGivesOneNodePerRow()
    {
        using (Form form = new Form())
        {
            AdvTree before = new AdvTree();
            // Set before binding and before a form; the nodes are built later from the binding
            // context, giving "Oslo, 1".
            before.DisplayMembers = "Name, Id";
            before.DataSource = Rows();
            AdvTree plain = new AdvTree();
            AdvTree initialized = new AdvTree();
            form.Controls.AddRange(new Control[] { before, plain, initialized });
            form.Show();
            // Set after the form is shown, so the connection and the nodes happen at once.
            plain.DataSource = new List<string> { "a", "b" };
            initialized.BeginInit();
            initialized.DataSource = Rows();
            initialized.DisplayMembers = "Name";
            // During initialization the source and members are only stored.
            Assert.Empty(initialized.Nodes);
            initialized.EndInit();

            Assert.Equal(new[] { "Oslo, 1", "Lima, 2" }, Texts(before));
            Assert.Equal(new[] { "a", "b" }, Texts(plain));
            Assert.Equal(new[] { "Oslo", "Lima" }, Texts(initialized));
        }
    }

    [Fact]
    public void SelectedValueReadsValueMemberOfSelectedRow()
    {
        using (Form form = new Form())
        {
            AdvTree tree = BoundTree(form);
            tree.ValueMember = "Id";
            int changes = 0;
            tree.SelectedValueChanged += (sender, e) => changes++;
            Assert.Null(tree.SelectedValue);

            tree.SelectedIndex = 1;
            // Same index again, expected to raise no second change.
            tree.SelectedIndex = 1;
            Assert.Equal(2, tree.SelectedValue);
            Assert.Equal(1, changes);

            // Rebuilding the nodes leaves the selected node outside them.
            tree.DisplayMembers = "Name";
            // Setting DisplayMembers forces a rebuild with new nodes, so the old selected node is
            // no longer found.
            Assert.Equal(-1, tree.SelectedIndex);
            Assert.Null(tree.SelectedValue);
        }
    }

    [Fact]
    public void ValueMemberChangeRaisesEventsAndRejectsUnknownMember()
    {
        using (Form form = new Form())
        {
            AdvTree tree = BoundTree(form);
            List<string> raised = new List<string>();
            tree.ValueMemberChanged += (sender, e) => raised.Add("ValueMember");
            tree.SelectedValueChanged += (sender, e) => raised.Add("SelectedValue");

            tree.ValueMember = "Name";
            // The test expects ValueMemberChanged to come before SelectedValueChanged.
            Assert.Equal(new[] { "ValueMember", "SelectedValue" }, raised);
            // An unknown member is expected to throw and to leave the previous value member in
            // place.
            Assert.Throws<ArgumentException>(() => tree.ValueMember = "Missing");
            Assert.Equal("Name", tree.ValueMember);
        }
    }

    [Fact]
    public void SelectedValueWriteFollowsDataManagerLookup()
    {
        using (Form form = new Form())
        {
            AdvTree tree = BoundTree(form);
            // Without a value member, writing SelectedValue is expected to throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => tree.SelectedValue = 2);

            tree.ValueMember = "Id";
            tree.SelectedIndex = 0;
            tree.SelectedValue = 2;
            // Under Mono the data manager has no Find, and the setter selects -1.
            bool hasFind = typeof(CurrencyManager).GetMethod("Find", BindingFlags.Instance | BindingFlags.NonPublic) != null;
            // With Find, the value 2 is found in the second row, giving index 1.
            Assert.Equal(hasFind ? 1 : -1, tree.SelectedIndex);
        }
    }

    [Fact]
    public void AccessibleObjectFollowsTree()
    {
        using (Form form = new Form())
        {
            AdvTree tree = BoundTree(form);
            tree.DisplayMembers = "Name";
            tree.AccessibleName = "Cities";
            tree.AccessibleRole = AccessibleRole.Outline;
            tree.Bounds = new Rectangle(5, 6, 70, 80);
            // Added after binding, so the child's parent link is set by Oslo's own collection.
            tree.Nodes[0].Nodes.Add(new Node("Center"));

            AccessibleObject accessible = tree.AccessibilityObject;
            Assert.IsType<AdvTree.AdvTreeAccessibleObject>(accessible);
            Assert.Equal("Cities", accessible.Name);
            Assert.Equal(AccessibleRole.Outline, accessible.Role);
            // The accessible bounds are expected in screen coordinates.
            Assert.Equal(form.RectangleToScreen(tree.Bounds), accessible.Bounds);
            Assert.Equal(2, accessible.GetChildCount());
            AccessibleObject oslo = accessible.GetChild(0);
            Assert.Equal("Oslo", oslo.Name);
            Assert.Equal(AccessibleRole.OutlineItem, oslo.Role);
            // Identity holds because the node's Parent returns the tree's cached accessibility
            // object.
            Assert.Same(accessible, oslo.Parent);
            Assert.Equal(1, oslo.GetChildCount());
            Assert.Equal("Center", oslo.GetChild(0).Name);
            Assert.Same(oslo, oslo.GetChild(0).Parent);

            tree.Dispose();
            // After Dispose the same accessible object is expected to report an empty name and no
            // children.
            Assert.Equal("", accessible.Name);
            Assert.Equal(0, accessible.GetChildCount());
        }
    }
}
