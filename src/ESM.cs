using UnityEngine;

public class ESM {
    /*
     * Implementation of my eigenlenkgradient filter (ESM)
     * It's nothing more than a 2nd order IIR-filter with pre-calculated coefficients (in update())
     */

    double ykm1, ykm2;
    double ukm1, ukm2;
    
    public ESM()
    {
        
    }

    public float update(float u)
    {
        // y[k] depends only on the previous inputs and outputs, so the output lags the input by
        // one call. The state starts at zero.
        double yk = 0.07483892953603 * ukm1 - 0.053490266913636 * ukm2 + 1.918846613862157 * ykm1 - 0.923116346386636 * ykm2;
        ukm2 = ukm1;
        ukm1 = u;
        ykm2 = ykm1;
        ykm1 = yk;
        return (float)yk;
    }
}
