// Stand-in for the Rewired input package's ReInput.players helper: finds players by id or name,
// making them on first request so a host never has to set them up.
using System.Collections.Generic;

namespace Rewired
{
    public class PlayerHelper
    {
        private readonly List<Player> m_players = new List<Player>();

        public PlayerHelper()
        {
            GetPlayer(0);
        }

        public IList<Player> AllPlayers
        {
            get { return m_players; }
        }

        public Player GetPlayer(int playerId)
        {
            if (playerId < 0)
            {
                return null;
            }
            while (m_players.Count <= playerId)
            {
                m_players.Add(new Player(m_players.Count, "Player" + m_players.Count));
            }
            return m_players[playerId];
        }

        public Player GetPlayer(string name)
        {
            foreach (Player p in m_players)
            {
                if (p.name == name)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
