using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/** Main game logic handler */
public class BoardManager : MonoBehaviour {
	private LevelManager manager; // parent of this class

	public GameObject tilePrefab; // class reference to the tile object
	public PointCanvas[] pointCanvs; // canvases that poop out the points

	public static float TILE_HALF_OFFSET_X = 0.52f; // x environment Unity units between tiles
	public static float TILE_HALF_OFFSET_Y = 0.83f; // y environment Unity units between tiles
	private static float TILE_OFFSET_Z = -0.01f; // z environment Unity units between tiles
	private List<bool[,]> layerOccupation = new List<bool[,]>();

	private List<Tile> tileSet = new List<Tile>(160); // collection of all tiles in board (inactive/removed)
	private List<GameObject> wrappers = new List<GameObject>(160); // storing all wrapper transforms

	private Tile selected; // currently selected tile
	private int lastMoveCount = 0; // how many more moves are available
	private List<int> selectableTileTypes = new List<int>(200); // the types of tiles currently selectable
	private float chainBonus = 0f; // bonus points for removing a pair before another has faded

	private float chainBonusIncrease = 0.3f; // how much bonus is granted per pair
	private float chainBonusDecreasePerSec = 0.1f; // how much of bonus lost per second
	private int pointsForRemoveBase = 100; // base points for a pair removal
	private List<Sprite> symbolSprites = new List<Sprite>(); // cache of symbol sprites

	private float timeUntilHint = 10f;
	private float lastMoveTime = 0f;
	private List<Tile> toRemove = new List<Tile>(2); // stores the pair to remove in node
	private int tileCount = 0; // number of removeable tiles yet
	private bool recheck = false; // to (re)check moves after remove
	private List<GameObject> editorTiles = new List<GameObject>(); // tiles made for the editor preview

	/** number of removeable tiles yet */
	public int TileCount {
		get {
			return tileCount;
		}
	}

	/** Hook Unity to get the object for LevelManager parent */
	void Awake() {
		manager = GetComponent<LevelManager>();
	}

	/** Get file (if available) and make board */
	void Start() {
		TextAsset levelFile = GameModel.levelToLoad;
		if (levelFile == null) {
			levelFile = (TextAsset)Resources.Load("Levels/World 7/L_World 7_Level 98", typeof(TextAsset));
		}
		LoadTileSymbols();

		if (levelFile != null) {
			AnalyticsAndAdsAssistant.main.LogGameEvent("LevelStart", levelFile.name);
			manager.level.LoadFromText(levelFile.text);
			manager.level.Validate();
			GameModel.activeLevel = levelFile.name;
			GenerateBoard();
			GameModel.Instance.Score = 0;
			RestoreBoardState();
			lastMoveTime = Time.time;
		} else {
			SceneManager.LoadScene(0);
		}
	}

	/** Tick-tock handler for things */
	void FixedUpdate() {
		if (chainBonus > Mathf.Epsilon) {
			// FixedUpdate uses Time.deltaTime, which here is the fixed step. At 0.1 per second a
			// full bonus drains in 10 s.
			chainBonus -= chainBonusDecreasePerSec * Time.deltaTime;
			if (chainBonus < 0f) {
				chainBonus = 0f;
			}
			this.OnChainBonusChange();
		}

		if ((Time.time - lastMoveTime) > timeUntilHint) {
			if (PlayerPrefs.GetInt("Hints", 1) == 1) {
				ShowHint();
			}
			// The timer is set into the future, so the next hint waits 2 × timeUntilHint, which is
			// 20 s, unless a move resets it.
			lastMoveTime = Time.time + timeUntilHint;
		}
	}

	/** Load symbol sprites for the needed batter tileset */
	public void LoadTileSymbols() {
		this.symbolSprites.Clear();
		string tileSetFolder = "Tiles/tiles" + PlayerPrefs.GetInt("TileSet", 0);
		Sprite[] sprites = Resources.LoadAll<Sprite>(tileSetFolder);
		for (int i = 0; i < sprites.Length; i++) {
			symbolSprites.Add(sprites[i]);
			// After the 27th sprite a null is inserted, so typeIds from 27 upward map to the
			// sprite one position later. Any typeId of 27 gets a null sprite.
			if (i == 26) { // inject empty Joker space for full deal!
				this.symbolSprites.Add(null);
			}
		}
	}

