/*
 * Tracks a daily puzzle and the streak of days on which one was completed, counting days as whole
 * days since startDate. StartNewPuzzle stamps the day number, ReportCompletion records it and
 * advances or resets the streak, and Save and Load keep the four counters under a caller-given
 * prefix.
 */
using UnityEngine;
using System;

namespace Norvitia
{
	public class DailyManager {
	
		DateTime startDate		= new DateTime(2014, 1, 1); // 1st of Jan
		int streak				= 0;
		int lastDay				= 0;
		int currentStartedPuzzle = 0;
		int lastCompletedPuzzle	= 0;
		/// <summary>
		/// Largest gap in days that still extends the streak.
		/// </summary>
		int allowIntervall		= 1; // everytime (if 2, then miss at least one day)
	
		public DailyManager() {
		}
		public DailyManager(DateTime customStartDate, int customAllowIntervall) {
			allowIntervall		= customAllowIntervall;
			startDate			= customStartDate;
		}

		int today {
			get {return (int)(DateTime.Now - startDate).TotalDays;}
		}
		
		public void StartNewPuzzle() { // same thing as Continue
			currentStartedPuzzle = today;
		}

		public bool HaveCompletedTodaysPuzzle() {
			return (lastCompletedPuzzle == today);
		}
		
		public int GetCurrentPuzzle() {return currentStartedPuzzle;}
		
		public bool IsThisANewDay() {
			return (today != lastDay);
		}
		
		public int ReportCompletion() {
			lastCompletedPuzzle = currentStartedPuzzle;
			currentStartedPuzzle = 0;
			return CheckStreak(true);
		}
		
		/// <summary>
		/// Example with allowIntervall 1 and lastDay 10: today 10 returns 0, today 11 adds one and
		/// returns 1, today 13 resets to 1 and returns -1; lastDay moves only when updateStreak is
		/// set.
		/// </summary>
		private int CheckStreak(bool updateStreak) { // 1 = success, 0 = same day, -1 = fail
			if (today == lastDay) {
				// still same day
				return 0;
			} else if ((today - lastDay) <= allowIntervall) {
				// increase
				if (updateStreak) {
					streak++;
					lastDay = today;
				}
				return 1;
			} else {
				if (updateStreak) {
					streak = 1;
					lastDay = today;
				}
				return -1;
			}
		}
		
		public int GetStreak(bool updateStreak = true) {
			if (updateStreak) {
				// Only peeks, so a broken streak reads 0 while lastDay stays, and the next
				// completion restarts at 1.
				if (CheckStreak(false) == -1) {
					streak = 0;
				}
			}
			return streak;
		}
			
		public void Save(string prefix) {	
			NorvitiaSave.SetInt(prefix+".daily.lastDay", lastDay, true);
			NorvitiaSave.SetInt(prefix+".daily.streak", streak, true);
			NorvitiaSave.SetInt(prefix+".daily.currentStartedPuzzle", currentStartedPuzzle);
			NorvitiaSave.SetInt(prefix+".daily.lastCompletedPuzzle", lastCompletedPuzzle);
		}
		
		public void Load(string prefix, bool checkIcloud) {
			lastDay = NorvitiaSave.GetInt(prefix+".daily.lastDay", 0, checkIcloud, true);
			streak = NorvitiaSave.GetInt(prefix+".daily.streak", 0, checkIcloud, true);
			currentStartedPuzzle = NorvitiaSave.GetInt(prefix+".daily.currentStartedPuzzle", 0);
			lastCompletedPuzzle = NorvitiaSave.GetInt(prefix+".daily.lastCompletedPuzzle", 0);
			
			// attach old daily streak to a day (bleh!)
			if (Globals.savegame.old_dailyStreak > streak) {
				streak = Globals.savegame.old_dailyStreak;
				// Yesterday's number lets the next completion continue the migrated streak.
				lastDay = today-1; // need one more
				Globals.savegame.old_dailyStreak = 0;
			}
		}
	}
}
