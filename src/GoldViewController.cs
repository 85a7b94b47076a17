/*
 * Shows the player's gold in a label that counts toward the current total and pulses a gold icon
 * whenever the total changes. One coroutine polls PlayerValues.GoldCurrency every frame. On a
 * change it stores the new total in goldAmount, plays a sound and restarts the icon pulse. A
 * second coroutine moves the displayed number toward goldAmount in whole steps, and only the
 * polling routine writes goldAmount.
 */
using System.Collections;
using UnityEngine;

public class GoldViewController : FENRIREX.ViewController {
    private UILabel goldLabel;
    private int goldAmount;

    public AnimationCurve goldIconAnimationCurve;
    private UISprite goldIconSprite;
    /// <summary>
    /// Base scale taken at start. Every pulse multiplies this stored value, not the current scale,
    /// so a pulse cut short by a new one does not compound.
    /// </summary>
    private Vector3 goldIconScale;
    private Coroutine goldIconRoutine;

    /// <summary>
    /// Gold per second the label counts by, though each frame still moves it at least one.
    /// </summary>
    public float fillRate = 10f;

    private void Start () {
        goldLabel = this.FindChildWithName<UILabel>("lbl_gold");
        goldIconSprite = this.FindChildWithName<UISprite>("img_gold_icon");
        goldIconScale = goldIconSprite.transform.localScale;

        // StartCoroutine runs a routine up to its first yield at once. This order sets goldAmount
        // before AnimateGoldRoutine reads it to fill the label.
        StartCoroutine (CheckGoldRoutine());
        StartCoroutine (AnimateGoldRoutine());
    }

    private IEnumerator CheckGoldRoutine () {
        goldAmount = PlayerValues.GoldCurrency;
        while (gameObject.activeSelf) {
            if (goldAmount == PlayerValues.GoldCurrency) {
                yield return null;
                continue;
            }

            goldAmount = PlayerValues.GoldCurrency;
            AudioController.Play("GoldRewarded");

            // A change during a pulse stops the running pulse, and the new one starts again from
            // time zero.
            if (goldIconRoutine != null) {
                StopCoroutine(goldIconRoutine);
            }
            goldIconRoutine = StartCoroutine(GoldIconAnimation());
            yield return null;
        }
    }

    private IEnumerator AnimateGoldRoutine() {
        int goldAmountShowed = goldAmount;
        goldLabel.text = goldAmount.ToString();

        while (gameObject.activeSelf) {
            if (goldAmountShowed == PlayerValues.GoldCurrency) {
                yield return null;
                continue;
            }

            if (PlayerValues.GoldCurrency < goldAmountShowed) {
                // The step is truncated to an int but is at least 1, so with fillRate 10 at 60 fps
                // (10 * 0.0167 ≈ 0.17) the label still moves one a frame; the clamp keeps the count
                // from passing the target.
                goldAmountShowed = Mathf.Clamp(goldAmountShowed - Mathf.Max(1, (int)(fillRate * Time.deltaTime)), goldAmount, goldAmountShowed);
            } else {
                // When counting up, a shown 100 with goldAmount 103 goes 101, 102, 103, one a
                // frame at the default rate.
                goldAmountShowed = Mathf.Clamp(goldAmountShowed + Mathf.Max(1, (int)(fillRate * Time.deltaTime)), goldAmountShowed, goldAmount);
            }

            goldLabel.text = goldAmountShowed.ToString();

            yield return null;
        }   
    }

    private IEnumerator GoldIconAnimation() {
        // The pulse lasts until the curve's last key time. Scale is the base times one plus the
        // curve value, so a value of 0.3 gives 1.3 times the base and 0 gives the base.
        float totalTime = goldIconAnimationCurve[goldIconAnimationCurve.length - 1].time;
        float currentTime = 0f;
        float timeNormal = 0f;
        while (currentTime < totalTime) {
            currentTime += Time.deltaTime;

            timeNormal = currentTime / totalTime;
            goldIconSprite.transform.localScale = goldIconScale * (1 + goldIconAnimationCurve.Evaluate(timeNormal));

            yield return null;
        }

        // Restores the exact base scale, which the last frame's curve value may not reach.
        goldIconSprite.transform.localScale = goldIconScale;
    }
}
