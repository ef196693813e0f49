/*
 * Declares a public class with no fields or methods, built through an empty parameterless
 * constructor.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design.Behavior;
using System.Runtime.CompilerServices;

namespace WebReports.ClientScripts
{
    public class AssemblyResource
    {
        public AssemblyResource() { }
    }
}
