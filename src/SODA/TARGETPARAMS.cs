/*
 * Goal counters that only go up. Most add methods add one, while addNetTerrain, addCocBlack and
 * addCocWhite add a given count, so one call can record several pieces. Nothing here caps a count
 * at its maximum or compares it with one.
 */
namespace SODA
{
    /// <summary>
    /// The level goal counters: nMaxX is how many of X the level asks for, nX how many have been
    /// collected.
    /// </summary>
    public class TARGETPARAMS
    {
        public int nNet, nMaxNet;
        public int nNetTerrain, nMaxNetTerrain;
        public int nBear, nMaxBear;
        public int nElemBear, nMaxElemBear;
        public int nBottle, nMaxBottle;
        public int nCocBlack, nMaxCocBlack;
        public int nCocWhite, nMaxCocWhite;
        public int nIce, nMaxIce;
        public int nCookie, nMaxCookie;
        public int nBalloon, nMaxBalloon;
        public int nBubble, nMaxBubble;
        public int nRainbowCake, nMaxRainbowCake;
        public int nJam, nMaxJam;
        public int nNut1, nMaxNut1;
        public int nNut2, nMaxNut2;

        public void addNet() { nNet++; }
        /// <summary>
        /// n is added as given, so n=3 raises nNetTerrain by three; a zero changes nothing.
        /// </summary>
        public void addNetTerrain(int n) { nNetTerrain += n; }
        public void addBear() { nBear++; }
        public void addElemBear() { nElemBear++; }
        public void addBottle() { nBottle++; }
        /// <summary>
        /// Black and white coc are counted apart, each by the given amount, e.g. addCocWhite(2)
        /// raises nCocWhite from 1 to 3.
        /// </summary>
        public void addCocBlack(int n) { nCocBlack += n; }
        public void addCocWhite(int n) { nCocWhite += n; }
        public void addIce() { nIce++; }
        public void addCookie() { nCookie++; }
        public void addBalloon() { nBalloon++; }
        public void addBubble() { nBubble++; }
        public void addRainbowCake() { nRainbowCake++; }
        public void addJam() { nJam++; }
        public void addNut1() { nNut1++; }
        public void addNut2() { nNut2++; }
    }
}
