/*
 * Shows the player's health and stamina in progress bars, picking one of three bar widgets per
 * stat from the bonuses bought. UpdateBoughtBars chooses the widgets and stores their bars. Two
 * coroutines then write the clamped percentage into healthBar and staminaBar every frame. They
 * read those fields anew each time, so a rerun on NotificationBoughtBonusUpgrade redirects them to
 * the new bars.
 */
using System.Collections;
using UnityEngine;

public class HealthStaminaViewController : FENRIREX.ViewController {
    public UIWidget[] healthWidgets;
    public UIWidget[] staminaWidgets;

    private UIWidget curHpWidget;
    private UIWidget curStaminaWidget;
    private UIProgressBar healthBar;
    private UIProgressBar staminaBar;

    public float fillRate = 1f;

    private void Start() {
        UpdateBoughtBars();

        StartCoroutine(AnimateHealthRoutine());
        StartCoroutine(AnimateStaminaRoutine());

        NotificationCenter.AddObserver(this, "NotificationBoughtBonusUpgrade", OnBoughtBonusUpgrade);
    }

    private void OnDestroy() {
        NotificationCenter.RemoveObserver(this, "NotificationBoughtBonusUpgrade", OnBoughtBonusUpgrade);

        base.OnDestroy();
    }

    private void UpdateBoughtBars() {
        // Health uses index 2 for HP1, which is checked first and so wins when both are bought, 1
        // for HpUpgrade and 0 otherwise. Stamina works the same way, so each widget array needs
        // three entries.
        int healthIndex = 0;
        int staminaIndex = 0;
        if (PlayerValues.IsBonusBought(PlayerValues.BonusType.HP1)) {
            healthIndex = 2;
        } else if (PlayerValues.IsBonusBought(PlayerValues.BonusType.HpUpgrade)) {
            healthIndex = 1;
        }

        if (PlayerValues.IsBonusBought(PlayerValues.BonusType.Stamina1)) {
            staminaIndex = 2;
        } else if (PlayerValues.IsBonusBought(PlayerValues.BonusType.StaminaUpgrade)) {
            staminaIndex = 1;
        }

        UIWidget hpWidget = healthWidgets[healthIndex];
        UIWidget stamWidget = staminaWidgets[staminaIndex];

        // The new widget is activated before the old one is hidden, and a widget that is already
        // current stays active.
        hpWidget.gameObject.SetActive(true);
        stamWidget.gameObject.SetActive(true);

        if (curHpWidget != null && hpWidget != curHpWidget) {
            curHpWidget.gameObject.SetActive(false);
        }

        if (curStaminaWidget != null && stamWidget != curStaminaWidget) {
            curStaminaWidget.gameObject.SetActive(false);
        }

        curHpWidget = hpWidget;
        curStaminaWidget = stamWidget;

        // The bar is found by name with the index appended, so index 2 gives
        // "prg_player_health_2".
        healthBar = this.FindChildWithName<UIProgressBar>("prg_player_health_" + healthIndex.ToString());

        staminaBar = this.FindChildWithName<UIProgressBar>("prg_player_stamina_" + staminaIndex.ToString());
    }

    private void OnBoughtBonusUpgrade(Notification notification) {
        UpdateBoughtBars();
    }

    private IEnumerator AnimateHealthRoutine() {
        Player player = CharactersController.Instance.player;
        while (gameObject.activeSelf) {
            float healthPercentage;
            // Until a player exists, the bar shows empty and the lookup is retried each frame.
            if (player == null) {
                healthPercentage = 0f;

                player = CharactersController.Instance.player;
            } else {
                healthPercentage = player.GetHealthPercentage();
            }

            // Keeps the bar within 0 to 1, so 1.2 becomes 1.
            healthPercentage = Mathf.Clamp01(healthPercentage);

            healthBar.value = healthPercentage;

            yield return null;
        }
    }

    /// <summary>
    /// Mirrors AnimateHealthRoutine for stamina, with the same empty bar and retry while there is
    /// no player.
    /// </summary>
    private IEnumerator AnimateStaminaRoutine() {
        Player player = CharactersController.Instance.player;
        while (gameObject.activeSelf) {
            float staminaPercentage;
            if (player == null) {
                staminaPercentage = 0f;

                player = CharactersController.Instance.player;
            } else {
                staminaPercentage = player.GetStaminaPercentage();
            }

            staminaPercentage = Mathf.Clamp01(staminaPercentage);

            staminaBar.value = staminaPercentage;

            yield return null;
        }
    }
}
