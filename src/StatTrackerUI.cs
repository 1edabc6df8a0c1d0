/*
 * Shows one chosen statistic in a text label and keeps it in step with its source managers. Update
 * waits until the session manager is initialised. It then reads the source value through
 * SetTargetValue and, when that differs from the shown value, moves the shown value toward it and
 * redraws the label. Cake and mined gold show as value/cap, and the other stats as a plain
 * abbreviated number. SetIsPaused freezes updates, and SnapValue jumps straight to the source
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatTrackerUI : MonoBehaviour
{
    public enum Stat
    {
        SCORE_SESSION,
        SCORE_BEST,
        SCORE_TOTAL,
        GOLD_ALL,
        GOLD_SESSION,
        GOLD_WALLET,
        CAKE_WALLET,
        MINED_GOLD
    }

    public enum Format
    {
        PLAIN,
        CAP,
    }

    public bool gradualUpdate;
    public Text label;
    public Stat stat;

    private int targetValue;
    /// <summary>
    /// Stays -1 until Init copies the first source value in.
    /// </summary>
    private int currentValue = -1;
    /// <summary>
    /// Only set for capped stats; stays 0 for the others.
    /// </summary>
    private int cap;
    private bool initialised;
    private bool paused;

    /// <summary>
    /// Only the cake wallet and mined gold are capped; every score and gold stat is plain.
    /// </summary>
    public Format GetFormat()
    {
        Format format = Format.PLAIN;
        switch (stat)
        {
            case Stat.SCORE_SESSION:
            case Stat.SCORE_BEST:
            case Stat.SCORE_TOTAL:
                format = Format.PLAIN;
                break;
            case Stat.GOLD_ALL:
            case Stat.GOLD_SESSION:
            case Stat.GOLD_WALLET:
                format = Format.PLAIN;
                break;
            case Stat.CAKE_WALLET:
                format = Format.CAP;
                break;
            case Stat.MINED_GOLD:
                format = Format.CAP;
                break;
        }
        return format;
    }

    public void SetTargetValue()
    {
        switch (stat)
        {
            case Stat.SCORE_BEST:
                targetValue = ScoreManager.instance.GetBestScore();
                break;
            case Stat.SCORE_TOTAL:
                targetValue = ScoreManager.instance.GetTotalScore();
                break;
            case Stat.SCORE_SESSION:
                targetValue = ScoreManager.instance.GetSessionScore();
                break;
            case Stat.GOLD_WALLET:
                targetValue = CurrencyManager.instance.GetCurrency(Currency.GOLD);
                break;
            case Stat.GOLD_SESSION:
                targetValue = SessionManager.instance.coinsEarned;
                break;
            case Stat.GOLD_ALL:
                // Wallet gold plus the gold earned in the current session.
                targetValue = CurrencyManager.instance.GetCurrency(Currency.GOLD) + SessionManager.instance.coinsEarned;
                break;
            case Stat.CAKE_WALLET:
                targetValue = CurrencyManager.instance.GetCurrency(Currency.CAKE);
                break;
            case Stat.MINED_GOLD:
                targetValue = IdleManager.instance.bankedGold;
                break;
        }
    }

    public void Init()
    {
        SetTargetValue();
        // Starts at the source value so the first label shows no count-up.
        currentValue = targetValue;

        if (GetFormat() == Format.CAP)
        {
            switch (stat)
            {
                case Stat.SCORE_SESSION:
                case Stat.SCORE_BEST:
                case Stat.SCORE_TOTAL:
                case Stat.GOLD_ALL:
                case Stat.GOLD_SESSION:
                case Stat.GOLD_WALLET:
                case Stat.CAKE_WALLET:
                    // Cake uses the global maxCake; mined gold uses the idle bank cap.
                    cap = GlobalConfig.instance.data.maxCake;
                    break;
                case Stat.MINED_GOLD:
                    cap = IdleManager.instance.bankCap;
                    break;
            }

        }

        initialised = true;
        UpdateLabel();
    }

    void Update()
    {
        if (paused) { return; }

        // Nothing is read until the session manager reports itself initialised.
        if (SessionManager.instance.initialised == false) { return; }
        if (initialised == false) { Init(); return; }

        SetTargetValue();

        if (targetValue != currentValue)
        {
            // An increase counts up in steps sized to the gap: a gap of 25,000 adds 20,000, the
            // remaining 5,000 moves in 2,000s, then 200s and 20s, and a gap of 20 or less snaps.
            // Decreases, and trackers without gradualUpdate, snap at once.
            if (gradualUpdate && targetValue > currentValue)
            {
                int delta = targetValue - currentValue;

                if (delta > 20000) { currentValue += 20000; }
                else if (delta > 2000) { currentValue += 2000; }
                else if (delta > 200) { currentValue += 200; }
                else if (delta > 20) { currentValue += 20; }
                else { currentValue = targetValue; }
            }
            else
            {
                currentValue = targetValue;
            }

            UpdateLabel();
        }
    }

    private void UpdateLabel()
    {
        Format format = GetFormat();

        // Value and cap both pass through NumberAbreviation.Abbreviate before they are joined as
        // value/cap.
        string valueString = NumberAbreviation.Abbreviate(currentValue);

        switch (format)
        {
            case Format.PLAIN:
                {
                    label.text = valueString;
                }
                break;
            case Format.CAP:
                {
                    string capString = NumberAbreviation.Abbreviate(cap);

                    label.text = valueString + "/" + capString;
                };
                break;
            default:
                {
                    label.text = valueString;
                }
                break;
        }
    }

    public void SetIsPaused(bool paused)
    {
        this.paused = paused;
    }

    /// <summary>
    /// Unlike Update, jumps straight to the source value without counting up.
    /// </summary>
    public void SnapValue()
    {
        SetTargetValue();
        currentValue = targetValue;
        UpdateLabel();
    }
}
