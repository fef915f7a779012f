/*
 * Drives the lobby where the player picks a mini game. Initialize creates one thumbnail per entry
 * in player.miniGameInfos. The thumbnail matching the index saved in PlayerPrefs reports back
 * through SelectGame, which fills the detail view and saves the new index. Initialize also creates
 * maxTicket ticket toggles and subscribes SetTicketValue to the player's ticket changes; OnDestroy
 * removes that subscription. Every frame, Update writes the wait for the next ticket, or nothing
 * when tickets are full.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace MiniGame
{
    public class LobbyMiniGamePanel : AdvStaticComponent<LobbyMiniGamePanel>
    {
        /// <summary>
        /// Folder under Resources holding example images; each is loaded as exampleImagePath +
        /// "/example_{id}".
        /// </summary>
        [SerializeField][FolderPath(ParentFolder = "Assets/Resources")]
        private string exampleImagePath;

        [SerializeField][Header("GameInfo")]
        private FloatingUI panel;
        [SerializeField]
        private Transform thumbNailHolder;
        [SerializeField]
        private MiniGameThumbnail thumbNailPrefab;
        [SerializeField]
        private Text gameNameText;
        [SerializeField]
        private Text gameContentText;
        [SerializeField]
        private TransText scoreText;
        [SerializeField]
        private GameObject lockPanel;
        [SerializeField]
        private Image exampleImage;

        [SerializeField][Header("Ticket")]
        private Button startButton;
        [SerializeField]
        private Text ticketWaitingTimeText;
        [SerializeField]
        private Transform ticketHolder;
        [SerializeField]
        private Toggle ticketPrefab;
        /// <summary>
        /// Kept in creation order, so toggle i is lit when i is below the ticket count.
        /// </summary>
        private List<Toggle> tickets;

        private Player_MiniGame player;

        private MiniGameInfo info;

        /// <summary>
        /// Static entry point that forwards to the instance.
        /// </summary>
        public static void Float()
        {
            instance._Float();
        }

        public void _Float()
        {
            panel.Float();
        }

        public void Close()
        {
            panel.Close();
        }

        protected override void Initialize()
        {
            base.Initialize();
            player = Player_MiniGame.instance;
            // The parameter reads info.highScore lazily, so after SelectGame stores a new info,
            // ForceUpdate shows that game's high score.
            scoreText.AddParam("value", () => info.highScore);

            // Defaults to the first game when no selection was saved.
            int selectedIndex = PlayerPrefs.GetInt("LobbyMiniGamePanel.SelectedGame", 0);
            var selectedInfo = player.miniGameInfos[selectedIndex];

            // The template is hidden, and only its clones are switched on.
            thumbNailPrefab.gameObject.SetActive(false);
            foreach (var info in player.miniGameInfos) {
                var thumbnail = Instantiate(thumbNailPrefab);
                thumbnail.transform.SetParent(thumbNailHolder, false);
                thumbnail.gameObject.SetActive(true);
                // Passing true makes the thumbnail call SelectGame on the panel, so the saved game
                // is selected during this loop. The loop variable shadows the info field.
                thumbnail.Initialize(info, info == selectedInfo);
            }

            tickets = new List<Toggle>();
            ticketPrefab.gameObject.SetActive(false);
            for(int i=0; i<player.maxTicket; i++) {
                var toggle = Instantiate(ticketPrefab);
                toggle.transform.SetParent(ticketHolder, false);
                toggle.gameObject.SetActive(true);
                tickets.Add(toggle);
            }
            // Walking the reversed list and moving each toggle to the front leaves them first in
            // the holder in creation order. For t0, t1, t2, the moves go t2, then t1, then t0,
            // giving t0, t1, t2 ahead of any other children. The final Reverse restores the list
            // order.
            tickets.Reverse();
            foreach (var toggle in tickets) {
                toggle.transform.SetAsFirstSibling();
            }
            tickets.Reverse();

            // The count is refreshed before SetTicketValue is registered for later changes.
            player.UpdateTicketCount();
            player.ticket.AddUpdateEvent(SetTicketValue);
        }

        public void SelectGame(MiniGameInfo info)
        {
            this.info = info;
            gameNameText.text = info.name;
            gameContentText.text = info.content;
            scoreText.ForceUpdate();
            lockPanel.SetActive(!info.isActived);
            exampleImage.sprite = SpriteStorage.LoadSprite(exampleImagePath + $"/example_{info.id}");
            // Saves the list index so the next Initialize reselects this game.
            PlayerPrefs.SetInt("LobbyMiniGamePanel.SelectedGame", player.miniGameInfos.IndexOf(info));
        }

        public void StartSelectedGame()
        {
            // Locked games cannot start, matching the lock panel shown by SelectGame.
            if( !info.isActived ) {
                return;
            }

            MiniGameField.Play(info.id);
        }

        private void OnDestroy()
        {
            // Unsubscribes so the player's ticket event no longer calls into this destroyed panel.
            player.ticket.RemoveUpdateEvent(SetTicketValue);
        }

        private void SetTicketValue(int ticket)
        {
            // With 2 tickets and a maximum of 5, toggles 0 and 1 are on, toggles 2 to 4 are off,
            // and Start is enabled.
            startButton.interactable = 0 < ticket;
            for (int i = 0; i < tickets.Count; i++) {
                tickets[i].isOn = i < ticket;
            }
        }

        private void Update()
        {
            ticketWaitingTimeText.text = player.hasMaxTicket ? string.Empty : $"({player.ticketWaitingTime})";
        }

    }
}