	/** pretty obvious, restart the level with all the same setup */
	public void Restart() {
		GenerateBoard();
		GameModel.Instance.Score = 0;
	}

	/** Show hint to player by pulsing two of the same tile */
	public void ShowHint() {
		int hintCount = 0;
		if (lastMoveCount > 0) {
			int toFlash = -1;
			this.ShuffleIntList(this.selectableTileTypes);
			for (int i = 0; i < this.selectableTileTypes.Count; i++) {
				hintCount = 0;
				for (int j = 0; j < this.tileSet.Count; j++) {
					if (this.tileSet[j].IsSelectable() && this.tileSet[j].typeId == this.selectableTileTypes[i]) {
						hintCount++;
						// A type is hinted only when two of its tiles are free right now. The
						// shuffled type list makes the chosen pair vary.
						if (hintCount == 2) {
							toFlash = this.selectableTileTypes[i];
							break;
						}
					}
				}
				if (toFlash >= 0) {
					break;
				}
			}
			if (toFlash >= 0) {
				hintCount = 0;
				for (int j = 0; j < this.tileSet.Count; j++) {
					if (this.tileSet[j].typeId == toFlash && this.tileSet[j].IsSelectable()) {
						hintCount++;
						this.tileSet[j].TriggerAnim("Hint", false);
						if (hintCount == 2) {
							break;
						}
					}
				}
			}
		}
	}

	/** Callback for the push button */
	public void DoShuffle() {
		if (GameModel.Instance.Shuffles > 0) {
			// Zeroing the move count first means hints show nothing while the shuffle coroutine
			// runs across frames.
			lastMoveCount = 0;
			StartCoroutine(ShuffleBoard());
			GameModel.Instance.Shuffles--;
			AnalyticsAndAdsAssistant.main.LogGameEvent("Shuffle", "good");
		} else {
			this.OnOutOfShuffles();
			AnalyticsAndAdsAssistant.main.LogGameEvent("Shuffle", "out");
		}
	}

	/** Click handler to determine what to do for the given click */
	public bool ClickCheck(GameObject hitGO) {
		recheck = false;
		for (int i = 0; i < tileSet.Count; i++) {
			// The whole list is scanned. The matched pair is taken out of the selectable state by
			// RemoveSelf before toRemove is handled.
			if (hitGO == tileSet[i].gameObject && tileSet[i].IsSelectable()) {
				if (tileSet[i] == selected) {
					selected.TriggerAnim("Unselect", false);
					selected = null;
				} else if (selected != null && selected.typeId == tileSet[i].typeId) {
					selected.RemoveSelf(this.layerOccupation, false);
					tileSet[i].RemoveSelf(this.layerOccupation, false);
					toRemove.Add(selected);
					toRemove.Add(tileSet[i]);
					selected = null;
					recheck = true;
				} else {
					if (selected != null) {
						selected.TriggerAnim("Unselect", false);
					}
					selected = tileSet[i];
					selected.TriggerAnim("Select", false);
					AudioAssistant.main.Shot2("select");
				}
			}
		}
		if (toRemove.Count > 0) {
			// Points appear at the second tile of the pair, which is the one just clicked.
			tileCount -= toRemove.Count;
			AnalyticsAndAdsAssistant.main.LogGameEvent("Removed", string.Empty);
			int pts = this.GetPointsForRemove();
			this.ShowPointsAt(pts, this.toRemove[toRemove.Count - 1].transform.position.x, this.toRemove[toRemove.Count - 1].transform.position.y);
			GameModel.Instance.Score += pts;
			if (tileCount == 0) { // win
				this.OnGameOver();
			} else {
				recheck = true;
			}
			AudioAssistant.main.Shot2("clack");
			this.IncreaseChainBonus();
			lastMoveTime = Time.time;

			SaveBoardState();
		}
		if (recheck) {
			CheckMoves();
			// Auto-shuffle only fires when tiles remain, because a cleared board has already ended
			// the game.
			if (this.lastMoveCount == 0 && this.tileCount > 0 && PlayerPrefs.GetInt("AutoShuffle", 1) == 1) {
				if (GameModel.Instance.Shuffles > 0) {
					DoShuffle();
				} else {
					this.OnOutOfShuffles();
				}
			}
			this.OnTileCountChange();
			toRemove.Clear();
		}

		return recheck;
	}

