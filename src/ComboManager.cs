/*
 * Tracks combo counts for a run. IncreaseCombo adds one hit to the total, updates the best-run
 * value and adds ultra charge that grows with the total. ultraLevel maps that charge onto the
 * ultraLevels thresholds. Every reset and increase except the best-run reset raises OnComboChanged
 * with the charge and the total.
 */
using UnityEngine;

public class ComboManager : MonoBehaviour
{
    public int[] ultraLevels;
    [SerializeField] int ultraCharge;
    [SerializeField] int totalCombo;
    int bestRunCombo;

    public event ComboEventHandler OnComboChanged;

    public int CurrentUltraCharge
    {
        get { return ultraCharge; }
    }

    public int TotalCombo {
        get { return totalCombo; }
    }

    public int BestRunCombo {
        get { return bestRunCombo; }
    }

    /// <summary>
    /// Returns the index of the first threshold above the charge, or the array length when none is
    /// above it; for example, thresholds {10, 25, 50} with charge 30 give 2, and charge 60 gives 3.
    /// </summary>
    public int ultraLevel
    {
        get
        {
            for (int i = 0; i < ultraLevels.Length; i++)
            {
                if (ultraCharge < ultraLevels[i])
                    return i;
            }

            return ultraLevels.Length;
        }
    }

    public void ResetTotalCombo()
    {
        totalCombo = 0;
        if (OnComboChanged != null) {
            OnComboChanged(ultraCharge, totalCombo);
        }
    }

    public void ResetCurrentCombo()
    {
        ultraCharge = 0;
        if (OnComboChanged != null) {
            OnComboChanged(ultraCharge, totalCombo);
        }
    }

    public void ResetBestRunCombo() {
        bestRunCombo = 0;
    }

    public void IncreaseCombo()
    {
        totalCombo++;
        if (totalCombo > bestRunCombo) {
            bestRunCombo = totalCombo;
        }
        // The charge gain rises by one every five hits: totals 1 to 4 add 1 each and totals 5 to 9
        // add 2 each, so the first ten hits give 4×1 + 5×2 + 3 = 17.
        ultraCharge += (totalCombo / 5) + 1;

        if (OnComboChanged != null) {
            OnComboChanged(ultraCharge, totalCombo);
        }
    }
}
