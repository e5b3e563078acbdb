/*
 * Counts time either down through a sequence of phases or up without limit, advanced by one Update
 * call per frame using Unity's delta time. Start with lengths steps to the next phase each time
 * the elapsed time reaches the current phase's length, and switches to Finished after the last
 * phase. The parameterless Start and StartFrom count up indefinitely. Time does not advance while
 * the timer is paused or while Globals.gamePaused is set.
 */
using UnityEngine;

namespace Norvitia
{
	public class KTimer 
	{
	    public enum State { Inactive = 0, Active = 1, Finished = 2, Paused = 3}
	    /// <summary>
	    /// Start can take at most this many lengths, because the phase arrays are allocated at this
	    /// size.
	    /// </summary>
	    private const int MAX_PHASES = 50;

	    public State state { get; private set; }
		public int currentPhase { get; private set; }

	    private float[] phases;
		private bool[] firstTimeInPhases;
		private int totalPhases;
		private float elapsedTime;

		public void Start(params float[] seconds)
		{
			// A single zero length is treated like no lengths: nothing is set up, and a message is
			// logged.
			if(seconds!=null && seconds.Length>0 && !(seconds.Length==1 && seconds[0]==0))
			{
				phases = new float[MAX_PHASES];
				firstTimeInPhases = new bool[MAX_PHASES];
				
				totalPhases = 0;
				for (int i=0; i<seconds.Length; i++)
				{
					AddPhase(seconds[i]);
				}
				
				state = State.Active;
				currentPhase = 0;
				elapsedTime = 0;

				ResetFirstTimeInPhases();
			}
			else
			{
				Globals.Log("Must use Start() if counting upwards");
			}
		}

        public void SetSeconds(int seconds)
        {
            elapsedTime = seconds;
        }

		public void Start()
		{
			elapsedTime = 0;
			phases = null;
			state = State.Active;
		}

        public void StartFrom(int fromSeconds)
        {
            elapsedTime = fromSeconds;
            phases = null;
            state = State.Active;
        }

		public void End()
		{
			currentPhase = totalPhases;
			state = State.Inactive;
		}

		public void Pause()
		{
			if(state==State.Active)
			{
				state = State.Paused;
			}
		}

		public void UnPause()
		{
			if(state == State.Paused)
			{
				state = State.Active;
			}
		}

		void AddPhase(float theLength)
		{
			phases[totalPhases]=theLength;
			firstTimeInPhases[totalPhases]=false;
			totalPhases++;
		}

		void ResetFirstTimeInPhases()
		{
			if(firstTimeInPhases!=null)
			{
				firstTimeInPhases = new bool[MAX_PHASES];
			}
		}

		/// <summary>
		/// Returns true the first time a phase is asked about after Start and false afterwards,
		/// because the first query marks the phase as seen.
		/// </summary>
		public bool IsFirstTimeInPhase(int thePhase)
		{
			if(thePhase > totalPhases)
			{
				return false;
			}
			
			if(firstTimeInPhases[thePhase]==false)
			{
				firstTimeInPhases[thePhase]=true;
				return true;
			}
			
			return false;
		}

		public float GetCurrentPhaseLength()
		{
			if(phases==null)
			{
				return 0;
			}
			return phases[currentPhase];
		}

		public float GetPercentage()
		{
			// Gives the fraction of the current phase that has elapsed; 15 of 60 seconds gives
			// 0.25. A zero-length phase produces infinity or NaN, which is reported as 1.
			float percent = elapsedTime/phases[currentPhase];
			if(float.IsInfinity(percent) || float.IsNaN(percent))
			{
				percent = 1;
			}
			return percent;
		}

		public float GetPercentageInv()
		{
			float percent = 1-GetPercentage();
			if(float.IsInfinity(percent) || float.IsNaN(percent))
			{
				percent = 0;
			}
			return percent;
		}

		void NextPhase()
		{
			currentPhase++;
			elapsedTime = 0;
			if(totalPhases<=currentPhase)
			{
				state = State.Finished;
			}
		}

		public void Update()
		{
			if(state == State.Active && !Globals.gamePaused)
			{
				if(phases!=null)
				{
					elapsedTime += Time.deltaTime;
	                // Any overshoot is discarded, because NextPhase resets the elapsed time to
	                // zero.
	                if (elapsedTime >= phases[currentPhase])	
	                {
	                    NextPhase();
	                }
				}
				else
				{
					elapsedTime += Time.deltaTime;
				}
			}
		}

		/// <summary>
		/// For example, 3725.4 seconds with includeHours gives "1:02:05", and 59.2 seconds with
		/// roundUp gives "01:00". Milliseconds are the fraction of a second times 1000, truncated.
		/// </summary>
		public string GetClockString(bool reverse=false, bool includeMilliseconds=false, bool includeHours=false, bool padMinutes=true, bool roundUp=false)
		{
			float seconds = elapsedTime;

			int hour = (int)(seconds/3600);

			int minute = (int)(seconds/60);
			int second = (int)seconds%60;

			if(roundUp)
			{
				if(seconds%1>0)
				{
					second++;
					if(second==60)
					{
						second = 0;
						minute++;
						if(minute%60==0)
						{
							hour++;
						}
					}
				}
			}

			string strHour = string.Empty;
			string strMinute = string.Empty;
			if(padMinutes)
			{
				strMinute = "00";
			}

			if(includeHours)
			{
				strHour = hour + ":";
				minute = minute%60;
			}
			
			if(includeMilliseconds==true)
			{
				float extraMilliseconds = seconds - (int)seconds;
				extraMilliseconds = extraMilliseconds*1000;
				return strHour + minute.ToString(strMinute) + ":" + second.ToString("00") + ":" + ((int)extraMilliseconds).ToString("000");
			}
			else
			{
				return strHour + minute.ToString(strMinute) + ":" + second.ToString("00");
			}
		}

	    public int GetClockSeconds()
	    {
	        return (int)elapsedTime;
	    }

	}

}
