/*
 * Spin service with testing switches. Its IDebugSpinService setters store four flags that, when
 * on, raise the weight of scatter, bonus, wild or jackpot symbols in a per-spin list built from
 * the current odds. getResultSet then generates symbols from that list and adds a flying sack win.
 * With sticky wilds enabled, it also carries wild cells over from the previous result, and each
 * call's result is cloned into lastResult for the next call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace MelriRia
{
    public class DebugSpinService : SpinService, IDebugSpinService
    {
        private bool scatterDebug = false;
        private bool bonusDebug = false;
        private bool wildDebug = false;
        private bool jackpotDebug = false;

        public DebugSpinService(MachineSettings machineSettings, MachineData machineData) : base(machineSettings, machineData) {}

        #region DEBUG_SPIN_SERVICE_METHODS
        public void setScatterDebug(bool isEnabled)
        {
            this.scatterDebug = isEnabled;
        }

        public void setBonusDebug(bool isEnabled)
        {
            this.bonusDebug = isEnabled;
        }

        public void setWildDebug(bool isEnabled)
        {
            this.wildDebug = isEnabled;
        }

        public void setJackpotDebug(bool isEnabled)
        {
            this.jackpotDebug = isEnabled;
        }
        #endregion

        public override ResultSet getResultSet(int columns, int rows)
        {
            List<OddsData> oddsDatas = oddService.getCurrentOdds();
            // The boosts go onto new OddsData objects built from the current odds, not onto the
            // objects that oddService returned.
            List<OddsData> newList = oddsDatas.Select(a => new OddsData(a)).ToList();
            // Each flag works on its own; with scatter and wild both on, both symbols get weight
            // 200 in every entry.
            if (scatterDebug)
            {
                foreach (OddsData item in newList)
                {
                    item.setOddForSymbol(OddsData.SYMBOLS.SCATTER, 200);
                }
            }
            if (bonusDebug)
            {
                foreach (OddsData item in newList)
                {
                    item.setOddForSymbol(OddsData.SYMBOLS.BONUS, 200);
                }
            }
            if (wildDebug)
            {
                foreach (OddsData item in newList)
                {
                    item.setOddForSymbol(OddsData.SYMBOLS.WILD, 200);
                }
            }
            if (jackpotDebug)
            {
                foreach (OddsData item in newList)
                {
                    item.setOddForSymbol(OddsData.SYMBOLS.JACKPOT, 20000);
                }
            }

            string[][] symbols = this.symbolsGenerator.generate(columns, rows, newList, machineSettings.HEIGHT_CONFIGURATION);
            ResultSet resultSet = new ResultSet(machineSettings.HEIGHT_CONFIGURATION);
            resultSet.flyingSackWinAmountBeforeMult = new FlyingSackGenerator().GenerateSackWin(oddService.getSackOdds(), 0);
            resultSet.setActualAndVisibleSymbols(symbols);

            // Sticky wilds copy every wild from the previous result onto the same cell and
            // set its item id to WILD.
            if (machineSettings.ENABLE_STICKY_WILDS)
                if (stickWilds)
                    if (lastResult != null)
                        for (int i = 0; i < lastResult.actualSymbols.Length; i++)
                            for (int j = 0; j < lastResult.actualSymbols[i].Length; j++)
                                if (lastResult.actualSymbols[i][j] == (int)OddsData.SYMBOLS.WILD)
                                {
                                    // Both the numeric symbol and its item id are overwritten, so
                                    // the two arrays stay in agreement.
                                    resultSet.actualSymbols[i][j] = (int)OddsData.SYMBOLS.WILD;
                                    resultSet.actualSymbolsItemIds[i][j] = OddsData.SYMBOLS.WILD.ToString();
                                }
            // Stored on every call, whether or not sticky wilds apply, so the next spin always
            // compares against the latest result.
            lastResult = resultSet.Clone();

            return resultSet;
        }
    }

}
