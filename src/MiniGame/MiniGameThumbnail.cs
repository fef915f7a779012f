/*
 * Shows one lobby thumbnail. Initialize loads the "_on" or "_off" icon according to isActived,
 * blocks the toggle for inactive games, and selects itself when told to. Select passes only a true
 * flag on: it turns the toggle on and hands this info to the lobby panel's SelectGame.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace MiniGame
{
    public class MiniGameThumbnail : MonoBehaviour
    {
        [FolderPath(ParentFolder = "Assets/Resources")]
        [SerializeField]
        private string thumbnailPath;
        [SerializeField]
        private LobbyMiniGamePanel gamePanel;
        [SerializeField]
        private Toggle toggle;
        private MiniGameInfo info;

        public void Initialize(MiniGameInfo info, bool isSelected)
        {
            this.info = info;
            GetComponent<Image>().sprite = SpriteStorage.LoadSprite($"{thumbnailPath}/ui_icon_minigame_{info.id}_" + (info.isActived ? "on" : "off") );
            toggle.interactable = info.isActived;
            Select(isSelected);
        }

        public void Select(bool flag)
        {
            // A false flag is ignored, so deselection never reaches the lobby panel.
            if( flag == false ) {
                return;
            }

            toggle.isOn = flag;
            gamePanel.SelectGame(info);
        }

    }
}
