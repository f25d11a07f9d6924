/*
 * Once per day, claims the daily reward and shows the day streak and reward text, or hides itself
 * if today's reward was already claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour 
{
    public Text dayCount;
    public Text rewardDesc;

    string[] rewards = new string[6] { string.Empty, "5 shuffles", "10 shuffles", "15 shuffles", "20 shuffles", "25 shuffles" };

	void Start () 
    {
        // Days cycle through the six entries; e.g. day 3 gives index 2, "10 shuffles", and day 8
        // wraps to index 1.
        string reward = rewards[(GameModel.daysInRow - 1) % rewards.Length];
        if (GameModel.Instance.DailyRewardClaimed())
        {
            gameObject.SetActive(false);
            return;
        }
        dayCount.text = GameModel.daysInRow.ToString();
        rewardDesc.text = reward;
        GameModel.Instance.ClaimDailyReward(reward);
	}
}
