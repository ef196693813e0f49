using System;
using System.Globalization;
using System.ComponentModel;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// Class providing a TypeConverter so that properties of type CalcSettings can be converted to other types.
	/// </summary>
	public sealed class CalcSettingsConverter : ExpandableObjectConverter
	{

		/// <summary>
		/// Overloaded.  Indicaties whether this converter can convert an object to the given destination type using the context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="destinationType">A Type that represents the type to convert the value to.</param>
		/// <returns>Flag indicating whether the converter can convert the object to the specified type.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Delegates fully to ExpandableObjectConverter; in the property grid, properties of
			// this type expand into their members.
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Overloaded.  Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The Object to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,object value, Type destinationType)
		{
			return base.ConvertTo( context, culture, value, destinationType);
		}
	}

}
