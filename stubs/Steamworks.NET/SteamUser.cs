// Stand-in for Steamworks.NET (SteamFriends, SteamUser, CSteamID): the signed-in Steam user is the OS user.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            SteamAPI.CheckInitialized();
            return Environment.UserName;
        }
    }

    public static class SteamUser
    {
        // Individual account in the public universe (76561197960265728 + account id); the account id is a stable
        // FNV-1a hash of the OS user name.
        private const ulong IndividualPublicBase = 76561197960265728UL;

        public static CSteamID GetSteamID()
        {
            SteamAPI.CheckInitialized();
            uint accountId = 2166136261;
            foreach (char c in Environment.UserName)
            {
                accountId = (accountId ^ c) * 16777619;
            }

            return new CSteamID(IndividualPublicBase + (accountId == 0 ? 1u : accountId));
        }
    }
}
