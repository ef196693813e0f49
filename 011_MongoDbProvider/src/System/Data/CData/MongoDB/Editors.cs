/*
 * Property-grid editors that open a standard file or folder dialog and return the chosen path,
 * plus two property attributes: CandidateValueAttribute carries a comma-separated list that the
 * connection-string converter turns into drop-down values, and MyBrowsableAttribute holds one
 * settable integer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace System.Data.CData.MongoDB {
  #region INDEX file_editors
  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // Modal makes the grid show an ellipsis button that calls EditValue.
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      OpenFileDialog dia = new OpenFileDialog();
      // Allows typing the name of a file that does not exist yet.
      dia.CheckFileExists = false;
      DialogResult res = dia.ShowDialog();
      if (res == DialogResult.OK) {
        return dia.FileName;
      } else {
        // A cancelled dialog keeps the current value unchanged.
        return value;
      }
    }
  }

  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      FolderBrowserDialog dia = new FolderBrowserDialog();
      DialogResult res = dia.ShowDialog();
      if (res == DialogResult.OK) {
        return dia.SelectedPath;
      } else {
        return value;
      }
    }
  }

  #endregion

  #region INDEX Attributes
  /// <summary>
  /// At most one per property and not inherited by overriding properties.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    private string _value;
    public string Value { get { return _value; } }

    public CandidateValueAttribute(string value) {
      this._value = value;
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    public MyBrowsableAttribute()  {

    }

    /// <summary>
    /// Settable so it can be given as a named argument when the attribute is applied.
    /// </summary>
    private int namedInt;
    public int NamedInt {
        get { return this.namedInt; }
        set { this.namedInt = value; }
    }
  }
  #endregion
}
