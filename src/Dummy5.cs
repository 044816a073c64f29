/*
 * Empty class whose only member is a parameterless constructor; it holds no state.
 */
namespace Enable_Tool_NG
{
    [System.ComponentModel.DesignerCategory("")]
    class Dummy5
    {
        public Dummy5()
        {
        }
    }
}
