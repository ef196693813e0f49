/*
 * Expandable converter that shows a component's properties in the order of the provider's property
 * definitions, unless the hosting PropertyGrid is set to alphabetical sort. The ordered names are
 * built once and kept in a static array shared by all instances.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Data.Common;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using MongoDbProvider;
namespace System.Data.CData.MongoDB {
  [PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
  [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
  public class MongoDBConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    
    public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context) {
      return true;
    }

    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, Object value, Attribute[] attributes) {
      System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(value, attributes);
      // The editor service is reached as a Control only when hosted in a grid, and its Parent is
      // checked for the PropertyGrid whose sort mode decides.
      System.Windows.Forms.Control ctl = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      if (ctl != null && ctl.Parent is System.Windows.Forms.PropertyGrid) {
        if (((System.Windows.Forms.PropertyGrid)ctl.Parent).PropertySort == System.Windows.Forms.PropertySort.Alphabetical) {
          return props;
        }
      }
      // Named properties come first in the stored order; any others follow in the collection's
      // default order.
      return props.Sort(GetStoredProperties());
    }

    /// <summary>
    /// Filled lazily without a lock, so concurrent first calls may each build the array and the
    /// last assignment wins.
    /// </summary>
    private static String[] PROPERTIES = null;

    private static String[] GetStoredProperties() {
      if (PROPERTIES == null) {
        // Names are copied in the order the definitions are returned, which becomes the display
        // order.
        ConnectionProperty[] propInfos = MongoDbConnection2.ParseProviderDefinitions(null);
        String[] names = new String[propInfos.Length];
        for (int i = 0; i < names.Length; i++) {
          names[i] = propInfos[i].Name;
        }
        PROPERTIES = names;
      }
      return PROPERTIES;
    }
  }
}
