/*
 * One board tile covering a 2x2 block of cells in a per-layer occupancy grid. InitTile resets a
 * tile for reuse and places it, and CheckSelf decides from the grids whether it can be picked.
 * RemoveSelf clears its cells and plays an exit animation, and RemoveComplete hides it. The caller
 * owns the grids and every tile shares them, so removing one tile changes what its neighbours
 * report on their next CheckSelf.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tile : MonoBehaviour 
{

    public GameObject wrapper;
    public int typeId;
    public bool removed;

    public GameObject shine;

    public new BoxCollider2D collider;
  
    int layer;
    int x;
    int y;

    bool selectable;

    Animator anim;
    SpriteRenderer symbolRenderer;
    SpriteRenderer tileRenderer;

    string layerName;

    
       
	void Awake () 
    {
        anim = GetComponent<Animator>();
        collider = GetComponent<BoxCollider2D>();
        // The first child SpriteRenderer is taken as the tile face and the second as the symbol,
        // so the prefab's child order matters.
        tileRenderer = GetComponentsInChildren<SpriteRenderer>()[0];
        symbolRenderer = GetComponentsInChildren<SpriteRenderer>()[1];

        // With ShowFree at 0, every tile looks selectable, so the board does not show which tiles
        // are free.
        if (PlayerPrefs.GetInt("ShowFree", 1) == 0)
        {
            anim.SetBool("Selectable", true);
        }
	}


    public void InitTile(int layer_, int x_, int y_, int sortingOrder)
    {
        anim.SetBool("Selectable", PlayerPrefs.GetInt("ShowFree", 1) == 0);
        // Resets the animator so a reused tile does not keep its exit state.
        anim.CrossFade("TileNonSelectable",0);

        wrapper.transform.localPosition = Vector3.zero;
        wrapper.transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        symbolRenderer.enabled = true;
        tileRenderer.enabled = true;
        collider.enabled = true;

        symbolRenderer.color = Color.white;
        tileRenderer.color = Color.white;

        removed = false;
        selectable = false;
      

        layer = layer_;
        x = x_;
        y = y_;

        SetLayer();
        tileRenderer.sortingOrder = sortingOrder;

  
    }

    public bool IsSelectable()
    {
        return selectable;
    }

    public void TriggerAnim(string name, bool shuffle = false)
    {
        anim.SetTrigger(name);
        anim.SetBool("Shuffle", shuffle);
    }

    public bool CheckSelf(List<bool[,]> layerOcc)
    {
        bool left = false;
        bool right = false;

        bool selectableBefore = selectable;

        selectable = false;

        if (layer < layerOcc.Count)
        {
            bool[,] curLayer = layerOcc[layer];
            left = false;
            right = false;

            // A side is blocked only if a tile fills either cell of that column. A tile at x 0 or
            // 1 counts as free on the left, and one at the right edge counts as free on the right.
            if (x > 1)
            {
                left = curLayer[x - 1, y] || curLayer[x - 1, y + 1];
            }

            if (x < LevelManager.BOARD_SIZE * 2 - 2)
            {
                right = curLayer[x + 2, y] || curLayer[x + 2, y + 1];
            }

            // A tile is free when at least one side is open; e.g. at x=4, y=6 the left cells are
            // (3,6) and (3,7), and the right cells are (6,6) and (6,7).
            selectable = !left || !right;
        }


        if (layer + 1 < layerOcc.Count)
        {
            bool[,] aboveLayer = layerOcc[layer + 1];
            // If any of the four cells directly above is filled, the tile cannot be picked,
            // whatever its sides.
            selectable &= !(aboveLayer[x, y] || aboveLayer[x, y + 1] || aboveLayer[x + 1, y] || aboveLayer[x + 1, y + 1]);
        }

        // The collider follows selectability, so only free tiles receive clicks.
        collider.enabled = selectable;

        if (selectableBefore != selectable)
        {
            anim.SetBool("Selectable", selectable);
        }

        return selectable;
    }

    public void RemoveSelf(List<bool[,]> layerOcc, bool instant = false)
    {
        bool[,] curLayer = layerOcc[layer];

        curLayer[x, y] = false;
        curLayer[x + 1, y] = false;
        curLayer[x, y + 1] = false;
        curLayer[x + 1, y + 1] = false;

        selectable = false;

        // About a one in five chance of a shine effect, never for instant removals.
        if (Random.value > 0.8f && !instant)
            shine.SetActive(true);
    
        if (curLayer.GetLength(0) > x + 2)
        {
            // The tile exits left when another tile sits to its right, otherwise it exits right.
            if (curLayer[x + 2, y] || curLayer[x + 2, y + 1])
            {
                anim.SetTrigger("ExitLeft");
            }
            else
            {
                anim.SetTrigger("ExitRight");
            }
        }
        else
        {
            anim.SetTrigger("ExitRight");
        }

        // Without instant, the renderers stay on until RemoveComplete is called.
        if (instant)
            RemoveComplete();

        removed = true;
  
        
    }

    public void RemoveComplete()
    {
        this.symbolRenderer.enabled = false;
        this.tileRenderer.enabled = false;
        this.collider.enabled = false;
    }

    public void SetSprite(Sprite s)
    {
        symbolRenderer.sprite = s; 
    }

    void SetLayer()
    {
        string str = "Tiles" + layer;
        tileRenderer.sortingLayerName = str;
        symbolRenderer.sortingLayerName = str;
    }

}
