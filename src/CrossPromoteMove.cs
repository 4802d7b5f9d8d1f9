/*
 * CrossPromote variant whose reward adds hintsForReward hints and refreshes the in-game screen if
 * it is showing; the reward always succeeds, and the available count is just rewardsLeft.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using IDictionary = System.Collections.IDictionary;

public class CrossPromoteMove : CrossPromote {
	public int hintsForReward{ get{ return ( int ) UVUtil.ToLong( gameSettings[ "hintsForReward" ] ); } }
	
	public override int GetNumberOfRewardsAvailable (){
		return rewardsLeft;
	}
	
	public override bool GiveReward (){
		ServerData.instance.SetHints( ServerData.instance.GetHints() + hintsForReward );
		if( InGameScreen.GetInstance().isShowing ){
			InGameScreen.GetInstance().UpdateVisual();
		}
		return true;
	}
}
