using System;

namespace Engine
{
    /// <summary>
    /// A timed bonus held by the player. A null MachineName or BetResource applies to any.
    /// </summary>
    public class Buff
    {
        public string MachineName;
        public string BetResource;
        public DateTime ExpireTime;

        public virtual bool IsValid(string machineName, string betResource)
        {
            return ExpireTime > DateTime.UtcNow &&
                (MachineName == null || MachineName == machineName) &&
                (BetResource == null || BetResource == betResource);
        }
    }
}
