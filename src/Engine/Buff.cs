using System;

namespace Engine
{
    /// <summary>
    /// A bonus held by the player until ExpireTime (UTC, none by default). A null MachineName or
    /// BetResource applies to any.
    /// </summary>
    public class Buff
    {
        public string MachineName;
        public string BetResource;
        public DateTime ExpireTime = DateTime.MaxValue;

        public virtual bool IsValid(string machineName, string betResource)
        {
            return ExpireTime > DateTime.UtcNow &&
                (MachineName == null || MachineName == machineName) &&
                (BetResource == null || BetResource == betResource);
        }
    }
}
