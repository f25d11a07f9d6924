/*
 * Fits and moves the board on screen and turns clicks or taps into tile picks. Each frame reads
 * the mouse when there are no touches, else the first touch: a release that was not a drag
 * raycasts at the pointer and offers each hit object to the BoardManager's ClickCheck until one
 * accepts, and in zoom mode press-and-move drags the board as long as some tile stays in view.
 * CalculateBoardDimensions finds a scale and position that frame the remaining tiles; it runs on
 * each tile count change and zoom toggle, and Update animates toward its result over one second.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputProcessor : MonoBehaviour
{
    public Camera mainCamera;
    private bool dragged = false;
    private Vector3 dragStart;
    private RectTransform boardTrans;

    private Vector3 targetScale;
    /// <summary>
    /// A value of 1 means no animation; CalculateBoardDimensions sets 0 to start one, and Update
    /// adds seconds, so the lerp lasts one second.
    /// </summary>
    private float repositionTime = 1.0f;
    private Vector3 targetPos;
    private bool zoomMode;
    private BoardManager board;
    /// <summary>
    /// Zero until the first fit has run; Board_tileCountListener uses this to make the first fit
    /// instant.
    /// </summary>
    private Vector3 startScale = Vector3.zero;
    private Vector3 startPos = Vector3.zero;

    private void Awake()
    {
        // The BoardManager and RectTransform must sit on the same object as this component.
        board = GetComponent<BoardManager>();
        board.tileCountListener += Board_tileCountListener;
        boardTrans = GetComponent<RectTransform>();
    }

    private void Board_tileCountListener(int newCount)
    {
        bool instantZoom = startScale == Vector3.zero;
        CalculateBoardDimensions(instantZoom);
    }

    private void Update()
    {
        if (Input.touchCount == 0)
        { 
            ClickProcess();
        }
        else
        { 
            TouchProcess();
        }

        // Lerp clamps its factor at 1, so the last frame lands exactly on the target; position is
        // only animated outside zoom mode, and after the final step the fit is worked out again
        // from the new layout.
        if (repositionTime < 1.0f)
        {
            repositionTime += Time.deltaTime;
            boardTrans.localScale = Vector3.Lerp(startScale, targetScale, repositionTime);
            if (!zoomMode)
            {
                boardTrans.position = Vector3.Lerp(startPos, targetPos, repositionTime);
                if (repositionTime >= 1.0f)
                {
                    CalculateBoardDimensions();
                }
            }
        }
    }

    public void ToggleZoomMode()
    {
        zoomMode = !zoomMode;
        AnalyticsAndAdsAssistant.main.LogGameEvent("ZoomMode", zoomMode.ToString(), 0);
        if (zoomMode)
            AudioAssistant.main.Shot2("zoomin");
        else
            AudioAssistant.main.Shot2("zoomout");
        // Always instant, so a toggle applies even when AutoZoom is off.
        CalculateBoardDimensions(true);
    }

    private void ClickProcess()
    {
        // A release ends in either a pick or, after a drag, only a reset of dragged, so letting go
        // after dragging never picks a tile.
        if (Input.GetMouseButtonUp(0) && !dragged)
        {
            Vector2 location = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(location), Vector2.zero);
            for (int i = 0; i < hits.Length; i++)
            {
                if (board.ClickCheck(hits[i].transform.gameObject))
                {
                    break;
                }
            }
        }
        else if (Input.GetMouseButtonDown(0) && zoomMode)
        {
            Vector2 location = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            dragStart = Camera.main.ScreenToWorldPoint(location);
        }
        else if (Input.GetMouseButton(0) && zoomMode)
        {
            Vector2 location = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            Vector3 dragEnd = Camera.main.ScreenToWorldPoint(location);
            Vector3 dragOffset = dragEnd - dragStart;
            // The pointer must move 0.1 world units before a drag starts; once dragging, every
            // move is applied.
            if (dragOffset.magnitude > 0.1f || dragged)
            {
                if (TileOnScreen(dragOffset))
                { 
                    boardTrans.Translate(dragOffset);
                    dragged = true;
                }
            }
            // dragStart follows the pointer every frame, so each offset is only that frame's
            // movement, even when the move was refused.
            location = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            dragEnd = Camera.main.ScreenToWorldPoint(location);
            dragStart = dragEnd;

        }
        if (Input.GetMouseButtonUp(0) && dragged)
        {
            dragged = false;
        }
    }

    /// <summary>
    /// Tests where each tile would land after the move; returns true as soon as one tile that is
    /// not removed would be inside the 0..1 viewport, so a drag cannot push every tile off screen.
    /// </summary>
    private bool TileOnScreen(Vector3 dragOffset)
    {
        Vector3 screenPos;
        List<Tile> tiles = board.GetTiles();
        for (int i = 0; i < tiles.Count; i++)
        {
            screenPos = mainCamera.WorldToViewportPoint(tiles[i].wrapper.transform.position + dragOffset);
            if (!tiles[i].removed && screenPos.x >= 0f && screenPos.x <= 1.0f && screenPos.y >= 0f && screenPos.y <= 1.0f)
            {
                //tile on screen
                return true;
            }
        }
        return false;
    }

    private void TouchProcess()
    {
        if (Input.GetTouch(0).phase == TouchPhase.Ended && !dragged)
        {
            Vector2 location = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(location), Vector2.zero);
            for (int i = 0; i < hits.Length; i++)
            {
                if (board.ClickCheck(hits[i].transform.gameObject))
                {
                    break;
                }
            }
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Began && zoomMode)
        {
            dragStart = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved && zoomMode)
        {
            Vector3 dragEnd = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector3 dragOffset = dragEnd - dragStart;
            if (dragOffset.magnitude > 0.1f || dragged)
            {
                if (TileOnScreen(dragOffset))
                { 
                    boardTrans.Translate(dragOffset);
                    dragged = true;
                }
            }

            dragEnd = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            dragStart = dragEnd;
        }
        if (Input.GetTouch(0).phase == TouchPhase.Ended && dragged)
        {
            dragged = false;
        }
    }

    /// <summary>
    /// With the "AutoZoom" preference at 0 only instant calls do anything. Finds the scale at which
    /// the remaining tiles fill about 95% of the width and 81% of the height, then the position
    /// that centers them, and either applies both or leaves them as targets for Update to animate.
    /// </summary>
    private void CalculateBoardDimensions(bool instant = false)
    {
        if (!instant && PlayerPrefs.GetInt("AutoZoom", 1) == 0)
        {
            return;
        }

        // A running animation is snapped to its end so the measurements below start from the last
        // target.
        if (repositionTime < 1.0f)
        { 
            repositionTime = 1.0f;
            boardTrans.localScale = targetScale;
            boardTrans.position = targetPos;
        }
        Vector3 bottomLeft = mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));     
        Vector3 topRight = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Half the visible world width and height, compared with bounds extents, which are
        // half-sizes too; height keeps only 90% of the screen.
        float worldWidth = (topRight.x - bottomLeft.x) / 2;
        float worldHeight = (topRight.y - bottomLeft.y) * 0.9f / 2;
        
        Bounds outerBoundary = new Bounds();
        int outerCount = 0;
        List<Tile> tiles = board.GetTiles();
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].removed)
            { 
                continue;
            }
            outerCount++;
            BoxCollider2D newTileCollider = tiles[i].collider;
            // The first tile seeds the bounds, since Encapsulate on a default Bounds would also
            // take in the origin.
            if (outerBoundary.extents.magnitude == 0)
            {
                outerBoundary = newTileCollider.bounds;
            }
            else
            {
                outerBoundary.Encapsulate(newTileCollider.bounds);
            }
        }
        // With fewer than two tiles left the board keeps its current scale and place.
        if (outerCount < 2)
            return;
        float boardScaleX = boardTrans.localScale.x;
        float boardScaleY = boardTrans.localScale.y;
        // Bounds are measured at the current scale, so multiplying by it gives an absolute scale:
        // half-width 5, extent 4 at scale 1 gives 5 × 0.95 / 4 = 1.1875, then clamped to 0.5..2
        // (height to 0.5..1.5).
        float desiredWidthScale = Mathf.Clamp(worldWidth * 0.95f * boardScaleX / outerBoundary.extents.x, 0.5f, 2.0f);
        float desiredHeightScale = Mathf.Clamp(worldHeight * 0.9f * boardScaleY / outerBoundary.extents.y, 0.5f, 1.5f);
        if (zoomMode)
        {
            //instant zoom mode!
            desiredWidthScale = 3.0f;
            desiredHeightScale = 3.0f;
        }
        startScale = boardTrans.localScale;
        // The smaller of the two is used on both axes so the board keeps its proportions and fits
        // both ways.
        if (desiredWidthScale < desiredHeightScale)
        {
            targetScale = new Vector2(desiredWidthScale, desiredWidthScale);
        }
        else
        {
            targetScale = new Vector2(desiredHeightScale, desiredHeightScale);
        }
        // The new scale is applied before measuring again so the centering uses tile positions at
        // that scale.
        boardTrans.localScale = targetScale;
        outerBoundary = new Bounds();
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].removed)
            { 
                continue;
            }
            BoxCollider2D newTileCollider = tiles[i].collider;
            if (outerBoundary.extents.magnitude == 0)
            {
                outerBoundary = newTileCollider.bounds;
            }
            else
            {
                outerBoundary.Encapsulate(newTileCollider.bounds);
            }
        }
        startPos = boardTrans.position;
        // Moves the tiles' center to the world origin, then lower by twice the scale.
        boardTrans.Translate(new Vector3(-outerBoundary.center.x, -outerBoundary.center.y - boardTrans.localScale.x * 2, 0));
        boardTrans.sizeDelta = outerBoundary.size;
        targetPos = boardTrans.position;
        // For an animated change the old scale and place are restored and Update lerps from them
        // to the targets.
        if (!instant)
        {
            boardTrans.localScale = startScale;
            boardTrans.position = startPos;
            repositionTime = 0f;
        }
    }
}
