/*
 * Holds the player's buffs; lookups keep those Buff.IsValid accepts for a machine and bet
 * resource, and RemoveExpired prunes by expiry only.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class BuffManager
    {
        public List<Buff> Buffs = new List<Buff>();

        public List<Buff> GetValidActiveBuffs(string machineName, string betResource)
        {
            return Buffs.FindAll(b => b.IsValid(machineName, betResource));
        }

        public void RemoveExpired()
        {
            // Uses <= so exactly the buffs IsValid already rejects for time are dropped.
            Buffs.RemoveAll(b => b.ExpireTime <= DateTime.UtcNow);
        }
    }
}
