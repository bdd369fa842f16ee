/*
 * Lists fonts by numeric id; the values skip 3, 5 and 6.
 */
using GTA.UI;

namespace SimpleUI
{ 
    public enum Font
    {
        ChaletLondon = 0,
        HouseScript = 1,
        Monospace = 2,
        ChaletComprimeCologne = 4,
        Pricedown = 7
    }
}
