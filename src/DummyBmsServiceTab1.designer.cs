using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Enable_Tool_NG
{
    // dummy class to have something in the same namespace declared in the Main_Tab_BMS.Designer.cs
    [System.ComponentModel.DesignerCategory("")]
    class DummyBmsServiceTab1
    {
    }
}
