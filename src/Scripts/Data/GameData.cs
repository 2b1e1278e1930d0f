/*
 * Holds each player's results for three rounds, with one dictionary per round keyed by player id.
 * SetPlayer must add an id before SetScore or SetWin look it up. The win flag is set on all three
 * rounds together. IsEmpty resets the whole table when any round has no players.
 */
using UnityEngine;

[System.Serializable]
public class GameData
{
    [System.Serializable]
    public class PlayerScore {
        public string id;
        float score;
        public float Score
        {
            get
            {
                return score;
            }

            set
            {
                score = value;
            }
        }
        public bool win;
    }

    [System.Serializable]
	public class PlayerDic : JDictionary<string, PlayerScore>{
		
	}
	
	[System.Serializable]
	public class RoundScore : JDictionary<int, PlayerDic>{
		
	}
	[SerializeField]
	public RoundScore _RoundScore = new RoundScore()
	{
		{1, new PlayerDic()},
		{2, new PlayerDic()},
		{3, new PlayerDic()}
	};

    public void SetPlayer(string id) {
        PlayerScore playerScore = new PlayerScore()
        {
            id = id
        };
        // The sound plays only when the id is new to round 1.
        if (!_RoundScore[1].ContainsKey(id))
        {
            AudioManager.instanse.Play(UI.shake_coin, 1f);
            _RoundScore[1].Add(id, playerScore);
        }
        if (!_RoundScore[2].ContainsKey(id))
            _RoundScore[2].Add(id, new PlayerScore() { id = id });
        if (!_RoundScore[3].ContainsKey(id))
            _RoundScore[3].Add(id, new PlayerScore() { id = id });
    }

    public bool SetScore(int round, string id, float score) {
        // Only the first positive score is kept. With 0 stored, SetScore(1, id, 7.5) stores 7.5
        // and returns true, and any later call for that round returns false.
        if (_RoundScore[round][id].Score > 0)
        { return false; }
        _RoundScore[round][id].Score = score;
        return true;
    }

    public void SetWin(string id) {
        _RoundScore[1][id].win = true;
        _RoundScore[2][id].win = true;
        _RoundScore[3][id].win = true;
    }

    public string GetWinner() {
        string winner = string.Empty;
        foreach (var item in _RoundScore[3])
        {
            // The loop has no break, so if several players are flagged the last one enumerated is
            // returned. If none is flagged the result is an empty string.
            if (item.Value.win) {
                winner = item.Value.id;
            }
        }
        return winner;
    }
    public bool IsWinner() {
        return GetWinner().Equals(DB.GetData().ID);
    }
}
public static class GameDataUtil {
    public static bool IsEmpty(this GameData gameData) {
        var empty = gameData._RoundScore[1].Count == 0 || gameData._RoundScore[2].Count == 0 || gameData._RoundScore[3].Count == 0;
        if (empty) {
            // All three rounds are replaced with new empty ones, even rounds that still had
            // players.
            gameData._RoundScore = new GameData()._RoundScore;
        }
        return empty;
    }
}
