/// <summary>
/// The reward of a consumer board tile (ConsumerBoardTile.Reward); no value is read by the game.
/// </summary>
public enum RewardType
{
}
