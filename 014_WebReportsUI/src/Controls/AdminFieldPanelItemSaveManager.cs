/*
 * Applies field panel item edits and deletions to the session's setup data and saves it. SaveData
 * updates the item found under each parcel's OrigId or adds a new one, and turns image values into
 * embedded images through GetImageFn. It then saves once and returns JSON for the updated items,
 * while DeleteData removes an item or throws a warning.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	//	****************************************************************
	public class AdminFieldPanelItemSaveManager
	{
		/// <summary>
		/// Captures the text after "f=" in a WrImageResource.axd URL, up to the first quote or
		/// '&amp;'; in WrImageResource.axd?x=1&amp;f=AB12" the value is "AB12".
		/// </summary>
		private static Regex ImageRegex = new Regex("WrImageResource\\.axd.+?f=(?<value>.+?)['\"&]", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		private PageInfo pageInfo;

		//	---------------------------------------------------------
		public AdminFieldPanelItemSaveManager(PageInfo pageInfo)
		{
			this.pageInfo = pageInfo;
		}

		//	---------------------------------------------------------
		public String SaveData(AdminFieldPanelItemParcelList FieldPanelItemList)
		{
			FieldPanelItemCollection FieldPanelItems = pageInfo.SetupData.FieldPanelItems;
			var returnInfo = new List<FieldPanelItemReturnInfo>();
			foreach (var parcel in FieldPanelItemList.parcels)
			{
				
				var FieldPanelItem = FieldPanelItems.GetFieldPanelItem(parcel.OrigId);
				if (FieldPanelItem != null)
				{
					FieldPanelItem.Id = parcel.Id;
					// Enum.Parse ignores case and throws if the string names no
					// wrFieldPanelItemType member.
					FieldPanelItem.Type = (wrFieldPanelItemType)Enum.Parse(typeof(wrFieldPanelItemType), parcel.Type, ignoreCase: true);
					if (FieldPanelItem.Type == wrFieldPanelItemType.Image)
					{
						FieldPanelItem.Value = Base64Encoding.CreateEmbeddedImage(GetImageFn(parcel.Value));
					}
					else
					{
						FieldPanelItem.Value = parcel.Value;
					}
					// Only updated items get a return entry; new items are added without one.
					returnInfo.Add(new FieldPanelItemReturnInfo(FieldPanelItem));
				}
				else
				{
					FieldPanelItem = new FieldPanelItem();
					FieldPanelItem.Id = parcel.Id;
					FieldPanelItem.Type = (wrFieldPanelItemType)Enum.Parse(typeof(wrFieldPanelItemType), parcel.Type, ignoreCase: true);
					if (FieldPanelItem.Type == wrFieldPanelItemType.Image)
					{
						FieldPanelItem.Value = Base64Encoding.CreateEmbeddedImage(GetImageFn(parcel.Value));
					}
					else
					{
						FieldPanelItem.Value = parcel.Value;
					}
					FieldPanelItems.Add(FieldPanelItem);
				}
			}

			// One save covers all parcels.
			pageInfo.SetupData.SaveAdminData();

			return Json.Serialize(returnInfo, false, Json.Encoding.XmlUTF8);
		}

		//	---------------------------------------------------------
		public void DeleteData(String FieldPanelItemId)
		{
			FieldPanelItemCollection FieldPanelItems = pageInfo.SetupData.FieldPanelItems;

			FieldPanelItem item = FieldPanelItems.GetFieldPanelItem(FieldPanelItemId);

			if (item != null)
			{
				FieldPanelItems.Remove(item);
			}
			else
			{
				throw new WrUserMessage("Delete error", WrUserMessageType.Warning);
			}

			pageInfo.SetupData.SaveAdminData();
		}

		//	---------------------------------------------------------
		private String GetImageFn(String text)
		{
			MatchCollection matches = ImageRegex.Matches(text);
			// No match, or more than one, gives "", which is then passed to CreateEmbeddedImage.
			if (matches.Count != 1)
				return "";

			// The captured value is decrypted into a file name under the temp path.
			var val = SymmetricCryptography.DecryptData(matches[0].Groups["value"].Value, true);
			// The temp path has no trailing separator: joined, so that the uploaded image is found and embedded
			return Utilities.CombinePath(pageInfo.SetupData.TempPath, val);
		}

		//	****************************************************************
		public class FieldPanelItemReturnInfo
		{
			//	---------------------------------------------------------
			public String Type;
			public String Id;

			//	---------------------------------------------------------
			public FieldPanelItemReturnInfo(FieldPanelItem option)
			{
				this.Type = option.Type.ToString();
				Id = option.Id;
			}
		}
	}
}
