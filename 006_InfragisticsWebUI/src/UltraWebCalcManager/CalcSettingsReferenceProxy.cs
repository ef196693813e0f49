/*
 * Connects one control property, described by a CalcSettings, to the calculation engine as a
 * single named reference. Without a formula, reading Value pulls the live property value, passes
 * it through the ParseValue event or a TreatAsType conversion, and wraps it. With a formula, the
 * engine assigns results through the Value setter, and SetPropertyValue passes them through the
 * FormatValue event and a chain of conversions into the property. Any failure, such as a missing
 * property, a failed conversion or an error result, is reported through RaiseFormulaError, and its
 * display text is kept in lastErrorMessage.
 */
using System;
using System.Text;
using Infragistics.WebUI.Shared;
using System.ComponentModel;
using Infragistics.WebUI.CalcEngine;
using System.Reflection;
using System.Web.UI;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	#region CalcSettingsReferenceProxy

	internal class CalcSettingsReferenceProxy : UltraCalcReferenceProxyBase
	{
		/// <summary>
		/// The settings object this proxy reads and writes. Its control field can be filled in
		/// lazily by SetPropertyValue.
		/// </summary>
		private CalcSettings calcSettings;
		/// <summary>
		/// Cached result. It is returned by the getter only when a formula is set, and it is
		/// replaced on each engine write.
		/// </summary>
		private UltraCalcValue		calcValue;
		/// <summary>
		/// The most recent error value, whether from a missing property, a failed conversion or an
		/// error result. It is cleared on a successful write.
		/// </summary>
		private UltraCalcErrorValue lastUltraCalcErrorValue;
		/// <summary>
		/// Captured once in the constructor, so ElementName and AbsoluteName keep the alias that
		/// was current when the proxy was built.
		/// </summary>
		private string lastValidAliasResolved;
		private bool isInSetValue;
		/// <summary>
		/// Display text returned by the last RaiseFormulaError call. It is reset to null at the
		/// start of each property read and after a successful write.
		/// </summary>
		internal object lastErrorMessage;
			
		public CalcSettingsReferenceProxy(IUltraCalcManager calcManager, Control control, CalcSettings calcSettings)
			:
			base(calcManager)
		{
			calcValue = base.Value;
			this.calcSettings = calcSettings;
			lastValidAliasResolved = this.calcSettings.AliasResolved;
		}

		public override string ElementName
		{
			get { return lastValidAliasResolved; }
		}
		/// <summary>
		/// True only while the Value setter is pushing a result into the control.
		/// </summary>
		internal bool IsInSetValue
		{
			get { return isInSetValue; }
		}

		public override UltraCalcValue Value
		{
			get
			{
				// A missing property short-circuits to an error value. VerifyPropertyExists has
				// already raised the error event.
				if (false == VerifyPropertyExists())
				{
					return new UltraCalcValue(lastUltraCalcErrorValue);
				}
				// No formula means the reference is an input: its value comes from the control on
				// every read rather than from the cache.
				if (calcSettings.Formula == null || calcSettings.Formula.Length == 0)
				{
					object value = GetPropertyValue();

					if (this.calcSettings != null)
					{
						UltraWebCalcManager calcManager = calcSettings.calcManager as UltraWebCalcManager;
						if (calcManager != null)
						{
							ParseValueEventArgs pe = new ParseValueEventArgs(calcSettings.control, value);

							calcManager.FireEvent(
								CalcManagerEventIds.ParseValue,
								pe
							);

							// A handled ParseValue event fully replaces the conversion step. Its
							// value is used as is.
							if (pe.Handled)
							{
								value = pe.Value;
							}
							else
							{
								try
								{
									// For example, with TreatAsType double, a Text of "12.5"
									// becomes 12.5, while "abc" throws and is turned into a
									// Reference error below.
									value = ConvertToTreatAsType(value);
								}
								catch (Exception err)
								{
									if (this.calcSettings.calcManager != null)
									{
										string message = err.Message;
										this.lastUltraCalcErrorValue = new UltraCalcErrorValue(UltraCalcErrorCode.Reference, message);

										FormulaCalculationErrorEventArgs fceErrorResult = calcSettings.calcManager.RaiseFormulaError(this, this.calcSettings.ErrorValue, this.lastUltraCalcErrorValue, null);
										this.lastErrorMessage = fceErrorResult.ErrorDisplayText;
										return new UltraCalcValue(lastUltraCalcErrorValue);
									}
								}
							}
						}
					}

					return new UltraCalcValue(value);
				}
				// A formula is present, so the engine owns the value and the last result it
				// assigned is returned.
				return calcValue;
			}
			set
			{
				// The previous flag is saved and restored in finally, so a nested set does not
				// clear an outer one, and an exception does not leave the flag stuck at true.
				bool oldVal = this.isInSetValue;
				this.isInSetValue = true;

				try
				{
					this.calcValue = value;
					this.SetPropertyValue(this.calcValue);
				}
				finally
				{
					this.isInSetValue = oldVal;
				}
			}
		}


		public override object Context
		{
			get
			{
				return this.calcSettings.control;
			}
		}

		/// <summary>
		/// Reads the bound property through TypeDescriptor. It throws InvalidOperationException
		/// when there is no control or no matching property.
		/// </summary>
		private object GetPropertyValue()
		{
			this.lastErrorMessage = null;

			if (this.calcSettings.control == null)
				throw new InvalidOperationException(SR.GetString("LE_CannotReadPropertyWoControl", new object[] { calcSettings.Key == null ? "(null)" : calcSettings.Key }));

			PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(this.calcSettings.control);
			
			string propName = this.calcSettings.PropertyName;

			// If there is no PropertyName specified then we try to find a property in the order of "Text" and "Value".
			// This is so that programmer doesn't have to specify Control/PropertyName in the Settings when they 
			// just want to get values from controls such as WebTextEdit or WebNumericEdit.
			//
			bool useDefaultPropertyName = false;
			if ( null == propName || 0 == propName.Length )
			{
				useDefaultPropertyName = true;
				propName = "Text";
			}

			PropertyDescriptor prop = coll[ propName ];

			// The fallback to "Value" applies only when no PropertyName was given. An explicit but
			// unknown name is not retried.
			if ( useDefaultPropertyName && null == prop )
			{
				propName = "Value";
				prop = coll[ propName ];
			}

			if ( null == prop )
				throw new InvalidOperationException(SR.GetString("LE_PropertyNameNotFoundRead", new object[] { propName == null ? "(null)" : propName }));

			return prop.GetValue(this.calcSettings.Control);
		}

		/// <summary>
		/// Pushes a calculated result into the control property. Exceptions from the conversion
		/// attempts are swallowed, but a missing control or property still throws.
		/// </summary>
		internal void SetPropertyValue(UltraCalcValue newCalcValue)
		{
			// If no control is bound yet, it is looked up on the page by Key and stored for later
			// reads and writes.
			if ( null == this.calcSettings.control )
			{
				UltraWebCalcManager ucm = this.calcSettings.calcManager as UltraWebCalcManager;

				if ( null != ucm && null != this.calcSettings.Key )
				{
					Control c = ucm.Page.FindControl( this.calcSettings.Key );

					if ( null != c )
						this.calcSettings.control = c;
				}
			}

			if (false == VerifyPropertyExists())
			{
				return;
			}
			object value = newCalcValue.Value;
			// An error result is reported, and the ErrorValue returned by the event handler is
			// written to the property in its place.
			if (value is UltraCalcErrorValue)
			{
				lastUltraCalcErrorValue = (UltraCalcErrorValue)value;
				FormulaCalculationErrorEventArgs fceErrorResult = calcSettings.calcManager.RaiseFormulaError(this, this.calcSettings.ErrorValue, lastUltraCalcErrorValue, null);
				this.lastErrorMessage = fceErrorResult.ErrorDisplayText;

				value = fceErrorResult.ErrorValue;
			}
			else
			{
				this.lastUltraCalcErrorValue = null;
				// A message from a formula syntax error is kept even when a value arrives.
				if (HasFormulaSyntaxError == false)
					this.lastErrorMessage = null;
			}

			if (this.calcSettings != null)
			{
				string propName = this.calcSettings.PropertyName;
				if (this.calcSettings.control == null)
					throw new InvalidOperationException(SR.GetString("LE_CannotReadPropertyWoControl", new object[] { calcSettings.Key == null ? "(null)" : calcSettings.Key }));

				PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(this.calcSettings.control);

				// If there is no PropertyName specified then we try to find a property in the order of "Text" and "Value".
				// This is so that programmer doesn't have to specify Control/PropertyName in the Settings when they 
				// just want to get values from controls such as WebTextEdit or WebNumericEdit.
				//
				bool useDefaultPropertyName = false;
				if ( null == propName || 0 == propName.Length )
				{
					useDefaultPropertyName = true;
					propName = "Text";
				}

				PropertyDescriptor prop = coll[ propName ];

				if ( useDefaultPropertyName && null == prop )
				{
					propName = "Value";
					prop = coll[ propName ];
				}

				if (prop != null)
				{
					UltraWebCalcManager calcManager = this.calcSettings.CalcManager as UltraWebCalcManager;

					if ( null != calcManager )
					{
						// The handler receives the target property type and the raw calc value,
						// and may replace the value that will be written.
						FormatValueEventArgs fve = new FormatValueEventArgs(
							calcSettings.control,
							value,
							prop.PropertyType, newCalcValue );
						
						calcManager.FireEvent(
							CalcManagerEventIds.FormatValue,
							fve
							);
						value = fve.Value;
					}


					try
					{
						// The PropertyType can theoretically be "object" type which can encapsulate
						// any type so in that case simply set the object.
						//
						if ( prop.PropertyType == typeof( object ) )
						{
							prop.SetValue( this.calcSettings.Control, value );

							return;
						}
					}
					catch {}


					object convertedValue = null;
					try
					{
						// Each conversion step only writes and returns when it changed the value.
						// Otherwise the next step is tried, ending with a raw assignment. For
						// example, a double 5 bound to a string property becomes "5" here.
						if (prop.Converter.CanConvertTo(prop.PropertyType))
						{
							convertedValue = prop.Converter.ConvertTo(value, prop.PropertyType);
							if (false == Object.Equals(value, convertedValue))
							{
								prop.SetValue(this.calcSettings.Control, convertedValue);
								return;
							}
						}
					}
					catch {}

					try
					{
						if (value is IConvertible)
						{
							convertedValue = Convert.ChangeType(value, prop.PropertyType);
							if (false == Object.Equals(value, convertedValue))
							{
								prop.SetValue(this.calcSettings.Control, convertedValue);
								return;
							}
						}
					}
					catch {}

					try
					{
						if ( prop.PropertyType != typeof( object ) )
							prop.SetValue(this.calcSettings.Control, value);
					}
					catch {}
				}
				else
				{
					throw new InvalidOperationException(SR.GetString("LE_PropertyNameNotFoundWrite", new object[] { propName }));
				}
			}
		}
		/// <summary>
		/// Returns false when the settings report that the property is missing. An error is raised
		/// only when the manager is an UltraWebCalcManager.
		/// </summary>
		private bool VerifyPropertyExists()
		{
			if (calcSettings.DoesPropertyExist(calcSettings.PropertyName))
			{
				return true;
			}
			UltraWebCalcManager ucm = this.calcSettings.calcManager as UltraWebCalcManager;

			if (ucm != null)
			{
				string message = SR.GetString("CalcSettingsPropertyName_Not_Set");
				this.lastUltraCalcErrorValue = new UltraCalcErrorValue(UltraCalcErrorCode.Reference, message);
				FormulaCalculationErrorEventArgs fceErrorResult = calcSettings.calcManager.RaiseFormulaError(this, this.calcSettings.ErrorValue, this.lastUltraCalcErrorValue, null);
				this.lastErrorMessage = fceErrorResult.ErrorDisplayText;
			}

			return false;
		}
		
		/// <summary>
		/// Returns the value unchanged when TreatAsType is null, is object, or already matches.
		/// Otherwise it converts with the invariant culture. A null value with a real target type
		/// throws here, and the getter turns that into a Reference error.
		/// </summary>
		private object ConvertToTreatAsType(object originalValue)
		{
			Type tType = calcSettings.TreatAsType;
			if (tType == null ||		// if null just return the original value
				tType == typeof(object) ||	// If the type is Object we don't want to do anything
				originalValue.GetType() == tType)	// If the types are the same there is no need to do a conversion
			{
				return originalValue;
			}
			// The result depends on the culture. Pass CultureInfo.InvariantCulture.
			// 
			return Convert.ChangeType( originalValue, tType, System.Globalization.CultureInfo.InvariantCulture );
		}
	}

	#endregion // CalcSettingsReferenceProxy
}
