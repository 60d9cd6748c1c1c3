namespace GooglePlayGames.BasicApi.SavedGame
{
}
