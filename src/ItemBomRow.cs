namespace Ixsato.EVVETIA.Common4VLT
{
	using System;
	using Autodesk.Connectivity.WebServices;

	/// <summary>
	///Reprezentace řádku BOM
	/// </summary>
	public class ItemBomRow
	{
		private Item mItem;
		private string mPos;
		private double mQty;
		private string mUom;

		/// <summary>
		/// Constructor for item BOM row
		/// </summary>
		/// <param name="item"></param>
		public ItemBomRow(Item item)
		{
			if (item == null)
			{
                throw new Exception(MyResources.ItemBomRowConstructorDoesNotHaveParameter);
			}
			this.Item = item;
			this.Pos = String.Empty;
			this.Qty = 0;
			this.Uom = String.Empty;
		}

		/// <summary>
		/// Item na řádku BOM
		/// </summary>
		public Item Item
		{
			get { return this.mItem; }
			private set { this.mItem = value; }
		}

		/// <summary>
		/// BOM pozice
		/// </summary>
		public string Pos
		{
			get { return this.mPos; }
			set { this.mPos = value; }
		}

		/// <summary>
		/// Množsví na pozici
		/// </summary>
		public double Qty
		{
			get { return this.mQty; }
			set { this.mQty = value; }
		}

		/// <summary>
		/// Měrná jednotka pro množství
		/// </summary>
		public string Uom
		{
			get { return this.mUom; }
			set { this.mUom = value; }
		}
	}
}
