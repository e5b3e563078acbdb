/*
 * Lists every goal with its description, star reward, progress and whether it has been reached.
 * It is opened from the game and goes back to it.
 */
using UnityEngine;
using System.Collections.Generic;
using Norvitia;

public class MenuGoals : MenuBaseBehavior
{
	public Transform prefabGoalItem;
	public Transform transGoalList;
	public float itemHeight = 90f;

	/// <summary>
	/// An open message box is closed first, and the screen stays open; only a second back press
	/// returns to gameplay.
	/// </summary>
	public override void OnBackButtonPressed()
	{
		if (Globals.messageBoxBehavior.isActive)
		{
			Globals.messageBoxBehavior.Hide();
			return;
		}
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Goals, MenuAdminBehavior.MenuType.Gameplay);
	}

	public override void OnMenuButtonPressed()
	{
	}

	void ButtonBack()
	{
		OnBackButtonPressed();
	}

	/// <summary>
	/// A row is built for a goal only the first time and is kept on goal.goalItem. Later openings
	/// reuse the rows and only refresh their texts and the obtained mark.
	/// </summary>
	public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		List<Goal> goals = Globals.goalBehavior.goals;
		for (int i = 0; i < goals.Count; i++)
		{
			Goal goal = goals[i];
			if (goal.goalItem == null)
			{
				Transform item = Instantiate(prefabGoalItem) as Transform;
				item.parent = transGoalList;
				item.localScale = Vector3.one;
				// Rows stack downward by itemHeight, so with the default of 90, goal 2 sits at y =
				// -180.
				item.localPosition = new Vector3(0, -i * itemHeight, 0);
				goal.goalItem = item.GetComponent<GoalItem>();
			}

			GoalItem goalItem = goal.goalItem;
			// Each '#' in the description becomes the target value; "Win # games" with a target of
			// 5 reads "Win 5 games". Each Commit makes its mesh show the new text.
			goalItem.textGoalDescription.text = goal.description.Replace("#", goal.goalValue.ToString());
			goalItem.textGoalDescription.Commit();
			goalItem.textGoalReward.text = goal.starReward.ToString();
			goalItem.textGoalReward.Commit();
			if (goal.showProgress && !goal.obtained)
			{
				// Progress is capped at the target, so 7 against a target of 5 shows "5/5". It is
				// blank once the goal is obtained or when showProgress is off.
				goalItem.textGoalProgress.text = System.Math.Min(goal.progress, goal.goalValue) + "/" + goal.goalValue;
			}
			else
			{
				goalItem.textGoalProgress.text = string.Empty;
			}
			goalItem.textGoalProgress.Commit();
			goalItem.spriteObtained.gameObject.SetActive(goal.obtained);
		}
	}
}
