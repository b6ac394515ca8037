/*
 * Keeps a reward button in step with the saved inventory. Starting one second after Start and then
 * every second, RefreshState either enables the button with CLAIM or disables it and shows the
 * time left. ClaimReward gives the configured tile count, stamps the claim time in UTC ticks, then
 * refreshes at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardButtonController : MonoBehaviour
{
	private Animator animator;
    private Button button;
    private Text text;

	void Awake()
	{
        button = GetComponent<Button>();
		animator = GetComponent<Animator>();
        text = GetComponentInChildren<Text>();
	}

	void Start()
	{
        this.InvokeRepeating("RefreshState", 1, 1f);
    }

    public void RefreshState()
    {
        var inventory = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory;
        if (inventory.HasPassedNextReward())
        {
            text.text = "CLAIM";
            animator.SetBool("Enabled", true);
            button.interactable = true;
        }
        else
        {
            var timeLeft = inventory.GetTimeLeftUntilReward();
            // Example: 1h 20m left gives TotalHours 1.33 and shows "1h 20m", while 45m 5s left
            // shows "45:05".
            if (timeLeft.TotalHours > 1)
            {
                text.text = (int)timeLeft.TotalHours + "h " + timeLeft.Minutes + "m";
            }
            else
            {
                // Turning the span's ticks into a DateTime lets the "mm:ss" format string be used.
                var time = new DateTime(timeLeft.Ticks);
                var format = time.ToString("mm:ss");

                text.text = format;
            }
           
            animator.SetBool("Enabled", false);
            button.interactable = false;
        }
    }

    public void ClaimReward()
    {
        var amount = Fenlera.Singleton<AppConfiguration>.Instance.GetConfigurationInteger("REWARDED_TILE_AMOUNT");
        // A missing or non-integer REWARDED_TILE_AMOUNT makes claiming do nothing, and the
        // timestamp stays unchanged.
        if (amount.HasValue)
        {
            Fenlera.Singleton<TileGiftManager>.Instance.RewardTiles(amount.Value, -1);
            Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.LastRewardTimestamp = DateTime.UtcNow.Ticks;

            RefreshState();
        }
	}
}
