/*
 * Keeps the in-game HUD texts and chain circle in step with the board and the game model through
 * their change events. Board events are hooked in Awake and model events in Start, where the score
 * and shuffle labels are also seeded from current values. OnDestroy removes every handler that was
 * added.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameCounters : MonoBehaviour {

	[Header("Tile Counts")]
	public Text pairCount;
	public Text totalCount;
	
	[Header("Score")]
	public Text score;
	
	[Header("Shuffle")]
	public Text shuffleCount;
	public Text shuffleTimer;
	
	[Header("Chain")]
	[Space(10)]
	public Image chainCircle;

	private BoardManager board;

	void Awake() {
		// The board is located by type, so the scene must hold a BoardManager when this component
		// wakes.
		board = FindObjectOfType<BoardManager>();
        board.tileCountListener += Board_tileCountListener;
        board.pairCountListener += Board_pairCountListener;
		board.chainBonusChangedListener += Board_chainBonusChangedListener;
	}

    // Use this for initialization
    void Start() {

		GameModel.Instance.shuffleChangedListener += Instance_shuffleChangedListener;
		GameModel.Instance.scoreChangedListener += Instance_scoreChangedListener;
		GameModel.Instance.shuffleCountDownListener += Instance_shuffleCountDownListener;

		// Seeded here so the labels are correct before any change event arrives.
		score.text = GameModel.Instance.Score.ToString();
		shuffleCount.text = GameModel.Instance.Shuffles.ToString();
	}

    private void Instance_shuffleCountDownListener(int secondsLeft, bool maxed)
    {
		if (!maxed) {
			// Seconds become an mm:ss label: 125 gives TimeSpan text 00:02:05, and dropping the
			// first three characters leaves 02:05.
			System.TimeSpan t = new System.TimeSpan(0, 0, secondsLeft);
			shuffleTimer.text = t.ToString().Substring(3);
		} else {
			shuffleTimer.text = string.Empty;
		}
    }

    private void Instance_scoreChangedListener(int newScore)
    {
		score.text = newScore.ToString();
    }

    private void Board_chainBonusChangedListener(float val)
    {
		// fillAmount is the 0 to 1 fraction of the circle that is drawn.
		chainCircle.fillAmount = val;
    }

    private void Instance_shuffleChangedListener(int newCount)
    {
		shuffleCount.text = newCount.ToString();
    }

    private void Board_pairCountListener(int newCount)
    {
		pairCount.text = newCount.ToString();
    }

    private void Board_tileCountListener(int newCount)
    {
		totalCount.text = newCount.ToString();
    }

    void OnDestroy() {
        // Unsubscribing stops the board and model from calling into this destroyed component.
        board.tileCountListener -= Board_tileCountListener;
        board.pairCountListener -= Board_pairCountListener;
		board.chainBonusChangedListener -= Board_chainBonusChangedListener;
		GameModel.Instance.shuffleChangedListener -= Instance_shuffleChangedListener;
		GameModel.Instance.scoreChangedListener -= Instance_scoreChangedListener;
		GameModel.Instance.shuffleCountDownListener -= Instance_shuffleCountDownListener;
	}	

    // Update is called once per frame
    void Update() {

	}
}
