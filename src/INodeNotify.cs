namespace RentaZo.AdvTree
{
    /// <summary>
    /// Marks a control that holds nodes.
    /// </summary>
    public interface INodeNotify
    {
    }
}
