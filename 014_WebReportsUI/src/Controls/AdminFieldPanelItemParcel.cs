/*
 * Data the client sends when saving field panel items; OrigId is the id an item had before editing
 * and is used to find it.
 */
using System.Collections.Generic;

namespace WebReports.UI.Controls
{
	//	***************************************************************
	public class AdminFieldPanelItemParcel
	{
		//	---------------------------------------------------------
		public string Id;
		public string Type;
		public string Value;
		public string OrigId;
		
		
	}
	public class AdminFieldPanelItemParcelList
	{
		public List<AdminFieldPanelItemParcel> parcels;
	}

}
