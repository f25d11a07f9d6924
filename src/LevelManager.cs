/*
 * LevelProfile stores a level as a square grid of cells, BOARD_SIZE × 2 per side, where each tile
 * covers a 2×2 block and a cell holds the height of the tile stack over it. PutTile and
 * LoadFromText fill the grid, ToString writes it in the same text form LoadFromText reads, and
 * Validate peels tiles off from the highest layer down to count them and check that every layer is
 * made of whole 2×2 blocks. LevelManager only holds one profile for the inspector and the shared
 * board size.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    [SerializeField] public LevelProfile level;
    /// <summary>
    /// Layout arrays take their size from this when created and every index uses its current value,
    /// so it must not change once profiles exist.
    /// </summary>
    public static int BOARD_SIZE = 16;
}

[System.Serializable]
public class LevelProfile
{
    public string name = "Unnamed2";
    public string group = string.Empty;

    /// <summary>
    /// -1 until Validate first runs; then the number of tiles it peeled off.
    /// </summary>
    public int lastTileCount = -1;
    private int[] layout = new int[LevelManager.BOARD_SIZE * 2 * LevelManager.BOARD_SIZE * 2];

    /// <summary>
    /// Cells are stored column by column with y counted from the far end: with 32 cells per side,
    /// (0,0) is index 31 and (1,31) is index 32.
    /// </summary>
    public int GetVal(int x, int y)
    {
        return layout[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y];
    }

    public int GetVal(int i)
    {
        return layout[i];
    }

    /// <summary>
    /// Writes val into the block at x..x+1 and y..y+1 (the "- 1" on the index is the y+1 cell); x
    /// and y must be below the last row and column or the index leaves the array.
    /// </summary>
    public void PutTile(int x, int y, int val)
    {
        layout[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y] = val;
        layout[(x + 1) * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y] = val;
        layout[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y - 1] = val;
        layout[(x + 1) * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y - 1] = val;
    }

    public void ResetLayout()
    {
        layout = new int[LevelManager.BOARD_SIZE * 2 * LevelManager.BOARD_SIZE * 2];
    }

    /// <summary>
    /// Works on a copy so the layout stays untouched. Each pass takes the highest value left, finds
    /// the first cell with it scanning x then y, records a tile anchored there, and lowers its 2×2
    /// block by one; a block not fully at that height marks the level invalid but is still peeled.
    /// Two tiles stacked on one block show as 2s, giving two passes and lastTileCount 2. tileList,
    /// when given, gets tiles from the top layer down.
    /// </summary>
    public bool Validate(System.Collections.Generic.List<ShortTileInfo> tileList = null)
    {
        bool valid = true;
        int[] tmpl = new int[layout.Length];
        System.Array.Copy(layout, tmpl, layout.Length);

        lastTileCount = 0;

        if (tileList != null)
        { 
            tileList.Clear();
        }
        int layerNumber;
        do 
        {
            //Find the biggest layer that isnt empty yet
            layerNumber = 0;
            for (int i = 0; i < tmpl.Length; i++)
            {
                if (layerNumber < tmpl[i])
                {
                    layerNumber = tmpl[i];
                }
            }
            if (layerNumber == 0)
                break;

            bool found = false;
            // Both loops stop one short of the edge so the x+1 and y+1 cells stay inside the grid.
            for (int x = 0; x < LevelManager.BOARD_SIZE * 2 - 1; x++)
            {
                for (int y = 0; y < LevelManager.BOARD_SIZE * 2 - 1; y++)
                {
                    if (tmpl[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y] == layerNumber)
                    {
                        if (tmpl[(x + 1) * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y] != layerNumber ||
                            tmpl[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y - 1] != layerNumber ||
                            tmpl[(x + 1) * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y - 1] != layerNumber)
                        {
                            valid = false;
                        }

                        if (tileList != null)
                        {
                            ShortTileInfo ti = new ShortTileInfo();
                            ti.x = x;
                            ti.y = y;
                            ti.layer = layerNumber;
                            tileList.Add(ti);
                        }
 
                        tmpl[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y]--;
                        tmpl[(x + 1) * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y]--;
                        tmpl[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y - 1]--;
                        tmpl[(x + 1) * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y - 1]--;
                        lastTileCount++;
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            // A cell of the last row or column cannot start a tile, so when only such cells are
            // this high they are an incomplete tile: they drop by one and the pass goes on.
            if (!found)
            {
                valid = false;
                for (int i = 0; i < tmpl.Length; i++)
                {
                    if (tmpl[i] == layerNumber)
                        tmpl[i]--;
                }
            }
        } while (layerNumber > 0);
        return valid;
    }

    /// <summary>
    /// Prints the name, the group, then one line per y starting at y = 0, each cell as its number,
    /// the order LoadFromText reads back.
    /// </summary>
    public override string ToString()
    {
        string result = name + "\n" + group + "\n";
        for (int y = 0; y < LevelManager.BOARD_SIZE * 2; y++)
        {
            for (int x = 0; x < LevelManager.BOARD_SIZE * 2; x++)
            {
                result += layout[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y].ToString();
            }
            result += "\n";
        }
        return result;
    }

    public bool LoadFromText(string text)
    {
        string[] lines = text.Split('\n');
        if (lines.Length > 2)
        {
            //lines 2+ contains the layout per line.. otherwise it's not a valid file
            name = lines[0];
            group = lines[1];
            int x;
            int y;
            for (y = 0; y < LevelManager.BOARD_SIZE * 2; y++)
            {
                for (x = 0; x < LevelManager.BOARD_SIZE * 2; x++)
                {
                    if (lines.Length > y + 2 && lines[y + 2].Length > x)
                    {
                        int value = 0;
                        int.TryParse(lines[y + 2][x] + string.Empty, out value);
                        layout[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y] = value;
                    }
                    else
                    {
                        layout[x * LevelManager.BOARD_SIZE * 2 + LevelManager.BOARD_SIZE * 2 - 1 - y] = 0;
                    }
                }
            }
            return true;
        }
        return false;
    }

    private void PrintArray(int[] tmpl)
    {
        Debug.Log(ToString());
    }

    /// <summary>
    /// The layout array is cloned so edits to the copy leave this profile alone; lastTileCount is
    /// not copied and starts at -1.
    /// </summary>
    public LevelProfile GetClone()
    {
        return new LevelProfile() { name = this.name, group = this.group, layout = (int[])this.layout.Clone() };
    }

    /// <summary>
    /// One tile found by Validate: its anchor cell, the lower x and y of its 2×2 block, and its
    /// layer.
    /// </summary>
    public class ShortTileInfo
    {
        public int x;
        public int y;
        public int layer;
    }
}
