/*
 * ShowPoints places a points label, and Update drifts it by animMove while fading it from
 * showColor to hideColor, stopping once animTime passes 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointCanvas : MonoBehaviour {

	[HideInInspector]
	public bool animating;

	public Color showColor;
	public Color hideColor;

	private Text text;
	private Vector3 animMove = new Vector3(0.2f, 1f, 0);

	private float startTime;
	private float animTime = 0;
	private Vector3 startPos;
	private Vector3 targetPos;
	private float timeScale = 1f;

	// Use this for initialization
	void Start () {
		text = GetComponent<Text>();
		text.color = hideColor;
	}
	
	// Update is called once per frame
	void Update () {
		if (animating) {
			text.color = Color.Lerp(showColor, hideColor, animTime);
			transform.position = Vector3.Lerp(startPos, targetPos, animTime);
			// With timeScale at 1 the animation lasts about one second of game time.
			animTime += Time.deltaTime * timeScale;
			if (animTime > 1f) {
				animating = false;
				text.color = hideColor;
			}
		}
	}

	public void ShowPoints(int pts, float x, float y) {
		transform.position = new Vector2(x, y);
		startPos = transform.position;
		// The target is 0.2 right of and 1 above the start.
		targetPos = transform.position + animMove;
		text.text = pts.ToString();
		text.color = showColor;
		animating = true;
		animTime = 0;
	}
}
