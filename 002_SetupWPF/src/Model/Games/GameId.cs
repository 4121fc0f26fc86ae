namespace SetupWPF.Model.Games
{
    public enum GameId
    {
        None = 0
    }
}
