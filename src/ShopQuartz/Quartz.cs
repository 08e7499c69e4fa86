/*
 * Holds one shop product entry: its transform, text labels, price, purchase flag and button. Setup
 * fills the labels found under the transform, and SetPurchaseFlag mirrors the flag onto the
 * button.
 */
using System;
using UnityEngine;

namespace ShopQuartz
{
	[Serializable]
	public class Quartz
	{
		private int m_No;
		public Transform m_Transform;
		private UILabel m_LabelQuartz;
		private UILabel m_LabelPrice;
		private UILabel m_LabelText;
		public int m_PriceTemp;
		public bool m_Purchase;
		public BtnShopProduct m_BtnObj;

		private void Setup(int no, Transform trans, string name, int price, int count)
		{
			m_No = no;
			m_Transform = trans;
			// Labels are matched by exact name. Any label with another name is ignored, and a
			// missing one leaves its field null. Price and count are written as decimal text.
			UILabel[] labels = trans.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < labels.Length; i++)
			{
				if (labels[i].name == "Label_quartz")
				{
					m_LabelQuartz = labels[i];
					m_LabelQuartz.text = name;
				}
				else if (labels[i].name == "Label_price")
				{
					m_LabelPrice = labels[i];
					m_LabelPrice.text = string.Empty + price;
				}
				else if (labels[i].name == "Label_text")
				{
					m_LabelText = labels[i];
					m_LabelText.text = string.Empty + count;
				}
			}
		}

		public void SetPurchaseFlag(bool purchase)
		{
			// Needs m_BtnObj to be assigned before this call.
			m_Purchase = purchase;
			m_BtnObj.SetPurchaseFlag(m_Purchase);
		}
	}
}
