using System.Collections.Generic;
using SOLDANO;
using UnityEngine;

/* The gold a forgiven deed brings by its modifier and the confessor's wealth. Each row of the
 * wealth-ranges table starts a range at its "Modifier" and gives the income in one column per
 * wealth tier (Beggar ... Royalty). */
public class WealthRanges
{
    private List<CSVData> ranges = new List<CSVData>();

    public WealthRanges(TextAsset asset)
    {
        if (asset == null)
        {
            Debug.LogWarning("[WealthRanges] Cannot load wealth ranges.");
            return;
        }
        ranges = new CSVReader(asset.bytes).data;
        ranges.Sort((a, b) => a.IntValue("Modifier").CompareTo(b.IntValue("Modifier")));
    }

    public float GetModifier(int modifier, IPerson.Wealth wealth)
    {
        float income = 0f;
        foreach (CSVData range in ranges)
        {
            if (range.IntValue("Modifier") > modifier)
                break;
            if (range.ContainsKey(wealth.ToString()))
                income = (float)range.DoubleValue(wealth.ToString());
        }
        return income;
    }
}
