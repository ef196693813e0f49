/*
 * Tags tree nodes: Branch for function calls, Leaf for values.
 */
namespace Infragistics.WebUI.UltraWebCalcManager
{
    public enum TreeNodeType : int
    {
        Branch = 0,
        Leaf = 1,
    }
}
