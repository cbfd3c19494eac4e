using System;
using UnityEngine;

public class ContinueCostCalculator : MonoBehaviour
{

    public AnimationCurve CostCurve;
    
    public int GetCost(int attempts)
    {
        // Attempts above 10 cost the same as 10. For example, 3 attempts with MinCost 50 cost 110
        // plus CostCurve(0.3) × 1000.
        if (attempts > 10) attempts = 10;
        int linCost = MinCost + 20 * attempts;
       

        // Convert attempts to a normalized value in the range [0, 1]
        float normalizedX = attempts / 10f;

        // Evaluate the curve at the normalized x value
        float y = CostCurve.Evaluate(normalizedX);
        int curveCost = Mathf.RoundToInt(y*1000f);
        
        return linCost + curveCost;
    }

    public int MinCost = 50;
}
