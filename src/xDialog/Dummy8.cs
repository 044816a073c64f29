/*
 * Declares an empty class carrying an empty DesignerCategory attribute.
 */
using System.ComponentModel;

namespace Enable_Tool_NG.xDialog
{
    [DesignerCategory("")]
    class Dummy8
    {
    }
}