	/** Get the list of tiles for the board */
	public List<Tile> GetTiles() {
		return tileSet;
	}

	/** do shuffle of non-removed tiles in set, and check for better moves */
	IEnumerator ShuffleBoard() {
		// other holds the typeIds of the non-removed tiles to be shuffled
		List<int> other = new List<int>();
		List<int> best = new List<int>();
		int bestcount = 0;
		for (int i = 0; i < tileSet.Count; i++) {
			if (!tileSet[i].removed) {
				other.Add(tileSet[i].typeId);
				tileSet[i].TriggerAnim("FadeOut", true);
			}
		}
		AudioAssistant.main.Shot2("shuf");
		int tries = 0;
		while (tries++ < 10) {
			ShuffleIntList(other);
			// Every try overwrites the live typeIds. The best layout is swapped back in after the
			// loop, so the board shown is never the last random try.
			SwapBoardTo(other);
			this.CheckMoves();
			if (lastMoveCount > bestcount) {
				bestcount = lastMoveCount;
				best.Clear();
				for (int i = 0; i < tileSet.Count; i++) {
					// Only a strictly higher count replaces the kept layout, so the earliest of
					// equal-scoring shuffles wins. If all ten tries find no pair, the game ends.
					if (!tileSet[i].removed) {
						best.Add(tileSet[i].typeId);
					}
				}
			}
			yield return 0;
		}
		if (bestcount == 0) {
			Debug.Log("Failed to get good shuffle!");
			this.OnGameOver();
		} else {
			this.SwapBoardTo(best);
			CheckMoves();
		}

		SaveBoardState();

		UpdateBoardSprites();
	}

	/** swap in the given tyepIDs for the non-removed tiles */
	void SwapBoardTo(List<int> other) {
		int j = 0;
		for (int i = 0; i < tileSet.Count; i++) {
			if (!tileSet[i].removed) {
				// The order of other must match the order of non-removed tiles in tileSet, which
				// is how it was filled in ShuffleBoard.
				tileSet[i].typeId = other[j++];
			}
		}
	}

	/** set tile sprites from the swapped typeIDs (including removed) */
	private void UpdateBoardSprites() {
		// update sprites
		for (int i = 0; i < tileSet.Count; i++) {
			// Removed tiles are included as well, so every typeId must stay a valid index into
			// symbolSprites.
			tileSet[i].SetSprite(this.symbolSprites[tileSet[i].typeId]);
		}
	}

	/** redo the matrix of allowable tiles in board and count possible moves */
	int CheckMoves() {
		int lastMove = lastMoveCount;
		lastMoveCount = 0;
		selectableTileTypes.Clear();
		for (int i = 0; i < tileSet.Count; i++) {
			if (tileSet[i].removed) continue;
			if (tileSet[i].CheckSelf(layerOccupation)) {
				// A type only counts as a move from its second free tile on. Three free tiles of
				// one type count as two moves and four count as three, so this is not a count of
				// disjoint pairs.
				if (selectableTileTypes.Contains(tileSet[i].typeId)){
					lastMoveCount++;
				} else {
					selectableTileTypes.Add(tileSet[i].typeId);
				}
			}
		}

		if (lastMove != lastMoveCount) {
			this.OnPairCountChange();
		}

		return lastMoveCount;
	}

	/** have the delegates running with increase of chain bonus */
	private void IncreaseChainBonus() {
		// Each pair adds 0.3, capped at 1. Three quick pairs reach 0.9, the top payout, before
		// decay.
		chainBonus += this.chainBonusIncrease;
		if (chainBonus > 1f) {
			chainBonus = 1f;
		}
		OnChainBonusChange();
	}

