/*
 * Tracks the game's achievements. Init builds a fixed list of Goal records and then loads their
 * saved state. ReportPuzzleWon raises progress on each goal that a finished puzzle counts toward,
 * and ProcessCompletedGoals adds each newly completed goal's star reward to the savegame score and
 * queues a banner. Star rewards then feed RegisterNewStars, which advances the star-count goals
 * and can chain further awards. The ProcessBanners coroutine shows queued banners one at a time by
 * sliding one shared transform in and out, and Awake must run before Init because it creates the
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoalBehavior : NorvitiaMonoBehaviour 
{
	/// <summary>
	/// Spot the banner slides to; its y plus 140 is where the banner starts and where it returns
	/// when hidden.
	/// </summary>
	public Transform transMoveBannerToPosition;
	public Transform transBannersToShow;
	public tk2dTextMesh textBannerDescription;

	public List<Goal> goals
	{
		get;
		private set;
	}
	
	/// <summary>
	/// True while a ProcessBanners chain is running, so RegisterNewBanner never starts a second
	/// chain.
	/// </summary>
	private bool isShowingBanners = false;
	/// <summary>
	/// First-in, first-out queue of pending banners; ProcessBanners always shows index 0 and
	/// removes it.
	/// </summary>
	private List<BannerToShow> bannersToShow = new List<BannerToShow>();
	/// <summary>
	/// Goals whose text ID reads "GET &lt;value&gt; STARS"; AddGoal fills this, and their progress
	/// follows stars earned rather than individual wins.
	/// </summary>
	private List<Goal> starGoals = new List<Goal>();
	
	private void Awake()
	{
		Norvitia.Globals.goalBehavior = this;
		goals = new List<Goal>();
	}
	
	// Use this for initialization
	public void Init() 
	{
#region NAMES
		// Each call passes internal ID, text ID, service ID, star reward and target value. A text
		// ID may contain its value's digits only where the "#" placeholder belongs, because
		// descriptions are looked up by replacing every occurrence of them. AddGoal never checks
		// for duplicates, so a second Init call appends every goal again.
		AddGoal(000,"WIN A PUZZLE","grp.se.winpuzzle",1,1);
		AddGoal(001,"WIN 3 9X9","grp.se.win3classic",2,3,true);
		AddGoal(002,"WIN 3 WORDOKU","grp.se.win3wordoku",2,3,true);
		AddGoal(003,"WIN 3 KILLER","grp.se.win3killer",2,3,true);
		AddGoal(004,"WIN 10 9X9","grp.se.win10classic",4,10,true);
		AddGoal(005,"WIN 10 6X6","grp.se.win10mini",4,10,true);
		AddGoal(006,"WIN 10 WORDOKU","grp.se.win10wordoku",4,10,true);
		AddGoal(007,"WIN 10 KILLER","grp.se.win10killer",4,10,true);
		AddGoal(008,"WIN 10 9X9 HARDEST","grp.se.win10classichardest",8,10,true);
		AddGoal(009,"WIN 10 6X6 HARDEST","grp.se.win10minihardest",8,10,true);
		AddGoal(010,"WIN 10 WORDOKU HARDEST","grp.se.win10wordokuhardest",8,10,true);
		AddGoal(011,"WIN 10 KILLER HARDEST","grp.se.win10killerhardest",8,10,true);
		AddGoal(012,"WIN 20 PUZZLES HARDEST","grp.se.win20hardest",6,20,true);
		AddGoal(013,"WIN 30 PUZZLES HARDEST","grp.se.win30hardest",8,30,true);
		
		AddGoal(014,"GET 2 STARS 5 LEVELS","grp.se.2stars5",5,5,true);
		AddGoal(015,"GET 2 STARS 10 LEVELS","grp.se.2stars10",8,10,true);
		AddGoal(016,"GET 2 STARS 25 LEVELS","grp.se.2stars25",10,25,true);
		AddGoal(017,"GET 2 STARS 50 LEVELS","grp.se.2stars50",15,50,true);
		AddGoal(018,"GET 2 STARS 75 LEVELS","grp.se.2stars75",20,75,true);
		AddGoal(019,"GET 2 STARS 100 LEVELS","grp.se.2stars100",25,100,true);
		AddGoal(020,"GET 2 STARS 150 LEVELS","grp.se.2stars150",30,150,true);
		AddGoal(021,"GET 2 STARS 200 LEVELS","grp.se.2stars200",35,200,true);
		AddGoal(022,"GET 2 STARS 500 LEVELS","grp.se.2stars500",40,500,true);
		AddGoal(023,"GET 2 STARS 1000 LEVELS","grp.se.2stars1000",50,1000,true);
		
		AddGoal(024,"GET 25 STARS","grp.se.stars25",2,25,true);
		AddGoal(025,"GET 50 STARS","grp.se.stars50",5,50,true);
		AddGoal(026,"GET 100 STARS","grp.se.stars100",10,100,true);
		AddGoal(027,"GET 250 STARS","grp.se.stars250",15,250,true);
		AddGoal(028,"GET 500 STARS","grp.se.stars500",30,500,true);
		AddGoal(029,"GET 1000 STARS","grp.se.stars1000",30,1000,true);
		
		AddGoal(030,"COMPLETE A DAILY PUZZLE","grp.se.daily",2,1,false);
		AddGoal(031,"COMPLETE 10 DAILY PUZZLES","grp.se.daily10",10,10,true);
		AddGoal(032,"COMPLETE 20 DAILY PUZZLES","grp.se.daily20",20,20,true);
		AddGoal(033,"COMPLETE 3 DAILY PUZZLES ROW","grp.se.dailyrow3",5,3,true);
		AddGoal(034,"COMPLETE 7 DAILY PUZZLES ROW","grp.se.dailyrow7",20,7,true);		
	
		// For speed goals the value is a minute limit rather than a count.
		AddGoal(035,"COMPLETE 9X9 UNDER 4 MIN","grp.se.classicspeed1",5,4,false);		
		AddGoal(036,"COMPLETE HARDEST 9X9 UNDER 25 MIN","grp.se.classichardestspeed1",8,25,false);		
		AddGoal(037,"COMPLETE WORDOKU UNDER 5 MIN","grp.se.wordokuspeed1",5,5,false);		
		AddGoal(038,"COMPLETE HARDEST WORDOKU UNDER 25 MIN","grp.se.wordokuhardestspeed1",8,25,false);		
		AddGoal(039,"COMPLETE KILLER UNDER 30 MIN","grp.se.killerspeed1",5,30,false);		
#endregion 
		// Runs after every AddGoal so each goal exists to receive its saved state, and it ends by
		// syncing the star goals to the score.
		Load(Norvitia.Savegame.GoalSaveStringPrefix,false);
	}
	
	public void ReportGoalsToGameservice()
	{
		for(int i=0;i<goals.Count;i++)
		{
			Goal theGoal = goals[i];
			
			if(theGoal.obtained)
			{
				// The first call reports and leaves the counter at 1. Later calls raise it to 5,
				// and the call that finds 5 reports again and resets it, so an obtained goal is
				// sent on calls 1, 6, 11 and so on.
				if(theGoal.reported == 0 || theGoal.reported > 4)
				{
					Norvitia.Globals.norvitiaPlatform.ReportAchievement(theGoal);
					theGoal.reported = 0;
				}
				theGoal.reported++;
			}
		}
	}
	
	/// <summary>
	/// Linear search by text ID, not by service ID; returns the first match, or null when none
	/// matches.
	/// </summary>
	public Goal GetGoal(string goalID)
	{
		for(int i=0;i<goals.Count;i++)
		{
			if(goals[i].textID.Equals(goalID))
				return goals[i];
		}
		
		return null;
	}
	
	public void OnLanguageChanged(int changedFrom, int changedTo)
	{
		for(int i=0;i<goals.Count;i++)
		{
			// Rebuilds the lookup key the same way AddGoal does, with the value's digits turned
			// into "#": "WIN 10 KILLER" with value 10 gives "GOAL WIN # KILLER". Both language
			// arguments go unused.
			goals[i].description = Norvitia.Globals.textManager.GetText("GOAL " + goals[i].textID.Replace(goals[i].goalValue.ToString(),"#").ToUpper(),string.Empty);
		}
	}
	
	public void ReportPuzzleWon(PuzzleSetup.SudokuType sudokuType, PuzzleSetup.Difficulty diff,int minutes,bool wonStar1, bool wonStar2, bool isDailyPuzzle=false)
	{
		// A win that earned neither star counts toward no goal, not even the first-win goal.
		if(wonStar1 == false && wonStar2 == false)
			return;

		for(int i=0;i<goals.Count;i++)
		{
			Goal theGoal = goals[i];
			int goalValue = theGoal.goalValue;
			string goalValueString = goalValue.ToString();
			// Each branch rebuilds the expected ID from the goal's own value, so one branch serves
			// every tier. Because matching is exact, "WIN 10 9X9 HARDEST" skips the plain "WIN 10
			// 9X9" branch.
			if(theGoal.textID.Equals("WIN A PUZZLE"))
			{
				if(theGoal.obtained == false)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " 9X9"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " 6X6"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " WORDOKU"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Wordoku)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " KILLER"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Killer)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " 9X9 HARDEST"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Sudoku9x9 && diff == PuzzleSetup.Difficulty.Hardest)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " 6X6 HARDEST"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Sudoku6x6 && diff == PuzzleSetup.Difficulty.Hardest)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " WORDOKU HARDEST"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Wordoku && diff == PuzzleSetup.Difficulty.Hardest)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " KILLER HARDEST"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Killer && diff == PuzzleSetup.Difficulty.Hardest)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("WIN " + goalValueString + " PUZZLES HARDEST"))
			{
				if(diff == PuzzleSetup.Difficulty.Hardest)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("GET 2 STARS " + goalValueString + " LEVELS"))
			{
				// Only a second star counts here; a win with just the first star advances other
				// goals but not these.
				if(wonStar2)
					theGoal.progress+=1;
			}
			else if(theGoal.textID.Equals("COMPLETE 9X9 UNDER " + goalValueString + " MIN"))
			{
				// Adds the whole limit in one step: a 9x9 win in 3 minutes adds 4 to the 4-minute
				// goal. A time equal to the limit does not qualify, and the branch does nothing
				// while the second star is disabled.
				if(sudokuType == PuzzleSetup.SudokuType.Sudoku9x9 && theGoal.obtained == false && minutes < goalValue && Norvitia.Globals.gameBehavior.secondStarDisabled == false)
					theGoal.progress+=goalValue;
			}
			else if(theGoal.textID.Equals("COMPLETE HARDEST 9X9 UNDER " + goalValueString + " MIN"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Sudoku9x9 && theGoal.obtained == false && minutes < goalValue && diff == PuzzleSetup.Difficulty.Hardest && Norvitia.Globals.gameBehavior.secondStarDisabled == false)
					theGoal.progress+=goalValue;
			}
			else if(theGoal.textID.Equals("COMPLETE WORDOKU UNDER " + goalValueString + " MIN"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Wordoku && theGoal.obtained == false && minutes < goalValue && Norvitia.Globals.gameBehavior.secondStarDisabled == false)
					theGoal.progress+=goalValue;
			}
			else if(theGoal.textID.Equals("COMPLETE HARDEST WORDOKU UNDER " + goalValueString + " MIN"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Wordoku && theGoal.obtained == false && minutes < goalValue && diff == PuzzleSetup.Difficulty.Hardest && Norvitia.Globals.gameBehavior.secondStarDisabled == false)
					theGoal.progress+=goalValue;
			}
			else if(theGoal.textID.Equals("COMPLETE KILLER UNDER " + goalValueString + " MIN"))
			{
				if(sudokuType == PuzzleSetup.SudokuType.Killer && theGoal.obtained == false && minutes < goalValue && Norvitia.Globals.gameBehavior.secondStarDisabled == false)
					theGoal.progress+=goalValue;
			}
			else if(isDailyPuzzle && Norvitia.Globals.gameBehavior.completedNewDailyPuzzle)
			{
				if(theGoal.textID.Equals("COMPLETE A DAILY PUZZLE"))
				{
					if(theGoal.obtained == false)
						theGoal.progress+=1;
				}
				else if(theGoal.textID.Equals("COMPLETE " + goalValueString + " DAILY PUZZLES"))
				{
					theGoal.progress+=1;
				}
				else if(theGoal.textID.Equals("COMPLETE " + goalValueString + " DAILY PUZZLES ROW"))
				{
					// Takes the current streak from the daily manager instead of counting up, so
					// this progress can also go down.
					theGoal.progress = Norvitia.Globals.dailyManager.GetStreak(true);
				}
			}
		}
		
		// Runs once after all goals are updated, so every goal finished by the same win is awarded
		// in one pass.
		ProcessCompletedGoals();
	}
	
	private int ProcessCompletedGoals()
	{
		int earnedStars = 0;
		
		for(int i=0;i<goals.Count;i++)
		{
			Goal theGoal = goals[i];
			// Skipping obtained goals keeps a reward from being paid twice; star goals are part of
			// this loop too.
			if(theGoal.obtained) continue;
			if(theGoal.CheckJustCompleted())
			{
				Norvitia.Globals.savegame.score+=theGoal.starReward;
				earnedStars+=theGoal.starReward;
				theGoal.SetObtained();				
				RegisterNewBanner(theGoal);
			}
		}
		
		if(earnedStars > 0)
		{
			// Stars just awarded count toward the star goals, which can award more in turn.
			RegisterNewStars(earnedStars);
		}
		
		return earnedStars;
	}
	
	/// <summary>
	/// Works in rounds: each round adds the previous round's stars to every star goal, and the
	/// rewards of goals that just completed become the next round. For example, 30 new stars add 30
	/// to each star goal; if that completes the 25-star goal, its 2 stars go to the score, and the
	/// next round adds 2 to every star goal.
	/// </summary>
	public void RegisterNewStars(int newStars)
	{
		int moreStars = newStars;
		
		while(moreStars > 0)
		{
			int stars = moreStars;
			moreStars = 0;
			
			for(int i=0;i<starGoals.Count;i++)
			{
				starGoals[i].progress+=stars;		
				
				if(starGoals[i].CheckJustCompleted())
				{
					moreStars+=starGoals[i].starReward;
					Norvitia.Globals.savegame.score+=starGoals[i].starReward;
					starGoals[i].SetObtained();				
					RegisterNewBanner(starGoals[i]);
				}
			}
			stars = 0;
		}
	}
	
	private void RegisterNewBanner(Goal theGoal)
	{
		BannerToShow banner = new BannerToShow();
		// The localised description holds "#" where the goal value is put back in for display.
		banner.text = theGoal.description.Replace("#",theGoal.goalValue.ToString());
		banner.reward = theGoal.starReward.ToString();
		bannersToShow.Add (banner);
		
		// Only the first banner of a burst starts the coroutine; later ones just join the queue
		// that the running chain drains.
		if(isShowingBanners == false)
		{
			isShowingBanners = true;
			bannersToShow[0].readyToShow = true;
			transBannersToShow.gameObject.SetActive(true);
			StartCoroutine(ProcessBanners());
		}
	}
		
	/// <summary>
	/// Each run shows one banner. It places the banner 140 units above the target, slides it in
	/// over 0.5 s, holds until 5.5 s have passed, slides it out over 0.5 s, and waits 0.7 s so the
	/// slide-out ends before the next run.
	/// </summary>
	IEnumerator ProcessBanners()
	{
		if(bannersToShow.Count > 0)
		{
			transBannersToShow.SetY(transMoveBannerToPosition.localPosition.y + 140);
			textBannerDescription.text = bannersToShow[0].text;
			textBannerDescription.Commit();
			
			// Removed right after its text is read, so a banner queued during the display waits at
			// index 0 for the next run.
			bannersToShow.RemoveAt(0);
			Go.to(transBannersToShow, 0.5f, new GoTweenConfig().localPosition(
				new Vector3(transBannersToShow.localPosition.x, transMoveBannerToPosition.localPosition.y,transMoveBannerToPosition.localPosition.z),false).setEaseType(GoEaseType.SineOut)
		    );
			
			yield return new WaitForSeconds(5.5f);
			
			Go.to(transBannersToShow, 0.5f, new GoTweenConfig().localPosition(
					new Vector3(transBannersToShow.localPosition.x, transMoveBannerToPosition.localPosition.y+140,transMoveBannerToPosition.localPosition.z),false).setEaseType(GoEaseType.SineIn).onComplete (
			            delegate (AbstractGoTween goTween) 
			            {
							if(bannersToShow.Count>0)
							{
								bannersToShow[0].readyToShow = true;
							}
			            }
			        )
		    );
			
			yield return new WaitForSeconds(0.7f);
			
			// The queue is checked again after the wait, so banners added during the display are
			// shown before the banner object is hidden.
			if(bannersToShow.Count > 0)
			{
				StartCoroutine(ProcessBanners());
				yield return null;
			}
			else
			{
				// Clearing the flag lets the next RegisterNewBanner start a fresh chain.
				isShowingBanners = false;	
				transBannersToShow.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Builds a Goal with zero progress that is not yet obtained. Its description is localised
	/// once, in the current language; OnLanguageChanged refreshes it later.
	/// </summary>
	private Goal AddGoal(int ID, string textID, string gameservicesID, int starReward, int theGoalValue = 0, bool showProgress = false, int hiddenGoalApearValue=0)
	{
		Goal g = new Goal();
		g._internalID = ID;
		g.textID = textID;
		g.gameservicesID = gameservicesID;
		g.description = Norvitia.Globals.textManager.GetText("GOAL " + textID.Replace(theGoalValue.ToString(),"#").ToUpper(),string.Empty);
		g.goalValue = theGoalValue;
		g.starReward = starReward;
		g.showProgress = showProgress;
		g.hiddenGoalAppearValue = hiddenGoalApearValue;
		g.obtained = false;
		g.progress = 0;

		goals.Add(g);
		
		// Exact match: "GET 25 STARS" with value 25 joins the star goals, but "GET 2 STARS 25
		// LEVELS" does not.
		if(g.textID.Equals("GET " + theGoalValue + " STARS"))
			starGoals.Add(g);
		
		return g;
	}
	
	public void Save(string prefix)
	{
		for(int i=0;i<goals.Count;i++)
		{
			goals[i].Save(prefix);
		}
	}
	
	/// <summary>
	/// Per-goal loading comes first, then the star goals' progress is overwritten from the current
	/// score.
	/// </summary>
	public void Load(string prefix, bool checkIcloud)
	{
		for(int i=0;i<goals.Count;i++)
		{
			goals[i].Load(prefix,checkIcloud);
		}
		
		UpdateStarGoals();
	}
	
	public void UpdateStarGoals()
	{
		for(int i=0;i<starGoals.Count;i++)
		{
			// With a zero score the loaded progress stays; otherwise every star goal's progress
			// becomes the total score.
			if(Norvitia.Globals.savegame.score > 0)
			{
				starGoals[i].progress = Norvitia.Globals.savegame.score;
			}
		}
	}
}
