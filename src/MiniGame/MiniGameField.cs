/*
 * Starts a mini game: one ticket is spent and the game's scene, named by its id, is loaded.
 */
namespace MiniGame
{
    public static class MiniGameField
    {
        public static void Play(string id)
        {
            var player = Player_MiniGame.instance;
            player.UpdateTicketCount();
            player.ticket.Minus(1);
            SceneLoader.LoadScene(id);
        }
    }
}
