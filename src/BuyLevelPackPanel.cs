/*
 * Shows a world's localized name and three level pack prices, and passes the chosen pack to
 * PurchaseManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyLevelPackPanel : MonoBehaviour 
{
    public Button buy1;
    public Button buy2;
    public Button buy3;
    public Text levelName;
    public PurchaseManager pm;

    string world;
    
    public void Init(string worldname)
    {
        pm.FillPrices(worldname, buy1.GetComponentInChildren<Text>(), buy2.GetComponentInChildren<Text>(), buy3.GetComponentInChildren<Text>());
        levelName.text = LocalizationAssistant.main.GetString(worldname);
        world = worldname;
    }

    public void Purchase(int num)
    {
        // Init must run first; e.g. world world_22_2 and num 3 request product world_22_2_3.
        pm.BuyLevelPack(world, num);
    }
}