	/** simple calc of current bonus multiplier * base */
	private int GetPointsForRemove() {
		int pts = pointsForRemoveBase;
		// The middle band adds 10 per tenth of bonus. For example, 0.35 gives 100 + 30 = 130. At
		// 0.1 or below only the base is paid, and from 0.9 four times the base, 400 in total.
		if (chainBonus > 0.1 && chainBonus < 0.9f) {
			pts += Mathf.FloorToInt(chainBonus * 10f) * 10;
		} else if (chainBonus >= 0.9f) {
			pts += pointsForRemoveBase * 3; // combo! QUADRUPLE
		}
		return pts;
	}

	/** cache and call point elements to float upward */
	private void ShowPointsAt(int pts, float x, float y) {

		for (int i = 0; i < pointCanvs.Length; i++) {
			if (!pointCanvs[i].animating) {
				pointCanvs[i].ShowPoints(pts, x, y);
				break;
			}
		}
	}

	// ---------- setup ------------------------------------------

	/** generate the tiles and lay them out in layers from the level data */
	private void GenerateBoard() {
		// overrides any custom scale from level editor
		transform.localScale = Vector3.one;
		this.layerOccupation.Clear();
		int i = 1; // starting level to make
		bool[] doneMap = new bool[LevelManager.BOARD_SIZE * 2 * LevelManager.BOARD_SIZE * 2]; // track so we don't keep overwriting
		bool done = false; // when to stop
		int count = 0; // for placing types in pattern

		// only need to generate the tileSet list one
		if (tileSet.Count == 0) {
			// only set typeIds once. only need to shuffle again.
			for (int j = 0; j < manager.level.lastTileCount / 4; j++) { // last tile count along with quad == 160 cap
				for (int k = 0; k < 4; k++) {
					GameObject wrapper = new GameObject("TileWrapper");
					this.wrappers.Add(wrapper);
					wrapper.transform.parent = gameObject.transform;
					GameObject g = Instantiate(tilePrefab);
					g.transform.parent = wrapper.transform;
					g.transform.position = Vector3.zero;
					Tile t = g.GetComponent<Tile>();
					count++;

					t.name = "Tile type " + j;
					t.wrapper = wrapper;
					t.typeId = j; // index into sprites list
					t.SetSprite(symbolSprites[j]);
					
					tileSet.Add(t);
				}
			}
		}
		// Only the typeIds are shuffled, not the list order. The tiles keep their slot order, so
		// the faces are what get dealt at random.
		ShuffleBoardList(tileSet);
		UpdateBoardSprites();

		count = 0;

		while(!done) {
			done = true;
			// setup a board only for current layer
			for (int j = 0; j < doneMap.Length; j++) {
				// Cells at height i or more belong to this layer. A level-3 cell is therefore
				// placed on layers 1, 2 and 3, stacking one tile per layer.
				doneMap[j] = manager.level.GetVal(j) >= i;
			}
			bool[,] occupied = new bool[LevelManager.BOARD_SIZE * 2, LevelManager.BOARD_SIZE * 2];
			// The loops stop one short of the edge, so marks in the last row or column are never
			// placed.
			for (int j = 0; j < (LevelManager.BOARD_SIZE * 2) - 1; j++) {
				for (int k = 0; k < (LevelManager.BOARD_SIZE * 2) - 1; k++) {
					// Each tile fills a 2x2 block of half-cells, and its anchor is the first
					// marked cell in j-then-k order. Clearing the three neighbours keeps a block
					// from being taken again. For example, a mark at (0,0) also claims (1,0),
					// (0,1) and (1,1).
					if (doneMap[j * LevelManager.BOARD_SIZE * 2 + k]) {
						doneMap[j * LevelManager.BOARD_SIZE * 2 + k] = false;
						doneMap[(j + 1) * LevelManager.BOARD_SIZE * 2 + k] = false;
						doneMap[j * LevelManager.BOARD_SIZE * 2 + k + 1] = false;
						doneMap[(j + 1) * LevelManager.BOARD_SIZE * 2 + k + 1] = false;
						occupied[j, k] = true;
						occupied[j + 1, k] = true;
						occupied[j, k + 1] = true;
						occupied[j + 1, k + 1] = true;
						done = false; // stay running to catch all higher levels/layers
						try { 
							// The sorting value BOARD_SIZE*2 - k + j grows with j and shrinks with
							// k. When count goes past tileSet, the exception is logged and
							// placement carries on, so the layout can hold more spots than tiles.
							tileSet[count].InitTile(this.layerOccupation.Count, j, k, LevelManager.BOARD_SIZE * 2 - k + j);
							// Each higher layer moves 0.2 of a half-offset left and up. For
							// example, layer 2 is shifted by -0.208 in x and +0.332 in y.
							tileSet[count].wrapper.transform.Translate(TILE_HALF_OFFSET_X * j - i * (TILE_HALF_OFFSET_X * 0.2f), TILE_HALF_OFFSET_Y * k + i * (TILE_HALF_OFFSET_Y * 0.2f), 0);
						} catch (System.ArgumentOutOfRangeException e) {
							Debug.LogWarning("Out of range in generate: " + e);
						}
						// count advances even when placement failed, so the following spots keep
						// their order in tileSet.
						count++;
					}
				}
			}
			this.layerOccupation.Add(occupied);
			i++;
		}
		
		// Every created tile counts as removable, including any left unplaced.
		tileCount = tileSet.Count;
		CheckMoves();
		count = 0;
		this.OnTileCountChange();
	}

