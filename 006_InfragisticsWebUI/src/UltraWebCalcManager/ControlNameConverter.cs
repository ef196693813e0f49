using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// ControlNameConverter class
	/// </summary>
	public sealed class ControlNameConverter : TypeConverter
	{
	    /// <summary>
		/// Methods to get standard values from the component. 
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{			
			// Returns null unless the instance is a sited component in a container, which in
			// practice means design time.
			IComponent component = context.Instance as IComponent;
			if ( component != null )
			{
				ISite site = component.Site;
				IContainer container = site != null ? site.Container : null;
				if ( container != null )
				{
					ArrayList al = new ArrayList( );
					foreach ( IComponent c in container.Components )
					{
						// The calc manager itself is left out, as it cannot be a formula target.
						if ( c is UltraWebCalcManager )
						    continue;

						// Site names are used as control names; components without a site are
						// skipped.
						if ( c.Site != null )
							al.Add( c.Site.Name );
					}

					al.Sort( );

					object[] names = al.ToArray();

					return new StandardValuesCollection( names );
				}
			}

			return null;
		}

		/// <summary>
		/// Overloaded. Indicates whether this converter can convert an object of the given type to the type of this converter, using the context.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
		{			
			return ( type == typeof( String ) );			
		}

		/// <summary>
		/// Overloaded. Converts the given value object to a control name using the context and culture information.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{			
			// Null becomes an empty string, not null, so a control can be cleared by name.
			if (value == null)
				return string.Empty;

			if ( value.GetType( ) == typeof( String ) )
				return (string)value;

			return base.ConvertFrom( context, info, value );
		}

		/// <summary>
		/// Method to determine if the control only Contact the public members from the list of associated collections. (not editable)
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Not exclusive: names outside the list may be typed in.
			return false;
		}

		/// <summary>
		/// Overloaded. Method to determine if the control support its public members. (editable)
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{		
			return true;
		}
	}
}
