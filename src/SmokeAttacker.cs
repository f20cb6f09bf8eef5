/*
 * Activates on its own. It locks the game and moves the target's preface to the board's root. It
 * then shows the preface, clears itself and messages GameController to fill the board.
 */
using UnityEngine;

public class SmokeAttacker : Attacker {
	private Game _game;
	private Board _board;
	public Game game
	{
		get
		{
			if(_game == null)
			{
				_game = Singleton<Game>.Instance;
			}
			return _game;
		}
	}

	public Board board
	{
		get
		{
			if(_board == null)
			{
				_board = Singleton<Board>.Instance;
			}
			return _board;
		}
	}
	public override bool AutoActive ()
	{
		return true;
	}
	
	public override void Apply ()
	{
		game.Lock();
		var trans = target.GetComponent<BallView>().preface.transform;
		trans.position = board.attackersRoot.position;
		
		target.SendMessage("ShowPreface");
		
		Clear();
		
		Singleton<GameController>.Instance.SendMessage("FillBoard");
	}
}
