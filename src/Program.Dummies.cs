/*
 * Declares seven empty classes, each holding only a public parameterless constructor and each
 * tagged with DesignerCategory set to an empty string; none has fields, methods or state.
 */
using System.ComponentModel;

namespace Enable_Tool_NG
{
    [DesignerCategory("")]
    class Dummy
    {
        public Dummy()
        {
        }
    }
    [DesignerCategory("")]
    class Dummy2
    {
        public Dummy2()
        {
        }
    }
    [DesignerCategory("")]
    class Dummy3
    {
        public Dummy3()
        {
        }
    }
    [DesignerCategory("")]
    class Dummy4
    {
        public Dummy4()
        {
        }
    }
    [DesignerCategory("")]
    class Dummy7
    {
        public Dummy7()
        {
        }
    }
    [DesignerCategory("")]
    class Dummy8
    {
        public Dummy8()
        {
        }
    }
    [DesignerCategory("")]
    class Dummy9
    {
        public Dummy9()
        {
        }
    }
}
