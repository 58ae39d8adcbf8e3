/*
 * Contract for a strategy that updates online-user, product and page-view statistics from given
 * state objects and runs the daily account and statistics updates.
 */
namespace Luck.Garvetra.Core
{
    using Luck.Common.Utility;

    public interface IAsynStrategy
    {
        void UpdateOnlineUser(UpdateOnlineUserState state);
        void UpdateProductStat(UpdateProductStatState state);
        void UpdatePVStat(UpdatePVStatState state);
        void UpdateDailyAccounts();
        void UpdateDailyStatistics();
    }
}
