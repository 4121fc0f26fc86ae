/*
 * Fetches one game's info: game id 42 requests api/games/42 and yields a GameInfo.
 */
using SetupWPF.Model.Games.Deeplinks;
using Newtonsoft.Json;
namespace SetupWPF.Model.Commands
{
    public class GetDeeplinkGameCmd : DesktopApiCmd<GameInfo>
    {
        public GetDeeplinkGameCmd(int gameId)
            : base($"api/games/{gameId}")
        {
        }

    }
}
