public class KillerPuzzle {

	public System.Collections.Generic.List<Cage> cages;
	private Cage[,] cageIndex = new Cage[GameBehavior.MaxNumColumns, GameBehavior.MaxNumRows];

	public KillerPuzzle() {
	}

	public void UpdateCageIndices() {
		// for each cell fill in the pointer to the corresponding cage
		for (int x = 0; x < GameBehavior.MaxNumColumns; x++) {
			for (int y = 0; y < GameBehavior.MaxNumRows; y++) {
				cageIndex[x,y] = null;
				for (int i = 0; i < cages.Count; i++) {
					for (int j = 0; j < cages[i].cells.Count; j++) {
						if (cages[i].cells[j].x == x)
							if (cages[i].cells[j].y == y) {
								cageIndex[x,y] = cages[i];
								break;
							}
					}
					if (cageIndex[x,y] != null)
						break;
				}
			}
		}
	}

	public int GetCageId(int x, int y) {
	// retrieve the cage id by coordinates
		if (cageIndex[x, y] != null)
			return cageIndex[x, y].id;
		else
			return -1;
	}

	public int GetSum(int x, int y) {
	// retrieve any cage's sum from its first cell
		for (int i = 0; i < cages.Count; i++) {
			if (cages[i].cells[0].x == x)
				if (cages[i].cells[0].y == y) {
					return cages[i].sum;
				}
		}
		return 0;
	}

	public void CalculateCombinations() {
		for (int i = 0; i < cages.Count; i++) {
			// clear
			cages[i].combinations = new System.Collections.Generic.List<int[]>();
			
			// the combinations of same length arrays that sum to cage sum
			int len = cages[i].cells.Count;
			int[] combination = new int[len];
			for (int j = 0; j < combination.Length; j++) {
				// initialize ascending
				combination[j] = j + 1;
			}
			// step the last value back so the first increment yields the start
			combination[combination.Length - 1] -= 1;
			
			for (int t = combination.Length - 1; t >= 0; t--) {
				combination[t]++;
				if (combination[t] > 9 - (combination.Length - 1 - t))
					continue; // continue the bottom up loop
				
				for (; t < combination.Length - 1; ) {
					t += 1;
					combination[t] = combination[t - 1] + 1;
				}
				t += 1;
				
				// check sum
				int sum = 0;
				for (int s = 0; s < combination.Length; s++) {
					sum += combination[s];
				}
				if (sum == cages[i].sum) { 
					cages[i].combinations.Add(combination); // first this array itself is referenced into the list; 
					combination = (int[])combination.Clone(); // continue on a fresh array so the stored one stays unchanged
				}
			}
		}
	}

}
