// Stand-in for the Chartboost ad manager: "more games" is only logged.
using UnityEngine;

namespace Lanroro
{
	public class ChartBoostManager
	{
		static ChartBoostManager instance;

		public static ChartBoostManager Instance { get { if (instance == null) instance = new ChartBoostManager(); return instance; } }
		public void ShowMoreGames() { Debug.Log("[chartboost] more games"); }
	}
}
