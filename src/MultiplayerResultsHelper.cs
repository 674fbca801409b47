/*
 * Forwards a stage name to FinalResultsController.sInst.MP_AnimStage.
 */
using UnityEngine;

public class MultiplayerResultsHelper : MonoBehaviour {
		
		public void AnimStage(string stage)
		{
				FinalResultsController.sInst.MP_AnimStage(stage);
		}
}
