/*
 * Converts an untyped value into another object under ImportOptions.
 */
using System;
namespace SqlFunctions
{
	internal interface IValueConverter2
	{
		object Convert(object value, ImportOptions options);
	}
}
