/*
 * Cascading spin service that can force symbols for testing. The four flags, set through
 * IDebugSpinService, raise the weight of scatter, bonus, wild or jackpot symbols before each
 * result set is generated. Apart from the boosted odds, each result is built only from the
 * generated symbols and a flying sack win, like the other debug service in this code but without
 * its sticky-wild step.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelriRia
{
    public class DebugCascadingSpinService : CascadingSpinService, IDebugSpinService
    {
        private bool scatterDebug = false;
        private bool bonusDebug = false;
        private bool wildDebug = false;
        private bool jackpotDebug = false;

        public DebugCascadingSpinService(MachineSettings machineSettings, MachineData machineData) : base(machineSettings, machineData) { }

        #region IDebugSpinService methods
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
            // Each flag works on its own, so several can be on at once; each one overwrites its
            // symbol's weight in every odds entry, with 200 for scatter, bonus and wild.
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
                    // The jackpot weight here is 20000, as in the non-cascading service.
                    item.setOddForSymbol(OddsData.SYMBOLS.JACKPOT, 20000);
                }
            }

            // The boosted list, not the stored odds, drives symbol generation for the configured
            // height layout.
            string[][] symbols = this.symbolsGenerator.generate(columns, rows, newList, machineSettings.HEIGHT_CONFIGURATION);
            ResultSet resultSet = new ResultSet(machineSettings.HEIGHT_CONFIGURATION);
            resultSet.flyingSackWinAmountBeforeMult = new FlyingSackGenerator().GenerateSackWin(oddService.getSackOdds(), 0);
            resultSet.setActualAndVisibleSymbols(symbols);
            return resultSet;
        }
    }

}