	/** shuffle the typeIds of the tiles in the list */
	void ShuffleBoardList(List<Tile> list) {
		int n = list.Count;
		while (n > 1) {
			n--;
			int k = Random.Range(0, n + 1);
			int val = list[k].typeId;
			list[k].typeId = list[n].typeId;
			list[n].typeId = val;
		}
	}

	/** similar for use with list of typeID's */
	void ShuffleIntList(List<int> list) {
		int n = list.Count;
		while (n > 1) {
			n--;
			int k = Random.Range(0, n + 1);
			int val = list[k];
			list[k] = list[n];
			list[n] = val;
		}
	}

	/** save to player prefs the definition of this board layout */
	void SaveBoardState() {
		string tileTypes = string.Empty;
		string tileRemoved = string.Empty;
		for (int i = 0; i < this.tileSet.Count; i++) {
			if (i > 0) {
				tileTypes += ",";
				tileRemoved += ",";
			}
			tileTypes += tileSet[i].typeId;
			// A bool is written as "True" or "False", which bool.Parse reads back in
			// RestoreBoardState.
			tileRemoved += tileSet[i].removed;
		}
		PlayerPrefs.SetInt("LastTileCount", this.tileCount);
		PlayerPrefs.SetInt("LastScore", GameModel.Instance.Score);
		PlayerPrefs.SetString("LastLevel", GameModel.activeLevel);
		PlayerPrefs.SetString("LastTileList", tileTypes);
		PlayerPrefs.SetString("LastRemovedList", tileRemoved);
		PlayerPrefs.Save();
	}

	/** check PlayerPrefs for existing saved state and use it if available */
	void RestoreBoardState() {
		string[] types = PlayerPrefs.GetString("LastTileList", string.Empty).Split(',');
		string[] states = PlayerPrefs.GetString("LastRemovedList", string.Empty).Split(',');
		int count = PlayerPrefs.GetInt("LastTileCount", 0);
		int score = PlayerPrefs.GetInt("LastScore", 0);
		// The saved state is applied only if it was saved for this level and both lists match the
		// current tile count. A split of an empty string gives one element, so a board with one
		// tile could pass the count check.
		if (PlayerPrefs.GetString("LastLevel", string.Empty) == GameModel.activeLevel && count > 0 && types.Length == states.Length && types.Length == tileSet.Count) {
			GameModel.Instance.Score = score;
			tileCount = count;
			for (int i = 0; i < tileSet.Count; i++) {
				tileSet[i].typeId = int.Parse(types[i]);
				if (bool.Parse(states[i])) { // perform the remove
					// The restore passes true to RemoveSelf, while a click passes false.
					this.tileSet[i].RemoveSelf(layerOccupation, true);
				}
			}
			UpdateBoardSprites();
			CheckMoves();
			this.OnTileCountChange();
		}
	}

	// ---------- event dispatch ------------------------------------------

	/** delegate for when game ends */
	public delegate void GameOverListener();
	public event GameOverListener gameOverListener;

