/*
 * Lifecycle hooks for app start, resume and sleep that hand work to the favourites, statistics and
 * user managers. Start launches its three jobs only when App.HymnDataAvailable and returns without
 * waiting for them, so true means the jobs were started, not that they finished. Resume repeats
 * the user registration, and Sleep stops upload timing before saving the local user.
 */
using System;
using System.Threading.Tasks;
using Alnofen.Core.Favourite;
using Alnofen.Core.LocalData;
using Alnofen.Core.UserAnalytics;
using Alnofen.Core.UserManagement;

namespace Alnofen.Core.LifeCycle
{
    public static class State
    {
        static State()
        {
        }

        public async static Task<bool> Start()
        {
            if (App.HymnDataAvailable)
            {
                Task.Factory.StartNew(() => { FavouriteManager.Initialise(); });
                Task.Factory.StartNew(() => { AllStatistics.AnalyseStats(); });
                 Task.Factory.StartNew(() => { InitialiseRemoteUserInfo(); });
                return true;
            }
            return false;
        }

        public static void Resume()
        {
            InitialiseRemoteUserInfo();
        }
        public static void Sleep()
        {
            // Exceptions from the user manager are caught and dropped, so Sleep does not throw.
            try
            {
                UserManager.StopUploadTiming();
                UserManager.UpdateLocalMainUser();
            }
            catch (Exception)
            {

            }
        }
        private static void InitialiseRemoteUserInfo()
        {
            try
            {
                UserManager.RegisterInitUse();
            }
            catch (Exception)
            {
            }
        }

    }
}
