// Puts an AdvTree on a form, binds a small list to it, selects a row and prints what it shows.
using System;
using System.Windows.Forms;
using RentaZo.AdvTree;

class City
{
    public int Id { get; set; }
    public string Name { get; set; }
}

static class Program
{
    static void Main()
    {
        using (Form form = new Form())
        {
            AdvTree tree = new AdvTree();
            tree.AccessibleName = "Cities";
            tree.DisplayMembers = "Name";
            tree.ValueMember = "Id";
            tree.DataSource = new[] { new City { Id = 1, Name = "Oslo" }, new City { Id = 2, Name = "Lima" } };
            form.Controls.Add(tree);
            form.Show();

            tree.SelectedIndex = 1;
            Console.WriteLine("SelectedValue: " + tree.SelectedValue);
            AccessibleObject accessible = tree.AccessibilityObject;
            Console.WriteLine("Tree: " + accessible.Name);
            for (int i = 0; i < accessible.GetChildCount(); i++)
                Console.WriteLine("  Node: " + accessible.GetChild(i).Name);
        }
    }
}