	/** delegate for count of tiles change */
	public delegate void TileCountChangedListener(int newCount);
	public event TileCountChangedListener tileCountListener;

	/** delegate for count of pairs change */
	public delegate void PairCountChangedListener(int newCount);
	public event PairCountChangedListener pairCountListener;

	/** delegate for chain bonus adjustment */
	public delegate void ChainBonusChangedListener(float val);
	public event ChainBonusChangedListener chainBonusChangedListener;

	/** delegate for running out of shuffles */
	public delegate void OutOfShufflesListener();
	public event OutOfShufflesListener outOfShufflesListener;

	/** listener callback to clear out the state for the area */
	protected virtual void OnGameOver() {
		// clear out last state if won, even if exiting before countdown
		GameModel.activeLevel = string.Empty;
		if (gameOverListener != null) {
			gameOverListener();
		}
	}

	/** counter event for tiles cleared */
	protected virtual void OnTileCountChange() {
		if (tileCountListener != null) {
			tileCountListener(tileCount);
		}
	}

	/** counter event for pairs remaining after tile removal */
	protected virtual void OnPairCountChange() {
		if (pairCountListener != null) {
			pairCountListener(lastMoveCount);
		}
	}

	/** have the chain bonus listeners invoked */
	protected virtual void OnChainBonusChange() {
		if (chainBonusChangedListener != null) {
			chainBonusChangedListener(chainBonus);
		}
	}

	/** no more shuffles callback */
	protected virtual void OnOutOfShuffles() {
		if (outOfShufflesListener != null) {
			outOfShufflesListener();
		}
	}

	/** match for the one in Start() of this one - so we can view tile links in editor mode */
	public void GenerateBoardForEditor() {
		if (manager == null) {
			manager = GetComponent<LevelManager>();
		}
		foreach (GameObject go in this.editorTiles) {
			DestroyImmediate(go);
		}
		this.editorTiles.Clear();
		int i = 1; // starting level to make
		bool[] doneMap = new bool[LevelManager.BOARD_SIZE * 2 * LevelManager.BOARD_SIZE * 2]; // track so we don't keep overwriting
		bool done = false; // when to stop
		while(!done) {
			done = true;
			// setup a board only for current layer
			for (int j = 0; j < doneMap.Length; j++) {
				doneMap[j] = manager.level.GetVal(j) >= i;
			}
			for (int j = 0; j < (LevelManager.BOARD_SIZE * 2) - 1; j++) {
				for (int k = 0; k < (LevelManager.BOARD_SIZE * 2) - 1; k++) {
					if (doneMap[j * LevelManager.BOARD_SIZE * 2 + k]) {
						doneMap[j * LevelManager.BOARD_SIZE * 2 + k] = false;
						doneMap[(j + 1) * LevelManager.BOARD_SIZE * 2 + k] = false;
						doneMap[j * LevelManager.BOARD_SIZE * 2 + k + 1] = false;
						doneMap[(j + 1) * LevelManager.BOARD_SIZE * 2 + k + 1] = false;
						GameObject g = Instantiate(this.tilePrefab);
						g.GetComponent<SpriteRenderer>().sortingLayerName = "Tiles" + i;
						// This takes the second SpriteRenderer found in the prefab, so the prefab
						// must have at least two.
						SpriteRenderer sp = g.GetComponentsInChildren<SpriteRenderer>()[1];
						sp.sortingLayerName = "Tiles" + i;
						// Z goes deeper by 10 per layer, and sorting layers "Tiles1", "Tiles2" and
						// so on must exist for each height used.
						g.transform.Translate(TILE_HALF_OFFSET_X * j - i * (TILE_HALF_OFFSET_X * 0.2f), TILE_HALF_OFFSET_Y * k + i * (TILE_HALF_OFFSET_Y * 0.2f), TILE_OFFSET_Z * (LevelManager.BOARD_SIZE * 2 - k) * j - i * 10);
						g.transform.parent = gameObject.transform;
						g.name = j + ", " + k + " @ " + i;
						this.editorTiles.Add(g);
						done = false; // stay running to catch all higher levels/layers
					}
				}
			}
			i++;
		}
	}
}
