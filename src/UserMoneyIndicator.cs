/*
 * Shows the user's money in a Text and follows inventory money changes while enabled. A change is
 * either written at once or animated by a coroutine that waits timeToWait seconds, then counts
 * over timeToAdjust seconds. The count runs from the currently shown value, parsed back from the
 * text, to the new amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Text))]
public class UserMoneyIndicator : MonoBehaviour
{
    Text text;

    //how long it takes to adjust the money after money change
    public float timeToAdjust;
    //how long after the money change should we wait before adjusting
    public float timeToWait;

    private void OnEnable()
    {
        UserPlayerConfigure.Instance.UserInventory.onMoneyAmountChange += OnMoneyChange;
    }

    private void OnDisable()
    {
        UserPlayerConfigure.Instance.UserInventory.onMoneyAmountChange -= OnMoneyChange;
    }

    void Awake()
{
        if (!text)
        {
            text = GetComponent<Text>();
            // Reads the text only when the Text is first fetched here; OnMoneyChange fetches it
            // again if Awake has not run.
            text.text = Formatter.Money(UserPlayerConfigure.Instance.UserInventory.Money);
        }
    }

    void OnMoneyChange(int money)
    {
        if (!text)
        {
            text = GetComponent<Text>();
        }
        // A zero timeToAdjust skips the animation, which divides by it below; a shown value of 0
        // also jumps straight to the new amount.
        if (timeToAdjust == 0f || int.Parse(text.text) == 0)
        {
            text.text = Formatter.Money(money);
            return;
        }

        StartCoroutine(AdjustMoney(money));
    }

    IEnumerator AdjustMoney(int newAmount)
    {
        yield return new WaitForSeconds(timeToWait);
        int prev = int.Parse(text.text);
        int current = prev;
        float timer = 0f;
        while (timer < 1f)
        {
            // Example: timeToAdjust 2, from 100 to 300; after 1 second timer is 0.5 and the text
            // shows 200.
            timer += Time.deltaTime / timeToAdjust;
            current = (int)Mathf.Lerp(prev, newAmount, timer);
            text.text = Formatter.Money(current);
            yield return null;
        }
        // Writes the exact amount at the end, since the int cast truncates and timer can overshoot
        // 1.
        text.text = Formatter.Money(newAmount);
    }
}
