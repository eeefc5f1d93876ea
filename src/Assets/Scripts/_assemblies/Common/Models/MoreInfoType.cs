/// <summary>
/// The kind of the more-info link of a phrase (PhraseData.Type); no value is read by the game.
/// </summary>
public enum MoreInfoType
{
}
