/*
 * Holds a list of color strings that starts empty, with no load or save logic of its own.
 */
using System.Collections.Generic;

using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientSectionShading 
	{
		public List<string> Colors = new List<string>();

		public ClientSectionShading()
		{
		}
	}
}
