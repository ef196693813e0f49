/*
 * Converter that passes string values through unchanged and offers a drop-down list taken from the
 * CandidateValueAttribute on the property being edited, falling back to the base behaviour when
 * the property has none.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
namespace System.Data.CData.MongoDB {
  /// <summary>
  /// Callers and subclasses must hold full trust.
  /// </summary>
  [PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
  [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
  public class MongoDBConnectionStringBuilderConverter : TypeConverter {

    public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destType) {
      // Claims every type, but ConvertTo and ConvertFrom return null for anything that is not
      // already a string.
      return true;
    }

    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type srcType) {
      return true;
    }

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
      return value as System.String;
    }

    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
      return value as System.String;
    }

    public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {

      // Dereferences context.PropertyDescriptor, so a null context or descriptor throws here.
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];

      if (attr != null) {
        String csvValue = attr.Value;
        // Splits on commas without trimming, so "a,b" gives "a" and "b" while "a, b" gives "a" and
        // " b".
        return new TypeConverter.StandardValuesCollection(csvValue.Split(new char[] { ',' }));
      }

      return base.GetStandardValues(context);
    }
  }
}
