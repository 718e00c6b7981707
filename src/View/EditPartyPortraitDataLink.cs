/*
 * Updates a portrait through the base link. It then shows the "sameBaseIdIcon" child when the
 * shown item's baseId is already in DeckProxy's deck table, and hides it otherwise.
 */
using UnityEngine;
using FC.UI;
using FC.DS;

namespace View
{
	public class EditPartyPortraitDataLink : UIDataLinkPortrait 
	{
		public EditPartyPortraitDataLink()
		{
		}
		
		public override void OnDataChanged(DataStore ds)
		{
			// The node is fetched lazily from the same object; without one, even the base update
			// is skipped.
			if(node_ == null)
			{
				node_ = this.gameObject.GetComponent<UINode>();
			}
			
			if(node_ == null){
				return;
			}
			
			base.OnDataChanged(ds);
			
			//重复款申请
			var icon = node_.GetUINode("sameBaseIdIcon");
			if(icon != null)
			{
				var data = ds.GetValue(dataPath_);
				
				// For data that is not a DeckItemVO, the icon keeps its previous visibility.
				if(data is DeckItemVO)
				{
					var vo = data as DeckItemVO;
					
					int baseId = vo.baseId;
					
					if(DeckProxy.GetInstance().BaseIdInTable(baseId))
					{
						icon.gameObject.SetActive(true);
					}
					else
					{
						icon.gameObject.SetActive(false);
					}
				}
			}
			
		}
	}
}
