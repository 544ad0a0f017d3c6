using System.Collections.Generic;

namespace BraroTor.Networking
{
    /// <summary>
    /// Damage a player has taken, summed per attacker; damage with no attacker is not recorded.
    /// </summary>
    public class DamageBook
    {
        private Dictionary<Player, int> m_damage = new Dictionary<Player, int>();

        public void AddDamage(Player attacker, int damage)
        {
            if (attacker == null)
                return;

            int sum;
            m_damage.TryGetValue(attacker, out sum);
            m_damage[attacker] = sum + damage;
        }

        public int GetDamage(Player attacker)
        {
            int sum;
            m_damage.TryGetValue(attacker, out sum);
            return sum;
        }

        public void ClearDamage()
        {
            m_damage.Clear();
        }
    }
}
