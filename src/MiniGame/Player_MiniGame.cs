/*
 * The player's mini-game data: the games and the tickets that pay for a play. A ticket comes back
 * each ticketRecoveryTime seconds of unscaled time, up to maxTicket.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGame
{
    public class Player_MiniGame : SingletonScriptableObject<Player_MiniGame>
    {
        public List<MiniGameInfo> miniGameInfos = new List<MiniGameInfo>();
        public int maxTicket;
        public ObservableInt ticket = new ObservableInt();

        [SerializeField]
        float ticketRecoveryTime;

        /// <summary>
        /// Start of the recovery interval now running; follows the clock while tickets are full.
        /// </summary>
        float recoveryStart;

        public bool hasMaxTicket => maxTicket <= (int)ticket;

        /// <summary>
        /// Whole seconds, rounded up, until the next ticket comes back.
        /// </summary>
        public int ticketWaitingTime
        {
            get
            {
                UpdateTicketCount();
                return (int)Math.Ceiling(recoveryStart + ticketRecoveryTime - Time.unscaledTime);
            }
        }

        public void UpdateTicketCount()
        {
            if (hasMaxTicket)
            {
                recoveryStart = Time.unscaledTime;
                return;
            }

            int recovered = (int)((Time.unscaledTime - recoveryStart) / ticketRecoveryTime);
            if (recovered == 0) return;

            recoveryStart += recovered * ticketRecoveryTime;
            ticket.value = Math.Min(maxTicket, ticket.value + recovered);
        }
    }
}
