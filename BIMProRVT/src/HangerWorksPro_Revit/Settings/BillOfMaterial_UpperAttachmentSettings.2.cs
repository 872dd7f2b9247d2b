/*
 * Pairs an upper attachment name with its quantity for a bill-of-material row, shows both as tab
 * items, and compares instances by both values.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace HangerWorksPro_Revit.Settings
{
	public class BillOfMaterial_UpperAttachmentSettings: HangerManagerCountable, IPropertiesParsable
	{
		public string UpperAttachment{get;set;}

		/// <summary>
		/// Quantity and name are set at construction, and there is no parameterless constructor, so
		/// callers must supply both.
		/// </summary>
		public BillOfMaterial_UpperAttachmentSettings(int quantity, string upperAttachment):base(quantity)
		{
			this.UpperAttachment = upperAttachment;
		}

		public IEnumerable<TabItem> GetValues()
		{
			return new List<TabItem>(){
				new TabItem("Upper Attachment Quantity",Quantity,false,11),
				new TabItem("Upper Attachment",UpperAttachment,false,11),
			};
		}

		public override bool Equals(object obj){
			var o = obj as BillOfMaterial_UpperAttachmentSettings;

			if(o == null) return false;

			return Quantity.Equals(o.Quantity) && string.Equals(UpperAttachment,o.UpperAttachment);
		}

		public override int GetHashCode(){
			unchecked
			{
				int hash = 19;

				// When UpperAttachment is null the whole expression is null, so the hash falls
				// back to 0.
				return (((hash * 23) + Quantity.GetHashCode()) ^ ((hash * 23) + UpperAttachment?.GetHashCode())) ?? 0;
			}
		}
	}	
}
