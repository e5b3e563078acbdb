/*
 * Holds the sprite and the text meshes that display one goal.
 */
using UnityEngine;

public class GoalItem : NorvitiaMonoBehaviour {
	
	public tk2dBaseSprite spriteObtained;
	public tk2dTextMesh textGoalDescription;
	public tk2dTextMesh textGoalReward;
	public tk2dTextMesh textGoalProgress;
	
}
